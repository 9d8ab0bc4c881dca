// Stand-in for the phone: runs the app's activities on one UI thread, prints the top window after
// every step and takes a user's commands (see the README). stubs/Device starts it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Xamarin.Essentials;

namespace Android.App
{
    public static class DeviceLoop
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static readonly List<Activity> stack = new List<Activity>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static Thread uiThread;
        private static long lastWork;
        private static bool busy;
        private static bool closed;
        private static Assembly app;
        private static TextWriter output;

        internal static (string Package, string VersionName) Manifest { get; private set; }

        internal static Activity TopActivity => stack.LastOrDefault();

        internal static Assembly App => app;

        /// <summary>
        /// Launches the app's main activity with its data in dataDir; returns the function that
        /// takes one command and answers false once the device has stopped.
        /// </summary>
        public static Func<string, bool> Start(Assembly appAssembly, string dataDir, TextWriter writer)
        {
            app = appAssembly;
            output = writer;
            Directory.CreateDirectory(dataDir);
            FileSystem.AppDataDirectory = dataDir;
            PhoneDialer.Output = writer;
            var manifest = XDocument.Parse(ReadResource("AndroidManifest.xml")).Root;
            Manifest = ((string)manifest.Attribute("package"), (string)manifest.Attribute(XName.Get("versionName", "http://schemas.android.com/apk/res/android")));
            VersionTracking.Track(Manifest.VersionName);

            uiThread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new UiContext());
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    busy = true;
                    try
                    {
                        action();
                    }
                    catch (Exception exception)
                    {
                        Print($"[device] the app threw {exception.GetType().Name}: {exception.Message}");
                    }
                    lastWork = clock.ElapsedMilliseconds;
                    busy = false;
                }
            }) { IsBackground = true, Name = "UI" };
            uiThread.Start();

            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Invoke(() => StartActivity(new Intent(Application.Context, launcher)));
            Settle();
            return Execute;
        }

        internal static void Print(string line)
        {
            lock (output)
            {
                output.WriteLine(line);
                output.Flush();
            }
        }

        public static void RunOnUiThread(Action action)
        {
            if (Thread.CurrentThread == uiThread)
            {
                action();
            }
            else
            {
                queue.Add(action);
            }
        }

        private static void Invoke(Action action)
        {
            using var done = new ManualResetEventSlim();
            queue.Add(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
        }

        /// <summary>
        /// Waits until the app has had nothing to do for half a second, then prints the screen.
        /// </summary>
        private static void Settle()
        {
            var until = clock.ElapsedMilliseconds + 20000;
            do
            {
                Thread.Sleep(50);
            }
            while ((busy || queue.Count > 0 || clock.ElapsedMilliseconds - lastWork < 500) && clock.ElapsedMilliseconds < until);
            string screen = null;
            Invoke(() => screen = Screen());
            Print(screen);
        }

        internal static void StartActivity(Intent intent)
        {
            RunOnUiThread(() =>
            {
                var type = intent.ActivityType ?? app.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
                    f.Actions.Contains(intent.Action) && intent.Data != null && intent.Data.ToString().StartsWith($"{f.DataScheme}://{f.DataHost}")));
                if (type == null)
                {
                    // Where nothing matches, this prints a line and returns, whereas Android's
                    // startActivity throws ActivityNotFoundException.
                    Print(intent.Action == Intent.ActionPick ? "[phone] the contacts picker opens" : $"[device] no activity handles {intent.Action} {intent.Data}");
                    return;
                }
                var previous = TopActivity;
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Intent = intent;
                previous?.Pause();
                stack.Add(activity);
                activity.Create();
                if (stack.Contains(activity))
                {
                    activity.Resume();
                }
                if (previous != null && previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    previous.Finish();
                }
            });
        }

        internal static void Finish(Activity activity)
        {
            RunOnUiThread(() =>
            {
                if (!stack.Contains(activity))
                {
                    return;
                }
                var wasTop = activity == TopActivity;
                stack.Remove(activity);
                if (wasTop)
                {
                    activity.Pause();
                }
                activity.Destroy();
                if (wasTop)
                {
                    TopActivity?.Resume();
                }
                if (stack.Count == 0 && !closed)
                {
                    closed = true;
                    Print("[device] the app is closed");
                }
            });
        }

        internal static void FinishAll() => RunOnUiThread(() => stack.ToList().ForEach(a => a.Finish()));

        private static Type ResourceClass(string kind) => app.GetTypes().First(t => t.Name == "Resource" && t.DeclaringType == null).GetNestedType(kind);

        internal static string ResourceName(string kind, int id) => ResourceClass(kind).GetFields().First(f => (int)f.GetValue(null) == id).Name;

        internal static int ResourceId(string kind, string name) => (int)ResourceClass(kind).GetField(name).GetValue(null);

        internal static string ReadResource(string name)
        {
            using var reader = new StreamReader(app.GetManifestResourceStream(name) ?? throw new FileNotFoundException(name));
            return reader.ReadToEnd();
        }

        private static bool Execute(string command)
        {
            if (closed)
            {
                return false;
            }
            var words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            Print($"> {command.Trim()}");
            string error = null;
            switch (words[0])
            {
                case "quit":
                    return false;
                case "wait":
                    Thread.Sleep((int)(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) * 1000));
                    break;
                case "network":
                    Invoke(() => Connectivity.SetNetworkAccess(words[1] == "off" ? NetworkAccess.None : NetworkAccess.Internet));
                    break;
                case "open":
                    Invoke(() => StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(words[1]))));
                    break;
                case "screen":
                    break;
                default:
                    Invoke(() => error = Act(words));
                    break;
            }
            if (error != null)
            {
                Print($"[device] {error}");
            }
            Settle();
            return !closed;
        }

        /// <summary>
        /// A user's action on the top window; returns what went wrong, or null.
        /// </summary>
        private static string Act(string[] words)
        {
            var activity = TopActivity;
            var dialog = activity?.Dialogs.LastOrDefault();
            var root = dialog?.Content ?? activity?.Content;
            int Number(int index) => words.Length > index && int.TryParse(words[index], out var n) ? n : -1;
            switch (words[0])
            {
                case "back":
                    if (dialog == null)
                    {
                        activity?.OnBackPressed();
                    }
                    else if (dialog.Cancelable)
                    {
                        dialog.Dismiss();
                    }
                    return null;
                case "button":
                    var which = words.Length > 1 && words[1] == "negative" ? DialogButtonType.Negative : DialogButtonType.Positive;
                    if (dialog is AlertDialog alert && alert.Buttons.ContainsKey(which))
                    {
                        alert.ClickButton(which);
                        return null;
                    }
                    return $"no {which.ToString().ToLowerInvariant()} button here";
                case "choose":
                    if (dialog is AlertDialog chooser && chooser.Items != null && Number(1) >= 1 && Number(1) <= chooser.Items.Length)
                    {
                        chooser.ChooseItem(Number(1) - 1);
                        return null;
                    }
                    return "nothing to choose here";
                case "item":
                    var list = root?.All().OfType<RecyclerView>().FirstOrDefault(l => l.Rows.Count >= Number(1) && Number(1) >= 1);
                    if (list == null)
                    {
                        return $"no row {words.ElementAtOrDefault(1)}";
                    }
                    list.OnItemClick(Number(1) - 1);
                    return null;
                case "tap":
                    if (root == null || words.Length < 2)
                    {
                        return "nothing to tap";
                    }
                    if (words.Length > 2)
                    {
                        root = root.All().OfType<RecyclerView>().Where(l => l.Rows.Count >= Number(2) && Number(2) >= 1).Select(l => l.Rows[Number(2) - 1]).FirstOrDefault();
                        if (root == null)
                        {
                            return $"no row {words[2]}";
                        }
                    }
                    var view = root.Find(words[1]);
                    if (view == null)
                    {
                        return $"no view {words[1]} here";
                    }
                    if (Shown(root).All(v => v != view) || !view.Enabled)
                    {
                        return $"{words[1]} can't be tapped: it is not shown";
                    }
                    view.PerformClick();
                    return null;
                default:
                    return $"unknown command {words[0]}";
            }
        }

        private static IEnumerable<View> Shown(View view) => view.Visibility == ViewStates.Visible ? new[] { view }.Concat(view.Children.SelectMany(Shown)) : Enumerable.Empty<View>();

        /// <summary>
        /// The top window: its views with their id, type, text and visibility, list rows numbered.
        /// </summary>
        private static string Screen()
        {
            var text = new StringBuilder();
            var activity = TopActivity;
            if (activity == null)
            {
                return "== (no window) ==";
            }
            var dialog = activity.Dialogs.LastOrDefault();
            if (dialog is AlertDialog alert)
            {
                text.AppendLine($"== AlertDialog over {activity.GetType().Name} ==");
                text.AppendLine($"  title: {alert.Title}");
                text.AppendLine($"  message: {alert.Message}");
                for (var i = 0; i < (alert.Items?.Length ?? 0); i++)
                {
                    text.AppendLine($"  {i + 1}. {alert.Items[i]}");
                }
                foreach (var button in alert.Buttons)
                {
                    text.AppendLine($"  button {button.Key.ToString().ToLowerInvariant()}: {button.Value.Button.Text}");
                }
                return text.ToString().TrimEnd();
            }
            text.AppendLine(dialog == null ? $"== {activity.GetType().Name} ==" : $"== Dialog over {activity.GetType().Name} ==");
            foreach (var view in (dialog?.Content ?? activity.Content)?.All() ?? Enumerable.Empty<View>())
            {
                if (view.IdName == null)
                {
                    continue;
                }
                var state = view.Visibility == ViewStates.Visible ? string.Empty : $" ({view.Visibility.ToString().ToLowerInvariant()})";
                text.AppendLine($"  {view.IdName} {view.GetType().Name}{(view is TextView t ? $" \"{t.Text}\"" : string.Empty)}{state}");
                if (view is RecyclerView list)
                {
                    for (var i = 0; i < list.Rows.Count; i++)
                    {
                        var cells = Shown(list.Rows[i]).Where(v => v.IdName != null).Select(v => v is TextView cell ? $"{v.IdName} \"{cell.Text}\"" : v.IdName);
                        text.AppendLine($"    {i + 1}. {string.Join(" | ", cells)}");
                    }
                }
            }
            return text.ToString().TrimEnd();
        }

        private class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == uiThread)
                {
                    d(state);
                }
                else
                {
                    Invoke(() => d(state));
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

/*
 * Test helpers that run the API server and the app inside the test process. Api hosts the server
 * on a loopback port and publishes its address in DALREZA_API_URL. Phone and Headless both touch
 * Api.Shared first, so the server is running before the app reads that variable. Phone launches
 * the device app with its own data folder, sends it text commands and reads back what it prints.
 * Headless builds a fresh MvvmCross container with a presenter that records what it shows and
 * closes, and with a dispatcher that runs work inline. Environment variables and Mvx.IoCProvider
 * are process-wide, so test parallelization is disabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DalreZa.Api;
using DalreZa.Contracts.Services;
using DalreZa.Core;
using DalreZa.Device;
using DalreZa.Droid.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Data.Sqlite;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalreZa.Tests
{
    /// <summary>
    /// Sign-in emails and two fixed user ids used by the tests.
    /// </summary>
    public static class Users
    {
        public const string Ana = "ana.silva@example.com";
        public const string Marco = "marco.rossi@example.com";
        public const string Lea = "lea.novak@example.com";
        public static readonly Guid MarcoId = Guid.Parse("7c9d0e2f-1a3b-4c5d-8e6f-102132435465");
        public static readonly Guid LeaId = Guid.Parse("5e6f7a8b-9c0d-4e1f-a2b3-c4d5e6f70819");
    }

    /// <summary>
    /// The Api stand-in on a free loopback port, which the app reaches through DALREZA_API_URL.
    /// </summary>
    public sealed class Api : IDisposable
    {
        /// <summary>
        /// One HttpClient is shared by every Api instance.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        private readonly WebApplication app;

        public Api(string seed = null)
        {
            // Port 0 lets the OS pick a free port. Without a seed argument, the server loads
            // seed.json from the test output folder.
            app = ApiServer.Build(new[] { "--urls", "http://127.0.0.1:0", seed ?? Path.Combine(AppContext.BaseDirectory, "seed.json") });
            app.StartAsync().GetAwaiter().GetResult();
            Url = app.Urls.First() + "/api";
            // The variable is process-wide, so the last Api constructed decides where the app
            // connects.
            Environment.SetEnvironmentVariable("DALREZA_API_URL", Url);
        }

        public string Url { get; }

        /// <summary>
        /// Created on first access and never disposed by this code.
        /// </summary>
        public static Api Shared { get; } = new Api();

        public async Task<JToken> Send(string email, HttpMethod method, string path, object body = null)
        {
            // The profile is fetched by email with no token, and its Id and JwtToken are used for
            // the real request.
            var profile = JObject.Parse(await client.GetStringAsync($"{Url}/users/by-email/{email}"));
            // Every {id} in the path becomes the user's Id, so "users/{id}/checklists" targets
            // that user's checklists.
            using var request = new HttpRequestMessage(method, $"{Url}/{path.Replace("{id}", (string)profile["Id"])}");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", (string)profile["JwtToken"]);
            if (body != null)
            {
                request.Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");
            }
            using var response = await client.SendAsync(request);
            // A non-success status throws here before the body is read.
            return JToken.Parse(await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync());
        }

        /// <summary>
        /// An inspection made on another phone: one green answer on the checklist's first item.
        /// </summary>
        public async Task<Guid> PostInspection(string email, string checkListName)
        {
            var profile = await Send(email, HttpMethod.Get, "users/{id}");
            // First throws if the user has no checklist with that name.
            var list = (await Send(email, HttpMethod.Get, "users/{id}/checklists")).First(c => (string)c["Name"] == checkListName);
            var items = await Send(email, HttpMethod.Get, $"checklists/{list["Id"]}/items");
            items[0]["Status"] = 1;
            // The POST response body must parse as a Guid, which is returned as the new
            // inspection's id.
            return (Guid)await Send(email, HttpMethod.Post, "inspections", new { UserId = profile["Id"], CheckListId = list["Id"], CheckListName = checkListName, Items = items });
        }

        public void Dispose() => app.StopAsync().GetAwaiter().GetResult();
    }

    /// <summary>
    /// The app launched on the device in-process, with its own data folder.
    /// </summary>
    public sealed class Phone
    {
        /// <summary>
        /// Launcher writes the app's output here. The Output property reads it under a lock on this
        /// writer.
        /// </summary>
        private readonly StringWriter output = new StringWriter();
        private readonly Func<string, bool> send;

        public Phone(string signInUser = null, string data = null)
        {
            _ = Api.Shared;
            // A null signInUser removes the variable, so the app starts without it.
            Environment.SetEnvironmentVariable("DALREZA_SIGNIN_USER", signInUser);
            // Passing an earlier Data folder relaunches the app over that folder's existing data.
            Data = data ?? NewFolder();
            // Launcher returns the function that sends commands. Its bool result is ignored by Do.
            send = Launcher.Launch(Data, output);
        }

        public string Data { get; }

        /// <summary>
        /// Only builds a unique path and does not create the folder.
        /// </summary>
        public static string NewFolder() => Path.Combine(Path.GetTempPath(), "dalreza-tests", Guid.NewGuid().ToString());

        public string Output
        {
            get
            {
                lock (output)
                {
                    return output.ToString();
                }
            }
        }

        /// <summary>
        /// Sends a command; returns all that the device printed for it.
        /// </summary>
        public string Do(string command)
        {
            // Only the text appended while the command runs is returned; if Output held 120
            // characters and the command printed 40, those 40 come back.
            var start = Output.Length;
            send(command);
            return Output.Substring(start);
        }

        public string Screen
        {
            get
            {
                var text = Output;
                // With no header, LastIndexOf gives -1, and +1 returns the whole output. Otherwise
                // the text starts at the "== " after the last newline.
                return text.Substring(text.LastIndexOf("\n== ", StringComparison.Ordinal) + 1);
            }
        }

        /// <summary>
        /// Sends a command, then waits until the screen shows the text; returns the screen.
        /// </summary>
        public string Expect(string command, string text)
        {
            Do(command);
            return WaitFor(text);
        }

        /// <summary>
        /// Waits until the screen shows the text (or no longer shows it); returns the screen.
        /// </summary>
        public string WaitFor(string text, bool shown = true)
        {
            // Sends up to 30 "wait 1" commands and stops early once the screen matches.
            for (var i = 0; i < 30 && Screen.Contains(text) != shown; i++)
            {
                Do("wait 1");
            }
            // If the screen still does not match after the loop, the test fails here.
            Assert.Equal(shown, Screen.Contains(text));
            return Screen;
        }

        /// <summary>
        /// From the dashboard, a new inspection on the checklist chosen in the picker; returns the
        /// screen.
        /// </summary>
        public string StartInspection(int checkList)
        {
            // Waits for the picker, recognised by its "2. Hot work" entry, before choosing by
            // index.
            Expect("tap doCheckStatus", "2. Hot work");
            return Expect($"choose {checkList}", "button_red");
        }

        public long Query(string database, string sql)
        {
            // Pooling=False keeps the database file from being held open after the connection is
            // disposed.
            using var connection = new SqliteConnection($"Data Source={Path.Combine(Data, database)};Pooling=False");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            // A null scalar converts to 0.
            return Convert.ToInt64(command.ExecuteScalar());
        }

        /// <summary>
        /// Waits for the dashboard, then until synchronization has brought the checklists.
        /// </summary>
        public void WaitForCheckLists()
        {
            WaitFor("== DashboardActivity ==");
            // Polls for up to 15 seconds (30 × 500 ms) until there are at least 5 checklist items.
            // It does not assert if that count is never reached.
            for (var i = 0; i < 30 && Query("DalreZa.db", "select count(*) from CheckListItems") < 5; i++)
            {
                Thread.Sleep(500);
            }
        }
    }

    /// <summary>
    /// The app without a device: its own services with the Droid platform services, views
    /// replaced by a presenter that records what it is asked to show and close.
    /// </summary>
    public sealed class Headless : IMvxViewPresenter, IMvxMainThreadAsyncDispatcher
    {
        public Headless()
        {
            _ = Api.Shared;
            // Each Headless gets a new app data folder, created on the next line.
            Xamarin.Essentials.FileSystem.AppDataDirectory = Phone.NewFolder();
            Directory.CreateDirectory(Xamarin.Essentials.FileSystem.AppDataDirectory);
            // Replacing the global provider drops every registration left by an earlier test.
            Mvx.IoCProvider = new MvxIoCProvider();
            Mvx.IoCProvider.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            // The same instance serves as both presenter and main-thread dispatcher.
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(this);
            Mvx.IoCProvider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(this);
            // Each service is built through IoCConstruct on first resolve and then reused.
            Mvx.IoCProvider.RegisterSingleton<ISettingsService>(() => Mvx.IoCProvider.IoCConstruct<SettingsService>());
            Mvx.IoCProvider.RegisterSingleton<IConnectivityService>(() => Mvx.IoCProvider.IoCConstruct<ConnectivityService>());
            Mvx.IoCProvider.RegisterSingleton<IDeviceService>(() => Mvx.IoCProvider.IoCConstruct<DeviceService>());
            // Runs after the platform services above are registered.
            new App().Initialize();
        }

        public List<IMvxViewModel> Shown { get; } = new List<IMvxViewModel>();

        public List<IMvxViewModel> Closed { get; } = new List<IMvxViewModel>();

        public T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        public T Last<T>()
        {
            lock (Shown)
            {
                // Throws if no view model of type T has been shown.
                return Shown.OfType<T>().Last();
            }
        }

        /// <summary>
        /// Waits until the condition holds, thirty seconds at most.
        /// </summary>
        public static async Task Until(Func<bool> condition)
        {
            // Polls every 100 ms up to 300 times, which is about thirty seconds.
            for (var i = 0; i < 300 && !condition(); i++)
            {
                await Task.Delay(100);
            }
            // The final check turns a timeout into a test failure.
            Assert.True(condition());
        }

        /// <summary>
        /// Only records the view model; no view is created.
        /// </summary>
        public bool Show(IMvxViewModel viewModel)
        {
            lock (Shown)
            {
                Shown.Add(viewModel);
            }
            return false;
        }

        /// <summary>
        /// The action runs inline on the caller's thread, and its exceptions propagate whatever
        /// maskExceptions says.
        /// </summary>
        public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            action();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closing only adds the view model to Closed and leaves it in Shown.
        /// </summary>
        public bool Close(IMvxViewModel viewModel)
        {
            lock (Closed)
            {
                Closed.Add(viewModel);
            }
            return false;
        }
    }
}

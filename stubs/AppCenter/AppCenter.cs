// Stand-in for App Center Analytics and Crashes: once started, every event and error is written
// as one line to standard error; before Start nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static Type[] started = new Type[0];

        public static void Start(string appSecret, params Type[] services)
        {
            started = services;
        }

        internal static void Send(Type service, string line)
        {
            if (started.Contains(service))
            {
                Console.Error.WriteLine(line);
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var data = string.Join(", ", (properties ?? new Dictionary<string, string>()).Select(p => $"{p.Key}={p.Value}"));
            AppCenter.Send(typeof(Analytics), $"[analytics] {name} {{{data}}}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            AppCenter.Send(typeof(Crashes), $"[crash] {exception.GetType().Name}: {exception.Message}");
        }
    }
}

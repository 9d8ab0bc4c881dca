// Stand-in for the phone: loads the app assembly with its libraries in a load context of its own
// (a fresh app process) and starts it on the device loop of stubs/Android.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace DalreZa.Device
{
    public static class Launcher
    {
        /// <summary>
        /// Launches the app with its data in dataDir, printing to output; returns the function
        /// that takes one command and answers false once the device has stopped.
        /// </summary>
        public static Func<string, bool> Launch(string dataDir, TextWriter output)
        {
            var process = new AppProcess(AppContext.BaseDirectory);
            var app = process.LoadFromAssemblyName(new AssemblyName("DalreZa.Droid"));
            var loop = process.LoadFromAssemblyName(new AssemblyName("Android")).GetType("Android.App.DeviceLoop");
            return (Func<string, bool>)loop.GetMethod("Start").Invoke(null, new object[] { app, dataDir, output });
        }

        private class AppProcess : AssemblyLoadContext
        {
            private readonly string directory;

            public AppProcess(string directory)
            {
                this.directory = directory;
            }

            protected override Assembly Load(AssemblyName assemblyName)
            {
                var path = Path.Combine(directory, assemblyName.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}

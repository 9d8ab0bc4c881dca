// Stand-in for Xamarin.Essentials: the device APIs that the app calls, kept in the app's data
// folder that the device sets at launch.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "dalreza");
    }

    public static class VersionTracking
    {
        private const string LaunchesFile = "launches.txt";

        public static bool IsFirstLaunchEver { get; private set; } = true;

        public static string CurrentVersion { get; private set; }

        /// <summary>
        /// Records this launch of the given version in the data folder.
        /// </summary>
        public static void Track(string currentVersion)
        {
            var path = Path.Combine(FileSystem.AppDataDirectory, LaunchesFile);
            IsFirstLaunchEver = !File.Exists(path);
            CurrentVersion = currentVersion;
            File.AppendAllText(path, currentVersion + Environment.NewLine);
        }
    }

    public static class SecureStorage
    {
        public static void RemoveAll()
        {
            File.Delete(Path.Combine(FileSystem.AppDataDirectory, "securestorage.json"));
        }
    }

    public static class PhoneDialer
    {
        /// <summary>
        /// Where the device prints what the phone does.
        /// </summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>
        /// A blank number is refused, as on a phone.
        /// </summary>
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            Output.WriteLine($"[phone] dialling {number}");
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// The device turns the network on or off.
        /// </summary>
        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (NetworkAccess == access)
            {
                return;
            }
            NetworkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }
}

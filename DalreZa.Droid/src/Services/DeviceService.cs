/*
 * Supplies device details for the shared IDeviceService contract from Android system APIs: a
 * vibration pulse, the app's version name, an OS label and a manufacturer/model label. Each value
 * is read when it is asked for, and nothing is cached.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using DalreZa.Contracts.Services;
using System.Threading.Tasks;

namespace DalreZa.Droid.Services
{
    public class DeviceService : IDeviceService
    {
        public Task Vibrate(int milliseconds)
        {
            return Task.Run(() =>
            {
                Vibrator v = (Vibrator)Application.Context.GetSystemService("vibrator");
                // VibrationEffect needs API level 26, so on older versions the task completes
                // without vibrating.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                    v.Vibrate(VibrationEffect.CreateOneShot(milliseconds, 10));
            });
        }

        public string Version
        {
            get
            {
                return Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0).VersionName;
            }
        }

        public string Os
        {
            get
            {
                return "Android " + Build.VERSION.Release;
            }
        }

        public string Device
        {
            get
            {
                // Null parts are skipped. Manufacturer Maker and model M1 give "Maker[M1]", a null
                // model gives "Maker", and both null give an empty string.
                string device = string.Empty;
                if (Build.Manufacturer != null)
                    device += Build.Manufacturer;
                if(Build.Model != null)
                    device += $"[{Build.Model}]";
                return device;
            }
        }
    }
}

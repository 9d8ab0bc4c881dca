/*
 * MvvmCross Android setup that binds the shared service interfaces to this platform's
 * implementations before the core App is created.
 */
using DalreZa.Contracts.Services;
using DalreZa.Core;
using DalreZa.Droid.Services;
using MvvmCross;
using MvvmCross.Platforms.Android.Core;

namespace DalreZa.Droid
{
    /// <summary>
    /// The Android setup: the platform's services for their interfaces, then the app.
    /// </summary>
    public class AndroidInitializer : MvxAndroidSetup<App>
    {
        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();
            // Each singleton is built on its first resolve by IoCConstruct, which injects its
            // constructor arguments, and that one instance is then shared.
            Mvx.IoCProvider.RegisterSingleton<ISettingsService>(() => Mvx.IoCProvider.IoCConstruct<SettingsService>());
            Mvx.IoCProvider.RegisterSingleton<IConnectivityService>(() => Mvx.IoCProvider.IoCConstruct<ConnectivityService>());
            Mvx.IoCProvider.RegisterSingleton<IDeviceService>(() => Mvx.IoCProvider.IoCConstruct<DeviceService>());
        }
    }
}

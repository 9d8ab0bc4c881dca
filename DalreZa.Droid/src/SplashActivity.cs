/*
 * Acts as the app's launcher entry: an MvvmCross splash screen that starts setup through
 * AndroidInitializer and App. After base.OnCreate, it initializes Xamarin.Essentials with this
 * activity. With NoHistory, the splash is not kept on the back stack once the app moves on.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using MvvmCross.Platforms.Android.Views;
using DalreZa.Core;
using DalreZa.Core.Services.Interfaces;
using DalreZa.Droid.Services;
using MvvmCross;
using MvvmCross.Base;
using Microsoft.Identity.Client;
using Xamarin.Essentials;

namespace DalreZa.Droid
{
    [Activity(Theme = "@style/MyTheme.Splash", Icon = "@mipmap/ic_launcher",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        MainLauncher = true, NoHistory = true, Exported = true)]
    public class SplashActivity : MvxSplashScreenActivity<AndroidInitializer, App>
    {
        public SplashActivity()
            : base(0)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Platform.Init(this, bundle);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// The body is empty, so back presses are ignored while the splash is showing.
        /// </summary>
        public override void OnBackPressed()
        {
        }
    }
}

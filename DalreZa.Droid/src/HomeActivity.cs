using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Visibility;
using DalreZa.Contracts.Services;
using DalreZa.Core;
using DalreZa.Core.Helpers;
using DalreZa.Core.Services.Interfaces;
using DalreZa.Core.ViewModels;
using DalreZa.Droid.Services;

namespace DalreZa.Droid
{
    /// <summary>
    /// Exported must be true so the browser can start this activity through the intent filter
    /// below, which matches URIs with scheme dalreza and host login.
    /// </summary>
    [Activity(Label = "dalreza", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MyTheme", Exported = true)]
    [IntentFilter(new[] { Intent.ActionView },
    Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
    DataScheme = "dalreza", DataHost = "login")]
    public class HomeActivity : BaseActivity<HomeViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
               base.OnCreate(bundle);
            // Data is null on a normal launch, so in that case the link handling is skipped.
            string appLinkAction = Intent?.Data?.ToString();
                  if (appLinkAction != null)
                {
                  Guid activationId = Guid.Empty;
                  // IsLoginUrl returns whether the URL is a login link and outputs the activation
                  // id that Prepare receives.
                  if (new ApplicationSupport().IsLoginUrl(appLinkAction, out activationId))
                     {
                       ISettingsService settingsService = Mvx.IoCProvider.Resolve<ISettingsService>();
                       // The stored user is deleted before Prepare and LoadUserDetails run for the
                       // new activation id.
                       settingsService.DeleteCurrentUser();
                       // ViewModel is used here, after base.OnCreate has run.
                       ViewModel.Prepare(activationId);
                       ViewModel.LoadUserDetails();
                       // The link is handled once: OnResume finds it gone.
                       Intent.SetData(null);
                    }
                }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // This runs after OnCreate and each time the activity returns to the foreground. The
            // link data is not cleared here, so a link still held in Intent.Data is handled again
            // on every resume.
            string appLinkAction = Intent?.Data?.ToString();
            if (appLinkAction != null)
            {
                Guid activationId = Guid.Empty;
                if (new ApplicationSupport().IsLoginUrl(appLinkAction, out activationId))
                {
                    ISettingsService settingsService = Mvx.IoCProvider.Resolve<ISettingsService>();
                    settingsService.DeleteCurrentUser();
                    ViewModel.Prepare(activationId);
                    ViewModel.LoadUserDetails();
                }
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            Microsoft.Identity.Client.AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs(requestCode, resultCode, data);
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            SetContentView(Resource.Layout.HomeLayout);

            // The factory runs on the first resolve of IBrowserCookiesService. The registration
            // repeats each time the view model is set.
            Mvx.IoCProvider.RegisterSingleton<IBrowserCookiesService>(() => Mvx.IoCProvider.IoCConstruct<BrowserCookiesService>());

            App.currentActivity = Xamarin.Essentials.Platform.CurrentActivity;


            TextView authenticatingView = FindViewById<TextView>(Resource.Id.authenticating);
            TextView loadingData = FindViewById<TextView>(Resource.Id.loadingData);
            ImageView logoView = FindViewById<ImageView>(Resource.Id.logo);
            TextView activityIndicatorView = FindViewById<TextView>(Resource.Id.activityIndicator);

            startAnimation(logoView);

            var bindingSet = this.CreateBindingSet<HomeActivity, HomeViewModel>();
            bindingSet.Bind(authenticatingView).For(v => v.Text).To(vm => vm.AuthenticatingText);
            bindingSet.Bind(authenticatingView).For(v => v.Visibility).To(vm => vm.AuthenticatingTextVisible).WithConversion(new MvxVisibilityValueConverter(), null);

            // The text comes from the localization entry LoadingText, not from a view model
            // property.
            bindingSet.Bind(loadingData).For(v => v.Text).ToLocalizationId("LoadingText");
            bindingSet.Bind(loadingData).For(v => v.Visibility).To(vm => vm.LoadingTextVisible).WithConversion(new MvxVisibilityValueConverter(), null);
            // OneWay only pushes VersionNumber to the view; the view never writes back.
            bindingSet.Bind(activityIndicatorView).For(v => v.Text).To(vm => vm.VersionNumber).OneWay();

            // The pulsing logo is shown only while ActivityIndicatorVisible is true.
            bindingSet.Bind(logoView).For(v => v.Visibility).To(vm => vm.ActivityIndicatorVisible).WithConversion<MvxVisibilityValueConverter>();

            bindingSet.Apply();
        }

        private void startAnimation(ImageView view)
        {
            AlphaAnimation fadeIn = new AlphaAnimation(0.0f, 1.0f);
            fadeIn.Interpolator = new DecelerateInterpolator();
            fadeIn.StartOffset = 1000; //1 second
            fadeIn.Duration = 1000; //1 second
            fadeIn.RepeatCount = Animation.Infinite;

            AlphaAnimation fadeOut = new AlphaAnimation(1.0f, 0.0f);
            fadeOut.Interpolator = new AccelerateInterpolator();
            fadeOut.StartOffset = 1000; //1 second
            fadeOut.Duration = 1000; //1 second
            fadeOut.RepeatCount = Animation.Infinite;

            // Passing false lets each child keep its own interpolator: decelerate for the fade-in
            // and accelerate for the fade-out.
            AnimationSet animationSetFadeInFadeOut = new AnimationSet(false);
            // Both children have a 1000 ms start offset and a 1000 ms duration, so they run over
            // the same window, not one after the other.
            animationSetFadeInFadeOut.AddAnimation(fadeIn);
            animationSetFadeInFadeOut.AddAnimation(fadeOut);
            animationSetFadeInFadeOut.RepeatCount = Animation.Infinite; //repeats animation indefinitely

            view.Animation = animationSetFadeInFadeOut;
        }
    }
}

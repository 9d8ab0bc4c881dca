/*
 * Shows the dashboard screen and binds its views to DashboardViewModel: the offline images, the
 * check-status button and its text, and the history list and item taps. Activity results go to
 * MSAL so an interactive sign-in started here can complete. Back press closes the app's task when
 * the activity recorded in App.currentActivity is a dashboard.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using MvvmCross;
using MvvmCross.Binding.BindingContext;
using DalreZa.Core;
using DalreZa.Core.ViewModels;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Plugin.Visibility;
using Microsoft.Identity.Client;

namespace DalreZa.Droid
{
    [Activity(MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, Exported = false, Theme = "@style/MyTheme")]
    public class DashboardActivity : BaseActivity<DashboardViewModel>
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            SetContentView(Resource.Layout.DashboardLayout);

            // OnBackPressed reads this shared field, so it has to be set when the view model is
            // set.
            App.currentActivity = Xamarin.Essentials.Platform.CurrentActivity;

            TextView name = FindViewById<TextView>(Resource.Id.name);
            RelativeLayout doCheckStatus = FindViewById<RelativeLayout>(Resource.Id.doCheckStatus);
            TextView doCheckStatusButton = FindViewById<TextView>(Resource.Id.doCheckStatusButton);
            MvxRecyclerView statusesList = FindViewById<MvxRecyclerView>(Resource.Id.statusesList);

            ImageView historyImage = FindViewById<ImageView>(Resource.Id.historyImage);
            ImageView noHistoryView = FindViewById<ImageView>(Resource.Id.noHistoryView);

            var bindingSet = this.CreateBindingSet<DashboardActivity, DashboardViewModel>();

            // MvxVisibilityValueConverter maps the bool to a view visibility: true shows the view,
            // false hides it.
            bindingSet.Bind(historyImage).For(v => v.Visibility).To(vm => vm.IsOffLine).WithConversion<MvxVisibilityValueConverter>();
            bindingSet.Bind(noHistoryView).For(v => v.Visibility).To(vm => vm.IsOffLine).WithConversion(new MvxVisibilityValueConverter(), null);

            // The whole RelativeLayout is bound as the tap target, not just the text inside it.
            bindingSet.Bind(doCheckStatus).For("Click").To(vm => vm.CheckStatusCommand);

            bindingSet.Bind(doCheckStatusButton).For(v => v.Text).To(vm => vm.CheckStatusButtonText);
            bindingSet.Bind(statusesList).For(v => v.ItemsSource).To(vm => vm.History);
            // The tapped history item is passed to ShowInspectionCommand as its parameter.
            bindingSet.Bind(statusesList).For(v => v.ItemClick).To(vm => vm.ShowInspectionCommand);
            // No binding takes effect until Apply runs, so it must come after every Bind call.
            bindingSet.Apply();

        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Hands the result to MSAL so a pending interactive token request can finish.
            AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs(requestCode, resultCode, data);
        }
        public override void OnBackPressed()
        {
            Type currentActivityType = App.currentActivity.GetType();
            if (currentActivityType == typeof(DashboardActivity))
            {
                // FinishAffinity closes this activity and every activity below it in the task, so
                // back leaves the app.
                FinishAffinity();
            }
            else
            {
                base.OnBackPressed();                
            }
        }
    }
}

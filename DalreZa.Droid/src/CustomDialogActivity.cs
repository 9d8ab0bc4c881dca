/*
 * Android view for CustomDialogViewModel: it inflates the dialog layout, binds the texts to the
 * view model's Details and binds both buttons to the commands that close the dialog with an
 * answer.
 */
using Android.App;
using Android.Widget;
using DalreZa.Core.ViewModels;
using MvvmCross.Binding.BindingContext;

namespace DalreZa.Droid
{
    /// <summary>
    /// Exported = false keeps other apps from starting this activity.
    /// </summary>
    [Activity(Theme = "@style/MyTheme", Exported = false)]
    public class CustomDialogActivity : BaseActivity<CustomDialogViewModel>
    {
        /// <summary>
        /// MvvmCross calls this once the view model is attached, so Prepare has already set Details
        /// when the bindings read it.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            SetContentView(Resource.Layout.activity_custom_dialog);

            var set = this.CreateBindingSet<CustomDialogActivity, CustomDialogViewModel>();
            set.Bind(FindViewById<TextView>(Resource.Id.custom_dialog_title)).To(vm => vm.Details.Title);
            set.Bind(FindViewById<TextView>(Resource.Id.custom_dialog_text)).To(vm => vm.Details.Text);
            set.Bind(FindViewById<TextView>(Resource.Id.custom_dialog_ok)).To(vm => vm.Details.OkButtonText);
            set.Bind(FindViewById<TextView>(Resource.Id.custom_dialog_ok)).For("Click").To(vm => vm.OkCommand);
            set.Bind(FindViewById<TextView>(Resource.Id.custom_dialog_cancel)).To(vm => vm.Details.CancelButtonText);
            set.Bind(FindViewById<TextView>(Resource.Id.custom_dialog_cancel)).For("Click").To(vm => vm.CancelCommand);
            // None of the bindings take effect until Apply.
            set.Apply();
        }

        /// <summary>
        /// Back answers the dialog as its cancel button does.
        /// </summary>
        public override void OnBackPressed()
        {
            // base.OnBackPressed is not called, so the activity closes only when the view model's
            // Close reaches it.
            ViewModel.CancelCommand.Execute();
        }
    }
}

/*
 * Base MvvmCross activity that forwards Android permission results to Xamarin.Essentials and shows
 * view-model information requests as OK alerts. Assigning InteractionInfo moves the Requested
 * subscription from the old interaction to the new one, and each request is shown as a dialog on
 * the UI thread.
 */
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

using MvvmCross.Platforms.Android.Views;

using Xamarin.Essentials;

using DalreZa.Contracts.Interactions;
using MvvmCross.ViewModels;
using DalreZa.Droid.Services;

namespace DalreZa.Droid
{
    public class BaseActivity<T> : MvxActivity<T> where T : class, IMvxViewModel
    {
        private IMvxInteraction<InformationQuestion> _interactionInfo;

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Xamarin.Essentials needs these results forwarded to finish its own permission
            // requests.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


        public IMvxInteraction<InformationQuestion> InteractionInfo
        {
            get => _interactionInfo;
            set
            {
                // Detaching the old interaction stops it from raising alerts after it is replaced;
                // assigning null only detaches.
                if (_interactionInfo != null) _interactionInfo.Requested -= OnInfoInteractionRequested;

                _interactionInfo = value;
                if (_interactionInfo != null) _interactionInfo.Requested += OnInfoInteractionRequested;
            }
        }

        protected virtual void OnInfoInteractionRequested(object sender, MvvmCross.Base.MvxValueEventArgs<InformationQuestion> eventArgs)
        {
            // Dialogs must be shown on the UI thread, whichever thread raised the request.
            RunOnUiThread(() =>
            {
                var q = eventArgs.Value;
                // The activity is the dialog's context, and the question's callback is passed
                // through for the OK button.
                AndroidDialogService.PresentOKAlert(q.Title, q.Question, q.ConfirmText, this, q.ClickCallback);
            });
        }
    }
}

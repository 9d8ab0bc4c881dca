/*
 * Builds and shows modal Android alert dialogs for an activity and reports the user's choice
 * through callbacks. Each static method sets up an AlertDialog.Builder, creates the dialog and
 * makes it non-cancelable, so the back key and taps outside it do not close it and only its
 * buttons or items can. It then shows the dialog, colors its buttons with the colorDarkSecondary
 * resource, and returns it so the caller can dismiss it later.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalreZa.Droid.Services
{
    public class AndroidDialogService
    {
        /// <summary>
        /// Shows a dialog with two buttons. The action receives true for the positive button and
        /// false for the negative one. Both buttons are always set, so the GetButton lookups below
        /// need no null checks.
        /// </summary>
        public static AlertDialog PresentOKCancelAlert(string title, string description, string okText, string canceltext, Activity activity, Action<bool> action)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(activity);
            alert.SetMessage(description);
            alert.SetTitle(title);
            alert.SetPositiveButton(okText, (s, e) =>
            {
                action.Invoke(true);
            });

            alert.SetNegativeButton(canceltext, (s, e) =>
            {
                action.Invoke(false);
            });
            AlertDialog dialog = alert.Create();
            dialog.SetCancelable(false);
            dialog.SetCanceledOnTouchOutside(false);
            // Buttons exist only after the dialog is shown, so the coloring has to come after
            // Show.
            dialog.Show();
            Color color = new Color(ContextCompat.GetColor(activity.BaseContext, Resource.Color.colorDarkSecondary));
            dialog.GetButton((int)DialogButtonType.Positive).SetTextColor(color);
            dialog.GetButton((int)DialogButtonType.Negative).SetTextColor(color);
            return dialog;
        }

        /// <summary>
        /// Shows the values of the options as a single-choice list, with text as the dialog title.
        /// Tapping an item passes its whole key/value pair to the callback and closes the dialog.
        /// Cancel closes the dialog without calling the callback.
        /// </summary>
        public static AlertDialog PresentActionSheetInputAlert(string title, string text, Activity activity, IList<KeyValuePair<string, string>> options, Action<KeyValuePair<string, string>> callback)
        {
            // Declared before the click handler so the lambda can capture it and dismiss the dialog
            // once it is assigned below.
            AlertDialog alert = null;
            AlertDialog.Builder builder = new AlertDialog.Builder(activity);
            builder.SetTitle(text);

            builder.SetNegativeButton("Cancel", (s, e) =>
            {
            });

            // The -1 leaves no item preselected. e.Which is an index into the array built from
            // options in the same order, so it maps back to the matching pair. With options (a,
            // Apple) and (b, Banana), tapping Banana gives Which 1, and the callback receives (b,
            // Banana).
            builder.SetSingleChoiceItems(options.Select(e => e.Value).ToArray(), -1, (o, e) =>
            {
                callback?.Invoke(options[e.Which]);
                alert.Dismiss();
            });
           
            alert = builder.Create();
            alert.SetCancelable(false);
            alert.SetCanceledOnTouchOutside(false);
            alert.Show();
            Color color = new Color(ContextCompat.GetColor(activity.BaseContext, Resource.Color.colorDarkSecondary));
            // Only a negative button is defined, so the positive and neutral lookups return null
            // and the null-conditional calls skip them.
            alert.GetButton((int)DialogButtonType.Positive)?.SetTextColor(color);
            alert.GetButton((int)DialogButtonType.Negative)?.SetTextColor(color);
            alert.GetButton((int)DialogButtonType.Neutral)?.SetTextColor(color);
            return alert;
        }

        /// <summary>
        /// Shows a dialog with a single button. The callback may be null and runs when that button
        /// is tapped.
        /// </summary>
        public static AlertDialog PresentOKAlert(string title, string description, string okText, Activity activity, Action callback)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(activity);
            alert.SetMessage(description);
            alert.SetTitle(title);
            alert.SetPositiveButton(okText, (s, e) =>
            {
                callback?.Invoke();
            });
           
            AlertDialog dialog = alert.Create();
            dialog.SetCancelable(false);
            dialog.SetCanceledOnTouchOutside(false);
            dialog.Show();
            Color color = new Color(ContextCompat.GetColor(activity.BaseContext, Resource.Color.colorDarkSecondary));
            dialog.GetButton((int)DialogButtonType.Positive)?.SetTextColor(color);
            // No negative button is set, so this lookup yields null and the ?. skips it.
            dialog.GetButton((int)DialogButtonType.Negative)?.SetTextColor(color);
            return dialog;
        }
    }
}

/*
 * Android dialog that fills the four texts of the dialog_oi layout and turns each button press
 * into one call of the callback.
 */
using System;
using Android.App;
using Android.Widget;

namespace DalreZa.Droid.Utils
{
    /// <summary>
    /// A question with yes and no; the callback gets the answer.
    /// </summary>
    public class OIDialog : Dialog
    {
        public OIDialog(Activity activity, string title, string text, string yes, string no, Action<bool> callback) : base(activity)
        {
            SetContentView(Resource.Layout.dialog_oi);
            FindViewById<TextView>(Resource.Id.text_view_oi_title).Text = title;
            FindViewById<TextView>(Resource.Id.text_view_oi_text).Text = text;
            var yesButton = FindViewById<TextView>(Resource.Id.text_view_oi_yes);
            var noButton = FindViewById<TextView>(Resource.Id.text_view_oi_no);
            yesButton.Text = yes;
            noButton.Text = no;
            // Each button dismisses the dialog first and then calls the callback once; cancelling
            // with back, which a Dialog allows by default, calls neither.
            yesButton.Click += (s, e) =>
            {
                Dismiss();
                callback(true);
            };
            noButton.Click += (s, e) =>
            {
                Dismiss();
                callback(false);
            };
        }
    }
}

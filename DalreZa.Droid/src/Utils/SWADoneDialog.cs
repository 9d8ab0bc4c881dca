using System;
using Android.App;
using Android.Widget;
using DalreZa.Lang.Localization;

namespace DalreZa.Droid.Utils
{
    /// <summary>
    /// The thank-you dialog after a new inspection is saved; with a hazard it tells to stop work.
    /// </summary>
    public class SWADoneDialog : Dialog
    {
        public SWADoneDialog(Activity activity, bool hasHazard, Action onOk) : base(activity)
        {
            SetContentView(Resource.Layout.dialog_done);
            SetCancelable(false);
            FindViewById<TextView>(Resource.Id.text_view_done_text).Text = hasHazard ? AppResources.STOP_WORK_NOW : AppResources.THANK_YOU;
            FindViewById<TextView>(Resource.Id.text_view_done_ok).Click += (s, e) =>
            {
                Dismiss();
                onOk();
            };
        }
    }
}

/*
 * Shows an inspection checklist through MvvmCross bindings and puts a chain of modal dialogs over
 * it. OnViewModelSet inflates the layout, binds the views to the view model and installs a
 * SWARecyclerAdapter. The adapter's callbacks send status changes to CheckItemStatusChanged and
 * stop requests to StopDialog. Marking an item Red opens a confirmation dialog: confirming keeps
 * Red, while going back restores the old status. The stop and contacts dialogs replace each other
 * through the shared dialog fields. View model interactions arrive through bindable properties
 * whose setters move the event subscription to each new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.RecyclerView.Widget;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using static Android.Views.View;
using DalreZa.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using DalreZa.Contracts.Models;
using DalreZa.Core.Models;
using Android.Graphics;
using DalreZa.Droid.Utils;
using DalreZa.Contracts;
using static DalreZa.Core.ViewModels.InspectionViewModel;
using Android.Provider;
using MvvmCross.Base;
using DalreZa.Contracts.Interactions;
using MvvmCross.ViewModels;
using DalreZa.Droid.Services;
using MvvmCross.Plugin.Visibility;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX;

namespace DalreZa.Droid
{
    /// <summary>
    /// Locked to portrait and not exported, so other apps cannot start it, and it is not a launcher
    /// entry.
    /// </summary>
    [Activity(Label = "dalreza", MainLauncher = false, Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = false)]
    public class InspectionActivity : BaseActivity<InspectionViewModel>

    {
        /// <summary>
        /// Created in OnViewModelSet; Confirm and DismissConfirm use it to redraw an item's row
        /// after its status is settled.
        /// </summary>
        private SWARecyclerAdapter adapter;
        /// <summary>
        /// Holds the recycler view so there is a view to fire haptic feedback on after a status
        /// change.
        /// </summary>
        private View _view;
        private IMvxInteraction<CheckListSelection> _checkListInteraction;
        public IMvxInteraction<CheckListSelection> CheckListInteraction
        {
            get => _checkListInteraction;
            // The old interaction is unsubscribed before the new one is subscribed, so rebinding
            // never leaves two handlers attached. The new value is dereferenced at once, so the
            // binding must supply a non-null interaction.
            set
            {
                if (_checkListInteraction != null)
                    _checkListInteraction.Requested -= OnCheckListInteractionRequested;
                _checkListInteraction = value;
                _checkListInteraction.Requested += OnCheckListInteractionRequested;
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // Must come before every FindViewById call below, since those look views up in this
            // inflated layout.
            SetContentView(Resource.Layout.activity_inspection);

            var text_view_check_list_header = FindViewById<TextView>(Resource.Id.text_view_check_list_header);
            var text_view_check_list_prompt = FindViewById<TextView>(Resource.Id.text_view_check_list_prompt);

            var image_view_emergency_button = FindViewById<ImageView>(Resource.Id.image_view_emergency_button);

            var text_view_check_date_time = FindViewById<TextView>(Resource.Id.text_view_check_date_time);
            var text_view_check_location = FindViewById<TextView>(Resource.Id.text_view_check_location);

            var progress_bar_loading = FindViewById<ProgressBar>(Resource.Id.progress_bar_loading);

            var swipe_refresh_layout_HomeFragment = FindViewById<MvxSwipeRefreshLayout>(Resource.Id.swipe_refresh_layout_HomeFragment);
            // User swipe gestures are turned off, but Refreshing is still bound to
            // ActivityIndicatorVisible below, so the layout only acts as a loading spinner.
            swipe_refresh_layout_HomeFragment.Enabled = false;

            var recycler_view_check_items = FindViewById<MvxRecyclerView>(Resource.Id.recycler_view_check_items);
            _view = recycler_view_check_items;

            var text_view_stop_button = FindViewById<TextView>(Resource.Id.text_view_stop_button);
            var image_view_swa_card = FindViewById<ImageView>(Resource.Id.image_view_swa_card);
            var layout_swipe_to_stop = FindViewById<ImageView>(Resource.Id.layout_swipe_to_stop);

            var set = this.CreateBindingSet<InspectionActivity, InspectionViewModel>();

            set.Bind(text_view_check_date_time).To(vm => vm.DateText);
            set.Bind(text_view_check_location).To(vm => vm.LocationText);
            set.Bind(text_view_check_list_header).To(vm => vm.InspectionText);

            // MvxVisibilityValueConverter maps the view model's flag to an Android visibility
            // value, showing the progress bar only while loading.
            set.Bind(progress_bar_loading).For(v => v.Visibility).To(vm => vm.ActivityIndicatorVisible).WithConversion(new MvxVisibilityValueConverter());

            set.Bind(swipe_refresh_layout_HomeFragment).For(v => v.Refreshing).To(vm => vm.ActivityIndicatorVisible);

            set.Bind(recycler_view_check_items).For(v => v.ItemsSource).To(vm => vm.CheckItems);
            // OneWay pushes the view model's interaction objects into these properties, and their
            // setters then attach the handlers. InteractionInfo is inherited, since it is not
            // declared here.
            set.Bind(this).For(v => v.CheckListInteraction).To(vm => vm.CheckListInteraction).OneWay();
            set.Bind(this).For(v => v.InteractionInfo).To(vm => vm.InfoInteraction).OneWay();

            // The prompt text and the emergency button both run the same CheckListShowCommand.
            set.Bind(text_view_check_list_prompt).For("Click").To(vm => vm.CheckListShowCommand);
            set.Bind(image_view_emergency_button).For("Click").To(vm => vm.CheckListShowCommand);

            set.Bind(text_view_stop_button).For("Click").To(vm => vm.ManualBackCommand);
            // The card image and the swipe-to-stop view share one visibility flag, so they appear
            // and hide together.
            set.Bind(image_view_swa_card).For(v => v.Visibility).To(vm => vm.SWACardVisible).WithConversion(new MvxVisibilityValueConverter());
            set.Bind(layout_swipe_to_stop).For(v => v.Visibility).To(vm => vm.SWACardVisible).WithConversion(new MvxVisibilityValueConverter());

            set.Apply();
            // Tapping the swipe-to-stop view opens the stop dialog directly, outside the binding
            // set.
            layout_swipe_to_stop.Click += (s,e) =>
            {
                StopDialog();
            };

            // The two-argument callback receives the changed item and its status before the
            // change. The no-argument callback is the adapter's way to request the stop dialog.
            adapter = new SWARecyclerAdapter(BindingContext, ApplicationContext, (i,s) => CheckItemStatusChanged(i,s), () => StopDialog());

            recycler_view_check_items.Adapter = adapter;

            // In edit mode the progress bar area and the list are both painted orange;
            // ContextCompat.GetColor resolves the color resource to an ARGB int for the Color
            // struct.
            if (ViewModel.IsEditMode)
            {
                var layout = FindViewById<RelativeLayout>(Resource.Id.layout_progress_bar);
                Color color = new Color(AndroidX.Core.Content.ContextCompat.GetColor(BaseContext, Resource.Color.orange));
                layout.SetBackgroundColor(color);
                recycler_view_check_items.SetBackgroundColor(color);
            }
        }

        /// <summary>
        /// The payload is cast to IList&lt;CheckListItem&gt;, so any other type throws
        /// InvalidCastException. hasHazard is true when at least one item is Red, and false for an
        /// empty list. The dialog is built inside RunOnUiThread because the interaction may be
        /// raised off the UI thread.
        /// </summary>
        protected override void OnInfoInteractionRequested(object sender, MvxValueEventArgs<InformationQuestion> eventArgs)
        {
            var questions = (IList<CheckListItem>)eventArgs.Value.Object;
            bool hasHazard = questions.Any(x => x.Status == CheckItemStatus.Red);
            RunOnUiThread(() =>
            {
                SWADoneDialog dialog = new SWADoneDialog(this, hasHazard, () =>
                {
                    // ClickCallback is null-checked, so a request without a callback still shows
                    // the dialog.
                    eventArgs.Value.ClickCallback?.Invoke();
                });
                dialog.Show();
            });
        }


        /// <summary>
        /// base.OnBackPressed is not called, so the system does not finish the activity;
        /// ManualBackCommand alone decides what back does.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.ManualBackCommand.Execute();
        }

        /// <summary>
        /// Shows the question's options as an action sheet and passes the chosen value straight to
        /// the view model's SelectionCallback.
        /// </summary>
        private void OnCheckListInteractionRequested(object sender, MvxValueEventArgs<CheckListSelection> eventArgs)
        {
            var question = eventArgs.Value;

            AndroidDialogService.PresentActionSheetInputAlert(question.Title, question.Question, this, question.Questions, x =>
            {
                question.SelectionCallback(x);
            });
        }

        /// <summary>
        /// A Red choice waits for confirmation, so the card is not updated yet. Any other status
        /// refreshes the card at once. Feedback fires only on a real change: choosing the same
        /// non-Red status again updates the card but neither buzzes nor vibrates.
        /// </summary>
        private void CheckItemStatusChanged(CheckListItem item, CheckItemStatus oldStatus)
        {
            if(item.Status == CheckItemStatus.Red)
            {
                ConfirmDialog(item, oldStatus);
            }
            else
            {
                ViewModel.updateSWACard();

                if (item.Status != oldStatus)
                {
                    _view.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);
                    ViewModel.deviceService.Vibrate(100);
                }
            }
        }

        /// <summary>
        /// Each field holds the dialog of that kind created most recently, and stays null until the
        /// first one is shown. isShowing is true while a confirmation dialog is pending.
        /// </summary>
        Dialog dialogConfirm, dialogStop, dialogContacts;
        bool isShowing;

        private void ConfirmDialog(CheckListItem item, CheckItemStatus oldStatus)
        {
            // While a confirmation is pending, later Red changes get no dialog until Confirm,
            // DismissConfirm or StopDialog clears the flag.
            if (!isShowing)
            {
                dialogConfirm = new Dialog(this);
                dialogConfirm.SetContentView(Resource.Layout.dialog_confirm);

                ConfigureDialog(dialogConfirm);

                // These lines must come after ConfigureDialog, which sets full-screen height.
                // Wrap-content height and bottom gravity then turn the dialog into a bottom sheet.
                dialogConfirm.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

                dialogConfirm.Window.SetGravity(GravityFlags.Bottom);

                var back = dialogConfirm.FindViewById<TextView>(Resource.Id.left_column);
                // The lambdas capture this item and its old status, so each button acts on the
                // change that opened the dialog.
                back.Click += (s, e) => { DismissConfirm(item, oldStatus); };

                var confirm = dialogConfirm.FindViewById<TextView>(Resource.Id.right_column);
                confirm.Click += (s, e) => { Confirm(item); };

                var header = dialogConfirm.FindViewById<TextView>(Resource.Id.label_dialog_confirm_header);
                var sub_header = dialogConfirm.FindViewById<TextView>(Resource.Id.label_dialog_confirm_sub_header);
                var paragraphOne = dialogConfirm.FindViewById<TextView>(Resource.Id.label_dialog_confirm_paragraph_one);
                var paragraphTwo = dialogConfirm.FindViewById<TextView>(Resource.Id.label_dialog_confirm_paragraph_two);

                back.Text = DalreZa.Lang.Localization.AppResources.BACK;
                confirm.Text = DalreZa.Lang.Localization.AppResources.CONFIRM;
                header.Text = DalreZa.Lang.Localization.AppResources.CONFIRM_HEADER;
                sub_header.Text = DalreZa.Lang.Localization.AppResources.DANGEROUS_SITUATION;
                paragraphOne.Text = DalreZa.Lang.Localization.AppResources.PENALISED_TEXT;
                paragraphTwo.Text = DalreZa.Lang.Localization.AppResources.COMPLETION_TEXT;
                isShowing = true;
                dialogConfirm.Show();
            }
        }

        /// <summary>
        /// Any contacts dialog is dismissed first, so only one dialog of the pair is visible. A
        /// fresh stop dialog is built on every call rather than reused.
        /// </summary>
        private void StopDialog()
        {
            if (dialogContacts != null)
                dialogContacts.Dismiss();

            dialogStop = new Dialog(this);
            dialogStop.SetContentView(Resource.Layout.dialog_stop);

            ConfigureDialog(dialogStop);

            var close = dialogStop.FindViewById<ImageView>(Resource.Id.image_view_exit_stop_dialog);
            var contactButton = dialogStop.FindViewById<TextView>(Resource.Id.text_view_cant_stop);
            var header = dialogStop.FindViewById<TextView>(Resource.Id.label_dialog_confirm_header);
            var paragraph1 = dialogStop.FindViewById<TextView>(Resource.Id.label_dialog_confirm_paragraph_one);
            var paragraph2 = dialogStop.FindViewById<TextView>(Resource.Id.label_dialog_confirm_paragraph_two);
            var paragraph3 = dialogStop.FindViewById<TextView>(Resource.Id.label_dialog_confirm_paragraph_three);

            contactButton.Click += (s, e) => { ContactsDialog(); };
            // The shared Close handler dismisses both the stop and contacts dialogs, whichever
            // exists.
            close.Click += Close;

            header.Text = DalreZa.Lang.Localization.AppResources.STOP_UNSAFE_WORK;
            paragraph1.Text = DalreZa.Lang.Localization.AppResources.PELSARA_AUTHORIZATION_CARD;
            paragraph2.Text = DalreZa.Lang.Localization.AppResources.DO_NOT_PROCEED;
            paragraph3.Text = DalreZa.Lang.Localization.AppResources.CONTACT_SUPERVISOR;
            contactButton.Text = DalreZa.Lang.Localization.AppResources.VIEW_CONTACT;
            // Also clears the confirmation flag, so a Red change made after this point prompts
            // again.
            isShowing = false;
            dialogStop.Show();
        }

        /// <summary>
        /// Mirrors StopDialog: it dismisses the stop dialog and builds a fresh contacts dialog,
        /// whose done button leads back to the stop dialog.
        /// </summary>
        private void ContactsDialog()
        {
            if (dialogStop != null)
                dialogStop.Dismiss();

            dialogContacts = new Dialog(this);
            dialogContacts.SetContentView(Resource.Layout.dialog_contacts);

            ConfigureDialog(dialogContacts);

            var done = dialogContacts.FindViewById<TextView>(Resource.Id.text_view_done);
            done.Click += (s, e) => { StopDialog(); };

            var close = dialogContacts.FindViewById<ImageView>(Resource.Id.image_view_dialog_close_dialog);
            close.Click += Close;

            var header = dialogContacts.FindViewById<TextView>(Resource.Id.label_dialog_confirm_header);
            var paragraph = dialogContacts.FindViewById<TextView>(Resource.Id.label_dialog_confirm_paragraph_one);
            var supervisorTitle = dialogContacts.FindViewById<TextView>(Resource.Id.text_view_supervisor_title);
            var vpTitle = dialogContacts.FindViewById<TextView>(Resource.Id.text_view_vp_title);
            var hotLineTitle = dialogContacts.FindViewById<TextView>(Resource.Id.text_view_hotline_title);
            var supervisor = dialogContacts.FindViewById<TextView>(Resource.Id.text_view_supervisor_name);
            var vp = dialogContacts.FindViewById<TextView>(Resource.Id.text_view_vp_name);
            var hotLine = dialogContacts.FindViewById<TextView>(Resource.Id.text_view_phone_name);
            var supervisorPhone = dialogContacts.FindViewById<TextView>(Resource.Id.text_view_supervisor_number);
            var vpPhone = dialogContacts.FindViewById<TextView>(Resource.Id.text_view_vp_number);
            var hotLinePhone = dialogContacts.FindViewById<TextView>(Resource.Id.text_view_phone_number);

            var supervisorCall = dialogContacts.FindViewById<ImageView>(Resource.Id.image_view_supervisor_call);
            var vpCall = dialogContacts.FindViewById<ImageView>(Resource.Id.image_view_vp_call);
            var hotLineCall = dialogContacts.FindViewById<ImageView>(Resource.Id.image_view_phone_call);

            // A new binding set is made on each opening, because these views belong to the newly
            // inflated dialog and not to the activity layout.
            var set = this.CreateBindingSet<InspectionActivity, InspectionViewModel>();
            set.Bind(supervisor).To(vm => vm.SupervisorText);
            set.Bind(vp).To(vm => vm.GlobalVPText);
            set.Bind(hotLine).To(vm => vm.OiHotLineText);

            set.Bind(supervisorPhone).To(vm => vm.SupervisorPhoneNo);
            set.Bind(vpPhone).To(vm => vm.GlobalVPPhoneNo);
            set.Bind(hotLinePhone).To(vm => vm.OiHotLinePhoneNo);

            // Rebinding on every opening is harmless, because the property setter unsubscribes the
            // previous interaction first.
            set.Bind(this).For(v => v.PhoneNotFoundInteraction).To(vm => vm.PhoneNotFoundInteraction).OneWay();
            // Each call icon runs the same CallCommand, and the CallType parameter tells the view
            // model which contact to dial.
            set.Bind(supervisorCall).For("Click").To(vm => vm.CallCommand).CommandParameter(CallType.SuperVisor);
            set.Bind(vpCall).For("Click").To(vm => vm.CallCommand).CommandParameter(CallType.GlobalVp);
            set.Bind(hotLineCall).For("Click").To(vm => vm.CallCommand).CommandParameter(CallType.OiHotline);

            set.Apply();

            header.Text = DalreZa.Lang.Localization.AppResources.CONTACTS;
            paragraph.Text = DalreZa.Lang.Localization.AppResources.DISCUSS_SOLUTIONS;
            supervisorTitle.Text = DalreZa.Lang.Localization.AppResources.COMPANY_CONTACT;
            hotLineTitle.Text = DalreZa.Lang.Localization.AppResources.SUPERVISOR;
            vpTitle.Text = DalreZa.Lang.Localization.AppResources.VICE_PRESIDENT_OPERATIONAL_INTEGRITY;
            hotLine.Text = DalreZa.Lang.Localization.AppResources.HOTLINE_TEXT;
            done.Text = DalreZa.Lang.Localization.AppResources.VIEW_FRONT;

            dialogContacts.Show();
        }

        /// <summary>
        /// Makes the dialog full-screen with a transparent window, so only the layout's own drawing
        /// shows. The window resizes when the keyboard appears, and outside taps do not dismiss it.
        /// </summary>
        private void ConfigureDialog(Dialog dialog)
        {
            dialog.Window.SetSoftInputMode(SoftInput.AdjustResize);
            dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            dialog.Window.SetBackgroundDrawableResource(Android.Resource.Color.Transparent);
            dialog.SetCanceledOnTouchOutside(false);
        }

        /// <summary>
        /// Keeps the Red status, redraws the row, refreshes the card and gives feedback before
        /// closing the sheet. The count check shows the stop dialog only for the first Red item:
        /// one Red item gives a count of 1 and opens it, while a second confirmed Red gives 2 and
        /// does not.
        /// </summary>
        private void Confirm(CheckListItem item)
        {
            adapter.SetViewStatus(item);
            ViewModel.updateSWACard();
            _view.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);
            ViewModel.deviceService.Vibrate(100);
            dialogConfirm.Dismiss();
            isShowing = false;

            if (ViewModel.CheckItems.Count(x => x.Status == CheckItemStatus.Red) <= 1)
            {
                StopDialog();
            }
        }

        /// <summary>
        /// Puts the pre-change status back on the item and redraws the row. The card needs no
        /// update, because it was never updated for the Red change.
        /// </summary>
        private void DismissConfirm(CheckListItem item, CheckItemStatus oldStatus)
        {
            item.Status = oldStatus;
            adapter.SetViewStatus(item);
            dialogConfirm.Dismiss();
            isShowing = false;
        }

        /// <summary>
        /// Either dialog may never have been created, so both are null-checked before Dismiss.
        /// </summary>
        private void Close(object sender, EventArgs e)
        {
            if (dialogStop != null)
                dialogStop.Dismiss();

            if (dialogContacts != null)
                dialogContacts.Dismiss();
        }

        private IMvxInteraction<InformationQuestion> _phoneinteraction;
        /// <summary>
        /// Uses the same swap-subscription pattern as CheckListInteraction, and is set from the
        /// binding made in ContactsDialog.
        /// </summary>
        public IMvxInteraction<InformationQuestion> PhoneNotFoundInteraction
        {
            get => _phoneinteraction;
            set
            {
                if (_phoneinteraction != null)
                    _phoneinteraction.Requested -= OnPhoneInteractionRequested;
                _phoneinteraction = value;
                _phoneinteraction.Requested += OnPhoneInteractionRequested;
            }
        }

        /// <summary>
        /// Asks on the UI thread, using translated texts, whether to open the phonebook. Choosing
        /// Yes launches the system contact picker with ACTION_PICK. Because StartActivity is used,
        /// the picked contact is not delivered back to this activity.
        /// </summary>
        protected virtual void OnPhoneInteractionRequested(object sender, MvxValueEventArgs<InformationQuestion> eventArgs)
        {
            RunOnUiThread(() =>
            {
                var q = eventArgs.Value;

                OIDialog dialog = new OIDialog(this, q.Question, ViewModel.GetTranslation("InspectionViewModel", "OpenPhonebookText"), ViewModel.GetTranslation("General", "Yes"), ViewModel.GetTranslation("General", "No"), (x) =>
                {
                    if(x)
                    {
                        Intent i = new Intent(Intent.ActionPick, ContactsContract.Contacts.ContentUri);
                        StartActivity(i);
                    }
                });
                dialog.Show();
            });
        }
    }
}

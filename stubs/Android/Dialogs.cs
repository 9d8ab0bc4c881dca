// Stand-in for Android: dialogs and alert dialogs, shown over their activity by the device.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog
    {
        private View content;

        public Dialog(Context context)
        {
            Owner = context as Activity ?? DeviceLoop.TopActivity;
        }

        internal Activity Owner { get; }

        internal bool Cancelable { get; private set; } = true;

        internal View Content => content;

        public Window Window { get; } = new Window();

        public void SetContentView(int layoutResId)
        {
            content = LayoutInflater.From(Owner).Inflate(layoutResId, null, false);
        }

        public T FindViewById<T>(int id) where T : View => content?.Find(id) as T;

        public void SetCancelable(bool flag) => Cancelable = flag;

        /// <summary>
        /// Does nothing here, while Android makes a touch outside the dialog cancel it when this is
        /// true.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public void Show() => DeviceLoop.RunOnUiThread(() =>
        {
            Owner.Dialogs.Remove(this);
            Owner.Dialogs.Add(this);
        });

        public void Dismiss() => DeviceLoop.RunOnUiThread(() => Owner.Dialogs.Remove(this));
    }

    public class AlertDialog : Dialog
    {
        private AlertDialog(Context context) : base(context)
        {
        }

        internal string Title { get; private set; }

        internal string Message { get; private set; }

        internal string[] Items { get; private set; }

        internal EventHandler<DialogClickEventArgs> ItemClick { get; private set; }

        internal Dictionary<DialogButtonType, (Button Button, EventHandler<DialogClickEventArgs> Handler)> Buttons { get; } = new Dictionary<DialogButtonType, (Button, EventHandler<DialogClickEventArgs>)>();

        public Button GetButton(int whichButton) => Buttons.TryGetValue((DialogButtonType)whichButton, out var button) ? button.Button : null;

        internal void ClickButton(DialogButtonType which)
        {
            var (_, handler) = Buttons[which];
            Dismiss();
            handler?.Invoke(this, new DialogClickEventArgs((int)which));
        }

        internal void ChooseItem(int index) => ItemClick?.Invoke(this, new DialogClickEventArgs(index));

        public class Builder
        {
            private readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Positive, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Negative, text, handler);

            private Builder SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons[which] = (new Button { Text = text }, handler);
                return this;
            }

            /// <summary>
            /// checkedItem is ignored, so no item starts checked, unlike Android, which marks that
            /// item as chosen.
            /// </summary>
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Items = items;
                dialog.ItemClick = handler;
                return this;
            }

            /// <summary>
            /// Returns the one dialog the builder holds on every call, where Android builds a new
            /// dialog each time.
            /// </summary>
            public AlertDialog Create() => dialog;
        }
    }
}

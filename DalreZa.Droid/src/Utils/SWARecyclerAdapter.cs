/*
 * Each row is inflated from item_check, and its view is remembered per item so that its answer can
 * be redrawn later. Both buttons go through Answer, which sets the item's Status, redraws the row
 * and then calls statusChanged with the status it had before. SetViewStatus is public, so the host
 * can redraw a row after it changes an item itself.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using DalreZa.Contracts.Models;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace DalreZa.Droid.Utils
{
    /// <summary>
    /// A row per checklist item with its name, its answer and a green and a red button. A tap sets
    /// the answer and reports the old one; a red tap on a row that is already red asks for the
    /// stop dialog.
    /// </summary>
    public class SWARecyclerAdapter : MvxRecyclerAdapter
    {
        private readonly Context context;
        /// <summary>
        /// Gets the item after its Status has been set, together with the previous status; for
        /// example, a first Green tap passes the item (now Green) and None.
        /// </summary>
        private readonly Action<CheckListItem, CheckItemStatus> statusChanged;
        private readonly Action stopDialog;
        /// <summary>
        /// Filled in OnBindViewHolder; until an item has been bound, SetViewStatus finds no row for
        /// it and does nothing.
        /// </summary>
        private readonly Dictionary<CheckListItem, View> rows = new Dictionary<CheckListItem, View>();

        public SWARecyclerAdapter(IMvxAndroidBindingContext bindingContext, Context context, Action<CheckListItem, CheckItemStatus> statusChanged, Action stopDialog)
            : base(bindingContext)
        {
            this.context = context;
            this.statusChanged = statusChanged;
            this.stopDialog = stopDialog;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView adds the row to the parent itself; with
            // true, Inflate would return the parent instead of the row.
            return new CheckItemViewHolder(LayoutInflater.From(context).Inflate(Resource.Layout.item_check, parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The cast assumes that every entry in the bound items source is a CheckListItem.
            var item = (CheckListItem)GetItem(position);
            rows[item] = holder.ItemView;
            holder.ItemView.FindViewById<TextView>(Resource.Id.check_item_name).Text = item.Name;
            holder.ItemView.FindViewById<Button>(Resource.Id.button_green).Click += (s, e) => Answer(item, CheckItemStatus.Green);
            holder.ItemView.FindViewById<Button>(Resource.Id.button_red).Click += (s, e) => Answer(item, CheckItemStatus.Red);
            // Shows the stored answer as soon as the row is bound, so a row that is shown again
            // keeps its earlier answer.
            SetViewStatus(item);
        }

        private void Answer(CheckListItem item, CheckItemStatus status)
        {
            // A second red tap changes nothing and does not call statusChanged; it only asks for
            // the stop dialog.
            if (status == CheckItemStatus.Red && item.Status == CheckItemStatus.Red)
            {
                stopDialog();
                return;
            }
            // Read before it is overwritten; a Green tap on a row that is already Green still
            // calls statusChanged, with Green as the old status.
            var oldStatus = item.Status;
            item.Status = status;
            SetViewStatus(item);
            statusChanged(item, oldStatus);
        }

        /// <summary>
        /// Redraws the row of the item with its current answer.
        /// </summary>
        public void SetViewStatus(CheckListItem item)
        {
            if (rows.TryGetValue(item, out var row))
            {
                // None shows "-", and any other answer shows its enum name, e.g. Red shows "Red".
                row.FindViewById<TextView>(Resource.Id.check_item_answer).Text = item.Status == CheckItemStatus.None ? "-" : item.Status.ToString();
            }
        }

        private class CheckItemViewHolder : RecyclerView.ViewHolder
        {
            public CheckItemViewHolder(View itemView) : base(itemView)
            {
            }
        }
    }
}

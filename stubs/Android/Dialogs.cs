// Stand-in for Android.App's dialogs (Dialog, AlertDialog, ProgressDialog, DatePickerDialog) and
// AndroidX.AppCompat.App.AlertDialog with its Builder. A shown dialog sits on top of its activity on the stand-in
// device until an item or button is chosen (handler, then dismiss) or Back cancels it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Device;
using Android.Widget;

namespace Android.App
{
    public enum ProgressDialogStyle { Spinner = 0 }

    public class Dialog : Java.Lang.Object
    {
        public const int Positive = -1, Negative = -2, Neutral = -3;

        internal DialogFragment Fragment;
        internal Activity Owner;
        internal bool Cancelable = true;
        internal string Title, Message;
        internal int IconId;
        internal string[] Items;
        internal EventHandler<DialogClickEventArgs> ItemHandler;
        internal Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new();

        public Dialog(Context context) { Context = context; }
        public Context Context { get; }
        public bool IsShowing { get; private set; }

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            DeviceHost.Current.AddWindow(Owner ?? Context as Activity, this);
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            DeviceHost.Current.RemoveWindow(this);
            Fragment?.Activity?.FragmentManager.Detach(Fragment);
        }

        public void Cancel() => Dismiss();

        internal Dialog Copy()
        {
            var d = (Dialog)MemberwiseClone();
            d.Buttons = new(Buttons);
            return d;
        }

        /// <summary>An item (which >= 0) or a button (Positive, Negative, Neutral): its handler, then dismiss.</summary>
        internal void Choose(int which)
        {
            var handler = which >= 0 ? ItemHandler : Buttons[which].Handler;
            handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }
        public void SetMessage(string message) => Message = message;
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        /// <summary>
        /// The style is ignored in this stub, unlike Android, which uses it to choose between a
        /// spinner and a horizontal bar.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style) { }
    }

    /// <summary>Shows a DatePicker bounded by its MinDate/MaxDate; OK raises DateSet with the date shown.</summary>
    public class DatePickerDialog : AlertDialog
    {
        public class DateSetEventArgs(DateTime date) : EventArgs
        {
            public DateTime Date { get; } = date;
        }

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context, null);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            if (callBack != null) DateSet += callBack;
            Buttons[Positive] = ("OK", (s, e) => DateSet?.Invoke(this, new DateSetEventArgs(DatePicker.Date)));
            Buttons[Negative] = ("Cancel", null);
        }

        public DatePicker DatePicker { get; }
        public event EventHandler<DateSetEventArgs> DateSet;
    }
}

namespace AndroidX.AppCompat.App
{
    using Android.App;

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog d;
            public Builder(Context context) { d = new AlertDialog(context); }
            /// <summary>
            /// The theme is ignored in this stub, unlike Android, which styles the built dialog
            /// with it.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context) { }

            public Builder SetTitle(string title) { d.Title = title; return this; }
            public Builder SetMessage(string message) { d.Message = message; return this; }
            public Builder SetIcon(int iconId) { d.IconId = iconId; return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { d.Items = items; d.ItemHandler = handler; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { d.Buttons[Positive] = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { d.Buttons[Negative] = (text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { d.Buttons[Neutral] = (text, handler); return this; }

            /// <summary>A new dialog each time, so one builder can back several shows.</summary>
            public AlertDialog Create() => (AlertDialog)d.Copy();

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}

// Stand-in for Android.App.AlertDialog and its Builder: title, message, a custom view, up to three
// buttons and a list of items. Show puts it on the phone's screen (ZalviRen.Phone.PhoneSystem);
// a tapped button calls its handler and dismisses the dialog; back cancels it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using ZalviRen.Phone;

namespace Android.App
{
    public class AlertDialog : IPhoneWindow
    {
        private string title;
        private string message;
        private View view;
        private string[] items;
        private EventHandler<DialogClickEventArgs> itemsHandler;
        // Shown left to right as Android lays them out: neutral, negative, positive.
        private readonly SortedDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons =
            new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;

        public event EventHandler CancelEvent;

        public bool IsShowing { get; private set; }

        public void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            PhoneSystem.AddWindow(this);
        }

        public void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            PhoneSystem.RemoveWindow(this);
        }

        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        string IPhoneWindow.Title => title;
        string IPhoneWindow.Message => message;
        IReadOnlyList<string> IPhoneWindow.Items => items ?? new string[0];
        EditText IPhoneWindow.Input => view as EditText;

        IReadOnlyList<string> IPhoneWindow.Buttons => buttons.Values.Select(b => b.Text).ToList();

        bool IPhoneWindow.Tap(string text)
        {
            foreach (var pair in buttons)
            {
                if (string.Equals(pair.Value.Text, text, StringComparison.OrdinalIgnoreCase))
                {
                    pair.Value.Handler?.Invoke(this, new DialogClickEventArgs(pair.Key));
                    Dismiss();
                    return true;
                }
            }
            for (int i = 0; items != null && i < items.Length; i++)
            {
                if (string.Equals(items[i], text, StringComparison.OrdinalIgnoreCase))
                {
                    itemsHandler?.Invoke(this, new DialogClickEventArgs(i));
                    Dismiss();
                    return true;
                }
            }
            return false;
        }

        void IPhoneWindow.Back() => Cancel();

        public class Builder
        {
            private readonly AlertDialog dialog = new AlertDialog();

            /// <summary>
            /// The context is ignored here, while Android's Builder uses it for the dialog's theme.
            /// </summary>
            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                dialog.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.message = message;
                return this;
            }

            public Builder SetView(View view)
            {
                dialog.view = view;
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.items = items;
                dialog.itemsHandler = handler;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonPositive, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonNegative, text, handler);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonNeutral, text, handler);

            private Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.buttons[which] = (text, handler);
                return this;
            }

            /// <summary>
            /// Returns the one dialog this builder fills in, so every call gives the same instance
            /// and later Set calls still change it, unlike Android's Create, which builds a new
            /// dialog each time.
            /// </summary>
            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }
}

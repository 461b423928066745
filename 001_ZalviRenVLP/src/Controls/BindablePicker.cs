/*
 * Keeps a string SelectedItem in two-way sync with the Picker's SelectedIndex. Picking a row
 * copies that row's text into SelectedItem and raises SelectedItemChangedEvent. Setting
 * SelectedItem from a binding searches Items for an equal string and moves SelectedIndex there,
 * which runs the index handler again.
 */
using System;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public class BindablePicker : Picker
    {
        public delegate void SelectedItemChanged (string item);

        public event SelectedItemChanged SelectedItemChangedEvent;

        public static BindableProperty SelectedItemProperty =
        BindableProperty.Create ("SelectedItem", typeof(string), typeof(BindablePicker), default(string), BindingMode.TwoWay, null, OnSelectedItemPropertyChanged);

        public static BindableProperty FontSizeProperty =
            BindableProperty.Create("FontSize", typeof(double), typeof(BindablePicker), 14.0, BindingMode.TwoWay, null);

        public BindablePicker ()
        {
            SelectedIndexChanged += OnSelectedIndexChanged;
        }

        public string SelectedItem {
            get{ return (string)GetValue (SelectedItemProperty); }
            set { 
                SetValue (SelectedItemProperty, value);
            }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        private void OnSelectedIndexChanged (object sender, EventArgs eventArgs)
        {
            // An index of -1 (nothing picked) or past the last item sets SelectedItem to null
            // instead of reading out of range.
            if (SelectedIndex < 0 || SelectedIndex > Items.Count - 1) {
                SelectedItem = null;
            } else {
                SelectedItem = Items [SelectedIndex];
            }

            // This fires on every index change, including one caused by setting SelectedItem.
            SelectedItemChangedEvent?.Invoke(SelectedItem);
        }

        private static void OnSelectedItemPropertyChanged (BindableObject bindable, object oldvalue, object newvalue)
        {
            BindablePicker picker = bindable as BindablePicker;
            // A null value, or a string not found in Items, leaves SelectedIndex as it was. With
            // Items ["a","b","c"] and value "b", the loop stops when count is 1.
            if (newvalue != null) {
                var value = newvalue as String;
                int count = 0;
                foreach (string item in picker.Items) {
                    if (item == value) {
                        picker.SelectedIndex = count;
                        break;
                    }
                    count++;
                }
            }
        }
    }
}

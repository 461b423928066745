/*
 * A numeric entry with up and down buttons and a unit label, exposing Min, Max, Number and Unit as
 * two-way bindable properties. Setting Number writes its text into the entry through the
 * property-changed callback. Typing into the entry parses the text and clamps it back into Number,
 * and the buttons step Number by one within the range.
 */
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public partial class NumericUpDown : ContentView
    {
        public static readonly BindableProperty MinProperty =
        BindableProperty.Create("Min", typeof(double), typeof(NumericUpDown), double.MinValue, BindingMode.TwoWay);

        public static readonly BindableProperty MaxProperty =
        BindableProperty.Create("Max", typeof(double), typeof(NumericUpDown), double.MaxValue, BindingMode.TwoWay);

        public static readonly BindableProperty NumberProperty =
        BindableProperty.Create("Number", typeof(double), typeof(NumericUpDown), 0.0, BindingMode.TwoWay,
            propertyChanged: OnValueChanged_Number);

        public static readonly BindableProperty UnitProperty =
        BindableProperty.Create("Unit", typeof(string), typeof(NumericUpDown), "", BindingMode.TwoWay,
            propertyChanged: OnValueChanged_Unit);

        public double Min { get => (double)GetValue(MinProperty); set => SetValue(MinProperty, value); }
        public double Max { get => (double)GetValue(MaxProperty); set => SetValue(MaxProperty, value); }
        public double Number { get => (double)GetValue(NumberProperty); set => SetValue(NumberProperty, value); }
        public string Unit { get => (string) GetValue(UnitProperty); set => SetValue(UnitProperty, value); }

        private static void OnValueChanged_Number(BindableObject obj, object oldValue, object newValue)
        {
            (obj as NumericUpDown).TextBox.Text = ((double)newValue).ToString();
        }

        private static void OnValueChanged_Unit(BindableObject obj, object oldValue, object newValue)
        {
            (obj as NumericUpDown).UnitBox.Text = newValue as string;
        }

        public NumericUpDown()
        {
            InitializeComponent();
            TextBox.TextChanged += ClampedNoUnterlineEntry_TextChanged;

            UpClicker.ClickCommand = new Command(ClickUp);
            DownClicker.ClickCommand = new Command(ClickDown);
        }

        private void ClampedNoUnterlineEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting Number below fires OnValueChanged_Number, which rewrites TextBox.Text;
            // detaching first stops that from re-entering this handler until it is reattached at
            // the end.
            TextBox.TextChanged -= ClampedNoUnterlineEntry_TextChanged;
            double entry;
            // Unparseable text, including an empty entry, falls back to Min: with Min 0 and Max
            // 10, "abc" gives 0, "-3" gives 0 and "15" gives 10.
            if (!double.TryParse(e.NewTextValue, out entry))
            {
                Number = Min;
            }
            else if (entry < Min)
            {
                Number = Min;
            }
            else if (entry > Max)
            {
                Number = Max;
            }
            else
            {
                Number = entry;
            }
            TextBox.TextChanged += ClampedNoUnterlineEntry_TextChanged;
        }

        private void ClickUp()
        {
            // Steps only when the whole step fits: with Max 10 and Number 9.5, Up leaves Number
            // unchanged instead of clamping it to 10.
            if (Number + 1 <= Max)
            {
                Number++;
            }
        }

        private void ClickDown()
        {
            // Mirrors ClickUp: with Min 0 and Number 0.5, Down does nothing.
            if (Number - 1 >= Min)
            {
                Number--;
            }
        }
    }
}

// Stand-in for the Android views a dialog can hold: Android.Views.View, Android.Widget.EditText
// (text, input type, length filters) and Android.Text's InputTypes and length filter. The
// phone's screen shows an EditText as an input that `set` types into.
using Android.Content;
using Android.Text;

namespace Android.Views
{
    public class View
    {
        public View(Context context)
        {
        }
    }
}

namespace Android.Widget
{
    public class EditText : Android.Views.View
    {
        private string text = "";
        private IInputFilter[] filters = new IInputFilter[0];

        public EditText(Context context) : base(context)
        {
        }

        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        /// <summary>Typed text passes the filters, as on the phone.</summary>
        public string Text
        {
            get { return text; }
            set
            {
                string t = value ?? "";
                foreach (var filter in filters)
                    t = filter.Filter(t);
                text = t;
            }
        }

        public void SetFilters(IInputFilter[] filters)
        {
            this.filters = filters;
        }
    }
}

namespace Android.Text
{
    [System.Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        ClassNumber = 0x2,
        NumberVariationPassword = 0x10,
        TextVariationPassword = 0x80
    }

    public interface IInputFilter
    {
        string Filter(string text);
    }

    /// <summary>Keeps at most Max characters.</summary>
    public class InputFilterLengthFilter : IInputFilter
    {
        public InputFilterLengthFilter(int max)
        {
            Max = max;
        }

        public int Max { get; }

        public string Filter(string text) => text.Length > Max ? text.Substring(0, Max) : text;
    }
}

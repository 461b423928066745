using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// One line of the account details: a fixed title and a bound value.
    /// </summary>
    public partial class MyAccountInfoItem : StackLayout
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create("Value", typeof(string), typeof(MyAccountInfoItem), "", propertyChanged: OnValueChanged);

        public MyAccountInfoItem()
        {
            InitializeComponent();
        }

        public string Title
        {
            set
            {
                labelTitle.Text = value;
            }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(BindableObject obj, object oldValue, object newValue)
        {
            (obj as MyAccountInfoItem).labelValue.Text = newValue as string;
        }
    }
}

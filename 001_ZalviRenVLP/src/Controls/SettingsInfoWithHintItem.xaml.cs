/*
 * A settings row that shows a title and a value in two labels, plus a tappable image that runs a
 * bound hint command. Value is a bindable property whose change callback copies each new value
 * into the value label, while Title writes straight to its label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalviRen.VLP.Controls
{
    public partial class SettingsInfoWithHintItem : Grid
    {
        public SettingsInfoWithHintItem()
        {
            // This must run first: it creates the named XAML elements that the tap handler and
            // setters use.
            InitializeComponent();

            imageContainer.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    // With no command bound, a tap does nothing; otherwise the command runs with a
                    // null parameter.
                    HintCommand?.Execute(null);
                })
            });
        }

        /// <summary>
        /// The Bindable Value
        /// </summary>
		public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(
                propertyName: "Value",
                returnType: typeof(string),
                declaringType: typeof(SettingsInfoWithHintItem),
                defaultValue: "",
                defaultBindingMode: BindingMode.TwoWay,  
                propertyChanged: OnValueChanged);

        /// <summary>
        /// Title has no getter and no bindable property, so it can't be a binding target.
        /// </summary>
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
        
        public static readonly BindableProperty HintCommandProperty =
            BindableProperty.Create(
                propertyName: "HintCommand",
                returnType: typeof(System.Windows.Input.ICommand),
                declaringType: typeof(SettingsInfoWithHintItem),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay);


        public System.Windows.Input.ICommand HintCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(HintCommandProperty); }
            set { SetValue(HintCommandProperty, value); }
        }

        /// <summary>
        /// This runs on each change of Value and copies the new value into the value label.
        /// </summary>
        private static void OnValueChanged(BindableObject obj, object oldValue, object newValue)
        {
            (obj as SettingsInfoWithHintItem).labelValue.Text = newValue as string;
        }
    }
}

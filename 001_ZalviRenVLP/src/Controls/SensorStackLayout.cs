/*
 * A stack layout that passes its bound reorder item on to a child ReorderingControls, found
 * through the name reorderingControls.
 */
using Xamarin.Forms;
using ZalviRen.VLP.Models;

namespace ZalviRen.VLP.Controls {
	public class SensorStackLayout : StackLayout {

        public UIReorderElement Item
        {
            get { return (UIReorderElement)GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }
        public static BindableProperty ItemProperty = BindableProperty.Create(
            "Item", typeof(UIReorderElement), typeof(SensorStackLayout), null, BindingMode.TwoWay, null, OnItemChanged);

        private static void OnItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            UIReorderElement item = (UIReorderElement)newValue;
            SensorStackLayout grid = (SensorStackLayout)bindable;
            // The lookup result is cached in the field. If the lookup returns null, the field
            // stays null and the lookup is tried again on the next item change.
            if (grid.reorderingControls == null)
            {
                grid.reorderingControls = grid.FindByName<ReorderingControls>("reorderingControls");
            }
            grid.reorderingControls.Item = item;
        }

        private ReorderingControls reorderingControls;
    }
}

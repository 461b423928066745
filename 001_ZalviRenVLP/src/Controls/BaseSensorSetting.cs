/*
 * Abstract base layout for a sensor setting that copies its identity and reordering flags from a
 * SensorSetting once, when constructed. Subclasses then attach reordering controls bound two-way
 * to that same setting.
 */
using ZalviRen.VLP.Models;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public abstract class BaseSensorSetting : StackLayout, UIReorderElement
    {
        public int Id
        {
            get; set;
        }

        public int UIOrder{ get; set; }
        public bool UIIsVisible{ get; set; }
        public bool UIIsFirstItem{ get; set; }
        public bool UIIsLastItem{ get; set; }

        /// <summary>
        /// Copied from the setting at construction and not changed afterwards.
        /// </summary>
        public bool UIAllowRemove{ get; private set; }

        public ReorderingControls ReorderingControls { get; private set; } 

        /// <summary>
        /// The UI flags are snapshots; later changes to the setting do not update them.
        /// </summary>
        public BaseSensorSetting(SensorSetting setting){
            this.Id = setting.Id;
            this.UIOrder = setting.UIOrder;
            this.UIIsVisible = setting.UIIsVisible;
            this.UIIsFirstItem = setting.UIIsFirstItem;
            this.UIIsLastItem = setting.UIIsLastItem;
            this.UIAllowRemove = setting.UIAllowRemove;
        }

        /// <summary>
        /// Until a subclass calls this, ReorderingControls is null.
        /// </summary>
        protected void setupReorderingControls(ReorderingControls controls, SensorSetting item){

            this.ReorderingControls = controls;

            controls.Item = item;
            // Two-way bindings with the setting as their explicit source, so flag changes in the
            // controls are written back to the setting.
            controls.SetBinding(ReorderingControls.UIIsVisibleProperty,  new Binding(nameof(item.UIIsVisible), BindingMode.TwoWay, null, null, null, item));
            controls.SetBinding(ReorderingControls.UIIsLastItemProperty, new Binding(nameof(item.UIIsLastItem), BindingMode.TwoWay, null, null, null, item));
            controls.SetBinding(ReorderingControls.UIIsFirstItemProperty, new Binding(nameof(item.UIIsFirstItem), BindingMode.TwoWay, null, null, null, item));
        }
    }

}

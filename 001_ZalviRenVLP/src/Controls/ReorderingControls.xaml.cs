/*
 * A reusable row of reordering controls. It exposes six bindable properties (order command, item,
 * list, and the visible, first and last flags) and passes each new value into a private
 * ReorderingControlsVM. That view model is also the control's BindingContext, so the XAML inside
 * the control binds to it rather than to the page that hosts the control. Pages set or bind the
 * outer properties, static change callbacks copy them into the view model, and the view model
 * drives the inner views. The four Container properties let outside code reach the named inner
 * views.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using ZalviRen.VLP.ViewModels;
using ZalviRen.VLP.Models;

namespace ZalviRen.VLP.Controls
{
    public partial class ReorderingControls : StackLayout
    {
        /// <summary>
        /// Holds the command the view model is given. It binds two-way by default, and
        /// OnOrderCommandChanged forwards each new value, including null, to the view model.
        /// </summary>
        public static BindableProperty OrderCommandProperty = BindableProperty.Create
                          (propertyName: "OrderCommand",
                           returnType: typeof(OrderCommand),
                           declaringType: typeof(ReorderingControls),
                           defaultValue: default(OrderCommand),
                           defaultBindingMode: BindingMode.TwoWay,
                           validateValue: null,
                           propertyChanged: OnOrderCommandChanged,
                           propertyChanging: null,
                           coerceValue: null,
                           defaultValueCreator: null);

        /// <summary>
        /// Holds the element this row of controls acts on. It is forwarded to the view model on
        /// each change.
        /// </summary>
        public static BindableProperty ItemProperty = BindableProperty.Create
                          (propertyName: "Item",
                           returnType: typeof(UIReorderElement),
                           declaringType: typeof(ReorderingControls),
                           defaultValue: default(UIReorderElement),
                           defaultBindingMode: BindingMode.TwoWay,
                           validateValue: null,
                           propertyChanged: OnItemChanged,
                           propertyChanging: null,
                           coerceValue: null,
                           defaultValueCreator: null);

        /// <summary>
        /// Holds the whole list the item belongs to. Only a new list reference raises
        /// OnListChanged. Adding, removing or moving entries inside the same list instance does
        /// not.
        /// </summary>
        public static BindableProperty ListProperty = BindableProperty.Create
                          (propertyName: "List",
                           returnType: typeof(List<UIReorderElement>),
                           declaringType: typeof(ReorderingControls),
                           defaultValue: default(List<UIReorderElement>),
                           defaultBindingMode: BindingMode.TwoWay,
                           validateValue: null,
                           propertyChanged: OnListChanged,
                           propertyChanging: null,
                           coerceValue: null,
                           defaultValueCreator: null);

        /// <summary>
        /// Starts at true. The change callback runs only when the value differs from the current
        /// one, so setting true first never reaches the view model.
        /// </summary>
        public static BindableProperty UIIsVisibleProperty = BindableProperty.Create
                          (propertyName: "UIIsVisible",
                           returnType: typeof(bool),
                           declaringType: typeof(ReorderingControls),
                           defaultValue: true,
                           defaultBindingMode: BindingMode.TwoWay,
                           validateValue: null,
                           propertyChanged: OnUIIsVisibleChanged,
                           propertyChanging: null,
                           coerceValue: null,
                           defaultValueCreator: null);

        /// <summary>
        /// Starts at false. As with the other flags, the view model only hears about it once it is
        /// set to a different value.
        /// </summary>
        public static BindableProperty UIIsLastItemProperty = BindableProperty.Create
                          (propertyName: "UIIsLastItem",
                           returnType: typeof(bool),
                           declaringType: typeof(ReorderingControls),
                           defaultValue: false,
                           defaultBindingMode: BindingMode.TwoWay,
                           validateValue: null,
                           propertyChanged: OnUIIsLastItemChanged,
                           propertyChanging: null,
                           coerceValue: null,
                           defaultValueCreator: null);

        /// <summary>
        /// Starts at false. It is forwarded to the view model the same way as UIIsLastItem.
        /// </summary>
        public static BindableProperty UIIsFirstItemProperty = BindableProperty.Create
                          (propertyName: "UIIsFirstItem",
                           returnType: typeof(bool),
                           declaringType: typeof(ReorderingControls),
                           defaultValue: false,
                           defaultBindingMode: BindingMode.TwoWay,
                           validateValue: null,
                           propertyChanged: OnUIIsFirstItemChanged,
                           propertyChanging: null,
                           coerceValue: null,
                           defaultValueCreator: null);

        /// <summary>
        /// Created once per control in the constructor. It serves both as the BindingContext and as
        /// the target of every change callback.
        /// </summary>
        private ReorderingControlsVM vm;

        public ReorderingControls()
        {
            // Passing this gives the view model a reference back to the control that owns it.
            vm = new ReorderingControlsVM(this);
            // Set before InitializeComponent so that the bindings created while the XAML loads
            // resolve against the view model from the start.
            BindingContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Lets the owner of the control ask the view model to refresh. Whatever that involves is
        /// handled by ReorderingControlsVM.NotifyChange.
        /// </summary>
        public void NotifyChange()
        {
            vm.NotifyChange();
        }


        public OrderCommand OrderCommand
        {
            get { return (OrderCommand)GetValue(OrderCommandProperty); }
            set { SetValue(OrderCommandProperty, value); }
        }

        public UIReorderElement Item
        {
            get { return (UIReorderElement)GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }

        public List<UIReorderElement> List
        {
            get { return (List<UIReorderElement>)GetValue(ListProperty); }
            set { SetValue(ListProperty, value); }
        }

        public bool UIIsVisible
        {
            get { return (bool)GetValue(UIIsVisibleProperty); }
            set { SetValue(UIIsVisibleProperty, value); }
        }

        public bool UIIsLastItem
        {
            get { return (bool)GetValue(UIIsLastItemProperty); }
            set { SetValue(UIIsLastItemProperty, value); }
        }

        public bool UIIsFirstItem
        {
            get { return (bool)GetValue(UIIsFirstItemProperty); }
            set { SetValue(UIIsFirstItemProperty, value); }
        }

        /// <summary>
        /// These return the named views created by InitializeComponent. That call runs in the
        /// constructor, so they are set once the control has been built.
        /// </summary>
        public View ContainerUp { get { return containerUp; } }
        public View ContainerDown { get { return containerDown; } }
        public View ContainerPlus { get { return containerPlus; } }
        public View ContainerMinus { get { return containerMinus; } }



        /// <summary>
        /// The cast cannot fail, because this callback is only registered on a property declared by
        /// ReorderingControls. A null newValue passes through as a null command.
        /// </summary>
        private static void OnOrderCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ReorderingControls reorder = (ReorderingControls)bindable;

            reorder.vm.OrderCommand = (OrderCommand)newValue;
        }

        private static void OnItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ReorderingControls reorder = (ReorderingControls)bindable;

            reorder.vm.Item = (UIReorderElement)newValue;
        }
        private static void OnListChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ReorderingControls reorder = (ReorderingControls)bindable;

            reorder.vm.List = (List<UIReorderElement>)newValue;
        }
        /// <summary>
        /// The unboxing casts are safe here because these properties are typed bool, so newValue is
        /// never null.
        /// </summary>
        private static void OnUIIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ReorderingControls reorder = (ReorderingControls)bindable;

            reorder.vm.UIIsVisible = (bool)newValue;
        }
        private static void OnUIIsLastItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ReorderingControls reorder = (ReorderingControls)bindable;

            reorder.vm.UIIsLastItem = (bool)newValue;
        }
        private static void OnUIIsFirstItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ReorderingControls reorder = (ReorderingControls)bindable;

            reorder.vm.UIIsFirstItem = (bool)newValue;
        }


    }
}

/*
 * Drives the up, down, add and remove buttons of one reorderable row. Each button's command looks
 * up Item in List through ReorderUtils and, when a position is found, forwards it to the owner
 * through the callbacks held by OrderCommand. The first, last and visible flags come from the
 * bound Item when one is set, and from local backing fields when it is not. Setting Item or any
 * flag calls NotifyChange, which writes visibility straight onto the view's four containers
 * instead of raising PropertyChanged. List and OrderCommand must be assigned before a button is
 * pressed, because the commands read both.
 */
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    class ReorderingControlsVM : INotifyPropertyChanged
    {
        private ReorderingControls view;
        private UIReorderElement _item;
        
        private bool uiIsLastItem;
        private bool uiIsFirstItem;
        private bool uiIsVisible = true;

        public ReorderingControlsVM(ReorderingControls view)
        {
            this.view = view;
            
            // A null result means nothing is moved. Otherwise its From and To indices go unchanged
            // to the owner's move callback, which shifts the item in the owner's lists.
            MoveUpCommand = new Command(param =>
            {
                var result = ReorderUtils.CalcMoveItemOrderUp(Item, List);

                if (result != null)
                {
                    OrderCommand.MoveCallback(result.From, result.To);
                }
            });

            MoveDownCommand = new Command(param =>
            {
                var result = ReorderUtils.CalcMoveItemOrderDown(Item, List);

                if (result != null)
                {
                    OrderCommand.MoveCallback(result.From, result.To);
                }
            });
            
            // Add and remove both resolve Item's index in List. An index of -1 means the item was
            // not found, so nothing is sent. Otherwise the owner's visibility callback gets that
            // index with true for add and false for remove.
            AddCommand = new Command(param =>
            {
                int pos = ReorderUtils.FindPosition(Item, List);

                if (pos != -1)
                {
                    OrderCommand.VisibilityCallback(pos, true);
                }
            });
            
            RemoveCommand = new Command(param =>
            {
                int pos = ReorderUtils.FindPosition(Item, List);

                if (pos != -1)
                {
                    OrderCommand.VisibilityCallback(pos, false);
                }
            });
        }
        /// <summary>
        /// Assigning Item refreshes the view's button containers at once through NotifyChange.
        /// </summary>
        public UIReorderElement Item
        {
            get { return _item; }
            set
            {
                _item = value;
                NotifyChange();
            }
        }

        public OrderCommand OrderCommand { get; set; }
        public ICommand MoveUpCommand { get; private set; }
        public ICommand MoveDownCommand { get; private set; }
        public ICommand AddCommand { get; private set; }
        public ICommand RemoveCommand { get; private set; }

        public bool IsItemVisible => UIIsVisible;

        /// <summary>
        /// The up button is hidden for the first row and for hidden rows. For example, a visible
        /// first item gives false, and so does a hidden middle item.
        /// </summary>
        public bool IsUpVisible => !UIIsFirstItem && UIIsVisible;

        public bool IsDownVisible => !UIIsLastItem && UIIsVisible;

        /// <summary>
        /// Reads the shared EditMode singleton on every access. Nothing here raises a change
        /// notification for it.
        /// </summary>
        public bool IsEditModeEnabled => EditMode.Instance.IsSensorEditEnabled;

        /// <summary>
        /// The getter prefers the bound Item's flag. The setter only writes the backing field, so
        /// once an Item is set, assigning this property does not change what the getter returns,
        /// although it still calls NotifyChange.
        /// </summary>
        public bool UIIsVisible
        {
            get
            {
                if (_item == null)
                {
                    return uiIsVisible;
                }

                return _item.UIIsVisible;
            }

            set
            {
                uiIsVisible = value;
                NotifyChange();
            }
        }

        public bool UIIsLastItem
        {
            get
            {
                if (_item == null)
                {
                    return uiIsLastItem;
                }

                return _item.UIIsLastItem;
            }

            set
            {
                uiIsLastItem = value;
                NotifyChange();
            }
        }

        public bool UIIsFirstItem
        {
            get
            {
                if (_item == null)
                {
                    return uiIsFirstItem;
                }

                return _item.UIIsFirstItem;
            }

            set
            {
                uiIsFirstItem = value;
                NotifyChange();
            }
        }

        public List<UIReorderElement> List { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only while an Item is bound.
        /// </summary>
        private void onPropertyChanged(string propertyName)
        {
            if (_item != null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Does nothing until an Item is bound. Plus is shown for a hidden row and minus for a
        /// visible one, and both need Item.UIAllowRemove. For example, a visible row with
        /// UIAllowRemove false shows neither.
        /// </summary>
        public void NotifyChange()
        {
            if (_item != null)
            {
                view.ContainerUp.IsVisible = IsUpVisible;
                view.ContainerDown.IsVisible = IsDownVisible;

                if (_item != null)
                {
                    view.ContainerPlus.IsVisible = !UIIsVisible && Item.UIAllowRemove;
                    view.ContainerMinus.IsVisible = UIIsVisible && Item.UIAllowRemove;
                }
                else
                {
                    view.ContainerPlus.IsVisible = !UIIsVisible;
                    view.ContainerMinus.IsVisible = UIIsVisible;
                }
            }
        }
    }
}

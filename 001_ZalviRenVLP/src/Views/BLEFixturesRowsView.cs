/*
 * Keeps a popup's list of Bluetooth fixture rows ordered by signal strength and applies bulk
 * actions to them. New rows are created through the supplied ViewCreator and inserted at a
 * binary-searched position. Later calls select, deselect, refresh or mark rows in that same
 * container. Every child of the container is cast to FixtureRowItem, so it must hold only such
 * rows.
 */
using System.Collections.Generic;

using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.Controls;

using Xamarin.Forms;

using CheckBox = ZalviRen.VLP.Controls.CheckBox;

namespace ZalviRen.VLP.Views
{
    public class BLEFixturesRowsView
    {
        /// <summary>
        /// Builds the row view for one device; the caller decides its type and content.
        /// </summary>
        public delegate FixtureRowItem ViewCreator(IBaseView baseView, IDevice fixture);

        private IBaseView baseView;
        private PopupLayout popupLayout;
        private StackLayout itemsContainer;
        private ViewCreator viewCreator;

        public BLEFixturesRowsView(IBaseView baseView, BLEFixturesList bleFixturesList, ViewCreator viewCreator)
        {
            this.baseView = baseView;
            this.viewCreator = viewCreator;
            this.popupLayout = bleFixturesList;
            this.itemsContainer = bleFixturesList.ItemsContainer;
        }

        public void AddFixtureRowItem(IDevice fixture)
        {
            IList<View> children = itemsContainer.Children;
            // The comparator orders rows by the fixture's Rssi, so the list stays sorted as long
            // as every insert goes through this method.
            int pos = Extensions.IListExtensions.BinarySearch(children, createChildViewComparator(fixture.Rssi));
            if (pos < 0)
            {
                // A negative result encodes the insertion point as -(index+1), so -3 becomes index
                // 2.
                pos = (pos + 1) * -1;
            }
            children.Insert(pos, viewCreator.Invoke(baseView, fixture));
            // Insertion shifts every later row by one, so stripes are recomputed from pos onward
            // to keep even indexes highlighted.
            for (int i = pos; i < children.Count; i++)
            {
                ((FixtureRowItem)children[i]).Highlight = i % 2 == 0;
            }
        }

        public void ClearFixtureRowItems()
        {
            // The popup is dismissed before its rows are removed.
            popupLayout.DismissPopup();
            itemsContainer.Children.Clear();
        }

        public void DeselectAllFixtures()
        {
            foreach (View child in itemsContainer.Children)
            {
                CheckBox checkbox = ((FixtureRowItem)child).CheckBox;
                if (checkbox.Checked) checkbox.Checked = false;
            }
        }

        public void SelectAllFixtures()
        {
            foreach (View child in itemsContainer.Children)
            {
                CheckBox checkbox = ((FixtureRowItem)child).CheckBox;
                if (!checkbox.Checked) checkbox.Checked = true;
            }
        }

        public void NotifyRowsSendingStatus()
        {
            foreach (View child in itemsContainer.Children)
            {
                ((FixtureRowItem)child).NotifySendingStatus();
            }
        }

        public void SetFixtureResultIndicator(IDevice device, bool? success)
        {
            IList<View> children = itemsContainer.Children;
            int childSize = children.Count;
            for (int i = 0; i < childSize; i++)
            {
                FixtureRowItem item = (FixtureRowItem)children[i];
                // Matches by reference and updates only the first such row; an unknown device
                // changes nothing.
                if (item.Fixture == device)
                {
                    item.SetConnectionResultIndicator(success);
                    return;
                }
            }
        }

        private Extensions.IListExtensions.Comparator<View> createChildViewComparator(double rssi)
        {
            return new Extensions.IListExtensions.Comparator<View>((view) => {
                double otherRssi = ((FixtureRowItem)view).Fixture.Rssi;
                // Equal signal strengths compare as 0.
                if (rssi < otherRssi)
                {
                    return -1;
                }
                if (rssi > otherRssi)
                {
                    return 1;
                }
                return 0;
            });
        }
    }
}

/*
 * Helpers for lists of reorderable UI elements that carry an order index, a visibility flag and
 * first/last flags. Visible items are kept ahead of hidden ones: SetVisibility moves a shown item
 * to the front and a hidden one to the end, then renumbers UIOrder from zero. SetupUIFlags derives
 * the first/last flags from position and visibility. CalcMoveItemOrderUp/Down compute one-step
 * index moves for a given item. Move and SwapUiProperties apply such a move, to the items or to
 * their UI properties.
 */
using ZalviRen.VLP.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZalviRen.VLP.Utils
{
    /// <summary>
    /// Source and target indexes of a one-step move; they cannot change after construction.
    /// </summary>
    public class ReorderUtilsMoveResult
    {
        public int From { get; } = 0;
        public int To { get; } = 0;

        public ReorderUtilsMoveResult(int from, int to)
        {
            From = from;
            To = to;
        }
    }

    static class ReorderUtils
    {
        /// <summary>
        /// The first entry is marked first whatever its visibility. An item is also marked last
        /// when it is visible and the next one is hidden, which makes it the end of the visible
        /// block. The final entry is always marked last. Example: [A visible, B visible, C hidden]
        /// gives A first, B last and C last.
        /// </summary>
        public static void SetupUIFlags<T>(List<T> list) where T : UIReorderElement
        {
            bool first = true;

            UIReorderElement previous = null;

            foreach (T item in list)
            {
                UIReorderElement reorderElement = item as UIReorderElement;
                //Set default
                reorderElement.UIIsLastItem = false;

                if (first)
                {
                    reorderElement.UIIsFirstItem = true;
                    first = false;
                }
                else
                {
                    reorderElement.UIIsFirstItem = false;
                }

                if (previous != null)
                {
                    // Set on the previous item because its last flag depends on the visibility of
                    // the item after it.
                    previous.UIIsLastItem = previous.UIIsVisible && !reorderElement.UIIsVisible;
                }

                previous = reorderElement;
            }

            // The guard leaves an empty list untouched.
            if (list.Count > 0)
            {
                T item = list[list.Count - 1];
                item.UIIsLastItem = true;
            }
        }

        public static List<T> GetOnlyVisible<T>(List<T> list) where T : UIReorderElement
        {
            List<T> result = new List<T>();

            foreach (T item in list)
            {
                if(item.UIIsVisible)
                    result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Matches with Equals, so an overridden equality can find an equal but distinct instance,
        /// unlike the reference checks in CalcMoveItemOrderUp/Down. Returns -1 for a null item or
        /// no match.
        /// </summary>
        public static int FindPosition<T>(T item, List<T> list) where T : UIReorderElement
        {
            if (item == null)
                return -1;

            for (int i = 0; i < list.Count; i++)
            {
                if (item.Equals(list[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Same steps as SetVisibility, but on a list of views. The entry at pos, and every entry
        /// during renumbering, must be both a View and a UIReorderElement, or the casts throw
        /// InvalidCastException.
        /// </summary>
        public static void SetVisibilityViews(int pos, bool visible, IList<View> list)
        {
            UIReorderElement elem = (UIReorderElement)list[pos];

            list.RemoveAt(pos);

            if (visible)
            {
                elem.UIIsVisible = true;
                list.Insert(0, (View)elem);
            }
            else
            {
                elem.UIIsVisible = false;
                list.Add((View)elem);
            }

            for (int i = 0; i < list.Count; i++)
            {
                ((UIReorderElement)list[i]).UIOrder = i;
            }
        }

        public static void SetVisibility<T>(int pos, bool visible, IList<T> list) where T : UIReorderElement
        {
            // Removing the item and reinserting it at the front or end shifts the others, so
            // UIOrder is renumbered afterwards to match each new index. Example: hiding index 0 of
            // [A,B,C] gives [B,C,A] with orders 0,1,2.
            T elem = list[pos];

            list.RemoveAt(pos);

            if (visible)
            {
                elem.UIIsVisible = true;
                list.Insert(0, (T)elem);
            }
            else
            {
                elem.UIIsVisible = false;
                list.Add((T)elem);
            }

            for (int i = 0; i < list.Count; i++)
            {
                UIReorderElement current = list[i];
                current.UIOrder = i;
            }
        }

        /// <summary>
        /// Exchanges only the order index, first/last flags and visibility of the two entries and
        /// leaves the entries where they are; Move exchanges the entries themselves.
        /// </summary>
        public static void SwapUiProperties<T>(int from, int to, IList<T> list) where T : UIReorderElement
        {
            int temp = list[from].UIOrder;
            list[from].UIOrder = list[to].UIOrder;
            list[to].UIOrder = temp;

            bool temp1 = list[from].UIIsFirstItem;
            list[from].UIIsFirstItem = list[to].UIIsFirstItem;
            list[to].UIIsFirstItem = temp1;

            bool temp2 = list[from].UIIsLastItem;
            list[from].UIIsLastItem = list[to].UIIsLastItem;
            list[to].UIIsLastItem = temp2;

            bool temp3 = list[from].UIIsVisible;
            list[from].UIIsVisible = list[to].UIIsVisible;
            list[to].UIIsVisible = temp3;
        }

        /// <summary>
        /// Swaps the two entries rather than shifting the items between them. With a result from
        /// CalcMoveItemOrderUp/Down the indexes are adjacent, so a swap and a shift give the same
        /// list.
        /// </summary>
        public static void Move<T>(int from, int to, IList<T> list)
        {
            T tmp = list[from];
            list[from] = list[to];
            list[to] = tmp;
        }

        /// <summary>
        /// Finds the item by reference and returns a move to the previous index. Returns null when
        /// the item is null, absent or already first. Example: an item at index 2 yields From 2, To
        /// 1.
        /// </summary>
        public static ReorderUtilsMoveResult CalcMoveItemOrderUp<T>(T item, List<T> list) where T : UIReorderElement
        {
            if (item == null)
                return null;

            for (int i = 0; i < list.Count; i++)
            {
                // The casts to object make == a reference comparison.
                if ((object)list[i] == (object)item)
                {
                    if (i > 0)
                    {
                        return new ReorderUtilsMoveResult(i, i - 1);
                    }

                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Mirrors CalcMoveItemOrderUp: returns null when the item is the last entry, otherwise a
        /// move to the next index.
        /// </summary>
        public static ReorderUtilsMoveResult CalcMoveItemOrderDown<T>(T item, List<T> list) where T : UIReorderElement
        {
            if (item == null)
                return null;

            for (int i = 0; i < list.Count; i++)
            {
                if ((object)list[i] == (object)item)
                {
                    if (i < list.Count - 1)
                    {
                        return new ReorderUtilsMoveResult(i, i + 1);
                    }

                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true if lists contains same items.
        /// </summary>
        public static bool CheckIfSameUIReorderElements(System.Collections.IList list1, System.Collections.IList list2)
        {
            // Ids are compared position by position, so the same items in a different order count
            // as different. Every entry must be a UIReorderElement.
            if (list1 == null || list2 == null)
            {
                return false;
            }

            if (list1.Count != list2.Count)
            {
                return false;
            }

            for (int i = 0; i < list1.Count; i++)
            {
                var item1 = (UIReorderElement)list1[i];
                var item2 = (UIReorderElement)list2[i];

                if (item1.Id != item2.Id)
                {
                    return false;
                }
            }

            return true;
        }
    }
}

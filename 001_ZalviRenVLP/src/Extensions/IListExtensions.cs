using System.Collections.Generic;

namespace ZalviRen.VLP.Extensions
{
    public static class IListExtensions
    {
        /// <summary>
        /// Compares a list item with the value searched for: negative when the item comes before
        /// it, positive when after, zero when equal.
        /// </summary>
        public delegate int Comparator<T>(T item);

        /// <summary>
        /// Binary search of a list sorted by the comparator. Returns the index of an equal item, or
        /// -(insertion point) - 1 when there is none.
        /// </summary>
        public static int BinarySearch<T>(IList<T> list, Comparator<T> comparator)
        {
            int low = 0;
            int high = list.Count - 1;
            while (low <= high)
            {
                int mid = (low + high) / 2;
                int result = comparator(list[mid]);
                if (result < 0)
                {
                    low = mid + 1;
                }
                else if (result > 0)
                {
                    high = mid - 1;
                }
                else
                {
                    return mid;
                }
            }
            return -(low + 1);
        }
    }
}

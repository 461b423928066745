/*
 * Orders elements by UIOrder, pushing hidden ones after visible ones by adding 100000, so visible
 * order 3 sorts before hidden order 1 (100001).
 */
using System.Collections.Generic;

namespace ZalviRen.VLP.Models
{
    class UIReorderElementComparer<T> : Comparer<T> where T: UIReorderElement
    {
        public override int Compare(T x, T y)
        {
            int xOrder = x.UIIsVisible ? x.UIOrder : x.UIOrder + 100000;
            int yOrder = y.UIIsVisible ? y.UIOrder : y.UIOrder + 100000;

            if (xOrder < yOrder)
            {
                return -1;
            }
            else if (xOrder > yOrder)
            {
                return 1;
            }

            return 0;
        }
    }
}

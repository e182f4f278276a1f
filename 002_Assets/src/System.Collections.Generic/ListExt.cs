/*
 * List helpers: index-based append, binary-search insert into an ascending list, and removal of
 * the first element.
 */
using System.Collections.Generic;

namespace System.Collections.Generic
{
    public static class ListExt
    {
        public static void AddRangeNonAlloc<T>(this IList<T> list, IList<T> collection)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                list.Add(collection[i]);
            }
        }
        
        /// <summary>
        /// 向升序排序的列表插入一个元素
        /// </summary>
        /// <returns>元素插入的位置</returns>
        public static int OrderedInsert<T>(this IList<T> list, T element) where T : IComparable<T>
        {
            if (list.Count == 0)
            {
                list.Add(element);
                return 0;
            }
            int left = 0, right = list.Count - 1;
            int mid = list.Count;
            while (left < right)
            {
                mid = (left + right) / 2;
                int compareWithMid = list[mid].CompareTo(element);
                // While left < right, mid stays below right, so mid + 1 is always a valid index.
                int compareWithMidNext = list[mid + 1].CompareTo(element);

                // Elements equal to the new one steer the search right, so the new element lands
                // after them.
                if (compareWithMid > 0) right = mid - 1;
                else if (compareWithMidNext <= 0) left = mid + 1;
                else
                {
                    list.Insert(mid + 1, element);
                    return mid + 1;
                }
            }
            // With one slot left, insert after it when it is <= element. For example, [2,2] with 2
            // narrows to left 1 and inserts at 2.
            if (left == right) mid = list[left].CompareTo(element) <= 0 ? left + 1 : left;
            // If right fell below left, mid holds the last probe, which equals left. For example,
            // [5,6] with 1 sets right to -1 and inserts at 0.
            list.Insert(mid, element);
            return mid;
        }

        public static T RemoveFirst<T>(this IList<T> list)
        {
            T result = list[0];
            list.RemoveAt(0);
            return result;
        }
    }
}

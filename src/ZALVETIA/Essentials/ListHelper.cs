/*
 * Extension methods on List<T>: an add that skips items already present, and an in-place stable
 * bubble sort in two forms, one comparing items directly and one comparing a value selected from
 * each item.
 */
using System;
using System.Collections.Generic;

namespace ZALVETIA.Essentials
{
    public static class ListHelper
    {
        /// <summary>
        /// Adds the item unless the list holds it already; true when it was added.
        /// </summary>
        public static bool AddDistinct<T>(this List<T> list, T item)
        {
            if (list.Contains(item))
                return false;
            list.Add(item);
            return true;
        }

        /// <summary>
        /// Only a result above zero swaps, so equal items keep their order. newN records the last
        /// swap; everything after it is sorted, and the next pass stops there. E.g. [3,1,2]: pass
        /// one swaps twice, giving [1,2,3] with newN 2; pass two swaps nothing, n becomes 1 and the
        /// loop ends.
        /// </summary>
        public static void StableBubbleSort<T>(this List<T> list, Comparison<T> comparison)
        {
            using (TordeRelProfiling.Profile("ListHelper.StableBubbleSort"))
            {
                int n = list.Count;

                do
                {
                    int newN = 1;

                    for (int i = 0; i < n - 1; i++)
                    {
                        if (comparison.Invoke(list[i], list[i + 1]) > 0)
                        {
                            T tmp = list[i + 1];
                            list[i + 1] = list[i];
                            list[i] = tmp;

                            newN = i + 1;
                        }
                    }

                    n = newN;
                } while (n > 1);
            }
        }

        /// <summary>
        /// Same passes as above, without profiling; the selector runs on both items at each
        /// comparison.
        /// </summary>
        public static void StableBubbleSort<T, T2>(this List<T> list, Comparison<T2> comparison, Func<T, T2> compareSelector)
        {
            int n = list.Count;

            do
            {
                int newN = 1;

                for (int i = 0; i < n - 1; i++)
                {
                    if (comparison.Invoke(compareSelector.Invoke(list[i]), compareSelector.Invoke(list[i + 1])) > 0)
                    {
                        T tmp = list[i + 1];
                        list[i + 1] = list[i];
                        list[i] = tmp;

                        newN = i + 1;
                    }
                }

                n = newN;
            } while (n > 1);
        }
    }
}

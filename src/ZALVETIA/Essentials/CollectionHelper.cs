using System;
using System.Collections.Generic;
using ZALVETIA.Essentials.Math;

namespace ZALVETIA.Essentials
{
    public static class CollectionHelper
    {
        /// <summary>
        /// A random element of the list (drawn from the shared random); the list must not be empty.
        /// </summary>
        public static T TakeRandom<T>(this List<T> list)
        {
            return list[RandomGenerator.Range(0, list.Count)];
        }

        /// <summary>
        /// The index of the first element matching the predicate, -1 when none does.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                    return index;
                index++;
            }
            return -1;
        }
    }
}

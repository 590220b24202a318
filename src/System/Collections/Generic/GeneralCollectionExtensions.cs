/*
 * Null-tolerant extension helpers for arrays, lists and collections. They cover a membership test,
 * appending copy, filling or growing a list to a length, a first-element shortcut for indexed
 * lists, and an empty check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace System.Collections.Generic
{
    public static class GeneralCollectionExtensions
    {
        public static bool Contains<T>(this T[] array, T item)
        {
            // A null array simply reports false.
            return array != null && Array.IndexOf(array, item) >= 0;
        }

        public static void CopyTo<T>(this IList<T> list, IList<T> other, int startIndex = 0, int maxCount = -1)
        {
            if(list == null || other == null)
            {
                return;
            }

            if(other.IsReadOnly)
            {
                throw new InvalidOperationException("Caanot modify read-only list");
            }

            if(maxCount < 0)
            {
                maxCount = list.Count;
            }

            // maxCount bounds the index, not the number of items copied: startIndex 2 with
            // maxCount 5 copies items 2, 3 and 4.
            for(int i = startIndex; i < list.Count && i < maxCount; ++i)
            {
                other.Add(list[i]);
            }
        }

        public static void Fill<T>(this IList<T> list, T value)
        {
            if(list == null)
            {
                return;
            }

            for(int i = 0; i < list.Count; ++i)
            {
                list[i] = value;
            }
        }

        public static void Fill<T>(this IList<T> list, T value, int finalCount, int startIndex = 0)
        {
            if(list == null)
            {
                return;
            }

            // Overwrites existing slots from startIndex up to finalCount, then appends until Count
            // reaches finalCount. A list that is already longer keeps its tail.
            for(int i = startIndex; i < list.Count && i < finalCount; ++i)
            {
                list[i] = value;
            }

            if (list.Count < finalCount && list.IsReadOnly)
            {
                throw new InvalidOperationException("Caanot modify read-only list");
            }

            while(list.Count < finalCount)
            {
                list.Add(value);
            }
        }

        public static TSource FirstOrDefault2<TSource>(this IEnumerable<TSource> source)
        {
            // An IList gives index access without creating an enumerator, and other sources fall
            // back to LINQ.
            if (source is IList<TSource> sourceList)
            {
                return sourceList.Count > 0 ? sourceList[0] : default(TSource);
            }

            return Enumerable.FirstOrDefault(source);
        }

        /// <summary>
        /// Null counts as empty.
        /// </summary>
        public static bool IsNullOrEmpty(this ICollection collection)
        {
            return collection == null || collection.Count == 0;
        }
    }
}

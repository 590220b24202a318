/*
 * Extension helpers that treat arrays as immutable, so Add and RemoveAt return a new array. The
 * file also adds list search, a random pick, an in-place shuffle and bounds-checked swaps. The
 * generic and non-generic Array versions follow the same steps, and the non-generic ones build
 * arrays of the runtime element type with Array.CreateInstance. Swap returns false instead of
 * throwing when an index is out of range.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


namespace System.Collections.Generic
{
    public static class ListExtensions
    {
        /// <summary>
        /// Returns a new array one element longer with item last. The input is left unchanged, so
        /// callers must keep the return value.
        /// </summary>
        public static T[] Add<T>(this T[] arr, T item)
        {
            if (arr == null || arr.Length == 0)
            {
                return new T[] { item };
            }

            var length = arr.Length;
            var newArr = new T[length + 1];
            Array.Copy(arr, newArr, arr.Length);
            newArr[arr.Length] = item;
            return newArr;
        }

        public static Array Add(this Array arr, object item)
        {
            // A null array gives a null element type, so the fallback below creates an object[] of
            // length one.
            var elementType = arr?.GetType().GetElementType();
            if(arr == null || elementType == null || arr.Length == 0)
            {
                // An empty typed array keeps its element type; for example, an empty int[] becomes
                // an int[] holding only item.
                arr = Array.CreateInstance(elementType ?? typeof(object), 1);
                arr.SetValue(item, 0);
                return arr;
            }

            var length = arr.Length;
            var newArr = Array.CreateInstance(elementType, length + 1);
            Array.Copy(arr, newArr, length);
            newArr.SetValue(item, length);
            return newArr;
        }

        /// <summary>
        /// Returns the first match or default(T), so for value types a miss cannot be told apart
        /// from a match on the default value.
        /// </summary>
        public static T Find<T>(this IList<T> list, Predicate<T> predicate)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                if (predicate(item))
                {
                    return item;
                }
            }
            return default(T);
        }
        
        public static T GetRandomItem<T>(this IList<T> c)
        {
            // A null or empty list gives default(T).
            if (c == null || c.Count == 0)
            {
                return default(T);
            }

            var rnd = new System.Random();
            var idx = rnd.Next(0, c.Count);
            return c[idx];
        }

        /// <summary>
        /// An invalid index returns the same array, not a copy; otherwise a new array one element
        /// shorter is built.
        /// </summary>
        public static T[] RemoveAt<T>(this T[] arr, int index)
        {
            if(arr == null || index < 0 || index >= arr.Length)
            {
                return arr;
            }

            if(arr.Length == 1)
            {
                arr = new T[0];
                return arr;
            }

            var newArr = new T[arr.Length - 1];

            if(index == 0)
            {
                Array.Copy(arr, 1, newArr, 0, newArr.Length);
            }
            else if (index == arr.Length -1)
            {
                Array.Copy(arr,newArr, newArr.Length);
            }
            else
            {
                // Middle removal copies the two halves around index: for length 5 and index 2,
                // items 0-1 go to 0-1 and items 3-4 go to 2-3.
                Array.Copy(arr, 0, newArr, 0, index);
                Array.Copy(arr, index + 1, newArr, index, newArr.Length - index);
            }

            return newArr;
        }

        public static Array RemoveAt(this Array arr, int index)
        {
            if(arr == null || index < 0 || index >= arr.Length)
            {
                return arr;
            }

            int length = arr.Length;

            var elementType = arr.GetType().GetElementType();
            if(elementType == null)
            {
                return arr;
            }

            if(length == 1)
            {
                arr = Array.CreateInstance(elementType, 0);
                return arr;
            }

            // Uses the same layout as the generic version, with the runtime element type.
            var newArr = Array.CreateInstance(elementType, length - 1);

            if (index == 0)
            {
                Array.Copy(arr, 1, newArr, 0, newArr.Length);
            }
            else if (index == arr.Length - 1)
            {
                Array.Copy(arr, newArr, newArr.Length);
            }
            else
            {
                Array.Copy(arr, 0, newArr, 0, index);
                Array.Copy(arr, index + 1, newArr, index, newArr.Length - index);
            }

            return newArr;
        }

        /// <summary>
        /// Fisher–Yates shuffle in place: walking i down from the last index, each slot swaps with
        /// a random index in 0..i. For three items, i=2 picks from 0-2 and i=1 picks from 0-1.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list, System.Random r = null)
        {
            // Pass a seeded Random to repeat the same order.
            r = r ?? new System.Random();
            for (var i = list.Count - 1; i > 0; --i)
            {
                var j = r.Next(i + 1);
                T temp = list[j];
                list[j] = list[i];
                list[i] = temp;
            }
        }

        public static bool Swap(this Array arr, int index1, int index2)
        {
            // Only the length of the first dimension is checked.
            var length = arr.GetLength(0);
            if (index1 < 0 || index1 >= length || index2 < 0 || index2 >= length)
            {
                return false;
            }

            object temp = arr.GetValue(index2);
            arr.SetValue(arr.GetValue(index1), index2);
            arr.SetValue(temp, index1);
            return true;
        }

        public static bool Swap(this System.Collections.IList arr, int index1, int index2)
        {
            var length = (arr as System.Collections.ICollection).Count;
            if (index1 < 0 || index1 >= length || index2 < 0 || index2 >= length)
            {
                return false;
            }

            // Both indexes are checked first, so a failed swap leaves the list unchanged.
            object temp = arr[index1];
            arr[index1] = arr[index2];
            arr[index2] = temp;
            return true;
        }

        public static bool Swap<T>(this IList<T> arr, int index1, int index2)
        {
            var length = arr.Count;
            if (index1 < 0 || index1 >= length || index2 < 0 || index2 >= length)
            {
                return false;
            }

            T temp = arr[index1];
            arr[index1] = arr[index2];
            arr[index2] = temp;
            return true;
        }

        public static bool Swap<T>(this T[] arr, int index1, int index2)
        {
            var length = arr.Length;
            if (index1 < 0 || index1 >= length || index2 < 0 || index2 >= length)
            {
                return false;
            }

            T temp = arr[index1];
            arr[index1] = arr[index2];
            arr[index2] = temp;
            return true;
        }

    }
}

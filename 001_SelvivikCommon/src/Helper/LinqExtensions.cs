/*
 * Adds a depth-first tree walk and an ObservableCollection conversion for sequences.
 */
namespace Selvivik.Common.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public static class LinqExtensions
    {
        /// <summary>
        /// Lazily yields each item before its descendants, recursing through DescendBy; a null
        /// child list ends that branch. For A with children B and C, where B has child D, the order
        /// is A, B, D, C.
        /// </summary>
        public static IEnumerable<T> FindItem<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> DescendBy)
        {
            if (source != null)
            {
                foreach (T s in source)
                {
                    yield return s;
                    foreach (T e in FindItem(DescendBy(s), DescendBy))
                    {
                        yield return e;
                    }
                }
            }
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            return new ObservableCollection<T>(source);
        }

    }
}

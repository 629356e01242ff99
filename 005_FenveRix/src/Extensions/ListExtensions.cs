/*
 * Collection helpers for adding items in bulk or in order, sorting an ObservableCollection in
 * place with Move calls, running an action per item, testing overlap, and removing duplicates by
 * key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FenveRix.Extensions
{
    public static class ListExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> list, IList<T> items)
        {
            // A null or empty list adds nothing.
            if (items == null || (items != null && !items.Any()))
            {
                return;
            }

            foreach (var item in items)
            {
                list.Add(item);
            }
        }

        public static void AddSorted<T>(this IList<T> list, T item, IComparer<T> comparer = null)
        {
            if (comparer == null)
            {
                comparer = Comparer<T>.Default;
            }

            int i = 0;
            // This assumes the list is already sorted by the comparer, and the scan stops at the
            // first element not less than item. For example, inserting 3 into [1,3,5] puts it at
            // index 1, before the existing 3.
            while (i < list.Count && comparer.Compare(list[i], item) < 0)
            {
                i++;
            }

            list.Insert(i, item);
        }

        public static void Sort<T>(this ObservableCollection<T> collection) where T : IComparable
        {
            List<T> sorted = collection.OrderBy(x => x).ToList();
            for (int i = 0; i < sorted.Count(); i++)
            {
                int j = i;
                // This searches forward from i for the element that belongs at i. Positions before
                // i are already final, and equal duplicates are matched one after another.
                while (!EqualityComparer<T>.Default.Equals(collection[j], sorted[i]))
                    j++;
                collection.Move(j, i);
            }
        }

        public static void ForEach<T>(this IList<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        public static bool ContainsAny<T>(this IEnumerable<T> source, IEnumerable<T> values)
            => values.Any(value => source.Contains(value));

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                // HashSet.Add returns false for a key already seen, so only the first element for
                // each key is yielded, in source order.
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
    }
}

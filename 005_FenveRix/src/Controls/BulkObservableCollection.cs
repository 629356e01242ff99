/*
 * Extends ObservableCollection so that batch adds and removes raise one CollectionChanged event
 * instead of one per item. A shared flag silences OnCollectionChanged while each batch loop runs,
 * and the method then raises a single event itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace FenveRix.Controls
{
    public class BulkObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Only CollectionChanged is silenced. The base Add and Remove still raise PropertyChanged
        /// for Count and the indexer on every item.
        /// </summary>
        private bool suppressNotification = false;
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!suppressNotification)
                base.OnCollectionChanged(e);
        }

        public void AddRange(IEnumerable<T> list)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            suppressNotification = true;

            foreach (var item in list)
            {
                Add(item);
            }
            suppressNotification = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, list));
        }

        public void RemoveRange(IEnumerable<T> list)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            suppressNotification = true;

            foreach (var item in list)
            {
                // Items not in the collection are skipped. Remove drops only the first match, so
                // an item listed twice removes two occurrences.
                if (Contains(item))
                {
                    Remove(item);
                }
            }
            suppressNotification = false;
            // Reset tells listeners to re-read the whole collection rather than apply a per-item
            // change.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void ClearAll()
        {
            // The snapshot lets the loop remove items without modifying the sequence it is
            // iterating.
            var removedItems = this.ToList();

            suppressNotification = true;

            foreach (var item in removedItems)
            {
                if (Contains(item))
                {
                    Remove(item);
                }
            }
            suppressNotification = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

}

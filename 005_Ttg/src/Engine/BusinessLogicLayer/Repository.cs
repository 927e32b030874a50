/*
 * A List<T> wrapper that raises CollectionChanged and a "Count" PropertyChanged when its size
 * changes. Contains, IndexOf and Remove match by reference identity, not Equals. Add, AddRange and
 * Fill mutate under a lock and raise their events after releasing it. Bulk operations raise Reset
 * instead of per-item events, so listeners must re-read everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;


namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    public class Repository<T> : IList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly List<T> list;
        /// <summary>
        /// Held only by Add, AddRange and Fill; the other mutators and enumeration do not take it.
        /// </summary>
        private readonly object lockObject = new object();

        public Repository()
        {
            this.list = new List<T>();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public int Count
        {
            [DebuggerStepThrough]
            get { return this.list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            [DebuggerStepThrough]
            get
            {
                return this.list[index];
            }
            set
            {
                // The old item is read first so the Replace event carries both items. Count is
                // unchanged, so no PropertyChanged is raised.
                var oldItem = this.list[index];
                this.list[index] = value;
                OnCollectionChanged(NotifyCollectionChangedAction.Replace, value, oldItem, index);
            }
        }

        [DebuggerStepThrough]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        [DebuggerStepThrough]
        public IEnumerator<T> GetEnumerator()
        {
            return this.list.GetEnumerator();
        }
        
        public void Add(T item)
        {
            int index;
            lock (this.lockObject)
            {
                this.list.Add(item);
                // The index is taken inside the lock so it matches this item even if another Add
                // runs at the same time.
                index = this.list.Count - 1;
            }

            // Count is announced before the collection change, as in every mutator here.
            OnPropertyChanged("Count");
            OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
        }

        public void AddRange(IEnumerable<T> items)
        {
            lock (this.lockObject)
            {
                this.list.AddRange(items);
            }

            OnPropertyChanged("Count");
            // AddRange and Fill report Reset instead of listing the added items, so listeners
            // rebuild from the whole list.
            OnCollectionChanged(NotifyCollectionChangedAction.Reset);
        }

        /// <summary>
        /// Replaces the whole contents; Fill with an empty sequence simply empties the list.
        /// </summary>
        public void Fill(IEnumerable<T> items)
        {
            lock (this.lockObject)
            {
                this.list.Clear();
                this.list.AddRange(items);
            }

            OnPropertyChanged("Count");
            OnCollectionChanged(NotifyCollectionChangedAction.Reset);
        }
        
        public void Clear()
        {
            this.list.Clear();

            OnPropertyChanged("Count");
            OnCollectionChanged(NotifyCollectionChangedAction.Reset);
        }

        public bool Contains(T item)
        {
            // Two distinct objects with equal values do not count as contained.
            return this.list.Any(i => ReferenceEquals(i, item));
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            this.list.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            // Finds the first entry that is the same instance; if none exists it returns false
            // without raising any event.
            int index = this.list.FindIndex(i => ReferenceEquals(i, item));
            if (index < 0)
            {
                return false;
            }

            this.list.RemoveAt(index);

            OnPropertyChanged("Count");
            OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
			// The early return above guarantees the index is non-negative here, so this returns
			// true.
			return index >= 0;
        }

        public int IndexOf(T item)
        {
            return this.list.FindIndex(i => ReferenceEquals(i, item));
        }

        public void Insert(int index, T item)
        {
            // List<T>.Insert accepts indexes 0 through Count, where Count appends.
            this.list.Insert(index, item);

            OnPropertyChanged("Count");
            OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
        }

        public void RemoveAt(int index)
        {
            // The item is captured before removal so the Remove event can carry it.
            var item = this.list[index];
            this.list.RemoveAt(index);

            OnPropertyChanged("Count");
            OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void OnCollectionChanged(NotifyCollectionChangedAction action)
        {
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, new NotifyCollectionChangedEventArgs(action));
            }
        }
        
        protected void OnCollectionChanged(NotifyCollectionChangedAction action, T changedItem, int index)
        {
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, new NotifyCollectionChangedEventArgs(action, changedItem, index));
            }
        }

        protected void OnCollectionChanged(NotifyCollectionChangedAction action, T newItem, T oldItem, int index)
        {
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, new NotifyCollectionChangedEventArgs(action, newItem, oldItem, index));
            }
        }

        protected void OnCollectionChanged(NotifyCollectionChangedAction action, IList changedItems)
        {
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, new NotifyCollectionChangedEventArgs(action, changedItems));
            }
        }
    }
}

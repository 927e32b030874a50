/*
 * A read-only view over a Repository<T> that exposes enumeration, Count and change notifications
 * but no mutators. The constructor subscribes to the wrapped repository's events and re-raises
 * them with this view as sender. Count and enumeration read the wrapped list live, so the view is
 * never a snapshot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;


namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    public class ReadOnlyRepository<T> : IEnumerable<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Repository<T> repository;

        [DebuggerStepThrough]
        public ReadOnlyRepository(Repository<T> repository)
        {
            this.repository = repository;
            // The subscriptions are never removed, so the repository's events keep this view
            // reachable as long as the repository is.
            this.repository.CollectionChanged += RepositoryCollectionChanged;
            this.repository.PropertyChanged += RepositoryPropertyChanged;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        
        public int Count
        {
            [DebuggerStepThrough]
            get { return this.repository.Count; }
        }
        
        [DebuggerStepThrough]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        [DebuggerStepThrough]
        public IEnumerator<T> GetEnumerator()
        {
            return this.repository.GetEnumerator();
        }

        private void RepositoryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Count changes are passed on.
            if (e.PropertyName == "Count")
            {
                OnPropertyChanged(e);
            }
        }

        private void RepositoryCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The same event arguments are forwarded, so their indexes are positions in the
            // wrapped list, which this view enumerates in the same order.
            OnCollectionChanged(e);
        }
        
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        
        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}

// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a typed view on the child controls of a table or row.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.XtraReports.UI
{
    public abstract class XRControlList<T> : IEnumerable<T> where T : XRControl
    {
        private readonly XRControlCollection controls;

        protected XRControlList(XRControlCollection controls)
        {
            this.controls = controls;
        }

        public int Count
        {
            get { return controls.OfType<T>().Count(); }
        }

        public T this[int index]
        {
            get { return controls.OfType<T>().ElementAt(index); }
        }

        public void Add(T item)
        {
            controls.Add(item);
        }

        public void AddRange(T[] items)
        {
            foreach (var item in items)
                controls.Add(item);
        }

        public void Remove(T item)
        {
            controls.Remove(item);
        }

        public void Insert(int index, T item)
        {
            controls.Insert(index, item);
        }

        public void SetChildIndex(T item, int index)
        {
            controls.Remove(item);
            var items = controls.OfType<T>().ToList();
            var position = index < items.Count ? controls.IndexOf(items[index]) : controls.Count;
            controls.Insert(position, item);
        }

        public int IndexOf(T item)
        {
            return controls.OfType<T>().ToList().IndexOf(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return controls.OfType<T>().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

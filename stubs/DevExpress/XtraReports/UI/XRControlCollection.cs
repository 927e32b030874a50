// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the child controls of a control; adding a control moves it from its former parent.
using System.Collections.ObjectModel;

namespace DevExpress.XtraReports.UI
{
    public class XRControlCollection : Collection<XRControl>
    {
        private readonly XRControl owner;

        public XRControlCollection(XRControl owner)
        {
            this.owner = owner;
        }

        public XRControl this[string name]
        {
            get
            {
                foreach (var control in this)
                    if (control.Name == name)
                        return control;
                return null;
            }
        }

        public void AddRange(XRControl[] controls)
        {
            foreach (var control in controls)
                Add(control);
        }

        protected override void InsertItem(int index, XRControl item)
        {
            if (item.Parent != null && item.Parent != owner)
                item.Parent.Controls.Remove(item);
            item.Parent = owner;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                item.Parent = null;
            base.ClearItems();
        }
    }
}

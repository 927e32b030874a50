// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the bands of a report.
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.XtraReports.UI
{
    public class BandCollection : Collection<Band>
    {
        private readonly XtraReport owner;

        public BandCollection(XtraReport owner)
        {
            this.owner = owner;
        }

        public Band this[BandKind kind]
        {
            get { return this.FirstOrDefault(band => band.BandKind == kind); }
        }

        public Band this[string name]
        {
            get { return this.FirstOrDefault(band => band.Name == name); }
        }

        protected override void InsertItem(int index, Band item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }
    }
}

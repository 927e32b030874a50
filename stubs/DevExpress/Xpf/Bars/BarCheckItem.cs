// Stand-in for DevExpress.Xpf.Bars.BarCheckItem (DevExpress.Xpf.Core.v18.2): a toggle button of a bar or ribbon.
namespace DevExpress.Xpf.Bars
{
    public class BarCheckItem : BarItem
    {
        /// <summary>
        /// A plain property here, unlike DevExpress, where IsChecked is a dependency property.
        /// </summary>
        public bool? IsChecked { get; set; } = false;
    }
}

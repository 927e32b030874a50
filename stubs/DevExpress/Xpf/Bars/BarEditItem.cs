// Stand-in for DevExpress.Xpf.Bars.BarEditItem (DevExpress.Xpf.Core.v18.2): an editor (font name, size, zoom) in a bar or ribbon.
namespace DevExpress.Xpf.Bars
{
    public class BarEditItem : BarItem
    {
        public double EditWidth { get; set; } = double.NaN;

        /// <summary>
        /// A plain property here, unlike DevExpress, where EditValue is a dependency property.
        /// </summary>
        public object EditValue { get; set; }
    }
}

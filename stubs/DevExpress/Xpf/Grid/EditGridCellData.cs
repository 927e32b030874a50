// Stand-in for the DevExpress class DevExpress.Xpf.Grid.EditGridCellData.
namespace DevExpress.Xpf.Grid {
	public class EditGridCellData : GridCellData {
		public EditGridCellData(RowData rowData) : base(rowData) {
		}
	}
}

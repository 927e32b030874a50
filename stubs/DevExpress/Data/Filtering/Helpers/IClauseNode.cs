// Stand-in for the DevExpress interface DevExpress.Data.Filtering.Helpers.IClauseNode.
using DevExpress.Mvvm;

namespace DevExpress.Data.Filtering.Helpers {
	public interface IClauseNode {
	}
}

// Stand-in for the DevExpress class DevExpress.Xpf.Editors.Filtering.ClauseNode.
using System.Collections.Generic;

namespace DevExpress.Xpf.Editors.Filtering {
	public class ClauseNode {
		readonly List<DevExpress.Data.Filtering.CriteriaOperator> additionalOperands = new List<DevExpress.Data.Filtering.CriteriaOperator>();
		public ClauseNode(FilterControl owner, DevExpress.Data.Filtering.OperandProperty firstOperand) {
			Owner = owner;
			FirstOperand = firstOperand;
		}
		public FilterControl Owner { get; private set; }
		public DevExpress.Data.Filtering.OperandProperty FirstOperand { get; private set; }
		public IList<DevExpress.Data.Filtering.CriteriaOperator> AdditionalOperands { get { return additionalOperands; } }
		public void ResetAdditionalOperand(DevExpress.Data.Filtering.CriteriaOperator newOperand, int index) {
			while(additionalOperands.Count <= index)
				additionalOperands.Add(null);
			additionalOperands[index] = newOperand;
		}
	}
}

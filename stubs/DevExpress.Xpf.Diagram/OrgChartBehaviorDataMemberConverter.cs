// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.OrgChartBehaviorDataMemberConverter.
using System.ComponentModel;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Diagram {
	public class OrgChartBehaviorDataMemberConverter : StringConverter {
	}
}

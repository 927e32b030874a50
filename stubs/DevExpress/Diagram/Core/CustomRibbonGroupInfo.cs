// Stand-in for the DevExpress class DevExpress.Diagram.Core.CustomRibbonGroupInfo.
using System;
using System.Collections.Generic;

namespace DevExpress.Diagram.Core {
	public class CustomRibbonGroupInfo {
		public string Caption { get; set; }
		public string Name { get; set; }
		public string ContainerName { get; set; }
	}

	public class CustomRibbonItemInfo {
		public string Name { get; set; }
		public string Caption { get; set; }
		public string ToolTipCaption { get; set; }
		public string ToolTipDescription { get; set; }
		public string GlyphPath { get; set; }
		public string RibbonItemStyle { get; set; }
		public string ContainerName { get; set; }
		public Action Command { get; set; }
	}

	public class CustomRibbonItemsInfo {
		public CustomRibbonItemsInfo() {
			GroupInfo = new List<CustomRibbonGroupInfo>();
			ItemInfo = new List<CustomRibbonItemInfo>();
		}
		public List<CustomRibbonGroupInfo> GroupInfo { get; private set; }
		public List<CustomRibbonItemInfo> ItemInfo { get; private set; }
	}
}

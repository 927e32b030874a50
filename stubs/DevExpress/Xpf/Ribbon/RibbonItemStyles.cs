// Stand-in for the DevExpress enum DevExpress.Xpf.Ribbon.RibbonItemStyles.
using System;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Ribbon {
	[Flags]
	public enum RibbonItemStyles {
		Default = 0,
		Large = 1,
		SmallWithText = 2,
		SmallWithoutText = 4,
		All = Large | SmallWithText | SmallWithoutText
	}
}

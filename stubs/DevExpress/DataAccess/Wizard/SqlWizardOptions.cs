// Stand-in for the DevExpress enum DevExpress.DataAccess.Wizard.SqlWizardOptions.
using System;
using System.Drawing;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Wizard {
	[Flags]
	public enum SqlWizardOptions {
		None = 0,
		EnableCustomSql = 1,
		DisableNewConnections = 2,
		QueryBuilderLight = 4,
		QueryBuilderDiagramView = 64
	}
}

// Stand-in for the DevExpress enum DevExpress.DataAccess.UI.Wizard.SqlDataProviders.
using System;

namespace DevExpress.DataAccess.UI.Wizard {
	[Flags]
	public enum SqlDataProviders {
		None = 0,
		MsSqlServer = 1,
		Access = 2,
		Oracle = 4,
		MySql = 8,
		Postgres = 16,
		SQLite = 32,
		Custom = 64,
		All = MsSqlServer | Access | Oracle | MySql | Postgres | SQLite | Custom
	}
}

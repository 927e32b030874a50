// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.Sql.MasterDetail.IMasterDetailRunner.
using System.Drawing;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DataAccess.Native.Sql.MasterDetail {
	public interface IMasterDetailRunner {
		bool Run(MasterDetailModel model, MasterDetailRunnerContext context);
	}
}

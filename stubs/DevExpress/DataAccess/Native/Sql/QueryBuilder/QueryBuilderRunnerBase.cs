// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.QueryBuilder.QueryBuilderRunnerBase.
using System.Drawing;
using System.Linq;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public abstract class QueryBuilderRunnerBase {
		readonly DevExpress.DataAccess.Sql.IDBSchemaProviderEx schemaProvider;
		readonly DevExpress.DataAccess.Sql.DBSchema dbSchema;
		readonly DevExpress.DataAccess.Sql.SqlDataConnection connection;
		protected QueryBuilderRunnerBase(DevExpress.DataAccess.Sql.IDBSchemaProviderEx schemaProvider, DevExpress.DataAccess.Sql.DBSchema dbSchema, DevExpress.DataAccess.Sql.SqlDataConnection connection, DevExpress.DataAccess.Wizard.Services.IParameterService parameterService, DevExpress.DataAccess.Sql.ICustomQueryValidator customQueryValidator, DevExpress.Data.Controls.ExpressionEditor.ExpressionEditorContext expressionEditorContext) {
			this.schemaProvider = schemaProvider;
			this.dbSchema = dbSchema;
			this.connection = connection;
			ParameterService = parameterService;
			CustomQueryValidator = customQueryValidator;
			ExpressionEditorContext = expressionEditorContext;
		}
		protected DevExpress.DataAccess.Wizard.Services.IParameterService ParameterService { get; private set; }
		protected DevExpress.DataAccess.Sql.ICustomQueryValidator CustomQueryValidator { get; private set; }
		protected DevExpress.Data.Controls.ExpressionEditor.ExpressionEditorContext ExpressionEditorContext { get; private set; }
		protected abstract DevExpress.DataAccess.Sql.IQueryBuilderView CreateView(QueryBuilderViewModel vm);
		public QueryBuilderViewModel Run() {
			var schema = dbSchema ?? schemaProvider.GetSchema(connection);
			var viewModel = new QueryBuilderViewModel(schema);
			var view = CreateView(viewModel);
			var accepted = false;
			view.Ok += (s, e) => {
				if(!viewModel.Selection.Any(x => x.Parent != -1 && x.Selected == true)) {
					view.ShowError("Select at least one column.");
					return;
				}
				accepted = true;
			};
			view.Start();
			view.Stop();
			return accepted ? viewModel : null;
		}
	}
}

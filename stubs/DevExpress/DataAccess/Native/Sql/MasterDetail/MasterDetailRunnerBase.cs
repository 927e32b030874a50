// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.MasterDetail.MasterDetailRunnerBase.
using System.Drawing;
using System.Linq;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DataAccess.Native.Sql.MasterDetail {
	public abstract class MasterDetailRunnerBase : IMasterDetailRunner {
		protected abstract void Close(IMasterDetailView view);
		protected abstract IMasterDetailRunner CreateSub(LegacyEditorSettings settings);
		protected abstract IMasterDetailView CreateView();
		protected abstract void Show(IMasterDetailView view);
		public bool Run(MasterDetailModel model, MasterDetailRunnerContext context) {
			var view = CreateView();
			var presenter = new MasterDetailPresenter(model, context, CreateSub);
			var applied = false;
			view.Ok += (s, e) => {
				var errors = model.Relations.Where(x => x.KeyColumns.Count == 0).Select(x => new Error(ErrorCode.EmptyCondition, x.MasterQueryName, null)).ToArray();
				if(errors.Length > 0) {
					view.ShowError(errors);
					return;
				}
				applied = true;
				Close(view);
			};
			var initializable = view as IMasterDetailPresenterView;
			if(initializable != null)
				initializable.Initialize(presenter);
			Show(view);
			return applied;
		}
	}

	public interface IMasterDetailPresenterView {
		void Initialize(MasterDetailPresenter presenter);
	}
}

// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.MasterDetail.MasterDetailPresenter.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DataAccess.Native.Sql.MasterDetail {
	public class MasterDetailPresenter {
		readonly MasterDetailModel model;
		readonly MasterDetailRunnerContext context;
		readonly Func<LegacyEditorSettings, IMasterDetailRunner> createSubRunner;
		readonly Dictionary<string, MasterDetailQueryInfo> queries;
		public MasterDetailPresenter(MasterDetailModel model, MasterDetailRunnerContext context, Func<LegacyEditorSettings, IMasterDetailRunner> createSubRunner) {
			this.model = model;
			this.context = context;
			this.createSubRunner = createSubRunner;
			queries = model.Queries.ToDictionary(x => x.Name);
		}
		public event EventHandler DataChanged;
		public IDictionary<string, MasterDetailQueryInfo> Queries { get { return queries; } }
		public Dictionary<string, List<string>> ObjectNames { get { return model.Queries.ToDictionary(x => x.Name, x => x.Columns); } }
		public IEnumerable<MasterDetailInfo> ValidRelations { get { return model.Relations.Where(IsValid).ToArray(); } }
		public IEnumerable<MasterDetailInfo> InvalidRelations { get { return model.Relations.Where(x => !IsValid(x)).ToArray(); } }
		bool IsValid(MasterDetailInfo relation) {
			return queries.ContainsKey(relation.MasterQueryName) && queries.ContainsKey(relation.DetailQueryName)
				&& relation.KeyColumns.All(x => queries[relation.MasterQueryName].Columns.Contains(x.ParentKeyColumn) && queries[relation.DetailQueryName].Columns.Contains(x.NestedKeyColumn));
		}
		void RaiseDataChanged() {
			DataChanged?.Invoke(this, EventArgs.Empty);
		}
		public Warning CheckForWarningsRelation(MasterDetailInfo relation) {
			var exists = model.Relations.Any(x => x.MasterQueryName == relation.MasterQueryName && x.DetailQueryName == relation.DetailQueryName);
			return new Warning(exists ? WarningCode.NoWarning : WarningCode.NeedToCreate) {
				MasterQueryName = relation.MasterQueryName,
				DetailQueryName = relation.DetailQueryName
			};
		}
		public void AddCondition(string masterQuery, string masterColumn, string detailQuery, string detailColumn, Func<Warning, bool> confirm) {
			var info = new MasterDetailInfo(masterQuery, detailQuery, masterColumn, detailColumn);
			if(!confirm(CheckForWarningsRelation(info)))
				return;
			var relation = model.Relations.FirstOrDefault(x => x.MasterQueryName == masterQuery && x.DetailQueryName == detailQuery);
			if(relation == null)
				model.Relations.Add(info);
			else
				relation.KeyColumns.Add(new RelationColumnInfo(masterColumn, detailColumn, DevExpress.DataAccess.Sql.ConditionType.Equal));
			RaiseDataChanged();
		}
		public void RemoveCondition(string relationName, string masterQuery, string masterColumn, string detailQuery, string detailColumn) {
			RemoveCondition(relationName, masterQuery, masterColumn, detailQuery, detailColumn, true);
		}
		public void RemoveCondition(string relationName, string masterQuery, string masterColumn, string detailQuery, string detailColumn, bool removeEmptyRelation) {
			var relation = model.Relations.FirstOrDefault(x => x.Name == relationName);
			if(relation == null)
				return;
			relation.KeyColumns.RemoveAll(x => x.ParentKeyColumn == masterColumn && x.NestedKeyColumn == detailColumn);
			if(removeEmptyRelation && relation.KeyColumns.Count == 0)
				model.Relations.Remove(relation);
			RaiseDataChanged();
		}
		public void UpdateCondition(string relationName, MasterDetailInfo relation, RelationColumnInfo column, string masterQuery, string masterColumn, string detailQuery, string detailColumn, bool validate) {
			var index = relation.KeyColumns.IndexOf(column);
			if(index < 0)
				return;
			relation.KeyColumns[index] = new RelationColumnInfo(masterColumn, detailColumn, column.ConditionOperator);
			RaiseDataChanged();
		}
		public void EditRelation(string relationName) {
			var relation = model.Relations.FirstOrDefault(x => x.Name == relationName);
			if(relation != null && createSubRunner(new LegacyEditorSettings(LegacyEditorMode.ExplicitMasterDetail, relationName)).Run(model, context))
				RaiseDataChanged();
		}
		public void EditQuery(string queryName) {
			if(context.EditQuery != null && context.EditQuery(queryName))
				RaiseDataChanged();
		}
	}
}

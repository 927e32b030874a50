// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.QueryBuilder.QueryBuilderViewModel.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public class QueryBuilderViewModel : IQueryBuilderViewModel {
		readonly DevExpress.DataAccess.Sql.DBSchema schema;
		int nextId;
		public QueryBuilderViewModel(DevExpress.DataAccess.Sql.DBSchema schema) {
			this.schema = schema;
			Selection = new SelectionList();
		}
		public SelectionList Selection { get; private set; }
		public IEnumerable<string> AvailableTables { get { return schema.Tables.Select(x => x.Name); } }
		IEnumerable<SelectionItemData> Tables { get { return Selection.Where(x => x.Parent == -1); } }
		IEnumerable<SelectionItemData> ColumnsOf(SelectionItemData table) {
			return Selection.Where(x => x.Parent == table.Id);
		}
		IDictionary<string, IEnumerable<string>> GetTablesInfo() {
			return Tables.ToDictionary(x => x.Name, x => ColumnsOf(x).Select(c => c.Name).ToArray().AsEnumerable());
		}
		public void OnTableAddToSelection(string tableName, Func<IJoinEditorView> createJoinEditorView) {
			var table = schema.Tables.FirstOrDefault(x => x.Name == tableName);
			if(table == null)
				return;
			var existing = Tables.ToArray();
			var alias = tableName;
			for(int i = 1; existing.Any(x => x.Name == alias); i++)
				alias = tableName + "_" + i;
			var tableItem = new SelectionItemData { Id = nextId++, Name = alias };
			Selection.Add(tableItem);
			foreach(var column in table.Columns)
				Selection.Add(new SelectionItemData { Id = nextId++, Parent = tableItem.Id, Name = column.Name, ForeignKey = table.ForeignKeys.Any(x => x.Column == column.Name) ? SelectionItemData.FKState.ForeignKey : SelectionItemData.FKState.None });
			if(existing.Length == 0 || createJoinEditorView == null)
				return;
			var join = new DevExpress.DataAccess.Sql.Join(new DevExpress.DataAccess.Sql.Table(existing.Last().Name, null), new DevExpress.DataAccess.Sql.Table(alias, null), DevExpress.Xpo.DB.JoinType.Inner);
			if(createJoinEditorView().EditJoin(join, GetTablesInfo()) && join.KeyColumns.Count > 0)
				AddJoin(join);
		}
		void AddJoin(DevExpress.DataAccess.Sql.Join join) {
			var column = Selection.FindNode(join.Nested.ActualName, join.KeyColumns[0].NestedKeyColumn);
			if(column != null)
				column.JoinedTo.Add(join);
		}
		IEnumerable<DevExpress.DataAccess.Sql.Join> Joins { get { return Selection.SelectMany(x => x.JoinedTo).ToArray(); } }
		public void OnTableRemoveFromSelection(string tableName, Func<IEnumerable<string>, bool> confirmRemoving) {
			var table = Selection.FindNode(tableName, null);
			if(table == null || !confirmRemoving(new[] { tableName }))
				return;
			foreach(var column in Selection.ToArray())
				foreach(var join in column.JoinedTo.Where(x => x.Parent.ActualName == tableName || x.Nested.ActualName == tableName).ToArray())
					column.JoinedTo.Remove(join);
			foreach(var item in ColumnsOf(table).Concat(new[] { table }).ToArray())
				Selection.Remove(item);
		}
		public void OnJoinWithForeignKey(string parentTableName, string nestedTableName) {
			var nested = schema.Tables.FirstOrDefault(x => x.Name == nestedTableName);
			var key = nested == null ? null : nested.ForeignKeys.FirstOrDefault(x => x.PrimaryKeyTable == parentTableName);
			if(key == null)
				return;
			var join = new DevExpress.DataAccess.Sql.Join(new DevExpress.DataAccess.Sql.Table(parentTableName, null), new DevExpress.DataAccess.Sql.Table(nestedTableName, null), DevExpress.Xpo.DB.JoinType.Inner);
			join.KeyColumns.Add(new RelationColumnInfo(key.PrimaryKeyColumn, key.Column, DevExpress.DataAccess.Sql.ConditionType.Equal));
			AddJoin(join);
		}
		public void OnEditJoin(string tableName, Func<IJoinEditorView> createJoinEditorView) {
			var join = Joins.FirstOrDefault(x => x.Nested.ActualName == tableName);
			if(join != null)
				createJoinEditorView().EditJoin(join, GetTablesInfo());
		}
		DevExpress.DataAccess.Sql.Join FindJoin(string parentTableName, string nestedTableName) {
			return Joins.FirstOrDefault(x => x.Parent.ActualName == parentTableName && x.Nested.ActualName == nestedTableName);
		}
		public void OnAddRelation(string parentTableName, string parentColumnName, string nestedTableName, string nestedColumnName, Action<string, string, string, string> circularRelationWarning) {
			if(FindJoin(nestedTableName, parentTableName) != null) {
				circularRelationWarning(parentTableName, parentColumnName, nestedTableName, nestedColumnName);
				return;
			}
			var join = FindJoin(parentTableName, nestedTableName);
			if(join == null) {
				join = new DevExpress.DataAccess.Sql.Join(new DevExpress.DataAccess.Sql.Table(parentTableName, null), new DevExpress.DataAccess.Sql.Table(nestedTableName, null), DevExpress.Xpo.DB.JoinType.Inner);
				join.KeyColumns.Add(new RelationColumnInfo(parentColumnName, nestedColumnName, DevExpress.DataAccess.Sql.ConditionType.Equal));
				AddJoin(join);
			} else
				join.KeyColumns.Add(new RelationColumnInfo(parentColumnName, nestedColumnName, DevExpress.DataAccess.Sql.ConditionType.Equal));
		}
		public void OnEditRelation(string parentTableName, string parentColumnName, string nestedTableName, string nestedColumnName, Func<IJoinEditorView> createRelationEditorView, Func<string, string, bool> confirmJoinTypeUpdating) {
			var join = FindJoin(parentTableName, nestedTableName);
			if(join == null)
				return;
			var oldType = join.Type;
			if(createRelationEditorView().EditJoin(join, GetTablesInfo()) && join.Type != oldType && !confirmJoinTypeUpdating(parentTableName, nestedTableName))
				join.Type = oldType;
		}
		public void OnRemoveRelation(string parentTableName, string parentColumnName, string nestedTableName, string nestedColumnName, Func<IEnumerable<string>, bool> confirmTablesRemoving) {
			var join = FindJoin(parentTableName, nestedTableName);
			if(join == null)
				return;
			join.KeyColumns.RemoveAll(x => x.ParentKeyColumn == parentColumnName && x.NestedKeyColumn == nestedColumnName);
			if(join.KeyColumns.Count == 0)
				foreach(var column in Selection.Where(x => x.JoinedTo.Contains(join)).ToArray())
					column.JoinedTo.Remove(join);
		}
		public void OnColumnAddToQueryGrid(int index, string tableName, string columnName, bool selected) {
			var node = Selection.FindNode(tableName, columnName);
			if(node != null)
				node.Selected = selected;
		}
		public void OnColumnChangeSortedAsc(string tableName, string columnName) {
			var node = Selection.FindNode(tableName, columnName);
			if(node == null)
				return;
			node.SortedAsc = !node.SortedAsc;
			if(node.SortedAsc)
				node.SortedDesc = false;
		}
		public void OnColumnChangeSortedDesc(string tableName, string columnName) {
			var node = Selection.FindNode(tableName, columnName);
			if(node == null)
				return;
			node.SortedDesc = !node.SortedDesc;
			if(node.SortedDesc)
				node.SortedAsc = false;
		}
		public void OnColumnChangeGroupBy(string tableName, string columnName) {
			var node = Selection.FindNode(tableName, columnName);
			if(node != null)
				node.GroupedBy = !node.GroupedBy;
		}
	}
}

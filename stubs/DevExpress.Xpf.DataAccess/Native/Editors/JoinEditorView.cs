// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.Native.Editors.JoinEditorView.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class JoinEditorView : IJoinEditorView {
		readonly IJoinEditorDialogAccessor dialogAccessor;
		readonly IDisplayNameProvider displayNameProvider;
		IJoinEditorUI joinEditorUI;
		public JoinEditorView(IJoinEditorDialogAccessor dialogAccessor, IDisplayNameProvider displayNameProvider) {
			this.dialogAccessor = dialogAccessor;
			this.displayNameProvider = displayNameProvider;
		}
		public bool AllowAddItems { get; set; }
		public bool AllowRemoveItems { get; set; }
		public DevExpress.Xpo.DB.JoinType JoinType { get; set; }
		public IJoinEditorUI JoinEditorUI { get { return joinEditorUI; } }
		public void EnsureJoinEditorUI(IJoinEditorUI joinEditorUI) {
			this.joinEditorUI = joinEditorUI;
		}
		AliasedItem CreateItem(string name, string table) {
			var displayName = displayNameProvider == null ? null : displayNameProvider.GetFieldDisplayName(table == null ? new[] { name } : new[] { table, name });
			return new AliasedItem(name, displayName);
		}
		bool IJoinEditorView.EditJoin(Join join, IDictionary<string, IEnumerable<string>> tables) {
			JoinType = join.Type;
			var aliasedTables = tables.ToDictionary(x => CreateItem(x.Key, null), x => x.Value.Select(c => CreateItem(c, x.Key)).ToArray().AsEnumerable());
			var viewModel = JoinEditorViewModel.Create(this);
			var parent = aliasedTables.Keys.FirstOrDefault(x => x.ItemName == join.Parent.ActualName);
			var nested = aliasedTables.Keys.FirstOrDefault(x => x.ItemName == join.Nested.ActualName);
			var items = join.KeyColumns.Select(c => ConditionControlHelper.CreateEmptyCondition(aliasedTables, AllowRemoveItems)
				.Setup(parent, nested, new AliasedItem(c.ParentKeyColumn, null), new AliasedItem(c.NestedKeyColumn, null))).ToList();
			if(items.Count == 0)
				items.Add(ConditionControlHelper.CreateEmptyCondition(aliasedTables, false).Setup(parent, nested));
			viewModel.Initialize(items);
			var result = false;
			dialogAccessor.DoWithService(dialog => {
				var commands = new OkCancelCommandManager().GenerateCommands(e => {
					if(viewModel.ItemsSource.Any(x => x.LeftColumn == null || x.RightColumn == null)) {
						e.Cancel = true;
						joinEditorUI?.MessageBoxAccessor.DoWithService(box => box.ShowMessage(DataAccessUILocalizer.GetString(DataAccessUIStringId.JoinEditorFillAllFieldsException), DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageBoxWarningTitle), MessageButton.OK, MessageIcon.Warning));
						return;
					}
					result = true;
				}, null);
				dialog.ShowDialog(commands, DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilder_EditRelation), viewModel);
			});
			if(!result)
				return false;
			join.Type = viewModel.JoinType;
			join.KeyColumns.Clear();
			join.KeyColumns.AddRange(viewModel.ItemsSource.Select(x => new RelationColumnInfo(x.LeftColumn.ItemName, x.RightColumn.ItemName, ConditionType.Equal)));
			return true;
		}
	}
}

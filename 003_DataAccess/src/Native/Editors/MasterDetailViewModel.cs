/*
 * View model behind the master-detail editor. It mirrors a MasterDetailPresenter's relations into
 * RelationGroups, one per master query, and each group holds Relation items whose Condition rows
 * follow the relation's key columns. Initialize must run first: it subscribes to DataChanged and
 * builds the groups allowed by the legacy settings mode. After that, RefreshData reconciles
 * groups, relations and conditions in place instead of rebuilding them. Apply raises the Ok event
 * and reports cancellation through the cancelApply flag, which ShowError and ShowWarning set while
 * the handlers run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using DevExpress.DataAccess.Localization;
using DevExpress.DataAccess.Native;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using DevExpress.Utils;
using LegacyEditorMode = DevExpress.DataAccess.Native.Sql.MasterDetail.LegacyEditorMode;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class MasterDetailViewModel : ViewModelBase, IMasterDetailEditorViewModel, IMasterDetailView {
		public static IMasterDetailEditorViewModel Create(IMessageBoxAccessor messageBoxAccessor, bool useLegacyMasterDetailEditor) {
			return ViewModelSource.Create(() => new MasterDetailViewModel(messageBoxAccessor, useLegacyMasterDetailEditor));
		}

		public static IMasterDetailEditorViewModel Create(IMessageBoxAccessor messageBoxAccessor, LegacyEditorSettings settings, bool useLegacyMasterDetailEditor) {
			return ViewModelSource.Create(() => new MasterDetailViewModel(messageBoxAccessor, settings, useLegacyMasterDetailEditor));
		}

		readonly ObservableCollection<RelationGroup> relationGroups = new ObservableCollection<RelationGroup>();

		readonly LegacyEditorSettings settings;
		readonly IMessageBoxAccessor messageBoxAccessor;
		/// <summary>
		/// Assigned by Initialize. InitializeCore and RefreshData dereference it, so Initialize
		/// must come before them.
		/// </summary>
		internal MasterDetailPresenter Presenter;

		/// <summary>
		/// Backing delegate for the explicitly implemented IMasterDetailView.Ok event, which Apply
		/// invokes.
		/// </summary>
		EventHandler ok;
		readonly bool useLegacyMasterDetailEditor;

		event EventHandler IMasterDetailView.Ok {
			add { ok += value; }
			remove { ok -= value; }
		}

		public ObservableCollection<RelationGroup> RelationGroups {
			get { return relationGroups; }
		}

		public bool UseLegacyMasterDetailEditor {
			get { return useLegacyMasterDetailEditor; }
		}

		protected MasterDetailViewModel(IMessageBoxAccessor messageBoxAccessor, LegacyEditorSettings settings, bool useLegacyMasterDetailEditor) {
			Guard.ArgumentNotNull(messageBoxAccessor, "messageBoxAccessor");

			this.messageBoxAccessor = messageBoxAccessor;
			this.settings = settings;
			this.useLegacyMasterDetailEditor = useLegacyMasterDetailEditor;
		}

		protected MasterDetailViewModel(IMessageBoxAccessor messageBoxAccessor, bool useLegacyMasterDetailEditor)
			: this(messageBoxAccessor, LegacyEditorSettings.Default, useLegacyMasterDetailEditor) {
		}

		/// <summary>
		/// Detaches from the previous presenter before attaching to the new one, so changes on the
		/// old presenter no longer trigger RefreshData.
		/// </summary>
		public void Initialize(MasterDetailPresenter presenter) {
			Presenter.Do(x => x.DataChanged -= OnPresenderDataChanged);
			Presenter = presenter;
			Presenter.Do(x => x.DataChanged += OnPresenderDataChanged);

			InitializeCore();
		}

		private void InitializeCore() {

			// Invalid relations are included as well, and Union drops any relation that appears in
			// both lists.
			var allMasterDetails = Presenter.ValidRelations.Union(Presenter.InvalidRelations).ToList();

			// ExplicitMasterDetail starts with only the master query of the relation named
			// settings.Name, or with no group if no relation has that name. The other modes start
			// with one group per presenter object name.
			switch(settings.Mode) {
				case LegacyEditorMode.ExplicitMasterDetail:
					var masterDetail = allMasterDetails.FirstOrDefault(r => r.Name == settings.Name);

					if(masterDetail != null) {
						relationGroups.Add(RelationGroup.Create(masterDetail.MasterQueryName, Presenter));
					}
					break;
				default:

					foreach(var queryName in Presenter.ObjectNames.Keys) {
						// In MasterDetailFromParameterGroup mode a query is kept only if it is the
						// named one or is the master of some relation. For example, with
						// settings.Name "A", a query "B" that is master of nothing is skipped.
						if(settings.Mode == LegacyEditorMode.MasterDetailFromParameterGroup && queryName != settings.Name && allMasterDetails.All(r => r.MasterQueryName != queryName)) {
							continue;
						}
						
						relationGroups.Add(RelationGroup.Create(queryName, Presenter));
					}

					break;
			}
			
			// RefreshData adds a group for any relation's master that is still missing, so even
			// ExplicitMasterDetail mode can end up with groups for other masters.
			RefreshData();
		}

		private void RefreshData() {
			// Works in passes: make sure every master query has a group, make sure every
			// MasterDetailInfo has a Relation with synced conditions, then remove Relations whose
			// info is gone. Groups left empty are kept.
			var validMasterDetails = Presenter.ValidRelations.Union(Presenter.InvalidRelations).ToList();

			foreach(var masterDetail in validMasterDetails) {
				var currentGroup = relationGroups.FirstOrDefault(g => g.Name == masterDetail.MasterQueryName);
				if(currentGroup == null) {
					currentGroup = RelationGroup.Create(masterDetail.MasterQueryName, Presenter);
					relationGroups.Add(currentGroup);
				}

				var uniqueName = masterDetail.Name;
				if(currentGroup.Relations.Any(r => r.Name == uniqueName)) {
					var prefixNameHelper = new PrefixNameGenerator(uniqueName, "_", 1);
					uniqueName = prefixNameHelper.GenerateName(n => currentGroup.Relations.Any(r => r.Name == n));
				}
				// Matching on Info reuses an existing Relation object instead of creating a new
				// one on each refresh.
				var relation = currentGroup.Relations.FirstOrDefault(r => r.Info == masterDetail);
				if(relation == null) {
					relation = Relation.Create(currentGroup, masterDetail, Presenter);
					currentGroup.Relations.Add(relation);
				}

				InitializeRelation(relation, masterDetail);
			}

			// Removals are collected first because removing items from Relations while enumerating
			// it would throw.
			var relationGroupRelationsToDelete = new List<KeyValuePair<RelationGroup, Relation>>();
			foreach(var relationGroup in relationGroups) {
				foreach(var relation in relationGroup.Relations) {
					if(!validMasterDetails.Contains(relation.Info))
						relationGroupRelationsToDelete.Add(new KeyValuePair<RelationGroup, Relation>(relationGroup, relation));
				}
			}

			foreach(var relationGroupRelationToDelete in relationGroupRelationsToDelete) {
				relationGroupRelationToDelete.Key.Relations.Remove(relationGroupRelationToDelete.Value);
			}
		}

		private void OnPresenderDataChanged(object sender, EventArgs e) {
			RefreshData();
		}

		private bool IsGroupEditable(string queryName) {
			return (settings.Mode != LegacyEditorMode.MasterDetailFromParameterGroup || queryName == settings.Name) && settings.Mode != LegacyEditorMode.ReadOnly;
		}

		/// <summary>
		/// Aligns Conditions with KeyColumns by index. A condition whose Info matches stays. One
		/// that describes the same tables and columns is rebound to the new column. One that sits
		/// just before the expected match is removed. Otherwise a new condition is inserted.
		/// Example: conditions [a, x, b] against key columns [a, b]; at index 1, x is removed
		/// because b follows it, leaving [a, b].
		/// </summary>
		private void InitializeRelation(Relation relation, MasterDetailInfo masterDetail) {
			int i = 0;
			foreach(RelationColumnInfo keyColumn in masterDetail.KeyColumns) {
				if(relation.Conditions.Count > i) {
					if(keyColumn != relation.Conditions[i].Info) {
						if(CompareColumnAndConditionControl(masterDetail, keyColumn, relation.Conditions[i])) {
							relation.Conditions[i].SetColumnInfo(keyColumn);
						} else if(relation.Conditions.Count > i + 1 && keyColumn == relation.Conditions[i + 1].Info) {
							relation.Conditions.Remove(relation.Conditions[i]);
						} else {
							relation.Conditions.Insert(i, Condition.Create(relation, keyColumn, Presenter, settings));
						}
					}

				} else {
					relation.Conditions.Add(Condition.Create(relation, keyColumn, Presenter, settings));
				}

				i++;
			}

			// Trims conditions past the last key column; for example, three conditions for two key
			// columns leaves two.
			while(relation.Conditions.Count > i) {
				relation.Conditions.Remove(relation.Conditions[i]);
			}
		}

		/// <summary>
		/// Returns true only when the master and detail query names and the parent and nested key
		/// column names all equal the condition's left and right table and column names.
		/// </summary>
		static bool CompareColumnAndConditionControl(MasterDetailInfo relation, RelationColumnInfo column, Condition condition) {
			if(relation.MasterQueryName != condition.LeftTableName)
				return false;
			if(relation.DetailQueryName != condition.RightTableName)
				return false;
			if(column.ParentKeyColumn != condition.LeftColumnName)
				return false;
			if(column.NestedKeyColumn != condition.RightColumnName)
				return false;

			return true;
		}

		/// <summary>
		/// Clears cancelApply, raises Ok synchronously, then copies the flag into e.Cancel. Cancel
		/// ends up true only if a handler calls ShowError or gets a declined ShowWarning during the
		/// raise. Command(false) keeps the POCO view model from generating a command for this
		/// method.
		/// </summary>
		[Command(false)]
		public void Apply(CancelEventArgs e) {
			cancelApply = false;
			ok.Do(x => x(this, EventArgs.Empty));

			e.Cancel = this.cancelApply;
			this.cancelApply = false;
		}

		/// <summary>
		/// Needs an ICurrentWindowService registered for this view model; the result of GetService
		/// is used without a null check.
		/// </summary>
		[Command(false)]
		public void Close() {
			var service = GetService<ICurrentWindowService>();
			service.Close();
		}

		void IMasterDetailView.RefreshData() {
			RefreshData();
		}

		/// <summary>
		/// Set by ShowError or a declined ShowWarning while the Ok handlers run, and read back by
		/// Apply.
		/// </summary>
		bool cancelApply;
		/// <summary>
		/// Every call cancels the apply, even when the errors produce no message text to show.
		/// </summary>
		void IMasterDetailView.ShowError(IEnumerable<Error> errors) {
			cancelApply = true;

			var messageBoxService = GetService<IMessageBoxService>();
			var message = GetErrorMessage(errors);
			if(!string.IsNullOrEmpty(message)) {
				messageBoxAccessor.DoWithService(service =>
					service.ShowMessage(message, DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageBoxErrorTitle), MessageButton.OK, MessageIcon.Error)
				);
			}
		}

		/// <summary>
		/// Returns true to go on. NoWarning passes. A column type mismatch asks the user with
		/// OK/Cancel and goes on only on OK. Any other code returns false. The result also sets
		/// cancelApply.
		/// </summary>
		bool IMasterDetailView.ShowWarning(Warning warning) {
			var result = false;
			switch(warning.Code) {
				case WarningCode.NoWarning:
					result = true;
					break;
				case WarningCode.FilterColumnWithDifferentDataTypes:

					var confirmation = string.Format(DataAccessUILocalizer.GetString(DataAccessUIStringId.MasterDetailEditorColumnsHasDifferentTypesConfirmation),
					                                 warning.MasterQueryName,
					                                 warning.MasterColumnName, warning.MasterColumnType,
					                                 warning.DetailQueryName,
					                                 warning.DetailColumnName, warning.DetailColumnType);
					messageBoxAccessor.DoWithService(service => result = service.ShowMessage(confirmation,
					                                   DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageBoxWarningTitle),
					                                   MessageButton.OKCancel, MessageIcon.Information) == MessageResult.OK);
					break;
			}

			cancelApply = !result;
			return result;
		}

		/// <summary>
		/// Builds text only for EmptyCondition and DuplicateRelation and skips other codes. It
		/// returns null when there is no text and the message itself when there is one. For
		/// several, it returns a header followed by tab-bulleted messages joined by a comma and a
		/// newline.
		/// </summary>
		private static string GetErrorMessage(IEnumerable<Error> errors) {
			var messages = new List<string>();
			foreach(var error in errors) {
				switch(error.Code) {
					case ErrorCode.EmptyCondition:
						messages.Add(DataAccessUILocalizer.GetString(DataAccessUIStringId.JoinEditorFillAllFieldsException));
						break;
					case ErrorCode.DuplicateRelation:
						messages.Add(string.IsNullOrEmpty(error.ColumnName) ?
							string.Format(DataAccessLocalizer.GetString(DataAccessStringId.ConfigureMasterDetailFormQueryErrorMessage), error.QueryName) :
							string.Format(DataAccessLocalizer.GetString(DataAccessStringId.ConfigureMasterDetailFormQueryColumnErrorMessage), error.QueryName, error.ColumnName));
						break;
				}
			}

			if(messages.Count == 0) return null;
			if(messages.Count == 1) return messages[0];
			return string.Format("{0}{1}{2}", DataAccessUILocalizer.GetString(DataAccessUIStringId.MasterDetailEditorMultipleValidationErrorsMessage), Environment.NewLine, string.Join(string.Format(",{0}", Environment.NewLine), messages.Select(m => string.Format("\t• {0}", m))));
		}
	}
}

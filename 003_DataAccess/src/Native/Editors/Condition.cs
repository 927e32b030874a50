/*
 * View model for one join condition of a master-detail relation: it holds the left and right query
 * and column names, offers menus for picking them from the presenter's object names, and forwards
 * edits to the presenter. The constructor seeds the four names from the relation and column info,
 * builds the menus, and only then sets initialized. Property setters run during construction would
 * otherwise call UpdateCondition too early. After that, each change to a name property calls
 * UpdateCondition, which sends all four names to presenter.UpdateCondition. RemoveCondition asks
 * the presenter to drop the condition.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    [POCOViewModel]
    public class Condition {
        readonly Relation parentRelation;
        readonly LegacyEditorSettings settings;
        readonly MasterDetailPresenter presenter;

        /// <summary>
        /// Stays false until the constructor finishes, so UpdateCondition ignores the name
        /// assignments made while seeding.
        /// </summary>
        bool initialized;

        /// <summary>
        /// Instances come from ViewModelSource so the bindable properties raise change
        /// notifications and call UpdateCondition; the constructor is protected.
        /// </summary>
        public static Condition Create(Relation parentRelation, RelationColumnInfo info, MasterDetailPresenter presenter, LegacyEditorSettings settings) {
            Condition viewModel = ViewModelSource.Create(() => new Condition(parentRelation, info, presenter, settings));
            return viewModel;
        }

        [BindableProperty(OnPropertyChangedMethodName = "UpdateCondition")]
        public virtual string LeftTableName { get; set; }
        [BindableProperty(OnPropertyChangedMethodName = "UpdateCondition")]
        public virtual string LeftColumnName { get; set; }
        [BindableProperty(OnPropertyChangedMethodName = "UpdateCondition")]
        public virtual string RightTableName { get; set; }
        [BindableProperty(OnPropertyChangedMethodName = "UpdateCondition")]
        public virtual string RightColumnName { get; set; }
        public ConditionType ConditionType { get; set; }
        public RelationColumnInfo Info { get; private set; }
        public IDictionary<string, IEnumerable<string>> Tables { get; private set; }

        public IEnumerable<MenuItem> LeftTableNames { get; private set; }
        public IEnumerable<MenuItem> LeftColumnNames { get; private set; }
        public IEnumerable<MenuItem> RightTableNames { get; private set; }
        public IEnumerable<MenuItem> RightColumnNames { get; private set; }

        protected Condition(Relation parentRelation, RelationColumnInfo info, MasterDetailPresenter presenter, LegacyEditorSettings settings) {
            this.parentRelation = parentRelation;
            this.presenter = presenter;
            this.settings = settings;

            // The names are set before the menus are built because the table menus filter against
            // them.
            LeftTableName = parentRelation.Info.MasterQueryName;
            LeftColumnName = info.ParentKeyColumn;
            RightTableName = parentRelation.Info.DetailQueryName;
            RightColumnName = info.NestedKeyColumn;
            ConditionType = info.ConditionOperator;

            SetColumnInfo(info);

            Tables = CreateTables(presenter.ObjectNames);

            // Where is lazy and its lambda reads RightTableName each time the menu is enumerated,
            // so the right-hand table is left out as it currently stands; picking an item sets
            // LeftTableName and so triggers UpdateCondition.
            LeftTableNames = Tables
                .Where(o => o.Key != RightTableName)
                .Select(o => new MenuItem(o.Key, s => LeftTableName = s));

            RightTableNames = Tables
                .Where(o => o.Key != LeftTableName)
                .Select(o => new MenuItem(o.Key, s => RightTableName = s));

            // Column menus use the column lists of the tables named at construction; if a table is
            // not a key, columns stays null and Return gives an empty menu.
            IEnumerable<string> columns = null;
            Tables.TryGetValue(LeftTableName, out columns);
            LeftColumnNames = columns.Return(x => x.Select(c => new MenuItem(c, s => LeftColumnName = s)), Enumerable.Empty<MenuItem>);

            // TryGetValue sets columns to null on a miss, so the left table's columns cannot carry
            // over into the right menu.
            Tables.TryGetValue(RightTableName, out columns);
            RightColumnNames = columns.Return(x => x.Select(c => new MenuItem(c, s => RightColumnName = s)), Enumerable.Empty<MenuItem>);

            initialized = true;
        }

        /// <summary>
        /// Copies into a new dictionary keyed by object name; the column lists are the same List
        /// instances, not copies.
        /// </summary>
        IDictionary<string, IEnumerable<string>> CreateTables(Dictionary<string, List<string>> objectNames) {
            var result = new Dictionary<string, IEnumerable<string>>();
            foreach (var k in objectNames) {
                result.Add(k.Key, k.Value);
            }
            return result;
        }

        public void RemoveCondition() {
            presenter.RemoveCondition(parentRelation.Name, LeftTableName, LeftColumnName, RightTableName, RightColumnName, false);
        }

        /// <summary>
        /// The last argument is true in every settings mode except Creating.
        /// </summary>
        protected void UpdateCondition() {
            if(initialized)
                presenter.UpdateCondition(parentRelation.Name, parentRelation.Info, Info, LeftTableName, LeftColumnName, RightTableName, RightColumnName, !(settings.Mode == LegacyEditorMode.Creating));
        }

        /// <summary>
        /// Info is not a bindable property, so replacing it does not trigger UpdateCondition.
        /// </summary>
        internal void SetColumnInfo(RelationColumnInfo column) {
            Info = column;
        }
    }
}

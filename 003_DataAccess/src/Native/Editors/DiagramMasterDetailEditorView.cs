/*
 * Shows master-detail queries and their relations as a diagram. When a view model with a presenter
 * arrives, each query gets a diagram position, a MasterDetailQuery with its columns is added to
 * Queries, and Connectors is synced to the presenter's valid relations. Afterwards the presenter's
 * DataChanged event resyncs Connectors. New conditions drawn in the view come back through
 * AddConditionCommand, which passes them to the presenter.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Utils;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class DiagramMasterDetailEditorView : MasterDetailEditorViewBase {
        public static readonly System.Windows.DependencyProperty QueriesProperty;
        static readonly System.Windows.DependencyPropertyKey QueriesPropertyKey;
        public static readonly System.Windows.DependencyProperty ConnectorsProperty;
        static readonly System.Windows.DependencyPropertyKey ConnectorsPropertyKey;

        /// <summary>
        /// Both collections are read-only dependency properties with null defaults. The instance
        /// constructor sets them through their keys.
        /// </summary>
        static DiagramMasterDetailEditorView() {
            DependencyPropertyRegistrator<DiagramMasterDetailEditorView>.New()
                .RegisterReadOnly(d => d.Queries, out QueriesPropertyKey, out QueriesProperty, (ObservableCollection<MasterDetailQuery>)null)
                .RegisterReadOnly(d => d.Connectors, out ConnectorsPropertyKey, out ConnectorsProperty, (ObservableCollection<ConnectorInfo>)null)
                .OverrideDefaultStyleKey();
        }

        readonly ICommand<ConditionInfo> addConditionCommand;

        public DiagramMasterDetailEditorView() {
            this.Queries = new ObservableCollection<MasterDetailQuery>();
            this.Connectors = new ObservableCollection<ConnectorInfo>();
            this.addConditionCommand = DelegateCommandFactory.Create<ConditionInfo>(AddCondition);
        }

        public ICommand<ConditionInfo> AddConditionCommand {
            get { return addConditionCommand; }
        }

        /// <summary>
        /// Null when ViewModel is null or is not a MasterDetailViewModel.
        /// </summary>
        internal MasterDetailPresenter Presenter {
            get { return (ViewModel as MasterDetailViewModel).With(x => x.Presenter); }
        }
        public ObservableCollection<MasterDetailQuery> Queries {
            get { return (ObservableCollection<MasterDetailQuery>)GetValue(QueriesProperty); }
            private set { SetValue(QueriesPropertyKey, value); }
        }
        public ObservableCollection<ConnectorInfo> Connectors {
            get { return (ObservableCollection<ConnectorInfo>)GetValue(ConnectorsProperty); }
            private set { SetValue(ConnectorsPropertyKey, value); }
        }

        protected override void OnViewModelChanged() {
            base.OnViewModelChanged();
            if (ViewModel == null || Presenter == null)
                return;
            Presenter.DataChanged += (s, e) => UpdateConnectrs();
            // The first free x is 20 past the rightmost edge of any already placed table, or 20
            // when none is placed. For example, tables spanning 50 to 150 and 200 to 350 give
            // (370, 20).
            var pos = new PointFloat(Presenter.Queries.Values.Select(q => q.Meta).Where(meta => meta != null && !meta.IsEmpty).Select(meta => meta.Pos.X + meta.Size.Width).Union(new float[] { 0 }).Max() + 20, 20);
            foreach (var p in Presenter.ObjectNames) {
                var queryName = p.Key;
                var meta = Presenter.Queries[queryName].Meta ?? new TableMetaInfo();
                // Each unplaced table gets width 100 at pos, and pos then moves 120 to the right.
                // In the example the next table starts at 490, 20 past this one.
                if (meta.IsEmpty) {
                    meta.Size = new SizeF(100, 0);
                    meta.Pos = pos;
                    pos.Offset(120, 0);
                    Presenter.Queries[queryName].Meta = meta;
                }
                var masterdetailQuery = new MasterDetailQuery(p.Key);
                foreach (var k in p.Value) {
                    masterdetailQuery.Columns.Add(new MasterDetailColumn(masterdetailQuery, k));
                }
                Queries.Add(masterdetailQuery);
            }
            UpdateConnectrs();
        }
        void UpdateConnectrs() {
            // Makes one ConnectorInfo per key column pair of every valid relation, so a relation
            // joined on two columns yields two connectors that share its name.
            var toAdd = Presenter.ValidRelations.SelectMany(detail => detail.KeyColumns, (d, c) => new ConnectorInfo(d.Name, d.MasterQueryName, c.ParentKeyColumn, d.DetailQueryName, c.NestedKeyColumn)).ToArray();
            // Connectors is diffed rather than rebuilt. Unchanged connectors keep their instances,
            // and only real additions and removals raise collection notifications.
            foreach (var info in toAdd) {
                if (!Connectors.Any(x => x.Equals(info)))
                    Connectors.Add(info);
            }
            // Iterates a copy because removing from Connectors while enumerating it would throw.
            foreach (var info in Connectors.ToArray()) {
                if (!toAdd.Any(x => x.Equals(info)))
                    Connectors.Remove(info);
            }
        }
        /// <summary>
        /// The cast requires a MasterDetailViewModel. The presenter receives the four names
        /// together with the view model's ShowWarning as a callback.
        /// </summary>
        void AddCondition(ConditionInfo info) {
            var viewModel = ViewModel;
            ((MasterDetailViewModel)ViewModel).Presenter.AddCondition(info.MasterQuery, info.MasterColumn, info.DetailQuery, info.DetailColumn, viewModel.ShowWarning);
        }
    }
}

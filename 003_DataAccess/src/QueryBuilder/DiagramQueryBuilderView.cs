/*
 * Mirrors the query builder view model's Selection list into two observable collections a diagram
 * can bind to. Items holds one QueryBuilderTable per top-level selection entry, with that entry's
 * columns nested inside it. Connectors holds one QueryBuilderColumnsConnector per key-column pair
 * of each join. When a view model is attached, existing entries are replayed, and from then on the
 * Selection's ListChanged event keeps both collections in step. Each column entry's JoinedTo list
 * is also watched, and the joins dictionary keeps a snapshot of it, because a deletion event does
 * not carry the removed item. Property changes on entries are forwarded as change notifications on
 * the matching wrapper.
 */
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.ComponentModel;
using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Native.Sql;
using DevExpress.DataAccess.Localization;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Diagram;

namespace DevExpress.Xpf.DataAccess.QueryBuilder {
    [TemplatePart(Name = PART_DiagramControl, Type = typeof(DiagramControl))]
    public class DiagramQueryBuilderView : QueryBuilderViewBase {
        const string PART_DiagramControl = "PART_DiagramControl";

        public static readonly DependencyProperty ItemsProperty;
        static readonly DependencyPropertyKey ItemsPropertyKey;

        public static readonly DependencyProperty ConnectorsProperty;
        static readonly DependencyPropertyKey ConnectorsPropertyKey;

        /// <summary>
        /// Both collections are read-only dependency properties, so only the private keys can set
        /// them. The instance constructor assigns them once, and outside code can change only their
        /// contents. The default style key is overridden so the control's template is looked up for
        /// this type.
        /// </summary>
        static DiagramQueryBuilderView() {
            DependencyPropertyRegistrator<DiagramQueryBuilderView>.New()
            .RegisterReadOnly(d => d.Items, out ItemsPropertyKey, out ItemsProperty, default(ObservableCollection<QueryBuilderTable>))
            .RegisterReadOnly(d => d.Connectors, out ConnectorsPropertyKey, out ConnectorsProperty, default(ObservableCollection<QueryBuilderColumnsConnector>))
            .OverrideDefaultStyleKey();
        }

        public DiagramQueryBuilderView() {
            this.Items = new ObservableCollection<QueryBuilderTable>();
            this.Connectors = new ObservableCollection<QueryBuilderColumnsConnector>();
            this.selectionItemsData = new Collection<SelectionItemData>();
            this.joins = new Dictionary<BindingList<Join>, ICollection<Join>>();
        }

        public ObservableCollection<QueryBuilderTable> Items {
            get { return ((ObservableCollection<QueryBuilderTable>)GetValue(ItemsProperty)); }
            private set { SetValue(ItemsPropertyKey, value); }
        }

        public ObservableCollection<QueryBuilderColumnsConnector> Connectors {
            get { return (ObservableCollection<QueryBuilderColumnsConnector>)GetValue(ConnectorsProperty); }
            private set { SetValue(ConnectorsPropertyKey, value); }
        }

        DiagramControl diagramControl;

        /// <summary>
        /// Selection entries this view is subscribed to, in the order they were added.
        /// OnSelectionListChanged indexes into this list with the deleted position, so it has to
        /// stay in the same order as the view model's Selection.
        /// </summary>
        Collection<SelectionItemData> selectionItemsData;
        /// <summary>
        /// For each column entry's JoinedTo list, the joins last seen in it. This snapshot is
        /// compared with the live list to find which join a deletion removed.
        /// </summary>
        IDictionary<BindingList<Join>, ICollection<Join>> joins;

        /// <summary>
        /// Entries are replayed in Selection order. A column needs its table to be in Items
        /// already, so a table must come before its columns in the list. Connectors for each entry
        /// are built right after it is added, and their ends are looked up through Selection, not
        /// Items.
        /// </summary>
        protected override void OnQueryBuilderViewModelChanged() {
            base.OnQueryBuilderViewModelChanged();
            if(this.QueryBuilderViewModel != null) {
                (this.QueryBuilderViewModel.Selection).ListChanged += OnSelectionListChanged;

                foreach(SelectionItemData i in this.QueryBuilderViewModel.Selection) {
                    this.AddItem2(i);
                    foreach(Join join in i.JoinedTo)
                        this.AddConnectors(join);
                }
            }
        }

        /// <summary>
        /// The sender is matched by reference to the tracked entry that owns it, and Single throws
        /// if no entry or more than one owns that list. The owning column is told that its
        /// ForeignKey state may have changed before the list change is applied.
        /// </summary>
        void OnJoinedToListChanged(object sender, ListChangedEventArgs e) {
            BindingList<Join> joinList = (BindingList<Join>)sender;
            QueryBuilderColumn c = FindColumnBySelectionItemData(this.selectionItemsData.Single(x => (object)x.JoinedTo == joinList));
            c.RaisePropertyChanged(x => x.ForeignKey);
            switch(e.ListChangedType) {
                // An added join gets its connectors and is recorded in the snapshot.
                case ListChangedType.ItemAdded:
                    this.AddConnectors(joinList[e.NewIndex]);
                    joins[joinList].Add(joinList[e.NewIndex]);
                    break;
                case ListChangedType.ItemDeleted:
                    // Any tracked join that is no longer in the live list, compared by reference,
                    // was deleted. Its connectors are found with Join.EqualityComparer and
                    // removed, and then it leaves the snapshot. ToArray copies each query so the
                    // collections are not changed while they are being enumerated.
                    ICollection<Join> tracked = joins[joinList];
                    foreach(Join removed in tracked.Where(x => !joinList.Any(y => ReferenceEquals(y, x))).ToArray()) {
                        foreach(QueryBuilderColumnsConnector removedConnector in this.Connectors.Where(x => Join.EqualityComparer.Equals(x.Join, removed)).ToArray())
                            this.Connectors.Remove(removedConnector);
                        tracked.Remove(removed);
                    }
                    break;
                case ListChangedType.Reset:
                    // On reset, each connector whose join matches a tracked join is removed, and
                    // that join is dropped from the snapshot. The loop runs over a copy of
                    // Connectors so it can remove items inside the loop.
                    ICollection<Join> jlst = joins[joinList];
                    foreach(QueryBuilderColumnsConnector connector in this.Connectors.ToArray()) {
                        if(jlst.Any(x => Join.EqualityComparer.Equals(x, connector.Join))) {
                            this.Connectors.Remove(connector);
                            jlst.Remove(connector.Join);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Only additions and deletions are handled; other change kinds are ignored.
        /// </summary>
        void OnSelectionListChanged(object sender, ListChangedEventArgs e) {
            switch(e.ListChangedType) {
                case ListChangedType.ItemAdded:
                    this.AddItem2(this.QueryBuilderViewModel.Selection[e.NewIndex]);
                    break;
                case ListChangedType.ItemDeleted:
                    // For a deletion, e.NewIndex is the position the item had, which is why
                    // selectionItemsData must mirror the order of Selection.
                    this.RemoveItem2(this.selectionItemsData[e.NewIndex]);
                    break;
            }
        }

        /// <summary>
        /// Does nothing beyond the base call until the template has supplied a diagram control;
        /// after that it opens the diagram's in-place editor.
        /// </summary>
        protected override void RenameTable(string name) {
            base.RenameTable(name);
            if(this.diagramControl == null)
                return;

            this.diagramControl.ShowEditor();
        }

        #region items

        /// <summary>
        /// Subscribes to the entry and records it first. Parent == -1 marks a table; any other
        /// value marks a column whose Parent is its table's Id.
        /// </summary>
        private void AddItem2(SelectionItemData item) {
            this.SubscribeOnSelectionItemData(item);
            this.selectionItemsData.Add(item);

            // Display names come from QueryBuilderUI.DisplayNameProvider only in light mode with a
            // provider set.
            bool useLightModeName = QueryBuilderUI.UseLightMode && QueryBuilderUI.DisplayNameProvider != null;
            if(item.Parent == -1) {
                QueryBuilderTable tbl = QueryBuilderTable.Create(item,
                    useLightModeName ? QueryBuilderUI.DisplayNameProvider : null);
                this.Items.Add(tbl);
            } else {
                // Single throws when no table with that Id is in Items, or when several are.
                QueryBuilderTable parentTable = this.Items.Single(x => x.Id == item.Parent);

                // An entry without a Name gets the localized function field name. Otherwise it
                // gets the provider's field name or the raw name, and if the provider returns
                // null, item.Name is used.
                string fieldDisplayName = item.Name == null ? DataAccessLocalizer.GetString(DataAccessStringId.QueryBuilderFunctionItemFieldName)
                    : useLightModeName ? QueryBuilderUI.DisplayNameProvider.GetFieldDisplayName(parentTable.Name, item.Name) : item.Name;

                parentTable.Columns.Add(QueryBuilderColumn.Create(item, fieldDisplayName ?? item.Name));
                // Only columns get JoinedTo tracking, because OnJoinedToListChanged looks up a
                // column for every tracked list.
                this.OnSelectionColumnDataAdded(item);
            }
        }

        /// <summary>
        /// A table is removed from Items by its Id; for a column, only its join tracking is
        /// released.
        /// </summary>
        private void RemoveItem2(SelectionItemData item) {
            this.UnsubscribeFromSelectionItemData(item);
            this.selectionItemsData.Remove(item);

            if(item.Parent == -1)
                this.Items.Remove(this.Items.Single(x => x.Id == item.Id));
            else
                this.OnSelectionColumnDataRemoved(item);
        }

        void SubscribeOnSelectionItemData(SelectionItemData item) {
            item.PropertyChanged += OnItemPropertyChanged;
        }

        void UnsubscribeFromSelectionItemData(SelectionItemData item) {
            item.PropertyChanged -= OnItemPropertyChanged;
        }

        /// <summary>
        /// Hooks the column's JoinedTo list and stores a copy of its current joins as the snapshot.
        /// Dictionary.Add throws if the same list is already tracked.
        /// </summary>
        void OnSelectionColumnDataAdded(SelectionItemData column) {
            column.JoinedTo.ListChanged += OnJoinedToListChanged;

            Collection<Join> list = new Collection<Join>();
            foreach(Join j in column.JoinedTo) {
                list.Add(j);
            }
            this.joins.Add(column.JoinedTo, list);
        }

        /// <summary>
        /// Drops the snapshot and unhooks the list, the reverse of OnSelectionColumnDataAdded.
        /// </summary>
        void OnSelectionColumnDataRemoved(SelectionItemData column) {
            this.joins.Remove(column.JoinedTo);
            column.JoinedTo.ListChanged -= OnJoinedToListChanged;
        }

        /// <summary>
        /// Maps the changed property name to a notification on the wrapper that exposes that
        /// property; other property names are ignored.
        /// </summary>
        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
            SelectionItemData data = (SelectionItemData)sender;
            if(e.PropertyName == SelectedPropertyName) {
                if(data.Parent == -1)
                    this.FindTableBySelectionItemData(data).RaisePropertyChanged(x => x.Selected);
                else {
                    // A column's selection change also notifies its table, so the table's Selected
                    // is read again.
                    this.FindColumnBySelectionItemData(data).RaisePropertyChanged(x => x.Selected);
                    this.FindTableBySelectionItemData(data).RaisePropertyChanged(x => x.Selected);
                }
            } else if(e.PropertyName == AggregatedPropertyName)
                this.FindColumnBySelectionItemData(data).RaisePropertyChanged(x => x.Aggregated);
            else if(e.PropertyName == GroupedByPropertyName)
                this.FindColumnBySelectionItemData(data).RaisePropertyChanged(x => x.GroupedBy);
            else if(e.PropertyName == SortedAscPropertyName)
                this.FindColumnBySelectionItemData(data).RaisePropertyChanged(x => x.SortedAsc);
            else if(e.PropertyName == SortedDescPropertyName)
                this.FindColumnBySelectionItemData(data).RaisePropertyChanged(x => x.SortedDesc);
        }

        /// <summary>
        /// Property names are taken once from the member expressions and compared with
        /// PropertyChangedEventArgs.PropertyName.
        /// </summary>
        static readonly string AggregatedPropertyName = ExpressionHelper.GetPropertyName<SelectionItemData, bool>(x => x.Aggregated);
        static readonly string GroupedByPropertyName = ExpressionHelper.GetPropertyName<SelectionItemData, bool>(x => x.GroupedBy);
        static readonly string SortedAscPropertyName = ExpressionHelper.GetPropertyName<SelectionItemData, bool>(x => x.SortedAsc);
        static readonly string SortedDescPropertyName = ExpressionHelper.GetPropertyName<SelectionItemData, bool>(x => x.SortedDesc);
        static readonly string SelectedPropertyName = ExpressionHelper.GetPropertyName<SelectionItemData, bool?>(x => x.Selected);

        #endregion items

        #region connectors
        /// <summary>
        /// For each key column pair, both ends are looked up in Selection by table ActualName and
        /// column name, and the pair is skipped when either end is not found. The connector runs
        /// from the parent key column's Id to the nested key column's Id. Connectors compare by
        /// those two Ids, so a pair already present is neither added again nor given this join.
        /// </summary>
        void AddConnectors(Join join) {
            foreach(RelationColumnInfo o in join.KeyColumns) {
                SelectionItemData from = QueryBuilderViewModel.Selection.FindNode(join.Parent.ActualName, o.ParentKeyColumn);
                SelectionItemData to = QueryBuilderViewModel.Selection.FindNode(join.Nested.ActualName, o.NestedKeyColumn);

                if(from != null && to != null) {
                    QueryBuilderColumnsConnector connector = new QueryBuilderColumnsConnector(from.Id, to.Id);
                    if(!this.Connectors.Contains(connector)) {
                        connector.EnsureJoin(join);
                        this.Connectors.Add(connector);
                    }
                }
            }
        }

        void RemoveConnectors() {
        }

        #endregion connectors

        #region misc
        /// <summary>
        /// Searches every table's columns in turn, comparing by reference, and returns null when no
        /// column wraps the entry.
        /// </summary>
        QueryBuilderColumn FindColumnBySelectionItemData(SelectionItemData itemData) {
            foreach(QueryBuilderTable item in this.Items)
                foreach(var column in item.Columns) {
                    if((object)column.ColumnItemData == (object)itemData)
                        return column;
                }
            return null;
        }

        QueryBuilderTable FindTableBySelectionItemData(SelectionItemData itemData) {
            // A table entry is its own table, while a column uses its Parent. For example, a
            // column with Id 7 and Parent 2 finds the table with Id 2. Returns null if there is no
            // match.
            int id = itemData.Parent == -1 ? itemData.Id : itemData.Parent;

            foreach(QueryBuilderTable item in this.Items)
                if(item.Id == id)
                    return item;
            return null;
        }
        #endregion misc

        #region template
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // diagramControl stays null if the template lacks the part or the part is not a
            // DiagramControl; RenameTable checks for this.
            diagramControl = this.GetTemplateChild(PART_DiagramControl) as DiagramControl;
        }
        #endregion template
    }
}

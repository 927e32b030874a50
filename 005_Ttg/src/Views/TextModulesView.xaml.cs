/*
 * Code-behind for a grid of text modules that builds its columns in code and feeds its three
 * combo-box columns with the distinct non-empty packet, category and group values from the module
 * repository, refilled whenever the focused row changes. Once a TextModulesViewModel becomes the
 * DataContext, its events drive the grid: they close the editor before saving, bracket bulk
 * updates, detach and reattach the item source around saving and loading, and restore or save the
 * layout XML. A favourites link toggles a Flag filter, remembering the view model's packet,
 * category and group selection while it is on.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using DevExpress.Xpf.Grid;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Controls;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.ViewModels;
namespace Jalbebex.Ttg.Views {
    /// <summary>
    /// Interaction logic for TextModulesView.xaml
    /// </summary>
    public partial class TextModulesView : UserControl {
        /// <summary>
        /// These collections are created once and stored as column Tags, so FillCollections refills
        /// these same instances rather than replacing them.
        /// </summary>
        readonly ObservableCollection<object> packetCollection;
        readonly ObservableCollection<object> categoryCollection;
        readonly ObservableCollection<object> groupCollection;
        /// <summary>
        /// Selection captured when the favourites filter is switched on; null until then, in which
        /// case clearing falls back to the matching wildcard.
        /// </summary>
        string previousPacket;
        string previousCategory;
        string previousGroup;
        public TextModulesView() {
            InitializeComponent();
            // Must exist before InitializeColumns, which fills them and hands them to the columns.
            packetCollection = new ObservableCollection<object>();
            categoryCollection = new ObservableCollection<object>();
            groupCollection = new ObservableCollection<object>();
            InitializeColumns();
            DataContextChanged += (sender, args) => {
                // Direct cast: any DataContext that is not a TextModulesViewModel, including null,
                // throws here.
                var viewModel = (TextModulesViewModel)DataContext;

                // Commits a cell still being edited so its value is part of what gets saved.
                viewModel.BeforeSave += (s, a) => TextModulesGridControl.View.CloseEditor();

                // Paired with EndDataUpdate below so the grid does not refresh on every change
                // during a bulk update.
                viewModel.DataUpdatingStarted += (s2, a2) => TextModulesGridControl.BeginDataUpdate();

                viewModel.DataUpdatingCompleted += (s2, a2) => TextModulesGridControl.EndDataUpdate();

                viewModel.Loading += (s, a) => {

                    // Attaches the source only when it is detached, as after Saving; otherwise the
                    // existing binding is kept.
                    if (TextModulesGridControl.ItemsSource == null)
                        TextModulesGridControl.ItemsSource = viewModel.FilteredTextModules;

                };

                // Detaches the grid during a save; the next Loading reattaches
                // FilteredTextModules.
                viewModel.Saving += (s, a) => TextModulesGridControl.ItemsSource = null;

                viewModel.RequestLoadLayout += (s, a) => {
                    try {
                        TextModulesGridControl.RestoreLayoutFromXml(a.LayoutPath);
                    } catch (XmlException ex) {
                        Event.LogException(ex, true);
                    }
                };

                viewModel.RequestSaveLayout += (s, a) => {
                    TextModulesGridControl.SaveLayoutToXml(a.LayoutPath);
                };

                // Refreshing on focus change lets values typed into other rows appear in the combo
                // lists.
                MainTableView.FocusedRowHandleChanged += (s, a) => FillCollections();
                
            };

            Loaded += (sender, args) => {
                // Syncs the link text with a Flag filter that a restored layout may have applied;
                // the lookup is null when no column has that name.
                var column = TextModulesGridControl.Columns["Flag"];
                if (column != null && column.IsFiltered) {
                    FilterFavoritesHyperlinkText.Text = "Favoriten-Filter aufheben";
                }
            };

            TextModulesGridControl.PreviewMouseUp += (s, a) => {
                var gridControl = (GridControl)s;
                var hitInfo = ((TableView)gridControl.View).CalcHitInfo(a.OriginalSource as DependencyObject);
                // A click in the empty area below the last row selects all rows.
                if (hitInfo.HitTest == TableViewHitTest.EmptyAreaBelowRows) {
                    gridControl.SelectAll();
                }
            };
        }

        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e) {
            var hitInfo = MainTableView.CalcHitInfo((DependencyObject)e.OriginalSource);

            // Double-clicks outside any row (handle int.MinValue) or on a cell get default
            // handling, so cell editing still works; other spots on a row open the editor command
            // instead.
            if (MainTableView.GetRowHandleByMouseEventArgs(e) == int.MinValue || hitInfo.InRowCell) {
                base.OnPreviewMouseDoubleClick(e);
                return;
            }

            e.Handled = true;
            var viewModel = (TextModulesViewModel) DataContext;

            viewModel.EditCurrentTextModuleCommand?.Execute(null);
        }


        /// <summary>
        /// Each list holds the distinct non-empty values of one property across the repository,
        /// sorted; for example packets "B", "", "A", "B" yield "A", "B".
        /// </summary>
        private void FillCollections() {

            packetCollection.Fill(TextModule.Repository.GroupBy(s => s.Packet)
                .OrderBy(d => d.Key)
                .Where(d => d.Key != string.Empty)
                .Select(d => d.Key));

            categoryCollection.Fill(TextModule.Repository.GroupBy(s => s.Category)
                .OrderBy(d => d.Key)
                .Where(d => d.Key != string.Empty)
                .Select(d => d.Key));

            groupCollection.Fill(TextModule.Repository.GroupBy(s => s.Group)
                .OrderBy(d => d.Key)
                .Where(d => d.Key != string.Empty)
                .Select(d => d.Key));

        }

        private void InitializeColumns() {
            // Fills the lists up front so the combo columns have values before any row is focused.
            FillCollections();

            var columns = new List<GridColumn>();
            columns.Add(new GridColumn {
                FieldName = "RowHandle",
                Style = (Style)Application.Current.Resources["RowHandleColumnStyle"]
            });
            
            columns.Add(new GridColumn {
                FieldName = "Packet",
                Header = Strings.Packet,
                Style = (Style)Application.Current.Resources["ComboBoxColumnStyle"],
                Tag = packetCollection
            });

            columns.Add(new GridColumn {
                FieldName = "Category",
                Header = Strings.Category,
                Style = (Style)Application.Current.Resources["ComboBoxColumnStyle"],
                Tag = categoryCollection
            });

            columns.Add(new GridColumn {
                FieldName = "Group",
                Header = Strings.Group,
                Style = (Style)Application.Current.Resources["ComboBoxColumnStyle"],
                Tag = groupCollection
            });

            // Value sort mode orders this column by its underlying value rather than its display
            // text.
            columns.Add(new GridColumn {
                FieldName = "Number",
                Header = "Nr.",
                SortMode = DevExpress.XtraGrid.ColumnSortMode.Value,
                Style = (Style)Application.Current.Resources["DefaultColumnStyle"]
            });

            columns.Add(new GridColumn {
                FieldName = "Text",
                Header = Strings.Text,
                Style = (Style)Application.Current.Resources["TextBoxColumnStyle"]
            });

            columns.Add(new GridColumn {
                FieldName = "Usage",
                Header = "TB-Info",
                Style = (Style)Application.Current.Resources["TextBoxColumnStyle"]
            });

            foreach (var c in columns) {
                // Names each column "<FieldName>GridColumn" unless resizing was explicitly
                // disabled.
                if (c.AllowResizing != DevExpress.Utils.DefaultBoolean.False)
                    c.Name = c.FieldName + "GridColumn";
                TextModulesGridControl.Columns.Add(c);
            }
        }

        private void ListViewsButtonClick(object sender, RoutedEventArgs e) {
            ListViewsPopup.IsOpen = true;
        }

        private void AvailableViewsListBoxSelectionChanged(object sender, SelectionChangedEventArgs e) {
            ListViewsPopup.IsOpen = false;
        }

        /// <summary>
        /// The unbound RowHandle column shows the 1-based position of the row in the grid: row
        /// handle 0 displays "1", so numbers follow the current sort and filter.
        /// </summary>
        private void TextModulesGridControlCustomUnboundColumnData(object sender, GridColumnDataEventArgs e) {
            if (e.Column != null && e.Column.FieldName == "RowHandle" && e.IsGetData) {
                var rowHandle = TextModulesGridControl.GetRowHandleByListIndex(e.ListSourceRowIndex);
                e.Value = (rowHandle + 1).ToString();
            }
        }

        private void FilterFavoritesHyperlinkOnClick(object sender, RoutedEventArgs args) {
            var column = TextModulesGridControl.Columns["Flag"];
            if (column != null) {
                // Switching off: drop the Flag filter and put back the selection saved when it was
                // switched on.
                if (column.IsFiltered) {
                    TextModulesGridControl.ClearColumnFilter(column);
                    var viewModel1 = (TextModulesViewModel)DataContext;
                    // Fallback covers a filter that was already active at load, when nothing was
                    // saved.
                    viewModel1.CurrentPacket = previousPacket ?? Wildcard.AllPackets;
                    viewModel1.CurrentCategory = previousCategory ?? Wildcard.AllCategories;
                    viewModel1.CurrentGroup = previousGroup ?? Wildcard.AllGroups;
                    FilterFavoritesHyperlinkText.Text = "Nur Favoriten anzeigen";
                } else {
                    var viewModel2 = (TextModulesViewModel)DataContext;
                    // Saved before the selection is widened to the wildcards so the flag filter
                    // covers all modules.
                    previousPacket = viewModel2.CurrentPacket;
                    previousCategory = viewModel2.CurrentCategory;
                    previousGroup = viewModel2.CurrentGroup;
                    viewModel2.CurrentPacket = Wildcard.AllPackets;
                    viewModel2.CurrentCategory = Wildcard.AllCategories;
                    viewModel2.CurrentGroup = Wildcard.AllGroups;
                    // Assigning FilterString replaces the whole grid filter, showing only rows
                    // whose Flag is above zero.
                    TextModulesGridControl.FilterString = "[Flag] > 0";
                    FilterFavoritesHyperlinkText.Text = "Favoriten-Filter aufheben";
                }
                
            }
        }
    }
}

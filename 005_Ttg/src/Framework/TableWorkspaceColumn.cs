/*
 * Describes one grid column's display, grouping and sorting settings as a bindable object built on
 * DevExpress column types. Every setter stores the value and raises PropertyChanged with the
 * property's name only when the value actually changes, so bound views update without redundant
 * notifications. The Type member feeds ColumnTemplateSelector, which looks up a cell template
 * resource named after it.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using DevExpress.XtraGrid;
using DevExpress.Xpf.Grid;
using DevExpress.Data;

namespace Jalbebex.Ttg.Framework
{
    public class TableWorkspaceColumn: INotifyPropertyChanged
    {
        private string fieldName;
        private string header;
        /// <summary>
        /// New columns start 128 units wide and visible.
        /// </summary>
        private int width = 128;
        private FixedStyle @fixed;
        private bool visible = true;
        private int visibleIndex;
        /// <summary>
        /// -1 marks the column as in no group, the grid's convention for ungrouped columns;
        /// VisibleIndex and SortIndex start at 0.
        /// </summary>
        private int groupIndex = -1;
        private ColumnSortMode sortMode;
        private ColumnSortOrder sortOrder;
        private int sortIndex;
        private SettingsType type;
        private ObservableCollection<object> subItems;
        private UnboundColumnType unboundType;

        public TableWorkspaceColumn(SettingsType type)
        {
            // Set through the property, but no handler can be attached yet, so the event reaches
            // no one; passing Default raises nothing at all, since the field already holds 0.
            this.Type = type;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string FieldName
        {
            get { return this.fieldName; }

            set
            {
                // Uses ordinal string comparison, so setting the same text again raises nothing.
                if (this.fieldName != value) {
                    this.fieldName = value;
                    this.RaisePropertyChanged("FieldName");
                }
            }
        }
        public string Header
        {
            get { return this.header; }

            set
            {
                if (this.header != value) {
                    this.header = value;
                    this.RaisePropertyChanged("Header");
                }
            }
        }
        public int Width
        {
            get { return this.width; }

            set
            {
                if (this.width != value) {
                    this.width = value;
                    this.RaisePropertyChanged("Width");
                }
            }
        }
        public FixedStyle Fixed
        {
            get { return this.@fixed; }

            set
            {
                if (this.@fixed != value) {
                    this.@fixed = value;
                    this.RaisePropertyChanged("Fixed");
                }
            }
        }
        public bool Visible
        {
            get { return this.visible; }

            set
            {
                if (this.visible != value) {
                    this.visible = value;
                    this.RaisePropertyChanged("Visible");
                }
            }
        }
        public int VisibleIndex
        {
            get { return this.visibleIndex; }

            set
            {
                if (this.visibleIndex != value) {
                    this.visibleIndex = value;
                    this.RaisePropertyChanged("VisibleIndex");
                }
            }
        }
        public SettingsType Type
        {
            get { return this.type; }

            set
            {
                // Type is what ColumnTemplateSelector turns into a resource key, so this value
                // decides which cell template a column gets.
                if (this.type != value) {
                    this.type = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }
        public int SortIndex
        {
            get { return this.sortIndex; }

            set
            {
                if (this.sortIndex != value) {
                    this.sortIndex = value;
                    this.RaisePropertyChanged("SortIndex");
                }
            }
        }
        public ColumnSortMode SortMode
        {
            get { return this.sortMode; }

            set
            {
                if (this.sortMode != value) {
                    this.sortMode = value;
                    this.RaisePropertyChanged("SortMode");
                }
            }
        }
        public ColumnSortOrder SortOrder
        {
            get { return this.sortOrder; }

            set
            {
                if (this.sortOrder != value) {
                    this.sortOrder = value;
                    this.RaisePropertyChanged("SortOrder");
                }
            }
        }
        public ObservableCollection<object> SubItems
        {
            get { return this.subItems; }

            set
            {
                // Compares references: assigning a different collection raises SubItems, while
                // adding or removing items inside the current one raises only that collection's
                // CollectionChanged.
                if (this.subItems != value) {
                    this.subItems = value;
                    this.RaisePropertyChanged("SubItems");
                }
            }
        }
        public int GroupIndex
        {
            get { return this.groupIndex; }

            set
            {
                if (this.groupIndex != value) {
                    this.groupIndex = value;
                    this.RaisePropertyChanged("GroupIndex");
                }
            }
        }
        public UnboundColumnType UnboundType
        {
            get { return this.unboundType; }

            set
            {
                if (this.unboundType != value) {
                    this.unboundType = value;
                    this.RaisePropertyChanged("UnboundType");
                }
            }
        }
        /// <summary>
        /// Copies the handler to a local first so a subscriber removed on another thread between
        /// the null check and the call cannot cause a null reference.
        /// </summary>
        private void RaisePropertyChanged(string proprtyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(proprtyName));
            }
        }

        /// <summary>
        /// Member names double as resource-key prefixes in ColumnTemplateSelector, e.g. TextBox
        /// looks up "TextBoxColumnTemplate", so renaming a member needs a matching resource rename.
        /// </summary>
        public enum SettingsType
        {
            Default = 0,
            ReadOnly = 1,
            Average = 2,
            Grade = 3,
            TextBox = 4,
            ComboBox = 5,
            CheckBox = 6,
            Star = 7,
            GenderComboBox = 8,
            ReadOnlyComboBox = 9,
            DateTime = 10,
            Time = 11,
            RowHandle = 12,
            ReadOnlyTextBox = 13
        }
    }
}

/*
 * Two template controls for the query builder. QueryBuilderFilterStringEditor builds the filter
 * editor's property list from an object type's public properties, hiding those marked not
 * browsable, plus any additional properties, and re-validates after each change. Its
 * ApplyFilterCommand forwards to the FilterControl found in its template. DataPreviewControl
 * derives grid columns from its bound data: from a ResultTable's column list when there is one,
 * otherwise from the public properties of the first item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Editors.Filtering;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    [TemplatePart(Name = PART_FilterControl, Type = typeof(FilterControl))]
    public class QueryBuilderFilterStringEditor : FilterStringUITypeEditorBase {
        const string PART_FilterControl = "PART_FilterControl";

        static QueryBuilderFilterStringEditor() {
            DependencyPropertyRegistrator<QueryBuilderFilterStringEditor>.New()
                .Register(d => d.AdditionalProperties, out AdditionalPropertiesProperty, null,
                    d => d.OnAdditionalPropertiesChanged())
                .Register(d => d.ObjectType, out ObjectTypeProperty, null, d => d.OnObjectTypeChanged())
                .Register(d => d.FiltersView, out FiltersViewProperty, null)
                .Register(d => d.DisplayNameProvider, out DisplayNameProviderProperty, null)
                .OverrideDefaultStyleKey();
        }

        public QueryBuilderFilterStringEditor() {
            // The command does nothing until OnApplyTemplate has found the template part, because
            // filterControl is null before then.
            applyFilterCommand = DelegateCommandFactory.Create(() => filterControl.Do(x => x.ApplyFilter()));
        }

        FilterControl filterControl;

        readonly ICommand applyFilterCommand;

        public ICommand ApplyFilterCommand {
            get { return applyFilterCommand; }
        }

        public FiltersView FiltersView {
            get { return (FiltersView) GetValue(FiltersViewProperty); }
            set { SetValue(FiltersViewProperty, value); }
        }

        public PropertyInfoCollection AdditionalProperties {
            get { return (PropertyInfoCollection) GetValue(AdditionalPropertiesProperty); }
            set { SetValue(AdditionalPropertiesProperty, value); }
        }

        public IDisplayNameProvider DisplayNameProvider {
            get { return (IDisplayNameProvider) GetValue(DisplayNameProviderProperty); }
            set { SetValue(DisplayNameProviderProperty, value); }
        }

        public Type ObjectType {
            get { return (Type) GetValue(ObjectTypeProperty); }
            set { SetValue(ObjectTypeProperty, value); }
        }

        void OnObjectTypeChanged() {
            // A type change rebuilds everything: the property list and the hidden names are reset,
            // so properties from a previous type do not linger.
            PropertyList.Clear();
            SetValue(HiddenPropertiesPropertyKey, new List<string>());
            if (ObjectType != null)
            foreach (var p in ObjectType.GetProperties()) {
                var attribute =
                    (BrowsableAttribute) Attribute.GetCustomAttribute(p, typeof(BrowsableAttribute));
                // Only an explicit Browsable(false) hides a property; properties without the
                // attribute are listed.
                if (attribute != null && !attribute.Browsable) {
                    HiddenProperties.Add(p.Name);
                    continue;
                }
                PropertyList.Add(new BoundPropertyData(p.Name, p.PropertyType));
            }
            // Additional properties are appended after the type's own properties, so both sources
            // end up in one list.
            if (AdditionalProperties != null)
                foreach (var p in AdditionalProperties)
                    PropertyList.Add(new BoundPropertyData(p.Name, p.Type));
            ValidateAndSet();
        }

        void OnAdditionalPropertiesChanged() {
            // Entries are appended to the existing list without clearing it first. A null
            // collection leaves both the list and validation untouched.
            if (AdditionalProperties == null) return;
            foreach (var p in AdditionalProperties) {
                PropertyList.Add(new BoundPropertyData(p.Name, p.Type));
            }
            ValidateAndSet();
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            // The cast yields null when the template lacks the part, which leaves
            // ApplyFilterCommand doing nothing.
            filterControl = (FilterControl) GetTemplateChild(PART_FilterControl);
        }

        public static readonly DependencyProperty AdditionalPropertiesProperty;
        public static readonly DependencyProperty ObjectTypeProperty;
        public static readonly DependencyProperty FiltersViewProperty;
        public static readonly DependencyProperty DisplayNameProviderProperty;
    }

    public class DataPreviewControl : System.Windows.Controls.Control {
        static DataPreviewControl() {
            DependencyPropertyRegistrator<DataPreviewControl>.New()
                .Register(d => d.Data, out DataProperty, null, d => d.OnDataChanged())
                .OverrideDefaultStyleKey();
        }

        public DataPreviewControl() {
            Columns = new ObservableCollection<Grid.GridColumn>();
        }

        public IEnumerable Data {
            get { return (IEnumerable) GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Columns are cleared first, so a null Data leaves an empty grid instead of the previous
        /// columns.
        /// </summary>
        void OnDataChanged() {
            Columns.Clear();
            if (Data == null)
                return;
            var resultTable = Data as ResultTable;
            // A ResultTable supplies its own column list, so even a table with no rows still gets
            // columns.
            if (resultTable != null) {
                FillWithResultTableColumns(Columns, resultTable.Columns);
                return;
            }
            // Other data takes its columns from its first item alone. An empty sequence yields no
            // columns, and later items add no fields of their own.
            FillWithProperties(Columns, Data.Cast<object>().FirstOrDefault());
        }

        public ObservableCollection<Grid.GridColumn> Columns { get; private set; }

        static void FillWithResultTableColumns(ObservableCollection<Grid.GridColumn> columns, List<ResultColumn> resultColumns) {
            foreach (var c in resultColumns) {
                var column = new Grid.GridColumn {FieldName = c.Name};
                // Byte array columns are shown as images, scaled uniformly with the menu hidden,
                // rather than as raw values.
                if (c.PropertyType == typeof(byte[]))
                    column.EditSettings = new DevExpress.Xpf.Editors.Settings.ImageEditSettings()
                        {ShowMenu = false, Stretch = System.Windows.Media.Stretch.Uniform};
                columns.Add(column);
            }
        }

        static void FillWithProperties(ObservableCollection<Grid.GridColumn> columns, object obj) {
            if(obj == null)
                return;
            // Column field names are the public property names of the item's runtime type.
            var propertycolumns = obj.GetType()
                .GetProperties()
                .Select(x => new Grid.GridColumn {FieldName = x.Name});
            foreach (var c in propertycolumns) {
                columns.Add(c);
            }
        }

        public static readonly DependencyProperty DataProperty;
    }
}

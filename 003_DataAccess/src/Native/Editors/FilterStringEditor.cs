/*
 * A filter string editor whose template hosts a FilterControl part. It copies Properties into the
 * base editor's PropertyList as bound property entries. It also exposes a command that makes the
 * hosted control apply its filter. FilterPresenter and ExistingParameters are only stored by this
 * class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.DataAccess.Native.Filtering;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Editors.Filtering;
using System.Windows.Input;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    [TemplatePart(Name = PART_FilterControl, Type = typeof(FilterControl))]
    public class FilterStringEditor : FilterStringUITypeEditorBase {
        const string PART_FilterControl = "PART_FilterControl";
        public static readonly DependencyProperty PropertiesProperty;
        public static readonly DependencyProperty FilterPresenterProperty;
        public static readonly DependencyProperty ExistingParametersProperty;

        public static readonly DependencyProperty FilterApplierProperty;

        /// <summary>
        /// Stays null until OnApplyTemplate finds the part, so ApplyFilterCommand does nothing
        /// before the template is applied or when the part is missing.
        /// </summary>
        FilterControl FilterControl;
        readonly ICommand applyFilterCommand;
        
        static FilterStringEditor() {
            DependencyPropertyRegistrator<FilterStringEditor>.New()
                .Register(d => d.Properties, out PropertiesProperty, null, d => d.OnPropertiesChanged())
                .Register(d => d.FilterPresenter, out FilterPresenterProperty, null)
                .Register(d => d.ExistingParameters, out ExistingParametersProperty, null)
                .OverrideDefaultStyleKey();
        }

        public FilterStringEditor() {
            applyFilterCommand = DelegateCommandFactory.Create(() => FilterControl.Do(x => x.ApplyFilter()));
        }

        public ICommand ApplyFilterCommand { get { return applyFilterCommand; } }

        public PropertyInfoCollection Properties {
            get { return (PropertyInfoCollection)GetValue(PropertiesProperty); }
            set { SetValue(PropertiesProperty, value); }
        }
        public IFilterPresenter FilterPresenter {
            get { return (IFilterPresenter)GetValue(FilterPresenterProperty); }
            set { SetValue(FilterPresenterProperty, value); }
        }
        public IEnumerable<IParameter> ExistingParameters {
            get { return (IEnumerable<IParameter>)GetValue(ExistingParametersProperty); }
            set { SetValue(ExistingParametersProperty, value); }
        }

        /// <summary>
        /// A null Properties value returns before ValidateAndSet is called. Entries are appended to
        /// PropertyList, and nothing here removes those added by an earlier assignment.
        /// </summary>
        void OnPropertiesChanged() {
            if(Properties == null) return;
            foreach (var propertyInfo in Properties.Cast<PropertyInfo>())
                PropertyList.Add(new BoundPropertyData(propertyInfo.Name, propertyInfo.Type));
            ValidateAndSet();
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            // A missing part leaves the field null, because casting null succeeds. A part that is
            // not a FilterControl makes the cast throw InvalidCastException.
            FilterControl = (FilterControl)GetTemplateChild(PART_FilterControl);
        }
    }    
}

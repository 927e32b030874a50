/*
 * Serves as the base for controls that keep a filter both as text in EditValue and as a
 * CriteriaOperator in FilterCriteria. Setting FilterCriteria writes its string form to EditValue
 * while holding a locker. ValidateAndSet parses EditValue, checks the result against PropertyList,
 * and clears FilterCriteria when it is invalid. While OnFilterCriteriaChanged writes EditValue, a
 * ValidateAndSet call made during that write is skipped rather than parsing the text back. The
 * control registers itself through an inheritable attached Editor property, so elements below it
 * can find it with GetEditor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Core;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraReports.Parameters;
using CriteriaOperator = DevExpress.Data.Filtering.CriteriaOperator;

namespace DevExpress.Xpf.DataAccess.Native.Editors
{
    public abstract class FilterStringUITypeEditorBase : Control {
        public static readonly DependencyProperty EditValueProperty;
        public static readonly DependencyProperty FilterCriteriaProperty;
        public static readonly DependencyProperty ShowOperandTypeIconProperty;
        public static readonly DependencyProperty ParameterServiceProperty;
        public static readonly DependencyProperty SelectedParameterProperty;
        public static readonly DependencyProperty ShowGroupCommandsIconProperty;
        public static readonly DependencyProperty EditorProperty;
        public static readonly DependencyProperty UseCascadeParametersProperty;
        public static readonly DependencyProperty HiddenPropertiesProperty;
        protected static readonly DependencyPropertyKey HiddenPropertiesPropertyKey;

        static FilterStringUITypeEditorBase() {
            // EditValue binds two-way by default, so bindings receive the text written from
            // FilterCriteria. Editor is registered with Inherits, so its value flows down the
            // element tree.
            DependencyPropertyRegistrator<FilterStringUITypeEditorBase>.
                New().
                Register(d => d.EditValue, out EditValueProperty, (string)null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault).
                Register(d => d.FilterCriteria, out FilterCriteriaProperty, (CriteriaOperator)null, d => d.OnFilterCriteriaChanged()).
                Register(d => d.ShowOperandTypeIcon, out ShowOperandTypeIconProperty, true).
                Register(d => d.ShowGroupCommandsIcon, out ShowGroupCommandsIconProperty, false).
                Register(d => d.UseCascadeParameters, out UseCascadeParametersProperty, false).
                Register(d => d.ParameterService, out ParameterServiceProperty, default(IParameterService)).
                Register(d => d.SelectedParameter, out SelectedParameterProperty, default(Parameter)).
                RegisterReadOnly(d => d.HiddenProperties, out HiddenPropertiesPropertyKey, out HiddenPropertiesProperty, (List<string>)null).
                RegisterAttached((DependencyObject d) => GetEditor(d), out EditorProperty, default(FilterStringUITypeEditorBase), FrameworkPropertyMetadataOptions.Inherits).
                OverrideDefaultStyleKey();
        }

        /// <summary>
        /// Derived classes fill this list; ValidateAndSet does nothing while it is empty.
        /// </summary>
        protected List<IBoundProperty> PropertyList { get { return propertyList; } }


        readonly Locker locker = new Locker();
        readonly List<IBoundProperty> propertyList = new List<IBoundProperty>();
        protected FilterStringUITypeEditorBase() {
            locker = new Locker();
            propertyList = new List<IBoundProperty>();
            // Setting the inheritable Editor on the control itself lets any descendant read this
            // instance back through GetEditor.
            SetEditor(this, this);
        }

        public static FilterStringUITypeEditorBase GetEditor(DependencyObject d) {
            return (FilterStringUITypeEditorBase)d.GetValue(EditorProperty);
        }
        public static void SetEditor(DependencyObject d, FilterStringUITypeEditorBase v) {
            d.SetValue(EditorProperty, v);
        }

        public string EditValue {
            get { return (string)GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public List<string> HiddenProperties {
            get { return (List<string>)GetValue(HiddenPropertiesProperty); }
            private set { SetValue(HiddenPropertiesPropertyKey, value); }
        }

        public bool ShowOperandTypeIcon {
            get { return (bool)GetValue(ShowOperandTypeIconProperty); }
            set { SetValue(ShowOperandTypeIconProperty, value); }
        }

        public bool ShowGroupCommandsIcon {
            get { return (bool)GetValue(ShowGroupCommandsIconProperty); }
            set { SetValue(ShowGroupCommandsIconProperty, value); }
        }

        public bool UseCascadeParameters {
            get { return (bool)GetValue(UseCascadeParametersProperty); }
            set { SetValue(UseCascadeParametersProperty, value); }
        }

        public IParameterService ParameterService {
            get { return (IParameterService)GetValue(ParameterServiceProperty); }
            set { SetValue(ParameterServiceProperty, value); }
        }

        public Parameter SelectedParameter {
            get { return (Parameter)GetValue(SelectedParameterProperty); }
            set { SetValue(SelectedParameterProperty, value); }
        }

        public CriteriaOperator FilterCriteria {
            get { return (CriteriaOperator)GetValue(FilterCriteriaProperty); }
            set { SetValue(FilterCriteriaProperty, value); }
        }

        private void OnFilterCriteriaChanged() {
            // The lock is held during the write, so a ValidateAndSet started from that EditValue
            // change does not run.
            locker.DoLockedAction(() => EditValue = CriteriaOperator.ToString(FilterCriteria));
        }

        /// <summary>
        /// Validate records its errors in the validator, and zero errors means valid. This relies
        /// on criteriaValidator, which ValidateAndSet creates just before calling it.
        /// </summary>
        protected bool IsFilterCriteriaValid(CriteriaOperator filterCriteria) {
            criteriaValidator.Validate(filterCriteria);
            return criteriaValidator.Count == 0;
        }

        protected void ValidateAndSet() {
            // A new validator is built on each call from the current propertyList, so errors from
            // earlier calls are not carried over and list changes are picked up.
            if(propertyList.Any()) {
                criteriaValidator = new ErrorsEvaluatorCriteriaValidator(propertyList);
                locker.DoLockedActionIfNotLocked(() => {
                    // The parsed value is assigned before it is checked, so FilterCriteria briefly
                    // holds it. For example, "[Price] > 10" with no Price in propertyList is set,
                    // fails validation and is then replaced by null.
                    FilterCriteria = CriteriaOperator.Parse(EditValue);
                    if(!IsFilterCriteriaValid(FilterCriteria)) {
                        FilterCriteria = null;
                    }
                });
            }
        }

        /// <summary>
        /// Created by ValidateAndSet; IsFilterCriteriaValid reads it.
        /// </summary>
        ErrorsEvaluatorCriteriaValidator criteriaValidator;
    }
}

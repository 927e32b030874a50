/*
 * A templated control that exposes a single report parameter as a dependency property, so its
 * template and styles can bind to it. Overriding the default style key makes it use a style
 * defined for this type.
 */
using DevExpress.Data;
using DevExpress.Mvvm.UI.Native;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ReportParameterPropertyGridControl : Control {
        public static readonly DependencyProperty ReportParameterProperty;

        static ReportParameterPropertyGridControl() {
            DependencyPropertyRegistrator<ReportParameterPropertyGridControl>.New()
                .Register(d => d.ReportParameter, out ReportParameterProperty, (IParameter)null)
                .OverrideDefaultStyleKey();
        }

        public IParameter ReportParameter {
            get { return (IParameter)GetValue(ReportParameterProperty); }
            set { SetValue(ReportParameterProperty, value); }
        }
    }
}

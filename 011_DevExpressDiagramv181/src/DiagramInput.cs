/*
 * Defines an attached property that stores, per FrameworkElement, a factory delegate producing a
 * core IInputElement. The static constructor registers the property before any getter or setter
 * can run, with null as the default. As a result, an element that never had a factory set returns
 * null from the getter.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Native;
using IInputElement = DevExpress.Diagram.Core.Native.IInputElement;

namespace DevExpress.Xpf.Diagram {
    public class DiagramInput : DependencyObject {
        public static readonly DependencyProperty InputElementFactoryProperty;
        /// <summary>
        /// The registrator receives the getter as a lambda and a typed null default. It assigns the
        /// public field through the out parameter.
        /// </summary>
        static DiagramInput() {
            DependencyPropertyRegistrator<DiagramInput>.New()
                .RegisterAttached((FrameworkElement x) => GetInputElementFactory(x), out InputElementFactoryProperty, (Func<IInputElement>)null);
        }
        /// <summary>
        /// The delegate value is hidden from designer serialization.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static Func<IInputElement> GetInputElementFactory(FrameworkElement obj) {
            return (Func<IInputElement>)obj.GetValue(InputElementFactoryProperty);
        }
        public static void SetInputElementFactory(FrameworkElement obj, Func<IInputElement> value) {
            obj.SetValue(InputElementFactoryProperty, value);
        }
    }
}

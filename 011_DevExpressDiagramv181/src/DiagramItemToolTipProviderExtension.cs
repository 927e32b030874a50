/*
 * Builds a SuperTip for a diagram item tooltip from XAML. The header holds a localized caption,
 * followed by an optional key gesture, and an optional localized description line can follow it.
 * ProvideValue asks ShouldReturnBinding whether the target is a dependency property on a
 * dependency object or a style Setter. If so, it returns a self binding whose nested converter
 * builds the tip from the extension's current properties each time the binding is evaluated.
 * Otherwise it builds one tip straight away through CreateSuperTip.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Diagram.Core.Localization;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Diagram {
    public class DiagramItemToolTipProviderExtension : MarkupExtension {
        /// <summary>
        /// Ignores the bound value and parameter. Each Convert call reads CaptionId, DescriptionId
        /// and KeyGesture from the owning extension and returns a new SuperTip, so every bound
        /// target gets its own instance.
        /// </summary>
        class DiagramItemToolTipProviderExtensionConverter : IValueConverter {
            readonly DiagramItemToolTipProviderExtension extension;

            public DiagramItemToolTipProviderExtensionConverter(DiagramItemToolTipProviderExtension extension) {
                this.extension = extension;
            }

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                return CreateSuperTip(extension.CaptionId, extension.DescriptionId, extension.KeyGesture);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                throw new NotImplementedException();
            }
        }

        public DiagramControlStringId? CaptionId { get; set; }
        public DiagramControlStringId? DescriptionId { get; set; }
        public string KeyGesture { get; set; }

        /// <summary>
        /// Returns true only for a DependencyProperty on a DependencyObject, or for a PropertyInfo
        /// target on a Setter. A missing IProvideValueTarget, a null target object or any other
        /// combination gives false, and the caller then returns a SuperTip directly.
        /// </summary>
        internal static bool ShouldReturnBinding(IServiceProvider serviceProvider) {
            var provideValueTarget = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (provideValueTarget == null) {
                return false;
            }
            var targetObject = provideValueTarget.TargetObject;
            if (targetObject == null) {
                return false;
            }
            var targetProperty = provideValueTarget.TargetProperty;
            if (targetProperty != null) {
                if (targetProperty is DependencyProperty) {
                    if (targetObject is DependencyObject) {
                        return true;
                    }
                }
                else {
                    var propertyInfo = targetProperty as System.Reflection.PropertyInfo;
                    if (propertyInfo != null && targetObject is Setter) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// CaptionId must have a value, because its Value is read unconditionally. A non-empty key
        /// gesture is added to the header in parentheses, with OemPeriod and OemComma replaced by
        /// punctuation; for example, Ctrl+OemPeriod becomes the suffix (Ctrl+.). The description
        /// item is added only when descriptionId has a value.
        /// </summary>
        internal static DevExpress.Xpf.Core.SuperTip CreateSuperTip(DiagramControlStringId? captionId, DiagramControlStringId? descriptionId, string keyGesture) {
            var tooltip = new SuperTip();
            tooltip.Items.Add(new SuperTipHeaderItem() { Content = DiagramControlLocalizer.GetString(captionId.Value) + (string.IsNullOrEmpty(keyGesture) ? string.Empty : string.Format(" ({0})", keyGesture.Replace("OemPeriod", ".").Replace("OemComma", ","))) });
            if (descriptionId.HasValue)
                tooltip.Items.Add(new SuperTipItem() { Content = DiagramControlLocalizer.GetString(descriptionId.Value) });
            return tooltip;
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            if (!ShouldReturnBinding(serviceProvider))
                return CreateSuperTip(CaptionId, DescriptionId, KeyGesture);
            return new Binding {
                RelativeSource = RelativeSource.Self,
                Converter = new DiagramItemToolTipProviderExtensionConverter(this)
            };
        }
    }
}

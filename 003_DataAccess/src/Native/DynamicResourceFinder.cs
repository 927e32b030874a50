/*
 * Resolves a theme-keyed resource through a binding, so the value follows the element's current
 * theme. When the extension targets a dependency property or a Setter, it builds a MultiBinding on
 * the element itself and on its ThemeManager tree walker. The converter then sets the walker's
 * theme name on the key and looks the key up from that element. In every other case the raw
 * ThemeKey is returned.
 */
namespace DevExpress.Xpf.DataAccess.Native
{
    using DevExpress.Mvvm.Native;
    using DevExpress.Xpf.Utils.Themes;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    public class DynamicResourceFinder : MarkupExtension
    {
        public ThemeKeyExtensionGeneric ThemeKey { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // With no service provider there is no target to bind, so the key itself is returned.
            if (serviceProvider == null)
            {
                return ThemeKey;
            }
            var valueTarget = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            if (valueTarget != null
                && (valueTarget.TargetObject is Setter || valueTarget.TargetProperty is DependencyProperty))
            {
                // Binding to the element and to its TreeWalker property makes the converter run
                // again whenever the tree walker changes.
                var binding = new MultiBinding();
                binding.Bindings.Add(new Binding() { RelativeSource = RelativeSource.Self });
                binding.Bindings.Add(new Binding() { Path = new PropertyPath(Core.ThemeManager.TreeWalkerProperty), RelativeSource = RelativeSource.Self });
                binding.Converter = new ThemeResourceConverter(ThemeKey);
                // A Setter keeps the MultiBinding object and applies it later to each styled
                // element. A direct property target needs the binding expression, which
                // binding.ProvideValue creates.
                return (valueTarget.TargetObject is Setter) ? binding : binding.ProvideValue(serviceProvider);
            }
            return ThemeKey;
        }

        private class ThemeResourceConverter : IMultiValueConverter
        {
            private readonly ThemeKeyExtensionGeneric themeKey;

            public ThemeResourceConverter(ThemeKeyExtensionGeneric themeKey)
            {
                this.themeKey = themeKey;
            }

            /// <summary>
            /// values[0] is the target element and values[1] its tree walker; any target that is
            /// not a FrameworkElement gives null.
            /// </summary>
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (!(values[0] is FrameworkElement)) return null;

                var themeName = (values[1] as Core.ThemeTreeWalker).With(x => x.ThemeName);
                // Writes the theme name into the single key instance the converter holds before
                // the lookup, so the lookup uses the element's current theme.
                themeKey.ThemeName = themeName;
                return TryFindResource(values[0], themeKey);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Looks the key up on the element as a FrameworkElement first, then as a
            /// FrameworkContentElement, and returns the first non-null result.
            /// </summary>
            object TryFindResource(object element, object resourceKey)
            {
                return (element as FrameworkElement).With(x => x.TryFindResource(resourceKey))
                    ?? (element as FrameworkContentElement).With(x => x.TryFindResource(resourceKey));
            }
        }
    }
}

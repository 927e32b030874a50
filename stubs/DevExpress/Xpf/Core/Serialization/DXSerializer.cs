// Stand-in for DevExpress.Xpf.Core.Serialization (DevExpress.Xpf.Core.v18.2): the layout-upgrade event raised when a saved layout is restored.
using System.Windows;

namespace DevExpress.Xpf.Core.Serialization
{
    public static class DXSerializer
    {
        public static readonly RoutedEvent LayoutUpgradeEvent =
            EventManager.RegisterRoutedEvent("LayoutUpgrade", RoutingStrategy.Direct, typeof(LayoutUpgradeEventHandler), typeof(DXSerializer));

        public static void AddLayoutUpgradeHandler(DependencyObject element, LayoutUpgradeEventHandler handler)
        {
            ((UIElement)element).AddHandler(LayoutUpgradeEvent, handler);
        }

        public static void RemoveLayoutUpgradeHandler(DependencyObject element, LayoutUpgradeEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(LayoutUpgradeEvent, handler);
        }
    }
}

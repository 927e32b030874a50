// Stand-in for DevExpress.Xpf.Core.Serialization (DevExpress.Xpf.Core.v18.2): tells the version of a restored layout.
using System.Windows;

namespace DevExpress.Xpf.Core.Serialization
{
    public delegate void LayoutUpgradeEventHandler(object sender, LayoutUpgradeEventArgs e);

    public class LayoutUpgradeEventArgs : RoutedEventArgs
    {
        public LayoutUpgradeEventArgs(RoutedEvent routedEvent, string restoredVersion) : base(routedEvent)
        {
            RestoredVersion = restoredVersion;
        }

        public string RestoredVersion { get; }

        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((LayoutUpgradeEventHandler)genericHandler)(genericTarget, this);
        }
    }
}

// Stand-in for DevExpress.XtraReports.UserDesigner (DevExpress.XtraReports.v18.2.Extensions): gives the services of the opened designer.
using System;
using System.ComponentModel.Design;

namespace DevExpress.XtraReports.UserDesigner
{
    public class DesignerLoadedEventArgs : EventArgs
    {
        public DesignerLoadedEventArgs(IServiceContainer designerHost)
        {
            DesignerHost = designerHost;
        }

        public IServiceContainer DesignerHost { get; }
    }
}

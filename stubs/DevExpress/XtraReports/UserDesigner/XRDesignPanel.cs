// Stand-in for DevExpress.XtraReports.UserDesigner (DevExpress.XtraReports.v18.2.Extensions): the designer panel: it holds the opened report, the command visibilities and the command handlers.
// No design surface is rebuilt; the panel's commands go to the handlers.
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UserDesigner
{
    /// <summary>
    /// OpenReport only stores the report and raises DesignerLoaded with an empty service container,
    /// whereas DevExpress builds a design surface whose services, such as the designer host, are
    /// offered in that event.
    /// </summary>
    public class XRDesignPanel : Panel
    {
        private readonly List<ICommandHandler> handlers = new List<ICommandHandler>();
        private readonly Dictionary<ReportCommand, CommandVisibility> visibilities = new Dictionary<ReportCommand, CommandVisibility>();

        public XtraReport Report { get; private set; }

        public ReportState ReportState { get; set; }

        public void SetCommandVisibility(ReportCommand command, CommandVisibility visibility)
        {
            visibilities[command] = visibility;
        }

        public void AddCommandHandler(ICommandHandler handler)
        {
            handlers.Insert(0, handler);
        }

        public void RemoveCommandHandler(ICommandHandler handler)
        {
            handlers.Remove(handler);
        }

        public void OpenReport(XtraReport report)
        {
            Report = report;
            ReportState = ReportState.Opened;
            report.RaiseDesignerLoaded(new DesignerLoadedEventArgs(new ServiceContainer()));
        }

        public void CloseReport()
        {
            Report = null;
            ReportState = ReportState.None;
        }

        public void ExecCommand(ReportCommand command, object[] args)
        {
            CommandVisibility visibility;
            if (visibilities.TryGetValue(command, out visibility) && visibility == CommandVisibility.None)
                return;
            foreach (var handler in handlers.ToArray())
            {
                var useNextHandler = false;
                if (handler.CanHandleCommand(command, ref useNextHandler))
                    handler.HandleCommand(command, args);
                if (!useNextHandler)
                    return;
            }
        }
    }
}

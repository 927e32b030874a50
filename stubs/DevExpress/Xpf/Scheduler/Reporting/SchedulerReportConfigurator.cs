// Stand-in for DevExpress.Xpf.Scheduler.Reporting (DevExpress.Xpf.Scheduler.v18.2): loads the template layout into the report.
using System.IO;

namespace DevExpress.Xpf.Scheduler.Reporting
{
    public class SchedulerReportConfigurator
    {
        public void Configure(SchedulerPrintingSettings settings)
        {
            if (!string.IsNullOrEmpty(settings.ReportTemplatePath) && File.Exists(settings.ReportTemplatePath))
                settings.ReportInstance.LoadLayout(settings.ReportTemplatePath);
        }
    }
}

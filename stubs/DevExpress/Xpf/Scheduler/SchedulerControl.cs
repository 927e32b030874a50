// Stand-in for DevExpress.Xpf.Scheduler (DevExpress.Xpf.Scheduler.v18.2): a scheduler keeps its selected interval and storage; it draws no calendar.
using System;
using System.Windows.Controls;
using DevExpress.XtraScheduler;

namespace DevExpress.Xpf.Scheduler
{
    public class SchedulerControl : Control
    {
        public TimeInterval SelectedInterval { get; set; } = new TimeInterval(DateTime.Today, DateTime.Today.AddDays(1));

        public SchedulerStorage Storage { get; } = new SchedulerStorage();
    }
}

// Stand-in for DevExpress.Xpf.Scheduler (DevExpress.Xpf.Scheduler.v18.2): the views of a scheduler.
namespace DevExpress.Xpf.Scheduler
{
    public enum SchedulerViewType
    {
        Day,
        WorkWeek,
        Week,
        Month,
        Timeline
    }
}

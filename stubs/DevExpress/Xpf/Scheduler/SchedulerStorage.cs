// Stand-in for DevExpress.Xpf.Scheduler (DevExpress.Xpf.Scheduler.v18.2): the appointment source of a scheduler and its change events.
using System.Collections;
using DevExpress.XtraScheduler;

namespace DevExpress.Xpf.Scheduler
{
    public class SchedulerStorage
    {
        public event PersistentObjectsEventHandler AppointmentsChanged;

        public event PersistentObjectsEventHandler AppointmentsInserted;

        public event PersistentObjectCancelEventHandler AppointmentDeleting;

        public IEnumerable AppointmentsSource { get; set; }

        public void RaiseAppointmentsChanged(IList objects) => AppointmentsChanged?.Invoke(this, new PersistentObjectsEventArgs(objects));

        public void RaiseAppointmentsInserted(IList objects) => AppointmentsInserted?.Invoke(this, new PersistentObjectsEventArgs(objects));

        public bool RaiseAppointmentDeleting(object obj)
        {
            var args = new PersistentObjectCancelEventArgs(obj);
            AppointmentDeleting?.Invoke(this, args);
            return !args.Cancel;
        }
    }
}

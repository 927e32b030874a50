// Stand-in for DevExpress.Xpf.Scheduler (DevExpress.Xpf.Scheduler.v18.2): the appointment events of a scheduler.
using System;

namespace DevExpress.Xpf.Scheduler
{
    public class SchedulerStorage
    {
        public event EventHandler AppointmentsChanged;

        public event EventHandler AppointmentsInserted;

        public event EventHandler AppointmentDeleting;
    }
}

/*
 * Connects a DevExpress scheduler and date navigator to a CalendarViewModel once the control has
 * loaded. It hands the view model's appointments to the scheduler storage and keeps the view
 * model's selected interval in step with the scheduler. It then writes storage events back:
 * changed or inserted appointments have null text cleared and are saved, and deleting ones are
 * deleted.
 */
using System.Windows.Controls;
using Jalbebex.Ttg.ViewModels;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using DevExpress.Xpf.Scheduler;
using DevExpress.XtraScheduler;

namespace Jalbebex.Ttg.Views
{
    /// <summary>
    /// Interaction logic for CalendarView.xaml
    /// </summary>
    public partial class CalendarView : UserControl
    {
        public CalendarView()
        {
            InitializeComponent();
            // The wiring runs on Loaded, when DataContext is expected to hold a CalendarViewModel;
            // the cast throws if it holds another type.
            Loaded += delegate
                {
                    var viewModel = (CalendarViewModel)DataContext;
                    viewModel.SelectedInterval = MainSchedulerControl.SelectedInterval;
                    MainSchedulerControl.Storage.AppointmentsSource = viewModel.Appointments;
                    MainDateNavigator.SelectedDatesChanged += delegate { viewModel.SelectedInterval = MainSchedulerControl.SelectedInterval; };
                    MainSchedulerControl.Storage.AppointmentsChanged += StorageAppointmentChanged;
                    MainSchedulerControl.Storage.AppointmentsInserted += StorageAppointmentInserted;
                    MainSchedulerControl.Storage.AppointmentDeleting += StorageAppointmentDeleting;
                };
        }

        private static void StorageAppointmentChanged(object sender, PersistentObjectsEventArgs e)
        {
            // The foreach casts every object in e.Objects to Appointment, so an object of another
            // type throws InvalidCastException.
            foreach (Appointment appointment in e.Objects)
            {
                // Null text fields are replaced first, so Save receives empty strings for these
                // five fields.
                CorrectNullValues(appointment);
                appointment.Save();
            }
        }

        private static void StorageAppointmentInserted(object sender, PersistentObjectsEventArgs e)
        {
            // Inserted appointments take the same null cleanup and Save path as changed ones.
            StorageAppointmentChanged(sender, e);
        }

        /// <summary>
        /// e.Cancel is left unchanged, so the storage still removes the appointment after Delete
        /// runs.
        /// </summary>
        private static void StorageAppointmentDeleting(object sender, PersistentObjectCancelEventArgs e)
        {
            ((Appointment)e.Object).Delete();
        }

        private static void CorrectNullValues(Appointment appointment)
        {
            if (appointment.Subject == null) appointment.Subject = string.Empty;
            if (appointment.Description == null) appointment.Description = string.Empty;
            if (appointment.Location == null) appointment.Location = string.Empty;
            if (appointment.RecurrenceInfo == null) appointment.RecurrenceInfo = string.Empty;
            if (appointment.ReminderInfo == null) appointment.ReminderInfo = string.Empty;
        }
    }
}

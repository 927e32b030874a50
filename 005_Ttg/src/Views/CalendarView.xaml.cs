using System.Windows.Controls;
using Jalbebex.Ttg.ViewModels;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using DevExpress.Xpf.Scheduler;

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
            Loaded += delegate
                {
                    var viewModel = (CalendarViewModel)DataContext;
                    viewModel.SelectedInterval = MainSchedulerControl.SelectedInterval;
                    MainDateNavigator.SelectedDatesChanged += delegate { viewModel.SelectedInterval = MainSchedulerControl.SelectedInterval; };
                    MainSchedulerControl.Storage.AppointmentsChanged += StorageAppointmentChanged;
                    MainSchedulerControl.Storage.AppointmentsInserted += StorageAppointmentInserted;
                    MainSchedulerControl.Storage.AppointmentDeleting += StorageAppointmentDeleting;
                };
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

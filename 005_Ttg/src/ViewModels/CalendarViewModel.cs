/*
 * Backs a calendar workspace that shows every appointment from the repository in a scheduler whose
 * view type is saved in the application config. `Load` copies the appointments into an observable
 * collection. `SelectedInterval` drives the month caption. Two lazily created commands do the
 * work: one switches the view type, and the other builds an A4 print preview from a report
 * template chosen by the current view type.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Scheduler;
using DevExpress.Xpf.Scheduler.Reporting;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Reporting;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Extensions;
using Appointment = Jalbebex.Ttg.BusinessLogicLayer.Models.Appointment;

namespace Jalbebex.Ttg.ViewModels {
    public sealed class CalendarViewModel : WorkspaceViewModel, IPersistent {
        /// <summary>
        /// Null means the stored view type has not been read yet, so the getter reads the config
        /// only once per instance.
        /// </summary>
        private SchedulerViewType? currentViewType;
        private TimeInterval selectedInterval;
        private ICommand showPrintPreviewCommand;
        private ICommand changeCurrentViewTypeCommand;

        public CalendarViewModel() {
            Appointments = new ObservableCollection<Appointment>();
            Title = "Kalender";
        }

        public ObservableCollection<Appointment> Appointments { get; private set; }
        public TimeInterval SelectedInterval {
            get { return selectedInterval; }
            set {
                // `CurrentMonth` is derived from this interval, so both notifications go out
                // together; without the second one a bound caption would keep showing the old
                // month.
                if (selectedInterval != value) {
                    selectedInterval = value;
                    RaisePropertyChanged("SelectedInterval");
                    RaisePropertyChanged("CurrentMonth");
                }
            }
        }

        public string CurrentMonth {
            get {
                // With no selection the caption is empty; otherwise it is the full month name and
                // four-digit year of the interval start, formatted with the current culture.
                if (SelectedInterval == null) { return string.Empty; }
                return SelectedInterval.Start.ToString("MMMM yyyy");
            }
        }

        public ICommand ShowPrintPreviewCommand {
            // The command is built on first access, and the same instance is returned after that.
            get { return showPrintPreviewCommand ?? (showPrintPreviewCommand = new RelayCommand(ShowPrintPreview)); }
        }

        public ICommand ChangeCurrentViewTypeCommand {
            get { return changeCurrentViewTypeCommand ?? (changeCurrentViewTypeCommand = new RelayCommand(ChangeCurrentViewType)); }
        }

        public SchedulerViewType CurrentViewType {
            get {
                if (!currentViewType.HasValue) {
                    var value = (string)AppConfig.GetValue("CalendarViewModel.CurrentViewType");
                    // A missing key falls back to the week view, while a stored string that names
                    // no `SchedulerViewType` member makes `Enum.Parse` throw.
                    currentViewType = value != null ? (SchedulerViewType)Enum.Parse(typeof(SchedulerViewType), value) : SchedulerViewType.Week;
                }

                return currentViewType.Value;
            }

            set {
                // The setter writes the config and raises the notification even when the value is
                // unchanged.
                currentViewType = value;
                AppConfig.SetValue("CalendarViewModel.CurrentViewType", currentViewType.ToString());
                RaisePropertyChanged("CurrentViewType");
            }
        }

        public override bool CanClose {
            get { return true; }
        }

        public bool Load() {
            Appointments.Fill(Appointment.Repository);
            return true;
        }

        /// <summary>
        /// Appointments are only read here, so there is nothing to write back and saving always
        /// reports success.
        /// </summary>
        public bool Save() {
            return true;
        }

        private void ShowPrintPreview(object parameter) {
            // The parameter must be a `DXSchedulerControlPrintAdapter`; null does nothing, and any
            // other type makes the cast inside the lambda throw.
            if (parameter == null) {
                return;
            }

            Func<bool> action = () => {
                var adapter = (DXSchedulerControlPrintAdapter)parameter;

                // Daily style is the fallback, so every view type other than Week, Timeline and
                // Month prints with the daily template.
                string templateFileName = "DailyStyleFitToPage.schrepx";
                if (CurrentViewType == SchedulerViewType.Week) {
                    templateFileName = "WeeklyStyle.schrepx";
                }

                if (CurrentViewType == SchedulerViewType.Timeline) {
                    templateFileName = "TimelineStyle2Columns.schrepx";
                }

                if (CurrentViewType == SchedulerViewType.Month) {
                    templateFileName = "MonthlyStyle.schrepx";
                }

                var settings = new SchedulerPrintingSettings {
                    ReportInstance = new XtraSchedulerReport(),
                    SchedulerPrintAdapter = adapter,
                    ReportTemplatePath = Path.Combine(Folder.StaticTemplatesObsolete, templateFileName),
                };

                // The configurator receives the settings, and the finished report is then read
                // back from `settings.ReportInstance`.
                new SchedulerReportConfigurator().Configure(settings);

                var report = (XtraSchedulerReport)settings.ReportInstance;
                report.PaperKind = PaperKind.A4;
                // Left and right margins each shrink by 15 while top and bottom stay as they are,
                // so a left margin of 100 becomes 85.
                report.Margins = new System.Drawing.Printing.Margins(report.Margins.Left - 15, report.Margins.Right - 15, report.Margins.Top, report.Margins.Bottom);

                PrintPreviewWindow.ShowPreview(report, null);

                return true;
            };

            // The lambda runs at once, and its `true` result is discarded.
            action.Invoke();
        }

        private void ChangeCurrentViewType(object parameter) {
            // The command parameter must be a boxed `SchedulerViewType`; anything else throws on
            // the cast.
            CurrentViewType = (SchedulerViewType)parameter;
        }
    }
}

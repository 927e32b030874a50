/*
 * Lists the installed printers and preselects the current printer. The constructor fills
 * PrinterNames from the System.Drawing list of installed printers and assigns the current printer
 * through the setter. CanProceed needs a non-null selection, and Proceed always returns true.
 */
using System.Collections.Generic;
using Jalbebex.Ttg.Engine;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Reporting;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// View model for the choose printer dialog.
    /// </summary>
    public sealed class ChoosePrinterViewModel : ViewModelBase, IProceedControl
    {
        #region Fields

        private string selectedPrinterName;

        #endregion

        #region Constructors

        public ChoosePrinterViewModel()
        {
            this.PrinterNames = new List<string>();
            // InstalledPrinters yields printer names as strings; the list is built once here and
            // not refreshed.
            foreach (string printerName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                this.PrinterNames.Add(printerName);
            }

            this.SelectedPrinterName = Printer.GetCurrentPrinter();
        }

        #endregion

        #region Properties

        public List<string> PrinterNames { get; private set; }

        public string SelectedPrinterName
        {
            get { return this.selectedPrinterName; }
            set
            {
                if (this.selectedPrinterName != value)
                {
                    this.selectedPrinterName = value;
                    this.RaisePropertyChanged("SelectedPrinterName");
                }
            }
        }

        #endregion

        #region IProceedControl implementation

        public bool CanProceed
        {
            // Any non-null name passes, including one that is not in PrinterNames.
            get { return this.SelectedPrinterName != null; }
        }

        public bool Proceed()
        {
            return true;
        }

        #endregion
    }
}

// Stand-in for DevExpress.Xpf.Spreadsheet (DevExpress.Xpf.Spreadsheet.v18.2): holds a workbook; it shows no cells.
using System;
using System.Windows.Controls;
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Services;

namespace DevExpress.Xpf.Spreadsheet
{
    public class SpreadsheetControl : Control, IServiceProvider, ISpreadsheetCommandFactoryService
    {
        public Workbook Document { get; private set; } = new Workbook();

        public object DocumentSource { get; set; }

        public void CreateNewDocument()
        {
            Document = new Workbook();
        }

        /// <summary>
        /// Empty in this stub; DevExpress suspends updates here until EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(ISpreadsheetCommandFactoryService) ? this : null;
        }

        public SpreadsheetCommand CreateCommand(SpreadsheetCommandId id)
        {
            return new SpreadsheetCommand(id);
        }
    }
}

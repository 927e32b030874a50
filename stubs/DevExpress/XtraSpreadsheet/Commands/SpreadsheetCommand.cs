// Stand-in for DevExpress.XtraSpreadsheet.Commands (DevExpress.Spreadsheet.v18.2.Core): a spreadsheet command; print preview and
// page setup have no dialog here, so executing one does nothing.
namespace DevExpress.XtraSpreadsheet.Commands
{
    public class SpreadsheetCommand
    {
        public SpreadsheetCommand(SpreadsheetCommandId id)
        {
            Id = id;
        }

        public SpreadsheetCommandId Id { get; }

        /// <summary>
        /// Gives a bare object, unlike DevExpress, which gives an ICommandUIState.
        /// </summary>
        public object CreateDefaultCommandUIState()
        {
            return new object();
        }

        public void ForceExecute(object state)
        {
        }
    }
}

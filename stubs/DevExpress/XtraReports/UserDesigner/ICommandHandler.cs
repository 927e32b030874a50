// Stand-in for DevExpress.XtraReports.UserDesigner (DevExpress.XtraReports.v18.2.Extensions): a handler of designer commands.
namespace DevExpress.XtraReports.UserDesigner
{
    public interface ICommandHandler
    {
        void HandleCommand(ReportCommand command, object[] args);

        bool CanHandleCommand(ReportCommand command, ref bool useNextHandler);
    }
}

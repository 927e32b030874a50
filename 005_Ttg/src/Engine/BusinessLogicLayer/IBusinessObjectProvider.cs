using System.Data;

namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    /// <summary>
    /// The gate way to the store of the business objects.
    /// </summary>
    public interface IBusinessObjectProvider : IBusinessObjectStructureService, IBusinessObjectDataService
    {
        IDbConnection Connection { get; }

        bool IsConnectionOpen { get; }

        bool CanDeleteCascade { get; }

        bool OpenConnection(bool catchExceptions = true);

        bool CloseConnection();
    }
}

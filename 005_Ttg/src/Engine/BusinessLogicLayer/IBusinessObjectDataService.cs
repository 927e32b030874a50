namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    /// <summary>
    /// Loads, saves and deletes business objects.
    /// </summary>
    public interface IBusinessObjectDataService
    {
        bool LoadRepository<T>() where T : BusinessObject;

        bool SaveBusinessObject(BusinessObject businessObject);

        bool DeleteBusinessObject(BusinessObject businessObject);

        int ExecuteCommand(string commandText);
    }
}

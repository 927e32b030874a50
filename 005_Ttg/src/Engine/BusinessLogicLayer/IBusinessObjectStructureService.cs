namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    /// <summary>
    /// Creates the storage structure of business objects.
    /// </summary>
    public interface IBusinessObjectStructureService
    {
        bool CreateStructure<T>() where T : BusinessObject;
    }
}

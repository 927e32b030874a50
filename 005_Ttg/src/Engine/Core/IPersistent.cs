using System.Threading.Tasks;

namespace Jalbebex.Ttg.Engine.Core
{
    /// <summary>
    /// Ein Objekt, das seinen Zustand lädt und speichert.
    /// </summary>
    public interface IPersistent
    {
        bool Load();

        bool Save();
    }

    public interface IAsyncPersistent
    {
        Task<bool> LoadAsync();

        Task<bool> SaveAsync();
    }
}

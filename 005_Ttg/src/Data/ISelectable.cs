/*
 * Contract for items that expose a readable and writable selection flag.
 */
namespace Jalbebex.Ttg.Data
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}

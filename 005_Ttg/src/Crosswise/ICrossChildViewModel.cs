/*
 * Contract for child view models: a settable parent link and a Delete operation.
 */
using Jalbebex.Ttg.Crosswise.ViewModels;

namespace Jalbebex.Ttg.Crosswise
{
    public interface ICrossChildViewModel
    {
        ICrossParentViewModel Parent { get; set; }

        void Delete();
    }
}

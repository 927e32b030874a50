/*
 * Contract for parents that delete a child entity view model and return a bool.
 */
using Jalbebex.Ttg.Crosswise.ViewModels;

namespace Jalbebex.Ttg.Crosswise
{
    public interface ICrossParentViewModel
    {
        bool DeleteEntity(CrossEntityViewModel childViewModel);
    }
}

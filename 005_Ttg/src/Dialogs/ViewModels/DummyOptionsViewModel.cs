/*
 * Declares an empty, obsolete options view model that adds nothing to its base.
 */
using Jalbebex.Ttg.Engine.UI;
using System;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    [Obsolete]
    public sealed class DummyOptionsViewModel : OptionsViewModel<DummyOptionsViewModel>
    {
        public DummyOptionsViewModel()
        {
        }
    }
}

using System;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.ViewModels {
    /// <summary>
    /// Provides a view model for the information view.
    /// </summary>
    public sealed class AboutViewModel : ViewModelBase {

        /// <summary>
        /// Returns the title.
        /// </summary>
        public String Title => 
            EntryAssembly.Product;

        /// <summary>
        /// Returns the version.
        /// </summary>
        public String Version => 
            $@"v{EntryAssembly.InformationalVersion}";

        /// <summary>
        /// Return the exact version.
        /// </summary>
        public String ExactVersion => 
            EntryAssembly.Version;

    }

}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// View model for the checked report mode manager.
    /// </summary>
    public sealed class CheckedReportModeManagerViewModel : ViewModelBase, IPersistent
    {
        #region Fields

        private readonly List<SelectableObject<int>> classYears;

        #endregion

        #region Constructors

        /// <summary>
        /// The list is built once from the class-year range, and Load only fills in the selection
        /// state.
        /// </summary>
        public CheckedReportModeManagerViewModel()
        {
            this.classYears = new List<SelectableObject<int>>();
            this.InitializeClassYears();
            this.ClassYears = new ReadOnlyCollection<SelectableObject<int>>(this.classYears);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the class years.
        /// </summary>
        public ReadOnlyCollection<SelectableObject<int>> ClassYears { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the checked report mode of each class year.
        /// </summary>
        /// <returns>True</returns>
        public bool Load()
        {
            // Indexes with i - min, so it assumes the same MinClassYear/MaxClassYear as at
            // construction. The default 0..13 yields 14 entries.
            var min = (int?)Setting.Get("MinClassYear") ?? 0;
            var max = (int?)Setting.Get("MaxClassYear") ?? 13;
            for (int i = min; i <= max; i++)
            {
                var j = i - min;
                this.classYears[j].IsSelected = CheckedReportMode.IsEnabled(i);
            }

            return true;
        }

        /// <summary>
        /// Saves the checked report mode of each class year.
        /// </summary>
        /// <returns>True</returns>
        public bool Save()
        {
            // Every class year is written, so deselected years are explicitly disabled.
            foreach (var classYear in this.classYears)
            {
                CheckedReportMode.Set(classYear.Object, classYear.IsSelected);
            }

            return true;
        }

        /// <summary>
        /// Initializes class years.
        /// </summary>
        private void InitializeClassYears()
        {
            // One unselected entry per year, both bounds included. The list is empty if max < min.
            var min = (int?)Setting.Get("MinClassYear") ?? 0;
            var max = (int?)Setting.Get("MaxClassYear") ?? 13;
            for (int i = min; i <= max; i++)
            {
                this.classYears.Add(new SelectableObject<int>(i, false));
            }
        }

        #endregion
    }
}

/*
 * Holds the legend text and the legend style chosen for a checked report, plus whether that report
 * is being newly created. Both setters notify bindings only when the value really changes.
 * LegendStyles lists every value of the style enumeration so that a selection list can offer them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// Die Einstellungen eines Ankreuzzeugnisses: die Legende im Berichtsfuß und ihre Darstellung.
    /// </summary>
    public sealed class CheckedReportCreationViewModel : ViewModelBase
    {
        private string legend;
        private CheckedReportLegendStyle legendStyle;

        public CheckedReportCreationViewModel(bool isNew)
        {
            // IsNew is fixed here; its private setter allows no change from outside.
            IsNew = isNew;
        }

        public bool IsNew { get; private set; }

        public IEnumerable<CheckedReportLegendStyle> LegendStyles
        {
            // The list is built anew on each read, and Enum.GetValues sorts it by underlying
            // value.
            get { return Enum.GetValues(typeof(CheckedReportLegendStyle)).Cast<CheckedReportLegendStyle>(); }
        }

        public string Legend
        {
            get { return legend; }
            set
            {
                if (legend != value)
                {
                    legend = value;
                    RaisePropertyChanged(nameof(Legend));
                }
            }
        }

        public CheckedReportLegendStyle LegendStyle
        {
            get { return legendStyle; }
            set
            {
                if (legendStyle != value)
                {
                    legendStyle = value;
                    RaisePropertyChanged(nameof(LegendStyle));
                }
            }
        }
    }
}

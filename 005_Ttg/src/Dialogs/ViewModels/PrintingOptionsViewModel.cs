/*
 * Holds the printing options of a dialog and moves them to and from the application settings
 * store. Each property setter stores its value and raises a change notification only when the
 * value differs, so a bound view refreshes just for real changes. Load reads every option from
 * Setting under a fixed key and falls back to a built-in default, and Save writes the options back
 * under the same keys. The two methods must keep their key names in step. Nullable or reference
 * options that are null are skipped on save, so the stored value survives.
 */
using System.Windows;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Color = System.Windows.Media.Color;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// Implements IPersistent through Load and Save, and both always report success by returning
    /// true.
    /// </summary>
    public class PrintingOptionsViewModel : ViewModelBase, IPersistent
    {
        private string schoolLead;
        private string classLead;
        private string reportIssuePlace;

        private bool? isHalfGradeConversionEnabled;
        private bool? isPrintAsTextEnabled;
        private bool? isEndOfTextSymbolEnabled;
        private bool? isAlternativeGradesBlockEnabled;

        private string endOfTextSymbol;

        private TextAlignment? memoTextAlignment;
        /// <summary>
        /// Unlike the other nullable options, this one stays null when no size has been stored,
        /// because Load gives it no default.
        /// </summary>
        private float? memoFontSize;
        private Color? gradeBackground;

        /// <summary>
        /// Stored index for the judgement font size. The default of 2 maps to a relative size of 0
        /// through RelativeJudgementFontSize.
        /// </summary>
        private int judgementFontSizeIndex;
        private int gradeFontSizeIndex;
        private bool invalidateEmptyJudgements;
        private bool removeRedundantWhiteSpaces;
        private string invalidationText;
        private bool? isCenteringEnabled;

        public string SchoolLead
        {
            get => schoolLead;
            set
            {
                // The equality check keeps redundant notifications out. For strings it compares
                // content, so assigning an equal string raises nothing.
                if (schoolLead != value)
                {
                    schoolLead = value;
                    RaisePropertyChanged(nameof(SchoolLead));
                }
            }
        }

        public string ClassLead
        {
            get => classLead;
            set
            {
                if (classLead != value)
                {
                    classLead = value;
                    RaisePropertyChanged(nameof(ClassLead));
                }
            }
        }

        public string ReportIssuePlace
        {
            get => reportIssuePlace;
            set
            {
                if (reportIssuePlace != value)
                {
                    reportIssuePlace = value;
                    RaisePropertyChanged(nameof(ReportIssuePlace));
                }
            }
        }

        public bool? IsHalfGradeConversionEnabled
        {
            get => isHalfGradeConversionEnabled;
            set
            {
                if (isHalfGradeConversionEnabled != value)
                {
                    isHalfGradeConversionEnabled = value;
                    RaisePropertyChanged(nameof(IsHalfGradeConversionEnabled));
                }
            }
        }

        public bool? IsPrintAsTextEnabled
        {
            get => isPrintAsTextEnabled;
            set
            {
                if (isPrintAsTextEnabled != value)
                {
                    isPrintAsTextEnabled = value;
                    RaisePropertyChanged(nameof(IsPrintAsTextEnabled));
                }
            }
        }

        public bool RemoveRedundantWhiteSpaces
        {
            get => removeRedundantWhiteSpaces;
            set
            {
                if (removeRedundantWhiteSpaces != value)
                {
                    removeRedundantWhiteSpaces = value;
                    RaisePropertyChanged(nameof(RemoveRedundantWhiteSpaces));
                }
            }
        }

        public bool InvalidateEmptyJudgements
        {
            get => invalidateEmptyJudgements;
            set
            {
                if (invalidateEmptyJudgements != value)
                {
                    invalidateEmptyJudgements = value;
                    RaisePropertyChanged(nameof(InvalidateEmptyJudgements));
                }
            }
        }

        public bool? IsEndOfTextSymbolEnabled
        {
            get => isEndOfTextSymbolEnabled;
            set
            {
                if (isEndOfTextSymbolEnabled != value)
                {
                    isEndOfTextSymbolEnabled = value;
                    RaisePropertyChanged(nameof(IsEndOfTextSymbolEnabled));
                }
            }
        }

        public bool? IsAlternativeGradesBlockEnabled
        {
            get => isAlternativeGradesBlockEnabled;
            set
            {
                if (isAlternativeGradesBlockEnabled != value)
                {
                    isAlternativeGradesBlockEnabled = value;
                    RaisePropertyChanged(nameof(IsAlternativeGradesBlockEnabled));
                }
            }
        }

        public string EndOfTextSymbol
        {
            get => endOfTextSymbol;
            set
            {
                if (endOfTextSymbol != value)
                {
                    endOfTextSymbol = value;
                    RaisePropertyChanged(nameof(EndOfTextSymbol));
                }
            }
        }

        public string InvalidationText
        {
            get => invalidationText;
            set
            {
                if (invalidationText != value)
                {
                    invalidationText = value;
                    RaisePropertyChanged(nameof(InvalidationText));
                }
            }
        }

        public TextAlignment? MemoTextAlignment
        {
            get => memoTextAlignment;
            set
            {
                // Nullable comparison: going from null to a value, or from a value to null, counts
                // as a change and raises the notification.
                if (memoTextAlignment != value)
                {
                    memoTextAlignment = value;
                    RaisePropertyChanged(nameof(MemoTextAlignment));
                }
            }
        }

        public float? MemoFontSize
        {
            get => memoFontSize;
            set
            {
                if (memoFontSize != value)
                {
                    memoFontSize = value;
                    RaisePropertyChanged(nameof(MemoFontSize));
                }
            }
        }

        public Color? GradeBackground
        {
            get => gradeBackground;
            set
            {
                if (gradeBackground != value)
                {
                    gradeBackground = value;
                    RaisePropertyChanged(nameof(GradeBackground));
                }
            }
        }

        /// <summary>
        /// Relative size derived by centring the index on 2: index 2 gives 0, index 0 gives -2 and
        /// index 4 gives +2. It is computed from the index on each read.
        /// </summary>
        public int RelativeJudgementFontSize => judgementFontSizeIndex - 2;

        /// <summary>
        /// Same offset as for judgements, so a grade index of 3 yields +1.
        /// </summary>
        public int RelativeGradeFontSize => gradeFontSizeIndex - 2;

        public int JudgementFontSizeIndex
        {
            get => judgementFontSizeIndex;
            set
            {
                if (judgementFontSizeIndex != value)
                {
                    judgementFontSizeIndex = value;
                    RaisePropertyChanged(nameof(JudgementFontSizeIndex));
                }
            }
        }

        public int GradeFontSizeIndex
        {
            get => gradeFontSizeIndex;
            set
            {
                if (gradeFontSizeIndex != value)
                {
                    gradeFontSizeIndex = value;
                    RaisePropertyChanged(nameof(GradeFontSizeIndex));
                }
            }
        }

        public bool? IsCenteringEnabled
        {
            get => isCenteringEnabled;
            set
            {
                if (isCenteringEnabled != value)
                {
                    isCenteringEnabled = value;
                    RaisePropertyChanged(nameof(IsCenteringEnabled));
                }
            }
        }

        /// <summary>
        /// Each cast expects the stored object to be of that type or null, and a value of another
        /// type makes the cast throw. Every assignment goes through a setter, so loading raises a
        /// notification for each option that differs from its current value.
        /// </summary>
        public bool Load()
        {
            SchoolLead = (string)Setting.Get("SchoolLead") ?? "Schulleitung";
            ClassLead = (string)Setting.Get("ClassLead") ?? "Klassenleitung";
            
            // Falls back first to the school's place setting and then to an empty string, so the
            // property is never null after loading.
            ReportIssuePlace = (string)Setting.Get("ReportIssuePlace") ?? (string)Setting.Get("School.Place") ?? string.Empty;
            
            // Half-grade conversion is the only flag here that defaults to true. Its key name
            // differs from the property name, and Save repeats that key.
            IsHalfGradeConversionEnabled = (bool?)Setting.Get("HalfGradeConversion") ?? true;
            IsPrintAsTextEnabled = (bool?)Setting.Get("PrintAsText") ?? false;
            IsEndOfTextSymbolEnabled = (bool?)Setting.Get("ShowEndOfText") ?? false;
            IsAlternativeGradesBlockEnabled = (bool?)Setting.Get("UseAlternativeGradesBlock") ?? false;
            
            EndOfTextSymbol = (string)Setting.Get("EndOfTextSymbol") ?? "-/-";

            MemoTextAlignment = (TextAlignment?)Setting.Get("MemoTextAlignment") ?? TextAlignment.Left;
            // There is no fallback: when the setting is missing the size stays null, and Save then
            // writes nothing for it.
            MemoFontSize = (float?)Setting.Get("MemoFontSize");
            
            // The default is a fully opaque grey with red, green and blue all at 192.
            GradeBackground = (Color?)Setting.Get("GradeBackground") ?? Color.FromArgb(255, 192, 192, 192);

            // These keys hold the index, not the relative size. A missing key gives index 2, which
            // is relative size 0.
            JudgementFontSizeIndex = (int?)Setting.Get("JudgementFontSize") ?? 2;
            GradeFontSizeIndex = (int?)Setting.Get("GradeFontSize") ?? 2;
            InvalidateEmptyJudgements = (bool?)Setting.Get("InvalidateEmptyJudgements") ?? false;
            RemoveRedundantWhiteSpaces = (bool?)Setting.Get("RemoveRedundantWhiteSpaces") ?? false;
            InvalidationText = (string)Setting.Get("InvalidationText") ?? string.Empty;

            IsCenteringEnabled = (bool?)Setting.Get("IsCenteringEnabled") ?? false;

            return true;
        }

        /// <summary>
        /// Reference and nullable options are written only when they hold a value, so clearing one
        /// in the view keeps the previously stored setting instead of erasing it. Boxing a nullable
        /// that has a value stores the plain value, which the nullable casts in Load read back.
        /// </summary>
        public bool Save()
        {
            if (SchoolLead != null)
                Setting.Set("SchoolLead", SchoolLead);
            if (ClassLead != null)
                Setting.Set("ClassLead", ClassLead);
            if (ReportIssuePlace != null)
                Setting.Set("ReportIssuePlace", ReportIssuePlace);
            if (IsHalfGradeConversionEnabled.HasValue)
                Setting.Set("HalfGradeConversion", IsHalfGradeConversionEnabled);
            if (IsPrintAsTextEnabled.HasValue)
                Setting.Set("PrintAsText", IsPrintAsTextEnabled);
            if (IsEndOfTextSymbolEnabled.HasValue)
                Setting.Set("ShowEndOfText", IsEndOfTextSymbolEnabled);
            if (IsAlternativeGradesBlockEnabled.HasValue)
                Setting.Set("UseAlternativeGradesBlock", IsAlternativeGradesBlockEnabled);
            if (EndOfTextSymbol != null)
                Setting.Set("EndOfTextSymbol", EndOfTextSymbol);
            if (MemoTextAlignment.HasValue)
                Setting.Set("MemoTextAlignment", MemoTextAlignment);
            if (MemoFontSize.HasValue)
                Setting.Set("MemoFontSize", MemoFontSize);
            if (GradeBackground.HasValue)
                Setting.Set("GradeBackground", GradeBackground);
            // These int and bool options cannot be null, so they are written on every save.
            Setting.Set("JudgementFontSize", JudgementFontSizeIndex);
            Setting.Set("GradeFontSize", GradeFontSizeIndex);
            Setting.Set("InvalidateEmptyJudgements", InvalidateEmptyJudgements);
            Setting.Set("RemoveRedundantWhiteSpaces", RemoveRedundantWhiteSpaces);
            if (InvalidationText != null)
                Setting.Set("InvalidationText", InvalidationText);
            if (IsCenteringEnabled.HasValue)
                Setting.Set("IsCenteringEnabled", IsCenteringEnabled);
            return true;
        }
    }
}

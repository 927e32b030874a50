/*
 * Holds the formatting options for a checked report and persists them through AppConfig. The
 * options are font sizes, font families, font styles, layout flags, the check mark count, and the
 * border width and color. Keys take the form "CheckedReportStyle.<PropertyName>". The constructor
 * fills the fields directly with defaults. After that, the only writes go through the property
 * setters, which range-check the sizes and the count and raise PropertyChanged so listeners can
 * refresh. Load reads each key back and applies it through those same setters, and Save writes the
 * current values under matching keys and types, so the two must stay in step for a round trip to
 * restore the same style.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Media;

using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;

using FontFamily = System.Windows.Media.FontFamily;

namespace Jalbebex.Ttg.Framework
{
    /// <summary>
    /// The checked report style.
    /// </summary>
    public sealed class CheckedReportStyle : System.ComponentModel.INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Inclusive bounds used by every font size setter: a size of 6 or 72 is accepted, while 5
        /// or 73 fails the check.
        /// </summary>
        private const int MinimumFontSize = 6;

        private const int MaximumFontSize = 72;

        /// <summary>
        /// Inclusive bounds for CheckMarkCount. Load and Save move the count through the same int
        /// loop as the font sizes, but its setter checks against these limits instead of 6 to 72.
        /// </summary>
        private const int MinimumCheckMarkCount = 1;

        private const int MaximumCheckMarkCount = 10;

        private int titleFontSize;

        private int subtitleFontSize;

        private int sentenceFontSize;

        private int textFontSize;

        private int subjectTitleFontSize;

        private int subjectTextFontSize;

        private FontFamily checkMarkSubtitleFontFamily;

        private FontFamily checkMarkOptionFontFamily;

        private FontStyle titleFontStyle;

        private FontStyle subtitleFontStyle;

        private FontStyle sentenceFontStyle;

        private FontStyle checkMarkFontStyle;

        private FontStyle textFontStyle;

        private FontStyle subjectTitleFontStyle;

        private FontStyle subjectTextFontStyle;

        /// <summary>
        /// Starts at 5 and is only changed through CheckMarkCount, which keeps it within 1 to 10.
        /// </summary>
        private int checkMarkCount;

        private bool allowRotateSubtitleHeader;

        private bool noSubtitleBorder;

        private bool isCheckMarkMiddleCenter;

        private bool isNoColorInHeader;

        /// <summary>
        /// No setter check limits this value, so any float reaching BorderWidth is stored as given.
        /// </summary>
        private float borderWidth;

        /// <summary>
        /// Fully qualified because both System.Drawing and System.Windows.Media are imported and
        /// each declares a Color type. Only its R, G and B channels are persisted.
        /// </summary>
        private System.Windows.Media.Color borderColor;
        #endregion

        /// <summary>Initializes a new instance of the <see cref="CheckedReportStyle"/> class.</summary>
        public CheckedReportStyle()
        {
            // Fields are assigned directly rather than through the properties, so construction
            // raises no PropertyChanged events and runs no range checks. The defaults already sit
            // inside the limits: sizes 10 to 14 fall within 6 to 72, and the count of 5 falls
            // within 1 to 10.
            this.titleFontSize = 14;
            this.subtitleFontSize = 12;
            this.sentenceFontSize = 10;
            this.textFontSize = 10;
            this.subjectTitleFontSize = 10;
            this.subjectTextFontSize = 10;
            this.checkMarkSubtitleFontFamily = new FontFamily("Calibri");
            this.checkMarkOptionFontFamily = new FontFamily("Webdings");
            this.titleFontStyle = FontStyle.Bold;
            this.subtitleFontStyle = FontStyle.Bold;
            this.sentenceFontStyle = FontStyle.Regular;
            this.checkMarkFontStyle = FontStyle.Regular;
            this.textFontStyle = FontStyle.Regular;
            this.subjectTitleFontStyle = FontStyle.Bold;
            this.subjectTextFontStyle = FontStyle.Regular;
            this.allowRotateSubtitleHeader = true;
            this.noSubtitleBorder = false;
            this.isCheckMarkMiddleCenter = false;
            this.isNoColorInHeader = false;
            this.checkMarkCount = 5;
            this.borderWidth = 0.75f;
            this.borderColor = System.Windows.Media.Colors.DimGray;
        }

        #region INotifyPropertyChanged implementation

        /// <summary>Occurs when a property value changes.</summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Public Properties

        /// <summary>Gets or sets the size of the title font.</summary>
        /// <value>The size of the title font.</value>
        public int TitleFontSize
        {
            get
            {
                return this.titleFontSize;
            }

            set
            {
                // The bounds are checked before anything is stored, so a rejected value never
                // reaches the field. For example, 72 passes and 73 fails.
                Release.Validate<ArgumentOutOfRangeException>(value >= CheckedReportStyle.MinimumFontSize && value <= CheckedReportStyle.MaximumFontSize);
                // Assigning the current value again changes nothing and raises no event. This
                // keeps Load silent for stored sizes that match what is already set.
                if (this.titleFontSize != value)
                {
                    this.titleFontSize = value;
                    // The string must equal the property name exactly, since change listeners
                    // match on it.
                    this.RaisePropertyChanged("TitleFontSize");
                }
            }
        }

        /// <summary>Gets or sets the size of the subtitle font.</summary>
        /// <value>The size of the subtitle font.</value>
        public int SubtitleFontSize
        {
            get
            {
                return this.subtitleFontSize;
            }

            set
            {
                // Same inclusive 6 to 72 rule as TitleFontSize, applied before the equality test.
                Release.Validate<ArgumentOutOfRangeException>(value >= CheckedReportStyle.MinimumFontSize && value <= CheckedReportStyle.MaximumFontSize);
                if (this.subtitleFontSize != value)
                {
                    this.subtitleFontSize = value;
                    this.RaisePropertyChanged("SubtitleFontSize");
                }
            }
        }

        /// <summary>Gets or sets the size of the sentence font.</summary>
        /// <value>The size of the sentence font.</value>
        public int SentenceFontSize
        {
            get
            {
                return this.sentenceFontSize;
            }

            set
            {
                // Same 6 to 72 check as the other size properties, also reached when Load applies
                // a stored value.
                Release.Validate<ArgumentOutOfRangeException>(value >= CheckedReportStyle.MinimumFontSize && value <= CheckedReportStyle.MaximumFontSize);
                if (this.sentenceFontSize != value)
                {
                    this.sentenceFontSize = value;
                    this.RaisePropertyChanged("SentenceFontSize");
                }
            }
        }

        /// <summary>Gets or sets the size of the text font.</summary>
        /// <value>The size of the text font.</value>
        public int TextFontSize
        {
            get
            {
                return this.textFontSize;
            }

            set
            {
                // Same inclusive 6 to 72 check; the default of 10 lies inside it.
                Release.Validate<ArgumentOutOfRangeException>(value >= CheckedReportStyle.MinimumFontSize && value <= CheckedReportStyle.MaximumFontSize);
                if (this.textFontSize != value)
                {
                    this.textFontSize = value;
                    this.RaisePropertyChanged("TextFontSize");
                }
            }
        }

        /// <summary>Gets or sets the size of the subject title font.</summary>
        /// <value>The size of the subject title font.</value>
        public int SubjectTitleFontSize
        {
            get
            {
                return this.subjectTitleFontSize;
            }

            set
            {
                // Same inclusive 6 to 72 check as the other sizes.
                Release.Validate<ArgumentOutOfRangeException>(value >= CheckedReportStyle.MinimumFontSize && value <= CheckedReportStyle.MaximumFontSize);
                if (this.subjectTitleFontSize != value)
                {
                    this.subjectTitleFontSize = value;
                    this.RaisePropertyChanged("SubjectTitleFontSize");
                }
            }
        }

        /// <summary>Gets or sets the size of the subject text font.</summary>
        /// <value>The size of the subject text font.</value>
        public int SubjectTextFontSize
        {
            get
            {
                return this.subjectTextFontSize;
            }

            set
            {
                // Same inclusive 6 to 72 check as the other sizes.
                Release.Validate<ArgumentOutOfRangeException>(value >= CheckedReportStyle.MinimumFontSize && value <= CheckedReportStyle.MaximumFontSize);
                if (this.subjectTextFontSize != value)
                {
                    this.subjectTextFontSize = value;
                    this.RaisePropertyChanged("SubjectTextFontSize");
                }
            }
        }

        /// <summary>Gets or sets the font family of the text in the subtitle.</summary>
        /// <value>The font family of the text in the subtitle.</value>
        public FontFamily CheckMarkSubtitleFontFamily
        {
            get
            {
                return this.checkMarkSubtitleFontFamily;
            }

            set
            {
                // Load always passes a newly constructed FontFamily here, even when the stored
                // name matches the current family.
                if (this.checkMarkSubtitleFontFamily != value)
                {
                    this.checkMarkSubtitleFontFamily = value;
                    this.RaisePropertyChanged("CheckMarkSubtitleFontFamily");
                }
            }
        }

        /// <summary>Gets or sets the font family of the text options.</summary>
        /// <value>The font family of the text options.</value>
        public FontFamily CheckMarkOptionFontFamily
        {
            get
            {
                return this.checkMarkOptionFontFamily;
            }

            set
            {
                // Same change test as CheckMarkSubtitleFontFamily; Load also hands this setter a
                // freshly built FontFamily whenever a name is stored.
                if (this.checkMarkOptionFontFamily != value)
                {
                    this.checkMarkOptionFontFamily = value;
                    this.RaisePropertyChanged("CheckMarkOptionFontFamily");
                }
            }
        }

        /// <summary>Gets or sets the title's font style.</summary>
        /// <value>The title's font style.</value>
        public FontStyle TitleFontStyle
        {
            get
            {
                return this.titleFontStyle;
            }

            set
            {
                // FontStyle resolves to the System.Drawing enum here, since System.Windows.Media
                // declares no FontStyle. Save stores it as its integer value.
                if (this.titleFontStyle != value)
                {
                    this.titleFontStyle = value;
                    this.RaisePropertyChanged("TitleFontStyle");
                }
            }
        }

        /// <summary>Gets or sets the subtitle's font style.</summary>
        /// <value>The subtitle's font style.</value>
        public FontStyle SubtitleFontStyle
        {
            get
            {
                return this.subtitleFontStyle;
            }

            set
            {
                // An equal value raises no event, so only real changes reach listeners.
                if (this.subtitleFontStyle != value)
                {
                    this.subtitleFontStyle = value;
                    this.RaisePropertyChanged("SubtitleFontStyle");
                }
            }
        }

        /// <summary>Gets or sets the sentence's font style.</summary>
        /// <value>The sentence's font style.</value>
        public FontStyle SentenceFontStyle
        {
            get
            {
                return this.sentenceFontStyle;
            }

            set
            {
                if (this.sentenceFontStyle != value)
                {
                    this.sentenceFontStyle = value;
                    this.RaisePropertyChanged("SentenceFontStyle");
                }
            }
        }

        /// <summary>Gets or sets the check mark's font style.</summary>
        /// <value>The check mark's font style.</value>
        public FontStyle CheckMarkFontStyle
        {
            get
            {
                return this.checkMarkFontStyle;
            }

            set
            {
                if (this.checkMarkFontStyle != value)
                {
                    this.checkMarkFontStyle = value;
                    this.RaisePropertyChanged("CheckMarkFontStyle");
                }
            }
        }

        /// <summary>Gets or sets the text's font style.</summary>
        /// <value>The text's font style.</value>
        public FontStyle TextFontStyle
        {
            get
            {
                return this.textFontStyle;
            }

            set
            {
                if (this.textFontStyle != value)
                {
                    this.textFontStyle = value;
                    this.RaisePropertyChanged("TextFontStyle");
                }
            }
        }

        /// <summary>Gets or sets the subject title's font style.</summary>
        /// <value>The subject title's font style.</value>
        public FontStyle SubjectTitleFontStyle
        {
            get
            {
                return this.subjectTitleFontStyle;
            }

            set
            {
                if (this.subjectTitleFontStyle != value)
                {
                    this.subjectTitleFontStyle = value;
                    this.RaisePropertyChanged("SubjectTitleFontStyle");
                }
            }
        }

        /// <summary>Gets or sets the subject text's font style.</summary>
        /// <value>The subject text's font style.</value>
        public FontStyle SubjectTextFontStyle
        {
            get
            {
                return this.subjectTextFontStyle;
            }

            set
            {
                if (this.subjectTextFontStyle != value)
                {
                    this.subjectTextFontStyle = value;
                    this.RaisePropertyChanged("SubjectTextFontStyle");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether to allow rotate subtitle header.</summary>
        /// <value>A value indicating whether to allow rotate subtitle header.</value>
        public bool AllowRotateSubtitleHeader
        {
            get
            {
                return this.allowRotateSubtitleHeader;
            }

            set
            {
                // Load always assigns this flag, falling back to true when no key is stored, so an
                // earlier change can be reset.
                if (this.allowRotateSubtitleHeader != value)
                {
                    this.allowRotateSubtitleHeader = value;
                    this.RaisePropertyChanged("AllowRotateSubtitleHeader");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether to not paint borders for subtitles.</summary>
        /// <value>A value indicating whether to not paint borders for subtitles.</value>
        public bool NoSubtitleBorder
        {
            get
            {
                return this.noSubtitleBorder;
            }

            set
            {
                // Load falls back to false for this flag when its key is missing.
                if (this.noSubtitleBorder != value)
                {
                    this.noSubtitleBorder = value;
                    this.RaisePropertyChanged("NoSubtitleBorder");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether contents will be align at middle center for check mark.</summary>
        /// <value>A value indicating whether contents will be align at middle center for check mark.</value>
        public bool IsCheckMarkMiddleCenter
        {
            get
            {
                return this.isCheckMarkMiddleCenter;
            }

            set
            {
                // Load falls back to false for this flag when its key is missing.
                if (this.isCheckMarkMiddleCenter != value)
                {
                    this.isCheckMarkMiddleCenter = value;
                    this.RaisePropertyChanged("IsCheckMarkMiddleCenter");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether to not use colors for title and subtitle header.</summary>
        /// <value>A value indicating whether to not use colors for title and subtitle header.</value>
        public bool IsNoColorInHeader
        {
            get
            {
                return this.isNoColorInHeader;
            }

            set
            {
                // Load falls back to false for this flag when its key is missing.
                if (this.isNoColorInHeader != value)
                {
                    this.isNoColorInHeader = value;
                    this.RaisePropertyChanged("IsNoColorInHeader");
                }
            }
        }

        /// <summary>Gets or sets the number of check marks.</summary>
        /// <value>The number of check marks.</value>
        public int CheckMarkCount
        {
            get
            {
                return this.checkMarkCount;
            }

            set
            {
                // Limited to 1 to 10 inclusive, not the font size range. For example, 10 passes
                // and 11 or 0 fails the check.
                Release.Validate<ArgumentOutOfRangeException>(value >= CheckedReportStyle.MinimumCheckMarkCount && value <= CheckedReportStyle.MaximumCheckMarkCount);
                if (this.checkMarkCount != value)
                {
                    this.checkMarkCount = value;
                    this.RaisePropertyChanged("CheckMarkCount");
                }
            }
        }

        /// <summary>Gets or sets the width of the border.</summary>
        /// <value>The width of the border.</value>
        public float BorderWidth
        {
            get
            {
                return this.borderWidth;
            }

            set
            {
                // Unlike the other setters there is no equality test, so assigning the same width
                // still raises PropertyChanged. Load therefore raises it whenever a width is
                // stored.
                this.borderWidth = value;
                this.RaisePropertyChanged("BorderWidth");
            }
        }

        /// <summary>Gets or sets the color of the border.</summary>
        /// <value>The color of the border.</value>
        public System.Windows.Media.Color BorderColor
        {
            get
            {
                return this.borderColor;
            }

            set
            {
                // As with BorderWidth, every assignment raises PropertyChanged, even when the
                // color is unchanged.
                this.borderColor = value;
                this.RaisePropertyChanged("BorderColor");
            }
        }
        #endregion

        #region Public Methods

        /// <summary>Load the checked report style settings.</summary>
        public void Load()
        {
            // Each group looks up a property by name through reflection and writes it through its
            // public setter. Stored values therefore pass the same range checks and raise the same
            // events as direct edits.
            Type type = this.GetType();

            // Font sizes
            var propertyNames = new string[] { "TitleFontSize", "SubtitleFontSize", "SentenceFontSize", "TextFontSize", "SubjectTitleFontSize", "SubjectTextFontSize", "CheckMarkCount" };
            foreach (var name in propertyNames)
            {
                // If a name in the array no longer matches a property, GetProperty returns null
                // and that setting is skipped without error. Renaming a property therefore means
                // updating these arrays in both Load and Save.
                PropertyInfo info = type.GetProperty(name);
                if (info != null)
                {
                    // The key is the property name with a prefix, as in
                    // "CheckedReportStyle.TitleFontSize". The cast to int? unboxes the returned
                    // object, which must be a boxed int or null. A null result leaves the current
                    // value, such as the constructor default, in place.
                    int? value = (int?)AppConfig.GetValue("CheckedReportStyle." + info.Name);
                    if (value.HasValue)
                    {
                        info.SetValue(this, value.Value);
                    }
                }
            }

            // Unlike the other groups, a missing key here does not keep the current value, because
            // the ?? fallback assigns a default. With nothing stored, AllowRotateSubtitleHeader
            // becomes true and the other three flags become false, even if they were changed
            // earlier.
            this.AllowRotateSubtitleHeader = (bool?)AppConfig.GetValue("CheckedReportStyle.AllowRotateSubtitleHeader") ?? true;
            this.NoSubtitleBorder = (bool?)AppConfig.GetValue("CheckedReportStyle.NoSubtitleBorder") ?? false;
            this.IsCheckMarkMiddleCenter = (bool?)AppConfig.GetValue("CheckedReportStyle.IsCheckMarkMiddleCenter") ?? false;
            this.IsNoColorInHeader = (bool?)AppConfig.GetValue("CheckedReportStyle.IsNoColorInHeader") ?? false;

            propertyNames = new string[] { "BorderWidth" };
            foreach (var name in propertyNames)
            {
                PropertyInfo info = type.GetProperty(name);
                if (info != null)
                {
                    // The stored width must come back as a boxed float or null. Since the
                    // BorderWidth setter always raises PropertyChanged, any stored width triggers
                    // an event.
                    float? value = (float?)AppConfig.GetValue("CheckedReportStyle." + info.Name);
                    if (value.HasValue)
                    {
                        info.SetValue(this, value.Value);
                    }
                }
            }

            propertyNames = new string[] { "BorderColor" };
            foreach (var name in propertyNames)
            {
                PropertyInfo info = type.GetProperty(name);
                if (info != null)
                {
                    // The color is kept under three separate byte keys, for example
                    // "CheckedReportStyle.BorderColor.R", matching what Save writes.
                    byte? r = (byte?)AppConfig.GetValue("CheckedReportStyle." + info.Name + ".R");
                    byte? g = (byte?)AppConfig.GetValue("CheckedReportStyle." + info.Name + ".G");
                    byte? b = (byte?)AppConfig.GetValue("CheckedReportStyle." + info.Name + ".B");
                    // All three channels must be present. If any one is missing, the current color
                    // stays unchanged rather than being partly replaced.
                    if (r.HasValue && g.HasValue && b.HasValue)
                    {
                        // Alpha is fixed at 255 because it is never stored, so a color saved with
                        // partial transparency comes back fully opaque.
                        info.SetValue(this, System.Windows.Media.Color.FromArgb(255, r.Value, g.Value, b.Value));
                    }
                }
            }

            // Font families
            propertyNames = new string[] { "CheckMarkSubtitleFontFamily", "CheckMarkOptionFontFamily" };
            foreach (var name in propertyNames)
            {
                PropertyInfo info = type.GetProperty(name);
                if (info != null)
                {
                    // The stored string is the family name that Save wrote from FontFamily.Source.
                    // A null result keeps the current family.
                    string value = (string)AppConfig.GetValue("CheckedReportStyle." + info.Name);
                    if (value != null)
                    {
                        // A new FontFamily is built from the name each time, which is why the
                        // setter's change test always sees a new instance.
                        info.SetValue(this, new FontFamily(value));
                    }
                }
            }

            // Font styles
            propertyNames = new string[] { "TitleFontStyle", "SubtitleFontStyle", "SentenceFontStyle", "CheckMarkFontStyle", "TextFontStyle", "SubjectTitleFontStyle", "SubjectTextFontStyle" };
            foreach (var name in propertyNames)
            {
                PropertyInfo info = type.GetProperty(name);
                if (info != null)
                {
                    // Font styles are read back as ints, the same form Save writes by unboxing the
                    // enum. A null result leaves the current style.
                    int? value = (int?)AppConfig.GetValue("CheckedReportStyle." + info.Name);
                    if (value.HasValue)
                    {
                        info.SetValue(this, value.Value);
                    }
                }
            }
        }

        /// <summary>Save the checked report style settings.</summary>
        public void Save()
        {
            // Mirrors Load group by group with the same key names and value types, so each value
            // Save writes can be read back by the matching cast in Load.
            Type type = this.GetType();

            // Font sizes
            var propertyNames = new string[] { "TitleFontSize", "SubtitleFontSize", "SentenceFontSize", "TextFontSize", "SubjectTitleFontSize", "SubjectTextFontSize", "CheckMarkCount" };
            foreach (var name in propertyNames)
            {
                PropertyInfo info = type.GetProperty(name);
                if (info != null)
                {
                    // CheckMarkCount rides along in this int loop even though it is not a font
                    // size. Its key still follows the property name,
                    // "CheckedReportStyle.CheckMarkCount".
                    var value = (int)info.GetValue(this, null);
                    AppConfig.SetValue("CheckedReportStyle." + info.Name, value);
                }
            }

            // Flags are written as bool so the bool? casts in Load read them back. Once saved, the
            // fallback defaults in Load no longer apply.
            AppConfig.SetValue("CheckedReportStyle.AllowRotateSubtitleHeader", this.AllowRotateSubtitleHeader);
            AppConfig.SetValue("CheckedReportStyle.NoSubtitleBorder", this.NoSubtitleBorder);
            AppConfig.SetValue("CheckedReportStyle.IsCheckMarkMiddleCenter", this.IsCheckMarkMiddleCenter);
            AppConfig.SetValue("CheckedReportStyle.IsNoColorInHeader", this.IsNoColorInHeader);

            propertyNames = new string[] { "BorderWidth" };
            foreach (var name in propertyNames)
            {
                PropertyInfo info = type.GetProperty(name);
                if (info != null)
                {
                    // Unboxing to float matches the float? cast Load uses for this key.
                    var value = (float)info.GetValue(this, null);
                    AppConfig.SetValue("CheckedReportStyle." + info.Name, value);
                }
            }

            propertyNames = new string[] { "BorderColor" };
            foreach (var name in propertyNames)
            {
                PropertyInfo info = type.GetProperty(name);
                if (info != null)
                {
                    // Only R, G and B are written, under keys ending ".R", ".G" and ".B". The
                    // alpha channel is dropped, and Load restores it as 255.
                    var value = (System.Windows.Media.Color)info.GetValue(this, null);
                    AppConfig.SetValue("CheckedReportStyle." + info.Name + ".R", value.R);
                    AppConfig.SetValue("CheckedReportStyle." + info.Name + ".G", value.G);
                    AppConfig.SetValue("CheckedReportStyle." + info.Name + ".B", value.B);
                }
            }

            // Font families
            propertyNames = new string[] { "CheckMarkSubtitleFontFamily", "CheckMarkOptionFontFamily" };
            foreach (var name in propertyNames)
            {
                PropertyInfo info = type.GetProperty(name);
                if (info != null)
                {
                    System.Windows.Media.FontFamily value = (System.Windows.Media.FontFamily)info.GetValue(this, null);
                    // Source is the name string that Load later passes back to the FontFamily
                    // constructor.
                    AppConfig.SetValue("CheckedReportStyle." + info.Name, value.Source);
                }
            }

            // Font styles
            propertyNames = new string[] { "TitleFontStyle", "SubtitleFontStyle", "SentenceFontStyle", "CheckMarkFontStyle", "TextFontStyle", "SubjectTitleFontStyle", "SubjectTextFontStyle" };
            foreach (var name in propertyNames)
            {
                PropertyInfo info = type.GetProperty(name);
                if (info != null)
                {
                    // Unboxing the FontStyle enum to its underlying int stores, for example, Bold
                    // as 1 and Regular as 0. Load reads these values back with an int? cast.
                    var value = (int)info.GetValue(this, null);
                    AppConfig.SetValue("CheckedReportStyle." + info.Name, value);
                }
            }
        }
        #endregion

        #region Private Methods

        private void RaisePropertyChanged(string propertyName)
        {
            // The null-conditional call reads the event once, so nothing is raised and no
            // exception occurs when there are no subscribers.
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}

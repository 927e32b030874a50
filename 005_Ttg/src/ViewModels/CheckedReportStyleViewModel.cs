/*
 * Wraps a `CheckedReportStyle` so that a style dialog can bind to it and edit it in place, with a
 * change notification for each property. Every getter reads straight from the wrapped style and
 * every setter writes straight to it, so edits take effect on the shared style object immediately
 * and there is no separate commit step. The constructor also provides the fixed choices for
 * font-size and border-width pickers. It removes four window position and size keys from the
 * application config, so nothing stored under those keys survives constructing this view model.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Framework;
using Color = System.Windows.Media.Color;
using FontFamily = System.Windows.Media.FontFamily;

namespace Jalbebex.Ttg.ViewModels {
    /// <summary>
    /// The class holds no state of its own beyond the wrapped style and the two option lists.
    /// </summary>
    public sealed class CheckedReportStyleViewModel : ViewModelBase {
        /// <summary>
        /// All reads and writes go to this instance, so whoever created the style sees every change
        /// made through the view model.
        /// </summary>
        private readonly CheckedReportStyle underlyingStyle;

        public CheckedReportStyleViewModel(CheckedReportStyle style) {
            underlyingStyle = style;
            // These are the point sizes offered to the user; the style itself is not limited to
            // this list, so a value set elsewhere may be missing from it.
            FontSizes = new List<int>(new int[] { 6, 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 });
            // The border widths start at zero, which lets the user choose no visible border.
            BorderWidths = new List<float>(new float[] { 0.0f, 0.5f, 0.75f, 1.0f, 1.25f, 1.5f });

            // The stored X, Y, Width and Height are removed each time a view model is built, so
            // nothing saved earlier under these keys is reused.
            Engine.Core.AppConfig.RemoveKey("CheckedReportStyleViewModel.X");
            Engine.Core.AppConfig.RemoveKey("CheckedReportStyleViewModel.Y");
            Engine.Core.AppConfig.RemoveKey("CheckedReportStyleViewModel.Width");
            Engine.Core.AppConfig.RemoveKey("CheckedReportStyleViewModel.Height");
        }

        public IList<int> FontSizes { get; }

        public IList<float> BorderWidths { get; }

        public int TitleFontSize {
            get => underlyingStyle.TitleFontSize;
            set {
                // Setters compare with the stored value first, so assigning the same size raises
                // no notification and bindings do not refresh for nothing.
                if (underlyingStyle.TitleFontSize != value) {
                    underlyingStyle.TitleFontSize = value;
                    RaisePropertyChanged("TitleFontSize");
                }
            }
        }

        public int SubtitleFontSize {
            get => underlyingStyle.SubtitleFontSize;
            set {
                if (underlyingStyle.SubtitleFontSize != value) {
                    underlyingStyle.SubtitleFontSize = value;
                    RaisePropertyChanged("SubtitleFontSize");
                }
            }
        }

        public int SentenceFontSize {
            get => underlyingStyle.SentenceFontSize;
            set {
                if (underlyingStyle.SentenceFontSize != value) {
                    underlyingStyle.SentenceFontSize = value;
                    RaisePropertyChanged("SentenceFontSize");
                }
            }
        }

        public int TextFontSize {
            get { return underlyingStyle.TextFontSize; }
            set {
                if (underlyingStyle.TextFontSize != value) {
                    underlyingStyle.TextFontSize = value;
                    RaisePropertyChanged("TextFontSize");
                }
            }
        }

        public int SubjectTitleFontSize {
            get { return underlyingStyle.SubjectTitleFontSize; }
            set {
                if (underlyingStyle.SubjectTitleFontSize != value) {
                    underlyingStyle.SubjectTitleFontSize = value;
                    RaisePropertyChanged("SubjectTitleFontSize");
                }
            }
        }

        public int SubjectTextFontSize {
            get { return underlyingStyle.SubjectTextFontSize; }
            set {
                if (underlyingStyle.SubjectTextFontSize != value) {
                    underlyingStyle.SubjectTextFontSize = value;
                    RaisePropertyChanged("SubjectTextFontSize");
                }
            }
        }

        /// <summary>
        /// `FontStyle` is `System.Drawing.FontStyle`, a flags enum, so combined values such as bold
        /// plus italic compare as a single value.
        /// </summary>
        public FontStyle TitleFontStyle {
            get { return underlyingStyle.TitleFontStyle; }
            set {
                if (underlyingStyle.TitleFontStyle != value) {
                    underlyingStyle.TitleFontStyle = value;
                    RaisePropertyChanged("TitleFontStyle");
                }
            }
        }

        public FontStyle SubtitleFontStyle {
            get { return underlyingStyle.SubtitleFontStyle; }
            set {
                if (underlyingStyle.SubtitleFontStyle != value) {
                    underlyingStyle.SubtitleFontStyle = value;
                    RaisePropertyChanged("SubtitleFontStyle");
                }
            }
        }

        public FontStyle SentenceFontStyle {
            get { return underlyingStyle.SentenceFontStyle; }
            set {
                if (underlyingStyle.SentenceFontStyle != value) {
                    underlyingStyle.SentenceFontStyle = value;
                    RaisePropertyChanged("SentenceFontStyle");
                }
            }
        }

        public FontFamily CheckMarkSubtitleFontFamily {
            get {
                return underlyingStyle.CheckMarkSubtitleFontFamily;
            }

            set {
                // `FontFamily` values are compared with `!=`, and the setter writes and notifies
                // only when that comparison reports a difference.
                if (underlyingStyle.CheckMarkSubtitleFontFamily != value) {
                    underlyingStyle.CheckMarkSubtitleFontFamily = value;
                    RaisePropertyChanged("CheckMarkSubtitleFontFamily");
                }
            }
        }

        public FontFamily CheckMarkOptionFontFamily {
            get {
                return underlyingStyle.CheckMarkOptionFontFamily;
            }

            set {
                if (underlyingStyle.CheckMarkOptionFontFamily != value) {
                    underlyingStyle.CheckMarkOptionFontFamily = value;
                    RaisePropertyChanged("CheckMarkOptionFontFamily");
                }
            }
        }

        public FontStyle CheckMarkFontStyle {
            get { return underlyingStyle.CheckMarkFontStyle; }
            set {
                if (underlyingStyle.CheckMarkFontStyle != value) {
                    underlyingStyle.CheckMarkFontStyle = value;
                    RaisePropertyChanged("CheckMarkFontStyle");
                }
            }
        }

        public FontStyle TextFontStyle {
            get { return underlyingStyle.TextFontStyle; }
            set {
                if (underlyingStyle.TextFontStyle != value) {
                    underlyingStyle.TextFontStyle = value;
                    RaisePropertyChanged("TextFontStyle");
                }
            }
        }

        public FontStyle SubjectTitleFontStyle {
            get { return underlyingStyle.SubjectTitleFontStyle; }
            set {
                if (underlyingStyle.SubjectTitleFontStyle != value) {
                    underlyingStyle.SubjectTitleFontStyle = value;
                    RaisePropertyChanged("SubjectTitleFontStyle");
                }
            }
        }

        public FontStyle SubjectTextFontStyle {
            get { return underlyingStyle.SubjectTextFontStyle; }
            set {
                if (underlyingStyle.SubjectTextFontStyle != value) {
                    underlyingStyle.SubjectTextFontStyle = value;
                    RaisePropertyChanged("SubjectTextFontStyle");
                }
            }
        }

        public bool AllowRotateSubtitleHeader {
            get { return underlyingStyle.AllowRotateSubtitleHeader; }
            set {
                if (underlyingStyle.AllowRotateSubtitleHeader != value) {
                    underlyingStyle.AllowRotateSubtitleHeader = value;
                    RaisePropertyChanged("AllowRotateSubtitleHeader");
                }
            }
        }

        /// <summary>
        /// Like every other flag here, the value goes straight into the style; this view model does
        /// not check it against related settings such as `AllowRotateSubtitleHeader`.
        /// </summary>
        public bool NoSubtitleBorder {
            get { return underlyingStyle.NoSubtitleBorder; }
            set {
                if (underlyingStyle.NoSubtitleBorder != value) {
                    underlyingStyle.NoSubtitleBorder = value;
                    RaisePropertyChanged("NoSubtitleBorder");
                }
            }
        }

        public bool IsCheckMarkMiddleCenter {
            get { return underlyingStyle.IsCheckMarkMiddleCenter; }
            set {
                if (underlyingStyle.IsCheckMarkMiddleCenter != value) {
                    underlyingStyle.IsCheckMarkMiddleCenter = value;
                    RaisePropertyChanged("IsCheckMarkMiddleCenter");
                }
            }
        }

        public bool IsNoColorInHeader {
            get { return underlyingStyle.IsNoColorInHeader; }
            set {
                if (underlyingStyle.IsNoColorInHeader != value) {
                    underlyingStyle.IsNoColorInHeader = value;
                    RaisePropertyChanged("IsNoColorInHeader");
                }
            }
        }

        /// <summary>
        /// No range is enforced here, so zero or negative counts reach the style unchanged.
        /// </summary>
        public int CheckMarkCount {
            get { return underlyingStyle.CheckMarkCount; }
            set {
                if (underlyingStyle.CheckMarkCount != value) {
                    underlyingStyle.CheckMarkCount = value;
                    RaisePropertyChanged("CheckMarkCount");
                }
            }
        }

        public float BorderWidth {
            get { return underlyingStyle.BorderWidth; }
            set {
                // The float is compared with a tolerance of 0.001, so a width like 0.7501 against
                // a stored 0.75 counts as unchanged and is not written.
                if (Math.Abs(underlyingStyle.BorderWidth - value) > 0.001) {
                    underlyingStyle.BorderWidth = value;
                    RaisePropertyChanged("BorderWidth");
                }
            }
        }

        public Color BorderColor {
            get { return underlyingStyle.BorderColor; }
            set {
                // `Color` is the WPF colour struct, so the comparison covers the channel values
                // rather than identity.
                if (underlyingStyle.BorderColor != value) {
                    underlyingStyle.BorderColor = value;
                    RaisePropertyChanged("BorderColor");
                }
            }
        }
    }
}

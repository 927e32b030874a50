/*
 * Plain data classes for a template and the styled text items it contains, with no logic of their
 * own. Most style values are nullable, so an item can leave a style unset; the view models mark
 * these with a default of null. A CrossTemplate holds page margins and one flat list of entities.
 * A CrossSubtitle also owns its sentences and legend entries. The view models in this program
 * write edits straight into these instances rather than into copies.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Jalbebex.Ttg.Crosswise.Models
{
    /// <summary>
    /// Shared base that gives every item an optional identity; entities added through
    /// CrossTemplateViewModel get a new Guid.
    /// </summary>
    public abstract class CrossEntity
    {
        #region Properties
        public Guid? Id { get; set; }
        #endregion
    }

    public sealed class CrossText : CrossEntity
	{
		#region Properties
		public String Text { get; set; }
        public Color? Foreground { get; set; }
        public Color? Background { get; set; }
        /// <summary>
        /// The alignment uses the System.Drawing enum, while colors and fonts use WPF media types.
        /// </summary>
        public System.Drawing.ContentAlignment? ContentAlignment { get; set; }
        public FontFamily FontFamily { get; set; }
        public Int32? FontSize { get; set; }
        public Boolean? IsFontStyleBold { get; set; }
        public Boolean? IsFontStyleItalic { get; set; }
        public Boolean? IsFontStyleUnderline { get; set; }
        /// <summary>
        /// Of the item classes, only CrossText, CrossSubtitle and CrossTitle carry a bottom margin;
        /// CrossSentence and CrossLegend have none.
        /// </summary>
        public Int32? MarginBottom { get; set; }
		#endregion
	}

	/// <summary>
	/// Has the same text and style fields as CrossText except the bottom margin. Sentences are
	/// stored inside a CrossSubtitle.
	/// </summary>
	public sealed class CrossSentence : CrossEntity
    {
        #region Properties
        public String Text { get; set; }
        public Color? Foreground { get; set; }
        public Color? Background { get; set; }
        public System.Drawing.ContentAlignment? ContentAlignment { get; set; }
        public FontFamily FontFamily { get; set; }
        public Int32? FontSize { get; set; }
        public Boolean? IsFontStyleBold { get; set; }
        public Boolean? IsFontStyleItalic { get; set; }
        public Boolean? IsFontStyleUnderline { get; set; }
        #endregion
    }

    public sealed class CrossSubtitle : CrossEntity
    {
        #region Properties
        public String Text { get; set; }
        public Color? Foreground { get; set; }
        public Color? Background { get; set; }
        public System.Drawing.ContentAlignment? ContentAlignment { get; set; }
        public FontFamily FontFamily { get; set; }
        public Int32? FontSize { get; set; }
        public Boolean? IsFontStyleBold { get; set; }
        public Boolean? IsFontStyleItalic { get; set; }
        public Boolean? IsFontStyleUnderline { get; set; }
        public Int32? MarginBottom { get; set; }
        /// <summary>
        /// Both child collections are created empty when the object is built, so they are non-null
        /// unless a caller assigns null through the setter.
        /// </summary>
        public Collection<CrossSentence> Sentences { get; set; } = new Collection<CrossSentence>();
        public Collection<CrossLegend> Legend { get; set; } = new Collection<CrossLegend>();
        #endregion
    }

    /// <summary>
    /// Legend entries have no alignment or margin but can be rotated.
    /// </summary>
    public sealed class CrossLegend : CrossEntity
    {
        #region Properties
        public String Text { get; set; }
        public Color? Foreground { get; set; }
        public Color? Background { get; set; }
        public FontFamily FontFamily { get; set; }
        public Int32? FontSize { get; set; }
        public Boolean? IsFontStyleBold { get; set; }
        public Boolean? IsFontStyleItalic { get; set; }
        public Boolean? IsFontStyleUnderline { get; set; }
        public Boolean? IsRotated { get; set; }
        #endregion
    }

    /// <summary>
    /// The margins are plain Int32 values, so a new template starts at 0. The DefaultValue
    /// attributes on the view model do not assign them.
    /// </summary>
    public sealed class CrossTemplate : CrossEntity
    {
        #region Properties
        public Int32 LeftMargin { get; set; }
        public Int32 TopMargin { get; set; }
        public Int32 RightMargin { get; set; }
        public Int32 BottomMargin { get; set; }
        /// <summary>
        /// Typed as the base class so that titles, subtitles and texts can be mixed in one ordered
        /// list.
        /// </summary>
        public Collection<CrossEntity> Entities { get; set; } = new Collection<CrossEntity>();
        #endregion
    }

    public sealed class CrossTitle : CrossEntity
    {
        #region Properties
        public String Text { get; set; }
        public Color? Foreground { get; set; }
        public Color? Background { get; set; }
        public System.Drawing.ContentAlignment? ContentAlignment { get; set; }
        public FontFamily FontFamily { get; set; }
        public Int32? FontSize { get; set; }
        public Boolean? IsFontStyleBold { get; set; }
        public Boolean? IsFontStyleItalic { get; set; }
        public Boolean? IsFontStyleUnderline { get; set; }
        public Int32? MarginBottom { get; set; }
        #endregion
    }
}

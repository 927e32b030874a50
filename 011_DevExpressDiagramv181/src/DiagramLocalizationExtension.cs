/*
 * Two XAML helpers built on the diagram localizer: a markup extension that resolves one
 * DiagramControlStringId to its localized text in ProvideValue, and a StringIdConverter whose base
 * class uses DiagramControlLocalizer.Active.
 */
using System;
using System.Windows.Markup;
using DevExpress.Diagram.Core.Localization;
namespace DevExpress.Xpf.Diagram {
	public class DiagramControlLocalizedStringExtension : MarkupExtension {
		readonly DiagramControlStringId stringID;
		public DiagramControlLocalizedStringExtension(DiagramControlStringId stringID) {
			this.stringID = stringID;
		}
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return DiagramControlLocalizer.GetString(stringID);
		}
	}
	public class DiagramStringIdConverter : DevExpress.Xpf.Core.StringIdConverter<DiagramControlStringId> {
		protected override DevExpress.Utils.Localization.XtraLocalizer<DiagramControlStringId> Localizer {
			get { return DiagramControlLocalizer.Active; }
		}
	}
}

/*
 * Lists theme resource keys for the container tools and image tools ribbon page categories, each
 * with a Color key and a Style and base Style key.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using System.Windows.Media;

namespace DevExpress.Xpf.Diagram.Themes {
	public enum DesignerControlPageCategoriesThemeKeys {
		[ResourceId(typeof(Color))]
		ContainerToolsPageCategoryColor,
		[ResourceId(typeof(Style))]
		ContainerToolsPageCategoryStyle,
		[ResourceId(typeof(Style))]
		ContainerToolsPageCategoryStyleBase,
		[ResourceId(typeof(Color))]
		ImageToolsPageCategoryColor,
		[ResourceId(typeof(Style))]
		ImageToolsPageCategoryStyle,
		[ResourceId(typeof(Style))]
		ImageToolsPageCategoryStyleBase
	}
}

/*
 * A user control that declares three dependency properties for its XAML to bind against.
 * TargetObject is an untyped object, Convert is a flag that defaults to true, and Panel is a
 * TextModulePanelViewModel that defaults to null. The code-behind holds no logic beyond
 * registering the properties and wrapping them.
 */
using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Controls
{
	/// <summary>
	/// Interaction logic for TextModuleFavoritePanel.xaml
	/// </summary>
	public partial class TextModuleFavoritePanel : UserControl
	{
		public static readonly DependencyProperty TargetObjectProperty = DependencyProperty.Register(
			"TargetObject", typeof(object), typeof(TextModuleFavoritePanel));
		/// <summary>
		/// The metadata makes Convert default to true when nothing sets it.
		/// </summary>
		public static readonly DependencyProperty ConvertProperty = DependencyProperty.Register( "Convert",
			typeof(bool), typeof(TextModuleFavoritePanel), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty PanelProperty = DependencyProperty.Register(
			"Panel", typeof(TextModulePanelViewModel), typeof(TextModuleFavoritePanel), new FrameworkPropertyMetadata(null));

		public TextModuleFavoritePanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// WPF bindings and styles call SetValue directly rather than these wrappers, so logic
		/// added to a wrapper would not run for bound values.
		/// </summary>
		public object TargetObject
		{
			get { return GetValue(TargetObjectProperty); }
			set { SetValue(TargetObjectProperty, value); }
		}

		public bool Convert
		{
			get { return (bool) GetValue(ConvertProperty); }
			set { SetValue(ConvertProperty, value); }
		}

		public TextModulePanelViewModel Panel
		{
			get { return (TextModulePanelViewModel) GetValue(PanelProperty); }
			set { SetValue(PanelProperty, value); }
		}
	}
}

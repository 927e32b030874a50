using System.Windows.Controls;


namespace Jalbebex.Ttg.Views
{

	/// <summary>
	/// Interaktionslogik für TransitionView.xaml
	/// </summary>
	public partial class TransitionView : UserControl
	{

		/// <summary>
		/// Has no logic beyond loading its XAML markup.
		/// </summary>
		public TransitionView()
		{
			this.InitializeComponent();
		}
	}

}

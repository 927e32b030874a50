/*
 * Holds the label, optional width and optional color of one check mark, and raises PropertyChanged
 * for each of them. The width is passed in and read back through WidthFTenthMm, while WidthF keeps
 * that value divided by ten.
 */
using System.ComponentModel;

namespace Jalbebex.Ttg.Framework
{
	/// <summary>
	/// Models the text associated to a check mark.
	/// </summary>
	public sealed class CheckMarkText : INotifyPropertyChanged
	{
		#region Fields (3)

		private string text;
		private float? widthF;
		private System.Windows.Media.Color? color;

		#endregion Fields

		#region Events (1)

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion Events

		#region Constructors (1)

		public CheckMarkText(string text, float? widthFTenthMm, int index)
		{
			Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(text != null);
			Engine.Diagnostics.Release.Validate<System.ArgumentOutOfRangeException>(index >= 0);
			Text = text;
			// A width of 250 is stored as 25; null stays null.
			WidthF = widthFTenthMm / 10;
			Index = index;
		}

		#endregion Constructors

		#region Properties (5)

		public int Index { get; private set; }

		public string Text
		{
			get
			{
				return text;
			}

			set
			{
				// Text raises the event only on a real change, unlike WidthF and Color, which
				// raise it on every assignment.
				if (text != value)
				{
					text = value;
					RaisePropertyChanged("Text");
				}
			}
		}

		public float? WidthF
		{
			get
			{
				return widthF;
			}

			set
			{
				widthF = value;
				RaisePropertyChanged("WidthF");
			}
		}

		public System.Windows.Media.Color? Color
		{
			get
			{
				return color;
			}

			set
			{
				color = value;
				RaisePropertyChanged("Color");
			}
		}

		public float? WidthFTenthMm
		{
			get
			{
				// Multiplies back, so 25 reads as 250; there is no setter, so writes go through
				// WidthF.
				return WidthF * 10;
			}
		}
		#endregion Properties

		#region Methods (1)

		private void RaisePropertyChanged(string propertyName)
		{
			var eventHandler = PropertyChanged;
			if (eventHandler != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				eventHandler(this, e);
			}
		}

		#endregion Methods
	}
}

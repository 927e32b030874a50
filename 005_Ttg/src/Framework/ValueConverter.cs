/*
 * Holds two small event-argument classes that carry a field name or a layout path. It also holds a
 * one-way WPF converter that maps a text to a letter, depending on which formulation the text
 * contains.
 */
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using System;
using System.Globalization;
#region ValueConverter

using System.Windows.Data;

#endregion

namespace Jalbebex.Ttg.Framework
{
	public class ColumnEventArguments : EventArgs
	{
		public ColumnEventArguments(string fieldName)
		{
			// A null field name is rejected. LayoutEventArgs below accepts any path, including
			// null.
			Release.Validate<ArgumentNullException>(fieldName != null);
			FieldName = fieldName;
		}

		public string FieldName
		{
			get;
			private set;
		}
	}

	public class LayoutEventArgs : EventArgs
	{
		public LayoutEventArgs(string layoutPath)
		{
			LayoutPath = layoutPath;
		}

		public string LayoutPath
		{
			get;
			private set;
		}
	}

	public class LetterConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null and non-string values become an empty string, so GetLetter is only ever reached
			// with a real string.
			if (!(value is string))
			{
				return string.Empty;
			}

			return GetLetter((string)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Checks are made in the order A, B, D, E, C, and the first formulation found anywhere in
		/// the text wins; the result is null when none occurs.
		/// </summary>
		public static string GetLetter(string value)
		{
			if (value.IndexOf(Formulations.Instance.A) >= 0)
			{
				return "A";
			}
			if (value.IndexOf(Formulations.Instance.B) >= 0)
			{
				return "B";
			}
			if (value.IndexOf(Formulations.Instance.D) >= 0)
			{
				return "D";
			}
			if (value.IndexOf(Formulations.Instance.E) >= 0)
			{
				return "E";
			}
			if (value.IndexOf(Formulations.Instance.C) >= 0)
			{
				return "C";
			}
			return null;
		}
	}

}

using DevExpress.XtraReports.UI;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using System;
using System.IO;

namespace Jalbebex.Ttg.Framework
{
	/// <summary>
	/// Provides access to checked report feature settings.
	/// </summary>
	public static class CheckedReportMode
	{
		#region Fields (3)

		public const int SentenceVariant = 10;
		public const int PlaceholderSubVariant = 11;
		public const int NoVariant = 0;
		public const int TablePer10Cm = 1;

		#endregion Fields

		#region Methods (5)

		/// <summary>
		/// Returns whether or not checked reports are enabled for the given class year.
		/// </summary>
		public static bool IsEnabled(int classYear)
		{
			// A missing value counts as disabled; the key is the prefix directly followed by the
			// year, e.g. CheckedReportMode.IsEnabled4.
			return (bool?)AppConfig.GetValue("CheckedReportMode.IsEnabled" + classYear) == true;
		}

		/// <summary>
		/// Sets whether or not checked reports are enabled for the given class year.
		/// </summary>
		public static void Set(int classYear, bool isEnabled)
		{
			AppConfig.SetValue("CheckedReportMode.IsEnabled" + classYear, isEnabled);
		}

		/// <summary>
		/// Overwrites the layout at path in place, storing the variant in the report Tag that
		/// GetVariant reads back.
		/// </summary>
		public static void SetVariant(string path, int variant)
		{
			var report = new XtraReport();
			report.LoadLayout(path);
			report.Tag = variant;
			report.SaveLayout(path);
		}

		public static int GetVariant(string path)
		{
			// Files with the .crep extension, in any letter case, are never opened and always
			// report NoVariant.
			if (path != null && Path.GetExtension(path).ToLower() == ".crep")
				return NoVariant;
			var report = new XtraReport();
			report.LoadLayout(path);
			// An int Tag is the variant; a Tag of true maps to SentenceVariant, and any other Tag
			// maps to NoVariant.
			var variant = report.Tag as int?;
			if (variant == null)
			{
				// Ensure compatibility with old versions
				if ((report.Tag as bool?) == true)
					return SentenceVariant;
				return NoVariant;
			}
			return (int)variant;
		}

		public static bool GetIsVariantOld(Guid id)
		{
			// The id is written as 32 hex digits without hyphens.
			return (bool?)AppConfig.GetValue($"CheckedReportMode.IsVariant.{id:N}") == true;
		}

		#endregion Methods
	}
}

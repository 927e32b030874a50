using Jalbebex.Ttg.Dialogs.Views;

namespace Jalbebex.Ttg.Framework
{
	/// <summary>
	/// Provides school information.
	/// </summary>
	public static class Schools
	{
		#region Properties (3)

		/// <summary>
		/// Not meant for use.
		/// These methods do not work anymore since no such information is encoded within the archive file name anymore.
		/// </summary>
		public static bool IsPrimarySchoolLowerSaxony
		{
			get
			{
				var archiveFileName = (string)Engine.Core.AppConfig.GetValue("CurrentSchool.ArchiveFileName");
				// A missing or blank configured name yields false rather than an exception.
				if (string.IsNullOrWhiteSpace(archiveFileName))
					return false;
				// The match ignores case because the name is lowered before comparing.
				return archiveFileName.ToLower() == "gs-ni.zip";
			}
		}

		/// <summary>
		/// Not meant for use.
		/// These methods do not work anymore since no such information is encoded within the archive file name anymore.
		/// </summary>
		public static bool IsHS
		{
			get
			{
				var archiveFileName = (string)Engine.Core.AppConfig.GetValue("CurrentSchool.ArchiveFileName");
				if (string.IsNullOrWhiteSpace(archiveFileName))
					return false;
				return archiveFileName.ToLower() == "hs-ni.zip";
			}
		}

		/// <summary>
		/// Not meant for use.
		/// These methods do not work anymore since no such information is encoded within the archive file name anymore.
		/// </summary>
		public static bool IsFS
		{
			get
			{
				var archiveFileName = (string)Engine.Core.AppConfig.GetValue("CurrentSchool.ArchiveFileName");
				if (string.IsNullOrWhiteSpace(archiveFileName))
					return false;
				return archiveFileName.ToLower() == "fs-ni.zip";
			}
		}

		#endregion Properties

		#region Methods (1)

		/// <summary>
		/// Tries to determine the type of the current school.
		/// </summary>
		public static string GetSchoolTypeName()
		{
			// Returns "SchoolType State" from the School element whose ArchiveFileName matches,
			// ignoring case. Otherwise it returns the fallback text.
			string filePath = System.IO.Path.Combine(Engine.IO.Folder.StaticDataObsolete, "Schools.xml");
			string archiveFileName = (string)Engine.Core.AppConfig.GetValue("CurrentSchool.ArchiveFileName");
			// A missing file or a blank configured name goes straight to the fallback.
			if (System.IO.File.Exists(filePath) && !string.IsNullOrWhiteSpace(archiveFileName))
			{
				var doc = System.Xml.Linq.XDocument.Load(filePath);
				var root = doc.Root;
				if (root != null)
				{
					foreach (var currentFromXml in root.Elements("School"))
					{
						var archiveFileNameFromXml = currentFromXml.Element("ArchiveFileName");
						if (archiveFileNameFromXml != null && string.Compare(archiveFileName, archiveFileNameFromXml.Value, true) == 0)
						{
							var schoolTypeFromXml = currentFromXml.Element("SchoolType");
							var stateFromXml = currentFromXml.Element("State");
							if (schoolTypeFromXml != null && stateFromXml != null)
								return schoolTypeFromXml.Value + " " + stateFromXml.Value;
							// Only the first match counts. If that element lacks SchoolType or
							// State, later duplicates are not tried.
							break;
						}
					}
				}
			}
			return "Unbekannte Schulform";
		}

		#endregion Methods
	}
}

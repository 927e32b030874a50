/*
 * Holds the per-file import switches that the batch import reads for one NoonFile. The constructor
 * turns on the student, text-module and template switches only when the file actually contains
 * such entries, and the remaining four switches start off. Every setter raises PropertyChanged
 * only when the value really changes, so bindings get no redundant notifications.
 */
using System.Linq;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Noon
{
	/// <summary>
	/// Die Einstellungen einer Datei in der Sammelübernahme.
	/// </summary>
	public sealed class NoonFileImportViewModel : ViewModelBase
	{
		private bool isStudentImportEnabled;
		private bool isTextModuleImportEnabled;
		private bool isTemplateImportEnabled;
		/// <summary>
		/// The constructor never presets these four switches, so they stay false until they are set
		/// from outside.
		/// </summary>
		private bool isImportDocumentationEnabled;
		private bool isImportRecordEnabled;
		private bool isImportReportEnabled;
		private bool isImportReferencesEnabled;

		public NoonFileImportViewModel(NoonFile file)
		{
			File = file;
			// Title is copied once from the file at construction, so later changes to the file's
			// title are not followed here.
			Title = file.Title;

			// For example, a file with students but no templates starts with
			// IsStudentImportEnabled true and IsTemplateImportEnabled false.
			IsStudentImportEnabled = file.Students.Any();
			IsTextModuleImportEnabled = file.TextModules.Any();
			IsTemplateImportEnabled = file.Templates.Any();
		}

		public NoonFile File { get; private set; }

		public bool IsStudentImportEnabled
		{
			get { return isStudentImportEnabled; }
			set { if (isStudentImportEnabled != value) { isStudentImportEnabled = value; RaisePropertyChanged("IsStudentImportEnabled"); } }
		}

		public bool IsTextModuleImportEnabled
		{
			get { return isTextModuleImportEnabled; }
			set { if (isTextModuleImportEnabled != value) { isTextModuleImportEnabled = value; RaisePropertyChanged("IsTextModuleImportEnabled"); } }
		}

		public bool IsTemplateImportEnabled
		{
			get { return isTemplateImportEnabled; }
			set { if (isTemplateImportEnabled != value) { isTemplateImportEnabled = value; RaisePropertyChanged("IsTemplateImportEnabled"); } }
		}

		public bool IsImportDocumentationEnabled
		{
			get { return isImportDocumentationEnabled; }
			set { if (isImportDocumentationEnabled != value) { isImportDocumentationEnabled = value; RaisePropertyChanged("IsImportDocumentationEnabled"); } }
		}

		public bool IsImportRecordEnabled
		{
			get { return isImportRecordEnabled; }
			set { if (isImportRecordEnabled != value) { isImportRecordEnabled = value; RaisePropertyChanged("IsImportRecordEnabled"); } }
		}

		public bool IsImportReportEnabled
		{
			get { return isImportReportEnabled; }
			set { if (isImportReportEnabled != value) { isImportReportEnabled = value; RaisePropertyChanged("IsImportReportEnabled"); } }
		}

		public bool IsImportReferencesEnabled
		{
			get { return isImportReferencesEnabled; }
			set { if (isImportReferencesEnabled != value) { isImportReferencesEnabled = value; RaisePropertyChanged("IsImportReferencesEnabled"); } }
		}
	}
}

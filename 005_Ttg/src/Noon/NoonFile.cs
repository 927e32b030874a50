/*
 * Represents one downloaded Teamwork transfer file as a view model. It derives the upload time and
 * sender title from the file name and reads the contents lazily through ImportViewModel.Load. The
 * read happens synchronously on first access to ImportViewModel or a data property, or on a worker
 * thread when the file is selected. syncRoot makes sure it happens at most once, and after
 * LockForDelete nothing is read. A failed read shows an error dialog once and leaves every data
 * list empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Noon
{
	/// <summary>
	/// Eine heruntergeladene Weitergabedatei im Teamwork-Ordner. Der Dateiname ist
	/// &lt;MD5 des Absenderschlüssels&gt;.&lt;Zeitpunkt des Hochladens (Unix-Sekunden)&gt;.ttgexp.
	/// </summary>
	public sealed class NoonFile : ViewModelBase
	{
		#region Fields

		private bool isSelected;
		private bool isAnalyzing;
		private bool isImported;
		private bool isLockedForDelete;
		private ImportViewModel importViewModel;
		private Tuple<IList<Student>, IList<Subject>, IList<Rating>, IList<TextModule>, IList<TemplateInfo>, string> data;
		private readonly object syncRoot = new object();

		#endregion Fields

		#region Constructors

		public NoonFile(NoonViewModel parent, string path)
		{
			Path = path;

			var name = System.IO.Path.GetFileNameWithoutExtension(path);
			// 32 lowercase hex digits, a dot, then Unix seconds; uppercase hex or any other name
			// falls to the else branch.
			var match = Regex.Match(name, @"^([0-9a-f]{32})\.([0-9]+)$");
			if (match.Success)
			{
				// The seconds are taken as UTC and shown in local time; a digit run too large for
				// long or for DateTimeOffset throws here.
				UploadDate = DateTimeOffset.FromUnixTimeSeconds(long.Parse(match.Groups[2].Value)).LocalDateTime;
				// Each known user's public key is hashed and compared with the name part; no match
				// gives the fallback title.
				var sender = parent.Users.FirstOrDefault(u => GetSenderHash(u.PublicKey) == match.Groups[1].Value);
				Title = sender != null ? sender.Title : "Unbekannter Absender";
			}
			else
			{
				// Dateien, die über "Teamwork-Übernahme" geholt wurden, tragen den Namen des Absenders.
				UploadDate = File.GetLastWriteTime(path);
				// The whole file name without extension serves as the title.
				Title = name;
			}
		}

		#endregion Constructors

		#region Properties

		public string Path { get; private set; }

		public DateTime UploadDate { get; private set; }

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				if (isSelected != value)
				{
					isSelected = value;
					RaisePropertyChanged("IsSelected");
					// Selecting starts a background read; deselecting does not stop it.
					if (value)
						AnalyzeAsync();
				}
			}
		}

		public bool IsAnalyzing
		{
			get { return isAnalyzing; }
			private set
			{
				if (isAnalyzing != value)
				{
					isAnalyzing = value;
					RaisePropertyChanged("IsAnalyzing");
				}
			}
		}

		public bool IsImported
		{
			get { return isImported; }
			private set
			{
				if (isImported != value)
				{
					isImported = value;
					RaisePropertyChanged("IsImported");
				}
			}
		}

		public ImportViewModel ImportViewModel
		{
			get
			{
				// Triggers a blocking read on the calling thread if none has happened; after
				// LockForDelete this stays null.
				Analyze();
				return importViewModel;
			}
		}

		/// <summary>
		/// Reading the students triggers the file read; each class is listed once by its default
		/// equality.
		/// </summary>
		public IEnumerable<SchoolClass> SchoolClasses => Students.Select(s => s.SchoolClass).Distinct().ToArray();

		/// <summary>
		/// A failed or locked read yields empty arrays instead of null.
		/// </summary>
		public IEnumerable<Student> Students => GetData()?.Item1 ?? new Student[0];

		public IEnumerable<Subject> Subjects => GetData()?.Item2 ?? new Subject[0];

		public IEnumerable<TextModule> TextModules => GetData()?.Item4 ?? new TextModule[0];

		public IEnumerable<TemplateInfo> Templates => GetData()?.Item5 ?? new TemplateInfo[0];

		#endregion Properties

		#region Methods

		/// <summary>
		/// Gibt den Teil des Dateinamens zurück, der den Absender bezeichnet.
		/// </summary>
		public static string GetSenderHash(byte[] publicKey)
		{
			// Lowercase hex so the result matches the file-name pattern above.
			using (var md5 = MD5.Create())
				return Subject.ByteArrayToHexString(md5.ComputeHash(publicKey)).ToLower();
		}

		/// <summary>
		/// Gibt die Datei zum Löschen frei: sie wird danach nicht mehr eingelesen.
		/// </summary>
		public void LockForDelete()
		{
			// Clearing importViewModel alongside the flag makes Analyze return early from now on,
			// so the data properties give empty lists.
			lock (syncRoot)
			{
				isLockedForDelete = true;
				importViewModel = null;
				data = null;
			}
		}

		public void MarkAsImported()
		{
			IsImported = true;
		}

		private Tuple<IList<Student>, IList<Subject>, IList<Rating>, IList<TextModule>, IList<TemplateInfo>, string> GetData()
		{
			Analyze();
			return data;
		}

		private void Analyze()
		{
			bool failed;
			lock (syncRoot)
			{
				// A non-null importViewModel marks a finished read, including a failed one, so a
				// failure is not retried.
				if (importViewModel != null || isLockedForDelete)
					return;

				var viewModel = new ImportViewModel();
				data = viewModel.Load(Path);
				failed = data == null;
				importViewModel = viewModel;
			}
			// The dialog is shown outside the lock, so other threads waiting on syncRoot are not
			// held by it.
			if (failed)
				Dialog.ShowError("Die Teamwork-Datei kann nicht eingelesen werden", "Möglicherweise ist die Datei beschädigt. Bitte fordern Sie die Daten erneut beim Absender an.");
		}

		private async void AnalyzeAsync()
		{
			// These checks run without the lock; Analyze rechecks under it, so a concurrent
			// synchronous read still loads the file only once.
			if (importViewModel != null || IsAnalyzing || isLockedForDelete)
				return;

			IsAnalyzing = true;
			try
			{
				await Task.Run(() => Analyze());
			}
			finally
			{
				// Reset in finally so IsAnalyzing clears even if the read throws.
				IsAnalyzing = false;
			}
		}

		#endregion Methods
	}
}

/*
 * Lets the user set a school admin password and confirm it, with a live strength score. Setting
 * AdminPassword recomputes PasswordEntropy. That setter in turn raises PasswordStrength, which
 * maps the score onto levels 0 to 7. German and English Hunspell dictionaries are loaded from zip
 * files in the constructor and used to drop a bonus for passwords that contain dictionary words.
 */
namespace Jalbebex.Ttg.Dialogs.ViewModels
{
	using DevExpress.XtraSpellChecker;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;
	using Jalbebex.Ttg.Engine.IO;
	using Jalbebex.Ttg.Engine.UI;

	public sealed class NoonUnlockSchoolViewModel : ViewModelBase, IProceedControl
	{
		private readonly ISpellCheckerDictionary germanDictionary;
		private readonly ISpellCheckerDictionary englishDictionary;
		private string adminPassword;
		private string adminPasswordConfirmation;
		private decimal passwordEntropy;

		public NoonUnlockSchoolViewModel(bool isPasswordChangingMode = false)
		{
			// Dictionaries are loaded eagerly, so a missing or unreadable zip file makes the
			// constructor throw.
			this.germanDictionary = CreateDictionary(new CultureInfo("de-DE"));
			this.englishDictionary = CreateDictionary(new CultureInfo("en-US"));

			this.IsPasswordChangingMode = isPasswordChangingMode;
		}


		public bool IsPasswordChangingMode { get; private set; }

		public string AdminPassword
		{
			get { return this.adminPassword; }
			set
			{
				if (this.adminPassword != value)
				{
					this.adminPassword = value;
					this.PasswordEntropy = this.CalculatePasswordEntropy(this.adminPassword);
					this.RaisePropertyChanged(nameof(this.AdminPassword));
					// IsConfirmed depends on both fields, so each setter raises it.
					this.RaisePropertyChanged(nameof(this.IsConfirmed));
				}
			}
		}

		public string AdminPasswordConfirmation
		{
			get { return this.adminPasswordConfirmation; }
			set
			{
				if (this.adminPasswordConfirmation != value)
				{
					this.adminPasswordConfirmation = value;
					this.RaisePropertyChanged(nameof(this.AdminPasswordConfirmation));
					this.RaisePropertyChanged(nameof(this.IsConfirmed));
				}
			}
		}

		public decimal PasswordEntropy
		{
			get { return this.passwordEntropy; }
			private set
			{
				if (this.passwordEntropy != value)
				{
					this.passwordEntropy = value;
					this.RaisePropertyChanged(nameof(this.PasswordEntropy));
					this.RaisePropertyChanged(nameof(this.PasswordStrength));
				}
			}
		}

		public int PasswordStrength
		{
			get
			{
				// Thresholds are checked from the top down. For example, a score of 28.5 fails 30
				// but passes 24, giving level 3.
				if (this.PasswordEntropy >= 256)
					return 7;
				if (this.PasswordEntropy >= 80)
					return 6;
				if (this.PasswordEntropy >= 50)
					return 5;
				if (this.PasswordEntropy >= 30)
					return 4;
				if (this.PasswordEntropy >= 24)
					return 3;
				if (this.PasswordEntropy >= 18)
					return 2;
				if (this.PasswordEntropy >= 1)
					return 1;

				return 0;
			}
		}

		/// <summary>
		/// An empty confirmation counts as confirmed, so no mismatch is flagged while the user has
		/// not typed it yet; CanProceed separately requires it to be non-blank.
		/// </summary>
		public bool IsConfirmed => this.AdminPassword == this.AdminPasswordConfirmation || string.IsNullOrEmpty(this.AdminPasswordConfirmation);

		#region Implementation

		/// <summary>
		/// Worked example: "12345678901" (11 characters) scores 4 + 7×2 + 3×1.5 = 22.5. It gets no
		/// uppercase bonus, but it contains no letter runs, so it earns the +6 dictionary bonus,
		/// for 28.5 in total.
		/// </summary>
		private decimal CalculatePasswordEntropy(string password)
		{
			if (string.IsNullOrWhiteSpace(password))
				return 0;

			decimal value = 0;

			// The length of the password, where a length less than or equal 7 awards 2 points per additional character.
			if (password.Length > 0)
				value += 4;
			if (password.Length > 1)
				value += Math.Min(password.Length - 1, 7) * 2;

			// The length in excess of 8 characters, up to a maximum of 20 characters, where each character awards 1.5 points.
			if (password.Length > 8)
				value += (Math.Min(password.Length, 20) - 8) * 1.5M;

			// More than 20 characters with only 1 points per additional character.
			if (password.Length > 20)
				value += password.Length - 20;

			// The +6 needs both at least one uppercase letter and at least one non-letter
			// character.
			if (password.Any(char.IsUpper) && password.Any(c => !char.IsLetter(c)))
				value += 6;

			// Check if the password contains any German or English words.
			if (password.Length > 0 && password.Length < 20)
			{
				// Matches only ASCII letter runs, so a character such as an umlaut splits a word
				// into separate parts.
				var regex = new Regex(@"[A-Za-z]+");
				var germanHits = 0;
				var englishHits = 0;

				foreach (Match match in regex.Matches(password))
				{
					var word = match.Value.ToUpper();

					if (this.germanDictionary.FindWord(word))
						germanHits++;
					if (this.englishDictionary.FindWord(word))
						englishHits++;
				}

				// A single word found in either dictionary cancels the whole bonus.
				if (germanHits == 0 && englishHits == 0)
					value += 6;
			}

			return value;
		}

		private static ISpellCheckerDictionary CreateDictionary(CultureInfo culture)
		{
			// Expects a culture name such as "de-DE", which becomes "de_DE.zip"; a name without a
			// hyphen throws when parts[1] is read.
			var parts = culture.Name.Split('-');

			var dictionary = new HunspellDictionary();
			var zipFileName = $"{parts[0]}_{parts[1]}.zip";
			var path = Path.Combine(Folder.StaticDataObsolete, zipFileName);

			using (var fileStream = File.OpenRead(path))
			{
				var zipArchive = DevExpress.Compression.ZipArchive.Read(fileStream);
				using (var dictionaryFile = GetZipFileStream(zipArchive, ".dic"))
				using (var affixFile = GetZipFileStream(zipArchive, ".aff"))
				{
					dictionary.LoadFromStream(dictionaryFile, affixFile);
				}
			}

			dictionary.Culture = culture; // The value from HunspellDictionary.LoadFromStream is inappropriate.

			return dictionary;
		}

		private static Stream GetZipFileStream(IEnumerable<DevExpress.Compression.ZipItem> archive, string zipFileName)
		{
			// Takes the first entry whose name contains the given suffix; if there is none, First
			// throws InvalidOperationException.
			using (var fileStream = archive.First(f => f.Name.IndexOf(zipFileName) >= 0).Open())
			{
				// Copies the entry into memory because the entry stream is disposed when this
				// block ends.
				return CreateMemoryStream(fileStream);
			}
		}

		private static Stream CreateMemoryStream(Stream stream)
		{
			var memoryStream = new MemoryStream();

			while (true)
			{
				int byteValue = stream.ReadByte();

				if (byteValue < 0)
					break;

				memoryStream.WriteByte((byte)byteValue);
			}

			// Rewinds so that the dictionary loader reads from the first byte.
			memoryStream.Position = 0;
			return memoryStream;
		}

		#endregion

		#region IProceedControl members

		/// <summary>
		/// Together with IsConfirmed, this means both fields are non-blank and equal.
		/// </summary>
		public bool CanProceed => !string.IsNullOrWhiteSpace(this.AdminPassword) && !string.IsNullOrWhiteSpace(this.AdminPasswordConfirmation) && this.IsConfirmed;

		public bool Proceed() => true;

		#endregion
	}
}

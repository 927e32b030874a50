/*
 * Splits each student's combined parent name into title, first name and last name for a primary
 * and a secondary contact. It copies the shared parent address, phone numbers and email to the
 * primary contact, then saves the student. GetNames tokenises the name and matches the word count
 * and the positions of "Frau" and "Herr" against fixed patterns. A "Frau" entry fills the primary
 * contact and a "Herr" entry fills the secondary one. Each Extract helper reruns the whole parse
 * and returns one of the six outputs, so every name is parsed six times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.DataAccessLayer;


namespace Jalbebex.Ttg.BusinessLogicLayer
{
	public static class Parents
	{

		public static void Import()
		{
			try
			{
				// One connection serves the whole loop, and the finally block closes it even when
				// a save throws.
				DataAccessManager.Provider.OpenConnection(true);

				foreach (Student student in Student.Repository)
				{
					// ParentName must not be null, since GetNames enumerates its characters.
					student.PrimaryContactTitle = ExtractTitlePrimaryContact(student.ParentName);
					student.PrimaryContactLastName = ExtractLastNamePrimaryContact(student.ParentName);
					student.PrimaryContactFirstName = ExtractFirstNamePrimaryContact(student.ParentName);

					student.SecondaryContactTitle = ExtractTitleSecondaryContact(student.ParentName);
					student.SecondaryContactLastName = ExtractLastNameSecondaryContact(student.ParentName);
					student.SecondaryContactFirstName = ExtractFirstNameSecondaryContact(student.ParentName);
					
					student.PrimaryContactAddress = student.ParentAddress;
					student.PrimaryContactTelephone = student.ParentTelephone;
					student.PrimaryContactHandy = student.ParentHandy;
					student.PrimaryContactEmail = student.ParentEmail;

					student.IsSharedAddress = true;

					// Each student is saved on its own, so an exception partway leaves the earlier
					// students already updated.
					student.Save();
				}
			}
			finally
			{
				DataAccessManager.Provider.CloseConnection();
			}
		}

		/// <summary>
		/// Each extractor declares all six out variables because GetNames fills them together; only
		/// one is returned.
		/// </summary>
		private static string ExtractTitlePrimaryContact(string combinedParentName)
		{
			string primaryContactTitle;
			string primaryContactLastName;
			string primaryContactFirstName;
			string secondaryContactTitle;
			string secondaryContactLastName;
			string secondaryContactFirstName;
			GetNames(combinedParentName, out primaryContactTitle, out primaryContactLastName, out primaryContactFirstName, out secondaryContactTitle, out secondaryContactLastName, out secondaryContactFirstName);
			return primaryContactTitle;
		}

		private static string ExtractLastNamePrimaryContact(string combinedParentName)
		{
			string primaryContactTitle;
			string primaryContactLastName;
			string primaryContactFirstName;
			string secondaryContactTitle;
			string secondaryContactLastName;
			string secondaryContactFirstName;
			GetNames(combinedParentName, out primaryContactTitle, out primaryContactLastName, out primaryContactFirstName, out secondaryContactTitle, out secondaryContactLastName, out secondaryContactFirstName);
			return primaryContactLastName;
		}

		private static string ExtractFirstNamePrimaryContact(string combinedParentName)
		{
			string primaryContactTitle;
			string primaryContactLastName;
			string primaryContactFirstName;
			string secondaryContactTitle;
			string secondaryContactLastName;
			string secondaryContactFirstName;
			GetNames(combinedParentName, out primaryContactTitle, out primaryContactLastName, out primaryContactFirstName, out secondaryContactTitle, out secondaryContactLastName, out secondaryContactFirstName);
			return primaryContactFirstName;
		}

		private static string ExtractTitleSecondaryContact(string combinedParentName)
		{
			string primaryContactTitle;
			string primaryContactLastName;
			string primaryContactFirstName;
			string secondaryContactTitle;
			string secondaryContactLastName;
			string secondaryContactFirstName;
			GetNames(combinedParentName, out primaryContactTitle, out primaryContactLastName, out primaryContactFirstName, out secondaryContactTitle, out secondaryContactLastName, out secondaryContactFirstName);
			return secondaryContactTitle;
		}

		private static string ExtractLastNameSecondaryContact(string combinedParentName)
		{
			string primaryContactTitle;
			string primaryContactLastName;
			string primaryContactFirstName;
			string secondaryContactTitle;
			string secondaryContactLastName;
			string secondaryContactFirstName;
			GetNames(combinedParentName, out primaryContactTitle, out primaryContactLastName, out primaryContactFirstName, out secondaryContactTitle, out secondaryContactLastName, out secondaryContactFirstName);
			return secondaryContactLastName;
		}

		private static string ExtractFirstNameSecondaryContact(string combinedParentName)
		{
			string primaryContactTitle;
			string primaryContactLastName;
			string primaryContactFirstName;
			string secondaryContactTitle;
			string secondaryContactLastName;
			string secondaryContactFirstName;
			GetNames(combinedParentName, out primaryContactTitle, out primaryContactLastName, out primaryContactFirstName, out secondaryContactTitle, out secondaryContactLastName, out secondaryContactFirstName);
			return secondaryContactFirstName;
		}

		private static void GetNames(string combinedParentName, out string primaryContactTitle, out string primaryContactLastName, out string primaryContactFirstName,
			out string secondaryContactTitle, out string secondaryContactLastName, out string secondaryContactFirstName)
		{
			List<string> words = new List<string>();
			StringBuilder word = new StringBuilder();
			bool isLastName = false;

			// Letters always extend a word, while '.' and '-' extend it only after a letter, so
			// "Dr." and "Meier-Lang" stay whole. Inside parentheses, spaces are kept, so "(van
			// Berg)" becomes the single word "van Berg". The parentheses are dropped without
			// ending the current word. Any other character, such as a space, comma or digit, ends
			// the word. For example, "Frau Meier, Herr Meier" yields four words.
			foreach (char character in combinedParentName)
			{
				// Building Currentword
				if (char.IsLetter(character) || (word.Length > 0 && character == '.') || (word.Length > 0 && character == '-') || (character == ' ' && isLastName))
				{
					word.Append(character);
					continue;
				}

				if (character == '(')
				{
					isLastName = true;
					continue;
				}

				if (character == ')')
				{
					isLastName = false;
					continue;
				}

				if (word.Length > 0)
				{
					words.Add(word.ToString());
					word.Clear();
				}
			}

			// Add Lastword
			if (word.Length > 0)
			{
				words.Add(word.ToString());
				word.Clear();
			}

			// Every output starts empty. A word list that fits no pattern below, such as zero or
			// seven words, or a title in another position, leaves all six fields empty.
			primaryContactTitle = string.Empty;
			secondaryContactTitle = string.Empty;
			primaryContactLastName = string.Empty;
			secondaryContactLastName = string.Empty;
			primaryContactFirstName = string.Empty;
			secondaryContactFirstName = string.Empty;

			// A single word is taken as the last name of both contacts unless it is exactly "Herr"
			// or "Frau". The later tests use StartsWith, so "Herrn" also counts as a title there.
			if (words.Count == 1 && words[0] != "Herr" && words[0] != "Frau")
			{
				primaryContactLastName = words[0];
				secondaryContactLastName = words[0];
			}

			// Two words are a title and a last name. If the first word starts with neither title,
			// nothing is assigned.
			if (words.Count == 2 && words[0].StartsWith("Frau"))
			{
				primaryContactTitle = words[0];
				primaryContactLastName = words[1];
			}

			if (words.Count == 2 && words[0].StartsWith("Herr"))
			{
				secondaryContactTitle = words[0];
				secondaryContactLastName = words[1];
			}

			// Three words are a title, a first name and a last name.
			if (words.Count == 3 && words[0].StartsWith("Frau"))
			{
				primaryContactTitle = words[0];
				primaryContactFirstName = words[1];
				primaryContactLastName = words[2];
			}

			if (words.Count == 3 && words[0].StartsWith("Herr"))
			{
				secondaryContactTitle = words[0];
				secondaryContactFirstName = words[1];
				secondaryContactLastName = words[2];
			}

			// Four words are two title and last-name pairs in either order; the "Frau" pair always
			// goes to the primary contact.
			if (words.Count == 4 && words[0].StartsWith("Frau") && words[2].StartsWith("Herr"))
			{
				primaryContactTitle = words[0];
				primaryContactLastName = words[1];
				secondaryContactTitle = words[2];
				secondaryContactLastName = words[3];
			}

			if (words.Count == 4 && words[0].StartsWith("Herr") && words[2].StartsWith("Frau"))
			{
				secondaryContactTitle = words[0];
				secondaryContactLastName = words[1];
				primaryContactTitle = words[2];
				primaryContactLastName = words[3];
			}

			// Five words with the second title at index 2 mean the second person has a first name.
			// For example, "Frau Meier Herr Paul Meier" gives a secondary contact of Herr, Paul,
			// Meier.
			if (words.Count == 5 && words[0].StartsWith("Frau") && words[2].StartsWith("Herr"))
			{
				primaryContactTitle = words[0];
				primaryContactLastName = words[1];
				secondaryContactTitle = words[2];
				secondaryContactFirstName = words[3];
				secondaryContactLastName = words[4];
			}

			if (words.Count == 5 && words[0].StartsWith("Herr") && words[2].StartsWith("Frau"))
			{
				secondaryContactTitle = words[0];
				secondaryContactLastName = words[1];
				primaryContactTitle = words[2];
				primaryContactFirstName = words[3];
				primaryContactLastName = words[4];
			}

			// With the second title at index 3, the first person has the first name instead.
			if (words.Count == 5 && words[0].StartsWith("Frau") && words[3].StartsWith("Herr"))
			{
				primaryContactTitle = words[0];
				primaryContactFirstName = words[1];
				primaryContactLastName = words[2];
				secondaryContactTitle = words[3];
				secondaryContactLastName = words[4];
			}

			if (words.Count == 5 && words[0].StartsWith("Herr") && words[3].StartsWith("Frau"))
			{
				secondaryContactTitle = words[0];
				secondaryContactFirstName = words[1];
				secondaryContactLastName = words[2];
				primaryContactTitle = words[3];
				primaryContactLastName = words[4];
			}

			// Six words are two full title, first-name and last-name triples.
			if (words.Count == 6 && words[0].StartsWith("Frau") && words[3].StartsWith("Herr"))
			{
				primaryContactTitle = words[0];
				primaryContactFirstName = words[1];
				primaryContactLastName = words[2];
				secondaryContactTitle = words[3];
				secondaryContactFirstName = words[4];
				secondaryContactLastName = words[5];
			}

			if (words.Count == 6 && words[0].StartsWith("Herr") && words[3].StartsWith("Frau"))
			{
				secondaryContactTitle = words[0];
				secondaryContactFirstName = words[1];
				secondaryContactLastName = words[2];
				primaryContactTitle = words[3];
				primaryContactFirstName = words[4];
				primaryContactLastName = words[5];
			}
		}
	}
}

/*
 * Offers fixed student sort orders and stores the chosen one in AppConfig as its list index under
 * "Student.SortMethodIndex".
 */
namespace Jalbebex.Ttg.Dialogs.ViewModels
{
	using Jalbebex.Ttg.Engine.Core;
	using Jalbebex.Ttg.Engine.UI;
	using System.Collections.Generic;

	public sealed class SortOrderViewModel : ViewModelBase, IPersistent
	{
		private string selectedSortMethod;

		public SortOrderViewModel()
		{
			this.AvailableSortMethods = new List<string> { "Nachname, Vorname", "Nachname, Vorname (absteigend)", "Geschlecht, Nachname, Vorname", "Geschlecht, Nachname, Vorname (absteigend)" };
		}

		public List<string> AvailableSortMethods { get; private set; }

		public string SelectedSortMethod
		{
			get { return this.selectedSortMethod; }
			set
			{
				if (this.selectedSortMethod != value)
				{
					this.selectedSortMethod = value;
					this.RaisePropertyChanged(nameof(this.SelectedSortMethod));
				}
			}
		}

		/// <summary>
		/// Returns -1 when the selected text is not one of the listed methods.
		/// </summary>
		public int SelectedSortMethodIndex => this.AvailableSortMethods.IndexOf(this.SelectedSortMethod);


		public bool Load()
		{
			// Defaults to the first method when nothing is stored; a stored index outside 0–3
			// makes the list indexer throw ArgumentOutOfRangeException.
			int index = (int?)AppConfig.GetValue("Student.SortMethodIndex") ?? 0;
			this.SelectedSortMethod = this.AvailableSortMethods[index];

			return true;
		}

		public bool Save()
		{
			// Skips saving when the selection is not in the list, leaving the stored index
			// unchanged.
			if (this.SelectedSortMethodIndex >= 0)
				AppConfig.SetValue("Student.SortMethodIndex", this.SelectedSortMethodIndex);

			return true;
		}
	}
}

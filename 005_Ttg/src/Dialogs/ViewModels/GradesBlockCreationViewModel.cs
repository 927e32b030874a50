/*
 * Builds the editable grid of cells for laying out a block of grade subjects for one class year or
 * one tag. Setting SelectedClassYear counts the matching grade subjects, fixes two columns and
 * enough rows, then rebuilds the cell list once. Each grid slot yields a title cell and a value
 * cell, with an empty cell between columns. Value cells are pre-filled column by column with the
 * sorted subjects. Choosing a subject in a value cell writes a derived text into its paired title
 * cell.
 */
namespace Jalbebex.Ttg.Dialogs.ViewModels {
	using Jalbebex.Ttg.BusinessLogicLayer;
	using Jalbebex.Ttg.BusinessLogicLayer.Models;
	using Jalbebex.Ttg.Engine.UI;
	using Jalbebex.Ttg.Extensions;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	public class GradesBlockCreationViewModel : ViewModelBase {
		#region Fields

		private readonly ObservableCollection<GradesBlockCell> cells;

		private int rowCount;
		private int columnCount;
		private Tuple<int, string> selectedClassYear;
		/// <summary>
		/// While true, the RowCount and ColumnCount setters skip UpdateCells, so SelectedClassYear
		/// can set both and rebuild only once in EndChangeCells.
		/// </summary>
		private bool isChangingCells;

		#endregion

		#region Inits and deinits

		public GradesBlockCreationViewModel() {
			this.cells = new ObservableCollection<GradesBlockCell>();

			this.Cells = new ReadOnlyObservableCollection<GradesBlockCell>(this.cells);

			// Goes through the property rather than the field so the initial count and cell build
			// run at construction.
			this.SelectedClassYear = new Tuple<int, string>(4, "4");
		}

		#endregion

		#region Properties

		#region Variable zugreifbar

		public int RowCount {
			get { return this.rowCount; }
			set {
				if (this.rowCount != value) {
					this.rowCount = value;
					this.RaisePropertyChanged(nameof(this.RowCount));

					if (!this.isChangingCells) {
						this.UpdateCells();
					}
				}
			}
		}

		public int ColumnCount {
			get { return this.columnCount; }
			set {
				if (this.columnCount != value) {
					this.columnCount = value;
					this.RaisePropertyChanged(nameof(this.ColumnCount));
					this.RaisePropertyChanged(nameof(this.RealColumnCount));

					if (!this.isChangingCells) {
						this.UpdateCells();
					}
				}
			}
		}

		/// <summary>
		/// Each grid column takes a title and a value cell, plus an empty separator after every
		/// column but the last; for example 2 columns give 2*3-1 = 5 cells per row.
		/// </summary>
		public int RealColumnCount {
			get { return this.ColumnCount * 3 - 1; }
		}

		public IEnumerable<Tuple<int, string>> ClassYears {
			get {
				// Offers the years 0 to 13 that have at least one visible grade subject, then one
				// entry per distinct tag with Item1 -1, which the filters treat as a match by tag
				// instead of by year.
				var result = Enumerable.Range(0, 14).Where(i => Subject.Repository.Any(s => s.IsGrade == true && s.GetVisibility(i, null))).Select(i => new Tuple<int, string>(i, i.ToString())).ToList();

				foreach (var tag in Subject.Repository.SelectMany(s => s.GetAllTags()).Distinct())
					result.Add(new Tuple<int, string>(-1, tag));

				return result.ToArray();
			}
		}

		public Tuple<int, string> SelectedClassYear {
			get { return this.selectedClassYear; }
			set {
				if (!ReferenceEquals(this.selectedClassYear, value)) {
					this.selectedClassYear = value;
					this.RaisePropertyChanged(nameof(this.SelectedClassYear));

					this.BeginChangeCells();

					var count = Subject.Repository.Count(s => s.IsGrade == true && (s.GetVisibility(this.selectedClassYear.Item1, null) || this.selectedClassYear.Item1 == -1 && s.IsTagSet(this.selectedClassYear.Item2)));
					this.ColumnCount = 2;
					// ColumnCount is set first so the divisor is 2, making this a ceiling; for
					// example 7 subjects give 7/2 + 7%2 = 3 + 1 = 4 rows.
					this.RowCount = count / this.ColumnCount + count % this.ColumnCount;

					this.EndChangeCells();
				}
			}
		}

		#endregion

		#region Variable nur lesend zugreifbar

		public ReadOnlyObservableCollection<GradesBlockCell> Cells { get; private set; }

		#endregion

		#endregion

		#region Methods

		#region Private methods

		private void BeginChangeCells() {
			this.isChangingCells = true;
		}

		private void EndChangeCells() {
			this.isChangingCells = false;
			this.UpdateCells();
		}

		private void UpdateCells() {
			var cells = new List<GradesBlockCell>();

			// Uses the same year-or-tag filter as the count, minus subjects whose titles end in "
			// Titel" or " T"; those are offered in title cells instead.
			var subjectsWithGrades = Subject.Repository.Sort().Where(s => s.IsGrade == true && (s.GetVisibility(this.SelectedClassYear.Item1, null) || this.SelectedClassYear.Item1 == -1 && s.IsTagSet(this.selectedClassYear.Item2)) && !s.Title.EndsWith(" Titel") && !s.Title.EndsWith(" T")).ToArray();

			for (int r = 0; r < this.RowCount; r++) {
				for (int c = 0; c < this.ColumnCount; c++) {
					var titleCell = new GradesBlockTitleCell(this.SelectedClassYear.Item1, this.SelectedClassYear.Item2);
					var valueCell = new GradesBlockValueCell(this.SelectedClassYear.Item1, this.SelectedClassYear.Item2, titleCell);
					// The separator is only added between columns, so each row holds
					// ColumnCount*3-1 cells, matching RealColumnCount; cells are appended row by
					// row.
					var emptyCell = c + 1 < this.ColumnCount ? new GradesBlockEmptyCell() : null;

					cells.Add(titleCell);
					cells.Add(valueCell);
					if (emptyCell != null) cells.Add(emptyCell);

					// Subjects are assigned column-major: with 4 rows, slot r=1, c=1 gets index
					// 1*4+1 = 5. Slots past the end of the array keep no subject.
					var index = c * this.RowCount + r;
					if (index < subjectsWithGrades.Length) valueCell.SelectedSubject = subjectsWithGrades[index];
				}
			}

			// Hands the new list to the Fill extension on the backing collection, which Cells
			// exposes read-only to the view.
			this.cells.Fill(cells);
		}

		#endregion

		#endregion

		#region Embedded classes

		public abstract class GradesBlockCell : ViewModelBase {
			#region Inits and deinits

			protected GradesBlockCell() { }

			#endregion
		}

		public class GradesBlockTitleCell : GradesBlockCell {
			#region Fields

			private readonly List<string> subjects;

			private string text;

			#endregion

			#region Inits and deinits

			public GradesBlockTitleCell(int classYear, string tag) {
				this.subjects = new List<string>();
				// The title choices are the bracketed titles of the grade subjects for this year
				// or tag whose titles end in " Titel" or " T".
				this.subjects.AddRange(Subject.Repository.Sort().Where(s => s.IsGrade == true && (s.GetVisibility(classYear, null) || classYear == -1 && s.IsTagSet(tag)) && (s.Title.EndsWith(" Titel") || s.Title.EndsWith(" T"))).Select(s => "[" + s.Title + "]"));
				this.Subjects = new ReadOnlyCollection<string>(this.subjects);
			}

			#endregion

			#region Properties

			#region Variable nur lesend zugreifbar

			public ReadOnlyCollection<string> Subjects { get; private set; }

			#endregion

			#region Variable zugreifbar

			public string Text {
				get { return this.text ?? string.Empty; }
				set {
					if (this.text != value) {
						this.text = value;
						this.RaisePropertyChanged(nameof(this.Text));
					}
				}
			}

			#endregion

			#endregion

			#region Methods

			#region Public methods

			public override string ToString() {
				return this.Text;
			}

			#endregion

			#endregion
		}

		public class GradesBlockValueCell : GradesBlockCell {
			#region Fields

			private readonly List<Subject> subjects;
			private readonly GradesBlockTitleCell titleCell;

			private Subject selectedSubject;

			#endregion

			#region Inits and deinits

			public GradesBlockValueCell(int classYear, string tag, GradesBlockTitleCell titleCell) {
				this.subjects = new List<Subject>();
				this.subjects.AddRange(Subject.Repository.Sort().Where(s => s.IsGrade == true && (s.GetVisibility(classYear, null) || classYear == -1 && s.IsTagSet(tag)) && !s.Title.EndsWith(" Titel") && !s.Title.EndsWith(" T")));

				// The unsaved placeholder at index 0 gives the user a way to clear the choice; the
				// setter maps it to null.
				this.subjects.Insert(0, new Subject { Title = "<Leer lassen>" });
				this.Subjects = new ReadOnlyCollection<Subject>(this.subjects);

				this.titleCell = titleCell;
			}

			#endregion

			#region Properties

			#region Variable nur lesend zugreifbar

			public ReadOnlyCollection<Subject> Subjects { get; private set; }

			#endregion

			#region Variable zugreifbar

			public Subject SelectedSubject {
				get { return this.selectedSubject; }
				set {
					if (!ReferenceEquals(this.selectedSubject, value)) {
						// Turning the placeholder into null means SelectedSubject never returns
						// it, and ToString then yields an empty string.
						if (ReferenceEquals(value, this.subjects[0])) value = null;

						this.selectedSubject = value;
						this.RaisePropertyChanged(nameof(this.SelectedSubject));
						if (this.selectedSubject != null) {
							// A subject titled "Math Note" sets the title to "[Math Titel]", and
							// "X N" sets "[X T]". Any other title is copied without brackets.
							// Replace changes every occurrence of the matched text, not only the
							// ending. Clearing the subject leaves the title text as it was.
							if (this.selectedSubject.Title.EndsWith(" Note")) this.titleCell.Text = "[" + this.selectedSubject.Title.Replace(" Note", " Titel") + "]";
							else if (this.selectedSubject.Title.EndsWith(" N")) this.titleCell.Text = "[" + this.selectedSubject.Title.Replace(" N", " T") + "]";
							else this.titleCell.Text = this.selectedSubject.Title;
						}

					}
				}
			}

			#endregion

			#endregion

			#region Methods

			#region Public methods

			/// <summary>
			/// Gives the bracketed subject title, or an empty string when no subject or the
			/// placeholder is selected.
			/// </summary>
			public override string ToString() {
				if (this.SelectedSubject == null) return string.Empty;

				return "[" + this.SelectedSubject.Title + "]";
			}

			#endregion

			#endregion
		}

		public class GradesBlockEmptyCell : GradesBlockCell {
			#region Methods

			#region Public methods

			public override string ToString() {
				return string.Empty;
			}

			#endregion

			#endregion
		}

		#endregion
	}
}

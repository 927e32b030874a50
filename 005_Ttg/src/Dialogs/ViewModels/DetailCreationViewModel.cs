/*
 * Builds the rows of a detail dialog: for a chosen class year or tag it gathers the non-grade
 * subjects and lays each row out as a title cell followed by a value cell in one flat collection.
 * Choosing a year recomputes the row count and rebuilds the cells once, while changing the row
 * count alone rebuilds them at once. Each value cell starts out holding one matching subject and
 * writes a heading derived from that subject into its paired title cell.
 */
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    public class DetailCreationViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing list for Cells; it holds title and value cells alternately, two per row, so row
        /// i sits at indexes 2i and 2i+1.
        /// </summary>
        private readonly ObservableCollection<DetailCell> cells;
        private int rowCount;
        private Tuple<int, string> selectedClassYear;
        /// <summary>
        /// True while SelectedClassYear is updating RowCount, so the RowCount setter skips its own
        /// rebuild and EndChangeCells rebuilds once instead.
        /// </summary>
        private bool isChangingCells;
        private int maxRowCount;

        public DetailCreationViewModel()
        {
            this.cells = new ObservableCollection<DetailCell>();
            this.Cells = new ReadOnlyObservableCollection<DetailCell>(this.cells);

            // A newly created Tuple is never the same reference as the field, so the setter always
            // runs here and the first set of cells is built in the constructor.
            this.SelectedClassYear = new Tuple<int, string>(4, "4");
        }

        public int RowCount
        {
            get
            {
                return this.rowCount;
            }
            set
            {
                if (this.rowCount != value)
                {
                    this.rowCount = value;
                    this.RaisePropertyChanged("RowCount");
                    // Outside a year change, any new row count rebuilds every cell at once; rows
                    // beyond the number of subjects get a value cell with no subject.
                    if (this.isChangingCells == false)
                    {
                        this.UpdateCells();
                    }
                }
            }
        }

        public int MaxRowCount
        {
            get
            {
                return this.maxRowCount;
            }
            private set
            {
                if (this.maxRowCount != value)
                {
                    this.maxRowCount = value;
                    this.RaisePropertyChanged("MaxRowCount");
                }
            }
        }

        public IEnumerable<Tuple<int, string>> ClassYears
        {
            get
            {
                // Years 0 to 13 are offered only where at least one non-grade subject is visible;
                // for example, a subject visible in year 5 yields the entry (5, "5").
                var list = Enumerable
                    .Range(0, 14)
                    .Where(i => Subject
                        .Repository
                        .Any(s => s.IsGrade == false && s.GetVisibility(i)))
                    .Select(i => new Tuple<int, string>(i, i.ToString()))
                    .ToList();
                // Each distinct tag is appended with year -1; every filter in this class reads -1
                // as "match subjects carrying the tag in Item2".
                foreach (var tag in Subject.Repository.SelectMany(s => s.GetAllTags()).Distinct())
                {
                    list.Add(new Tuple<int, string>(-1, tag));
                }
                return list.ToArray();
            }
        }

        public Tuple<int, string> SelectedClassYear
        {
            get
            {
                return this.selectedClassYear;
            }
            set
            {
                if (this.selectedClassYear != value)
                {
                    this.selectedClassYear = value;
                    this.RaisePropertyChanged("SelectedClassYear");
                    this.BeginChangeCells();
                    // Counts every non-grade subject that is visible in the year or carries the
                    // tag, including those whose titles end in " Titel" or " T".
                    this.RowCount = Subject
                        .Repository
                        .Count(s => s.IsGrade == false && (s.GetVisibility(selectedClassYear.Item1) || (selectedClassYear.Item1 == -1 && s.IsTagSet(selectedClassYear.Item2))));
                    // MaxRowCount keeps the count computed for this year; later RowCount changes
                    // do not alter it.
                    this.MaxRowCount = this.RowCount;
                    this.EndChangeCells();
                }
            }
        }

        public ReadOnlyObservableCollection<DetailCell> Cells { get; private set; }

        private void BeginChangeCells()
        {
            this.isChangingCells = true;
        }

        private void EndChangeCells()
        {
            this.isChangingCells = false;
            this.UpdateCells();
        }

        private void UpdateCells()
        {
            var cells = new List<DetailCell>();
            // Unlike the row count, this list leaves out title subjects (titles ending in " Titel"
            // or " T"), since the title cells offer those instead.
            var subjects = Subject.Repository
                .Sort()
                .Where(s => s.IsGrade == false &&
                    (s.GetVisibility(this.SelectedClassYear.Item1) ||
                     (this.SelectedClassYear.Item1 == -1 && s.IsTagSet(this.selectedClassYear.Item2))) &&
                    (s.Title.EndsWith(" Titel") == false && s.Title.EndsWith(" T") == false))
                .ToArray();
            for (int i = 0; i < this.RowCount; i++)
            {
                // Each row gets fresh cells, and the value cell keeps a reference to its title
                // cell so that choosing a subject can rewrite the heading.
                var titleCell = new DetailTitleCell(this.SelectedClassYear.Item1, this.SelectedClassYear.Item2);
                var valueCell = new DetailValueCell(this.SelectedClassYear.Item1, this.SelectedClassYear.Item2, titleCell);
                cells.Add(titleCell);
                cells.Add(valueCell);
                // Row i starts with the i-th sorted subject; for example, with 3 rows and 2
                // subjects the third row gets null, and its title text stays empty.
                valueCell.SelectedSubject = i < subjects.Length ? subjects[i] : null;
            }
            // Passes the complete new list to Fill on the backing collection that Cells exposes.
            this.cells.Fill(cells);
        }

        public abstract class DetailCell : ViewModelBase
        {
            protected DetailCell() { }
        }

        public class DetailTitleCell : DetailCell
        {
            /// <summary>
            /// Bracketed titles of the title subjects for the same year or tag, such as "[X
            /// Titel]".
            /// </summary>
            private readonly List<string> subjects;
            private string text;

            public DetailTitleCell(int classYear, string tag)
            {
                this.subjects = new List<string>();
                this.subjects.AddRange(Subject
                    .Repository
                    .Sort()
                    .Where(s => s.IsGrade == false &&
                        (s.GetVisibility(classYear) ||
                         (classYear == -1 && s.IsTagSet(tag))) &&
                         (s.Title.EndsWith(" Titel") || s.Title.EndsWith(" T")))
                    .Select(s => "[" + s.Title + "]"));
                this.Subjects = new ReadOnlyCollection<string>(this.subjects);
            }

            public ReadOnlyCollection<string> Subjects { get; private set; }

            public string Text
            {
                get
                {
                    // Unset text reads as empty, so ToString never returns null.
                    return this.text ?? string.Empty;
                }
                set
                {
                    if (this.text != value)
                    {
                        this.text = value;
                        this.RaisePropertyChanged("Text");
                    }
                }
            }

            public override string ToString()
            {
                return this.Text;
            }
        }

        public class DetailValueCell : DetailCell
        {
            private readonly List<Subject> subjects;
            private readonly DetailTitleCell titleCell;
            private Subject selectedSubject;

            public DetailValueCell(int classYear, string tag, DetailTitleCell titleCell)
            {
                this.subjects = new List<Subject>();
                // Uses the same filter as UpdateCells, so the subject a row starts with is always
                // one of these choices.
                this.subjects.AddRange(Subject
                    .Repository
                    .Sort()
                    .Where(s => s.IsGrade == false &&
                        (s.GetVisibility(classYear) ||
                         (classYear == -1 && s.IsTagSet(tag))) &&
                         (s.Title.EndsWith(" Titel") == false && s.Title.EndsWith(" T") == false)));
                this.Subjects = new ReadOnlyCollection<Subject>(subjects);
                this.titleCell = titleCell;
            }

            public ReadOnlyCollection<Subject> Subjects { get; private set; }

            public Subject SelectedSubject
            {
                get
                {
                    return this.selectedSubject;
                }
                set
                {
                    if (this.selectedSubject != value)
                    {
                        this.selectedSubject = value;
                        this.RaisePropertyChanged("SelectedSubject");
                        // Clearing the subject leaves the title cell's text unchanged.
                        if (this.selectedSubject != null)
                        {
                            // For example, "X Inhalt" gives "[X Titel]" and "X I" gives "[X T]";
                            // any other title gives "X:".
                            if (this.selectedSubject.Title.EndsWith(" Inhalt"))
                            {
                                this.titleCell.Text = "[" + this.selectedSubject.Title.Replace(" Inhalt", " Titel") + "]";
                            }
                            else if (this.selectedSubject.Title.EndsWith(" I"))
                            {
                                this.titleCell.Text = "[" + this.selectedSubject.Title.Replace(" I", " T") + "]";
                            }
                            else
                            {
                                this.titleCell.Text = selectedSubject.Title + ":";
                            }
                        }
                    }
                }
            }

            public override string ToString()
            {
                // An empty value cell renders as empty text; otherwise the title is bracketed, in
                // the same form as the title cell's choices.
                if (this.SelectedSubject == null)
                {
                    return string.Empty;
                }
                return "[" + this.SelectedSubject.Title + "]";
            }
        }
    }
}

/*
 * Builds a filter view over school classes, students, subjects, text modules and templates for the
 * user to pick from, and tracks whether each kind of data has a selection. The constructor or Load
 * stores the data as arrays, then InitializeCategories turns them into four FilterCategory
 * objects, each holding FilterGroup lists made by one Get…Groups builder. Groups that end up empty
 * are dropped, so every category holds only groups with elements. The IsAny…Selected properties
 * find a category and its summary group by title and check its selected count. A handler on each
 * category's first group re-raises those properties when a selection changes. ShowElements and
 * HideElements swap the detail pane between a type-specific view and an empty one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Noon.Details;
using Jalbebex.Ttg.Noon.Elements;
using Jalbebex.Ttg.Noon.Transfer;

namespace Jalbebex.Ttg.Noon
{
    /// <summary>
    /// View model for the data selection activity; it owns the category list and the current detail
    /// pane shown beside it.
    /// </summary>
    public sealed class DataSelectionViewModel : ActivityViewModel
    {
        /// <summary>
        /// Mutable backing store behind the read-only Categories; only InitializeCategories refills
        /// it.
        /// </summary>
        private readonly ObservableCollection<FilterCategory> categories;
        /// <summary>
        /// Data snapshots the group builders read; Load replaces all five together before the
        /// categories are rebuilt.
        /// </summary>
        private SchoolClass[] schoolClasses;
        private Student[] students;
        private Subject[] subjects;
        private TextModule[] textModules;
        private TemplateInfo[] templates;
        private DetailViewModel detailArea;


        /// <summary>
        /// Stores the inputs and builds the categories at once, so Categories is filled as soon as
        /// the object exists.
        /// </summary>
        public DataSelectionViewModel(IEnumerable<SchoolClass> schoolClasses, IEnumerable<Student> students, IEnumerable<Subject> subjects, IEnumerable<TextModule> textModules, IEnumerable<TemplateInfo> templates)
        {
            // An input that is already an array is kept as that same instance; any other sequence
            // is enumerated once into a new array.
            this.schoolClasses = schoolClasses as SchoolClass[] ?? schoolClasses.ToArray();
            this.students = students as Student[] ?? students.ToArray();
            this.subjects = subjects as Subject[] ?? subjects.ToArray();
            this.textModules = textModules as TextModule[] ?? textModules.ToArray();
            this.templates = templates as TemplateInfo[] ?? templates.ToArray();

            categories = new ObservableCollection<FilterCategory>();
            Categories = new ReadOnlyObservableCollection<FilterCategory>(categories);

            InitializeCategories();

            // Starts with an empty detail pane that belongs to no group.
            DetailArea = new EmptyDetailViewModel(null);
        }


        public ReadOnlyObservableCollection<FilterCategory> Categories { get; private set; }

        public DetailViewModel DetailArea
        {
            get { return detailArea; }
            set
            {
                // Change notification is raised only when a different instance is assigned.
                if (detailArea != value)
                {
                    detailArea = value;
                    RaisePropertyChanged("DetailArea");
                }
            }
        }

        public int CategoryCount { get { return Categories.Count; } }

        public bool IsAnyStudentSelected
        {
            get
            {
                // Finds the category and group by their display titles, so these strings must
                // match the titles used in InitializeCategories and GetSchoolClassGroups.
                FilterCategory cat = categories.FirstOrDefault(c => c.Title == "Schülerstammdaten");

                if (cat == null)
                    return false;

                FilterGroup grp = cat.Groups.FirstOrDefault(g => g.Title == "Alle Klassen");
                // The group is missing when there are no students, because empty groups are
                // dropped; that case reads as no selection.
                return grp != null && grp.SelectedElementCount > 0;
            }
        }

        public bool IsAnySubjectSelected
        {
            get
            {
                FilterCategory cat = categories.FirstOrDefault(c => c.Title == "Fächer");

                if (cat == null)
                    return false;

                FilterGroup grp = cat.Groups.FirstOrDefault(g => g.Title == "Alle Fächer");
                return grp != null && grp.SelectedElementCount > 0;
            }
        }

        public bool IsAnyGradeSelected
        {
            get
            {
                // Grades count only together with a student selection, so with no student selected
                // this is false whatever subjects are chosen.
                if (!IsAnyStudentSelected)
                    return false;

                FilterCategory cat = categories.FirstOrDefault(c => c.Title == "Fächer");

                if (cat == null)
                    return false;

                FilterGroup grp = cat.Groups.FirstOrDefault(g => g.Title == "Alle Notenfächer");
                return grp != null && grp.SelectedElementCount > 0;
            }
        }

        public bool IsAnyJudgementSelected
        {
            get
            {
                // Same gate as for grades: a judgement subject selection counts only when students
                // are selected too.
                if (!IsAnyStudentSelected)
                    return false;

                FilterCategory cat = categories.FirstOrDefault(c => c.Title == "Fächer");

                if (cat == null)
                    return false;

                FilterGroup grp = cat.Groups.FirstOrDefault(g => g.Title == "Alle Beurteilungsfächer");
                return grp != null && grp.SelectedElementCount > 0;
            }
        }

        public bool IsAnyTextModuleSelected
        {
            get
            {
                FilterCategory cat = categories.FirstOrDefault(c => c.Title == "Textbausteine");

                if (cat == null)
                    return false;

                FilterGroup grp = cat.Groups.FirstOrDefault(g => g.Title == "Alle Textbausteine");
                return grp != null && grp.SelectedElementCount > 0;
            }
        }

        public bool IsAnyTemplateSelected
        {
            get
            {
                FilterCategory cat = categories.FirstOrDefault(c => c.Title == "Vorlagen");

                if (cat == null)
                    return false;

                FilterGroup grp = cat.Groups.FirstOrDefault(g => g.Title == "Alle Vorlagen");
                return grp != null && grp.SelectedElementCount > 0;
            }
        }


        /// <summary>
        /// Picks the detail view from the runtime type of the group's first element, so the group
        /// needs at least one element. If the type matches none of the four, DetailArea keeps its
        /// current value.
        /// </summary>
        public void ShowElements(FilterGroup group)
        {
            Type elementType = group.Elements[0].GetType();

            if (elementType == typeof(StudentFilterElement))
                DetailArea = new StudentsDetailViewModel(group);
            if (elementType == typeof(SubjectFilterElement))
                DetailArea = new SubjectsDetailViewModel(group, false);
            if (elementType == typeof(TextModuleFilterElement))
                DetailArea = new TextModulesDetailViewModel(group);
            if (elementType == typeof(TemplateFilterElement))
                DetailArea = new TemplatesDetailViewModel(group);
        }

        /// <summary>
        /// Clears the pane only if it currently shows this group; hiding a group that is not on
        /// display changes nothing.
        /// </summary>
        public void HideElements(FilterGroup group)
        {
            if (DetailArea == null || DetailArea.Group != group)
                return;

            DetailArea = new EmptyDetailViewModel(null);
        }


        /// <summary>
        /// Rebuilds all four categories from the current arrays. Each category is created empty, so
        /// its groups can be built with a reference back to it, and only then filled.
        /// </summary>
        private void InitializeCategories()
        {
            var studentCat = new FilterCategory(this, "Schülerstammdaten", Array.Empty<FilterGroup>()) { IsMaximized = true };
            var subjectCat = new FilterCategory(this, "Fächer", Array.Empty<FilterGroup>()) { IsMaximized = true };
            var textModuleCat = new FilterCategory(this, "Textbausteine", Array.Empty<FilterGroup>()) { IsMaximized = true };
            var templateCat = new FilterCategory(this, "Vorlagen", Array.Empty<FilterGroup>()) { IsMaximized = true };

            FilterGroup[] schoolClassGroups = GetSchoolClassGroups(studentCat).ToArray();
            FilterGroup[] subjectGroups = GetSubjectGroups(subjectCat).ToArray();
            FilterGroup[] textModuleGroups = GetTextModuleGroups(textModuleCat).ToArray();
            FilterGroup[] templateGroups = GetTemplateGroups(templateCat).ToArray();

            studentCat.FillGroups(schoolClassGroups);
            subjectCat.FillGroups(subjectGroups);
            textModuleCat.FillGroups(textModuleGroups);
            templateCat.FillGroups(templateGroups);

            var newCategories = new List<FilterCategory>(new[] { studentCat, subjectCat, textModuleCat, templateCat });

            // Detaches the handler from the old categories' first groups before they are replaced.
            // On the first call from the constructor the collection is still empty, so this loop
            // does nothing.
            foreach (FilterCategory cat in categories)
            {
                if (cat.Groups.Count > 0)
                    cat.Groups[0].PropertyChanged -= FilterGroupPropertyChanged;
            }

            // Only the first group of each category is watched, which is the group the
            // IsAny…Selected properties read whenever that group survives the empty-group filter.
            foreach (FilterCategory cat in newCategories)
            {
                if (cat.Groups.Count > 0)
                    cat.Groups[0].PropertyChanged += FilterGroupPropertyChanged;
            }

            categories.Fill(newCategories);
            // CategoryCount has no setter of its own, so its change is announced here after the
            // refill.
            RaisePropertyChanged("CategoryCount");
        }

        private IEnumerable<FilterGroup> GetSchoolClassGroups(FilterCategory category)
        {
            // All students in sorted order become one element list; the per-class groups below
            // reuse these same element objects instead of creating new ones.
            StudentFilterElement[] allStudents = students.AsEnumerable().Sort().Select(s => new StudentFilterElement(s.ToString(), s)).ToArray();
            var groups = new List<FilterGroup> { new FilterGroup(category, "Alle Klassen", allStudents) };

            foreach (SchoolClass sc in schoolClasses.AsEnumerable().Sort())
            {
                SchoolClass s = sc;
                // A student joins a class group when its SchoolClass equals the class, so class
                // membership depends on SchoolClass equality.
                FilterElement[] scStudents = allStudents.Where(st => st.Element.SchoolClass.Equals(s)).ToArray();

                groups.Add(new FilterGroup(category, $"Klasse \"{sc.ClassName}\"", scStudents));
            }

            // Classes without students are dropped. For example, with classes 5a and 5b where only
            // 5a has students, the result is "Alle Klassen" and "Klasse \"5a\"".
            return groups.Where(g => g.ElementCount > 0).ToArray();
        }

        private IEnumerable<FilterGroup> GetSubjectGroups(FilterCategory category)
        {
            // A subject is kept if it is visible for any index from 0 to 13, has any tag, or has
            // Position 8888. The last two tests do not depend on the index, so they pass on the
            // first try. Since OrderBy is stable and false sorts before true, subjects whose
            // IsExistingSubject is false come first, and each part keeps the sorted order.
            SubjectFilterElement[] allSubjects = subjects.AsEnumerable().Sort()
                .Where(s => Enumerable.Range(0, 14).Any(r => s.GetVisibility(r, null) || s.HasAnyTag || s.Position == 8888))
                .Select(s => new SubjectFilterElement(s.Title, s))
                .OrderBy(s => s.IsExistingSubject)
                .ToArray();

            // Position 8888 decides the split. Subjects with IsGrade true and that position go
            // only to "Fehlzeiten", and all others go to "Alle Fächer". Grade subjects without
            // that position also go to "Alle Notenfächer", and IsGrade false subjects go to "Alle
            // Beurteilungsfächer". If IsGrade is nullable, a null matches neither comparison, so
            // such a subject can only appear in "Alle Fächer".
            return new List<FilterGroup>
                   {
                       new FilterGroup(category, "Alle Fächer", allSubjects.Where(s => s.Element.Position != 8888).ToArray()),
                       new FilterGroup(category, "Alle Notenfächer", allSubjects.Where(s => s.Element.IsGrade == true && s.Element.Position != 8888).ToArray()),
                       new FilterGroup(category, "Alle Beurteilungsfächer", allSubjects.Where(s => s.Element.IsGrade == false).ToArray()),
                       new FilterGroup(category, "Fehlzeiten", allSubjects.Where(s => s.Element.IsGrade == true && s.Element.Position == 8888).ToArray())
                   }.Where(g => g.ElementCount > 0).ToArray();
        }

        private IEnumerable<FilterGroup> GetTextModuleGroups(FilterCategory category)
        {
            TextModuleFilterElement[] allTextModules = textModules.AsEnumerable().Sort()
                .Select(t => new TextModuleFilterElement(t.ToString(), t))
                .ToArray();

            // A null IsFavorite counts as not a favorite.
            var groups = new List<FilterGroup>
                         {
                             new FilterGroup(category, "Alle Textbausteine", allTextModules),
                             new FilterGroup(category, "Alle Favoriten", allTextModules.Where(t => t.Element.IsFavorite ?? false).ToArray()),
                         };

            // Builds one group for each distinct packet name, in the default string order, from
            // the same element objects as "Alle Textbausteine".
            foreach (String packet in textModules.Select(t => t.Packet).Distinct().OrderBy(p => p))
            {
                String p = packet;
                TextModuleFilterElement[] packTextModules = allTextModules.Where(t => t.Element.Packet == p).ToArray();

                groups.Add(new FilterGroup(category, $"Paket \"{packet}\"", packTextModules));
            }

            // Colour groups are added after the packet groups. One module may appear in several
            // colour groups; empty ones are dropped below like the rest.
            groups.Add(new FilterGroup(category, "Favoriten \"Gelb\"", allTextModules.Where(t => t.Element.IsYellow).ToArray()));
            groups.Add(new FilterGroup(category, "Favoriten \"Grün\"", allTextModules.Where(t => t.Element.IsGreen).ToArray()));
            groups.Add(new FilterGroup(category, "Favoriten \"Blau\"", allTextModules.Where(t => t.Element.IsBlue).ToArray()));
            groups.Add(new FilterGroup(category, "Favoriten \"Violett\"", allTextModules.Where(t => t.Element.IsViolet).ToArray()));
            groups.Add(new FilterGroup(category, "Favoriten \"Rot\"", allTextModules.Where(t => t.Element.IsRed).ToArray()));

            return groups.Where(g => g.ElementCount > 0).ToArray();
        }

        private IEnumerable<FilterGroup> GetTemplateGroups(FilterCategory category)
        {
            // Sorted by name with String.CompareTo, which uses the current culture's comparison.
            var allTemplates = templates.Select(f => new TemplateFilterElement(f.Name, f)).ToList();
            allTemplates.Sort((t1, t2) => t1.Element.Name.CompareTo(t2.Element.Name));

            // Groups come from path prefixes taken from the engine's folder constants. A template
            // whose path matches none of them appears only in "Alle Vorlagen", and one that
            // matches several prefixes appears in each of those groups.
            return new List<FilterGroup>
                   {
                       new FilterGroup(category, "Alle Vorlagen", allTemplates.ToArray()),
                       new FilterGroup(category, "Zeugnis Kopfbereiche", allTemplates.Where(t => t.Element.Path.StartsWith( Ttg.Engine.IO.Folder.DynamicReportHeaderTemplates )).ToArray()),
                       new FilterGroup(category, "Zeugnis Notenblöcke",  allTemplates.Where(t => t.Element.Path.StartsWith( Ttg.Engine.IO.Folder.DynamicReportGradesBlockTemplates )).ToArray()),
                       new FilterGroup(category, "Zeugnis Hauptbereiche",allTemplates.Where(t => t.Element.Path.StartsWith( Ttg.Engine.IO.Folder.DynamicReportTemplates )).ToArray()),
                       new FilterGroup(category, "Zeugnis Fußbereiche",  allTemplates.Where(t => t.Element.Path.StartsWith( Ttg.Engine.IO.Folder.DynamicReportFooterTemplates )).ToArray()),
                       new FilterGroup(category, "Ankreuzzeugnisse",     allTemplates.Where(t => t.Element.Path.StartsWith( Ttg.Engine.IO.Folder.DynamicCheckedReportTemplates )).ToArray()),
                       new FilterGroup(category, "Laufbahn",             allTemplates.Where(t => t.Element.Path.StartsWith( Ttg.Engine.IO.Folder.DynamicReferenceTemplates )).ToArray()),
                       new FilterGroup(category, "Dokumentation",        allTemplates.Where(t => t.Element.Path.StartsWith( Ttg.Engine.IO.Folder.DynamicDocumentationTemplates )).ToArray()),
                       new FilterGroup(category, "Listen",               allTemplates.Where(t => t.Element.Path.StartsWith( Ttg.Engine.IO.Folder.DynamicListTemplates )).ToArray()),
                       new FilterGroup(category, "Berichte",             allTemplates.Where(t => t.Element.Path.StartsWith( Ttg.Engine.IO.Folder.DynamicLabelTemplates )).ToArray())
                   }.Where(g => g.ElementCount > 0).ToArray();
        }


        /// <summary>
        /// Replaces the data and rebuilds the categories. Old first-group handlers are detached, so
        /// groups that were replaced no longer raise selection notices here.
        /// </summary>
        public void Load(IEnumerable<SchoolClass> schoolClasses, IEnumerable<Student> students, IEnumerable<Subject> subjects, IEnumerable<TextModule> textModules, IEnumerable<TemplateInfo> templates)
        {
            this.schoolClasses = schoolClasses as SchoolClass[] ?? schoolClasses.ToArray();
            this.students = students as Student[] ?? students.ToArray();
            this.subjects = subjects as Subject[] ?? subjects.ToArray();
            this.textModules = textModules as TextModule[] ?? textModules.ToArray();
            this.templates = templates as TemplateInfo[] ?? templates.ToArray();

            InitializeCategories();
        }


        private void FilterGroupPropertyChanged(Object sender, PropertyChangedEventArgs args)
        {
            // Any change to a selection can change any of the flags, so all of them are
            // re-announced together; other property names are ignored.
            if (args != null && args.PropertyName == "IsSelected")
            {
                RaisePropertyChanged("IsAnyStudentSelected");
                RaisePropertyChanged("IsAnySubjectSelected");
                RaisePropertyChanged("IsAnyRatingSelected");
                RaisePropertyChanged("IsAnyGradeSelected");
                RaisePropertyChanged("IsAnyJudgementSelected");
                RaisePropertyChanged("IsAnyTextModuleSelected");
                RaisePropertyChanged("IsAnyTemplateSelected");
            }
        }
    }
}

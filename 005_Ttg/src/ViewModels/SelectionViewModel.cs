/*
 * Builds three selectable trees for a WPF selection dialog and reads back what the user ticked in
 * them. The trees are students grouped by class plus subjects split into grades and ratings, text
 * modules nested by packet, category and group, and print templates grouped by category. The
 * constructor builds all three once from the lists it receives. GetSelectedBusinessObjects walks
 * the Students and TextModules roots recursively, and GetSelectedTemplates walks Templates.
 * SelectCheckedReportTemplates ticks every template in the checked-report category, which it finds
 * by that category's title string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.ViewModels {
    public sealed class SelectionViewModel : ViewModelBase {
        /// <summary>
        /// Backing field for ExtraContent, which is an extra WPF Grid the view can host.
        /// </summary>
        private System.Windows.Controls.Grid extraContent;

        public IEnumerable<SchoolClass> SchoolClassRepository { get; set; }

        public IEnumerable<Student> StudentRepository { get; set; }

        public IEnumerable<Subject> SubjectRepository { get; set; }

        public IEnumerable<Rating> RatingRepository { get; set; }

        public IEnumerable<TextModule> TextModuleRepository { get; set; }

        public IEnumerable<TemplateCategory> TemplateCategories { get; set; }

        /// <summary>
        /// Loads every repository into a list and leaves templateCategories null, so the
        /// constructor below builds its default category list.
        /// </summary>
        public SelectionViewModel() : this(SchoolClass.Repository.ToList(), Student.Repository.ToList(), Subject.Repository.ToList(), Rating.Repository.ToList(), TextModule.Repository.ToList()) {
        }

        public SelectionViewModel(IList<SchoolClass> schoolClassRepository, IList<Student> studentRepository, IList<Subject> subjectRepository, IEnumerable<Rating> ratingRepository, IList<TextModule> textModuleRepository, IEnumerable<TemplateCategory> templateCategories = null) {
            SchoolClassRepository = schoolClassRepository;
            StudentRepository = studentRepository;
            // Only the property gets the sorted subjects. The grade and rating branches below
            // filter the unsorted parameter and sort each half themselves.
            SubjectRepository = subjectRepository.Sort();
            RatingRepository = ratingRepository;
            TextModuleRepository = textModuleRepository;
            Students = new ObservableCollection<HierarchicalWrapper<object>>();
            TextModules = new ObservableCollection<HierarchicalWrapper<object>>();
            Templates = new ObservableCollection<HierarchicalWrapper<object>>();
            // The reference category is added only when Schools.IsPrimarySchoolLowerSaxony is
            // true, and it goes between the checked reports and documentation. Documentation is
            // the only default category that reads .rtf files instead of .repx.
            if (templateCategories == null) {
                var list = new List<TemplateCategory> {
                    new TemplateCategory("Zeugnis Kopfbereiche", Folder.DynamicReportHeaderTemplates, ".repx"),
                    new TemplateCategory("Zeugnis Notenblöcke", Folder.DynamicReportGradesBlockTemplates, ".repx"),
                    new TemplateCategory("Zeugnis Hauptbereiche", Folder.DynamicReportTemplates, ".repx"),
                    new TemplateCategory("Zeugnis Fußbereiche", Folder.DynamicReportFooterTemplates, ".repx"),
                    new TemplateCategory("Ankreuzzeugnisse", Folder.DynamicCheckedReportTemplates, ".repx")
                };
                if (Schools.IsPrimarySchoolLowerSaxony) {
                    list.Add(new TemplateCategory("Laufbahn", Folder.DynamicReferenceTemplates, ".repx"));
                }
                list.Add(new TemplateCategory("Dokumentation", Folder.DynamicDocumentationTemplates, ".rtf"));
                list.Add(new TemplateCategory("Listen", Folder.DynamicListTemplates, ".repx"));
                list.Add(new TemplateCategory("Berichte", Folder.DynamicLabelTemplates, ".repx"));
                TemplateCategories = list;
            }
            else {
                // Copies the passed sequence into a new list, so the categories are a snapshot
                // taken at construction.
                TemplateCategories = new List<TemplateCategory>(templateCategories.ToList());
            }
            var classes = new HierarchicalWrapper<object>("Klassen", null) { IsExpanded = true };
            // Classes are ordered by ClassYear and then ClassName, and each class node lists its
            // students by last and then first name. A class with no matching students still gets
            // an empty node.
            foreach (var schoolClass in from c in schoolClassRepository orderby c.ClassYear, c.ClassName select c) {
                var classWrapper = new HierarchicalWrapper<object>(schoolClass.ClassName, null);
                foreach (var studentWrapper in from s in studentRepository where s.SchoolClass == schoolClass orderby s.LastName, s.FirstName select new HierarchicalWrapper<object>(s, null)) {
                    classWrapper.Children.Add(studentWrapper);
                }
                classes.Children.Add(classWrapper);
            }
            var gradesAndRatings = new HierarchicalWrapper<object>("Noten, Fehlzeiten und Beurteilungen", null) { IsExpanded = true };
            var grades = new HierarchicalWrapper<object>("Noten und Fehlzeiten", null);
            // GetValueOrDefault turns a null IsGrade into false, so such subjects are left out
            // here. The ratings query below tests IsGrade == false, which also fails for null. A
            // subject whose IsGrade is null therefore appears in neither branch.
            foreach (var objectWrapper in from s in subjectRepository.Where(s => s.IsGrade.GetValueOrDefault()).Sort() select new HierarchicalWrapper<object>(s, null)) {
                grades.Children.Add(objectWrapper);
            }
            var ratings = new HierarchicalWrapper<object>("Beurteilungen", null);
            foreach (var objectWrapper in from s in subjectRepository.Where(s => s.IsGrade == false).Sort() select new HierarchicalWrapper<object>(s, null)) {
                ratings.Children.Add(objectWrapper);
            }
            // A branch with no subjects is left out, so gradesAndRatings may end up with zero, one
            // or two children.
            if (grades.Children.Count > 0) {
                gradesAndRatings.Children.Add(grades);
            }
            if (ratings.Children.Count > 0) {
                gradesAndRatings.Children.Add(ratings);
            }
            var textModules = new HierarchicalWrapper<object>("Textbausteine", null) { IsExpanded = true };
            // The whole list is sorted once, by packet, category, group, number and text, before
            // any grouping. Distinct keeps first-occurrence order, so packets, categories and
            // groups come out in sorted order, and modules inside a group come out by number and
            // then text. Only the local parameter is reassigned, so TextModuleRepository keeps its
            // original order.
            textModuleRepository = textModuleRepository.OrderBy(t => t.Packet).ThenBy(t => t.Category).ThenBy(t => t.Group).ThenBy(t => t.Number).ThenBy(t => t.Text).ToList();
            foreach (var packet in textModuleRepository.Select(t => t.Packet).Distinct()) {
                var packetWrapper = new HierarchicalWrapper<object>(packet, null);
                foreach (var category in textModuleRepository.Where(t => t.Packet == packet).Select(t => t.Category).Distinct()) {
                    var categoryWrapper = new HierarchicalWrapper<object>(category, null);
                    foreach (var group in textModuleRepository.Where(t => t.Packet == packet && t.Category == category).Select(t => t.Group).Distinct()) {
                        // The group value is shown with a text prefix, while packet and category
                        // nodes show their raw values.
                        var groupWrapper = new HierarchicalWrapper<object>("Gruppe: " + group, null);
                        foreach (var textModuleWrapper in from t in textModuleRepository where t.Packet == packet && t.Category == category && t.Group == @group select new HierarchicalWrapper<object>(t, null)) {
                            groupWrapper.Children.Add(textModuleWrapper);
                            // The full module text is kept as the node's hint, for example so a
                            // tooltip can show it.
                            textModuleWrapper.Hint = ((TextModule)textModuleWrapper.Object).Text;
                        }
                        categoryWrapper.Children.Add(groupWrapper);
                    }
                    packetWrapper.Children.Add(categoryWrapper);
                }
                textModules.Children.Add(packetWrapper);
            }
            var dynamicTemplates = new HierarchicalWrapper<object>("Druckvorlagen", null) { IsExpanded = true };
            // Every category gets a node even when it holds no templates, so this root is kept
            // whenever at least one category exists.
            foreach (var category in TemplateCategories) {
                var categoryWrapper = new HierarchicalWrapper<object>(category.Title, null);
                foreach (var templateWrapper in from t in category.Templates select new HierarchicalWrapper<object>(t, null)) {
                    categoryWrapper.Children.Add(templateWrapper);
                    // Each template node's hint is the template's Note.
                    templateWrapper.Hint = ((TemplateInfo)templateWrapper.Object).Note;
                }
                dynamicTemplates.Children.Add(categoryWrapper);
            }
            // Roots without children are skipped. Students gets the subject tree before the class
            // tree, so an empty repository leaves the matching collection empty.
            if (gradesAndRatings.Children.Count > 0) {
                Students.Add(gradesAndRatings);
            }
            if (classes.Children.Count > 0) {
                Students.Add(classes);
            }
            if (textModules.Children.Count > 0) {
                TextModules.Add(textModules);
            }
            if (dynamicTemplates.Children.Count > 0) {
                Templates.Add(dynamicTemplates);
            }
        }

        public ObservableCollection<HierarchicalWrapper<object>> Students { get; private set; }

        public ObservableCollection<HierarchicalWrapper<object>> TextModules { get; private set; }

        public ObservableCollection<HierarchicalWrapper<object>> Templates { get; private set; }

        public System.Windows.Controls.Grid ExtraContent {
            get { return extraContent; }
            // Raises the change notification on every set, even when the same Grid is assigned
            // again.
            set {
                extraContent = value;
                RaisePropertyChanged("ExtraContent");
            }
        }

        /// <summary>
        /// Collects ticked nodes depth-first, checking each parent before its children. The
        /// Templates tree is not searched here.
        /// </summary>
        public List<BusinessObject> GetSelectedBusinessObjects() {
            var businessObjects = new List<BusinessObject>();
            foreach (var s in Students) {
                GetSelectedBusinessObjects(businessObjects, s);
            }
            foreach (var t in TextModules) {
                GetSelectedBusinessObjects(businessObjects, t);
            }
            return businessObjects;
        }

        private static void GetSelectedBusinessObjects(ICollection<BusinessObject> businessObjects, HierarchicalWrapper<object> parent) {
            // A node is collected only if it wraps a BusinessObject and is selected, so label
            // nodes such as class names or packet titles never are. Children are visited whether
            // or not their parent is selected.
            if (parent.Object is BusinessObject && parent.IsSelected) {
                businessObjects.Add((BusinessObject)parent.Object);
            }
            foreach (var child in parent.Children) {
                GetSelectedBusinessObjects(businessObjects, child);
            }
        }

        private static void GetSelectedTemplates(ICollection<TemplateInfo> templates, HierarchicalWrapper<object> parent) {
            // Works the same way as the business-object walk, but keeps only selected nodes that
            // wrap TemplateInfo.
            if (parent.Object is TemplateInfo && parent.IsSelected) {
                templates.Add((TemplateInfo)parent.Object);
            }
            foreach (var child in parent.Children) {
                GetSelectedTemplates(templates, child);
            }
        }

        /// <summary>
        /// Searches only the Templates roots, so students and text modules never turn up here.
        /// </summary>
        public List<TemplateInfo> GetSelectedTemplates() {
            var templates = new List<TemplateInfo>();
            foreach (var t in Templates) {
                GetSelectedTemplates(templates, t);
            }
            return templates;
        }

        public void SelectCheckedReportTemplates() {
            // Searches only one level below the roots and matches the category title string used
            // in the constructor. If the passed categories have no category with that title, the
            // method does nothing.
            var categoryWrapper = Templates.SelectMany(t => t.Children).FirstOrDefault(t => t.Object is string && (string)t.Object == "Ankreuzzeugnisse");
            if (categoryWrapper == null) {
                return;
            }
            foreach (var templateWrapper in categoryWrapper.Children) {
                // Only the direct template children are ticked. No node is ever unticked, so
                // earlier selections elsewhere stay as they are.
                templateWrapper.IsSelected = true;
            }
        }
    }
}

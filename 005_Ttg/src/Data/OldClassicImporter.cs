/*
 * Imports students and text modules from an OLE DB database, replacing every existing student and
 * text module. The base class's ImportTable uses the overrides here: CreateSelectCommand to read a
 * table, CreateBusinessObject for new objects and ImportField to fill them. Subject grades are not
 * written during field import. They are collected in a per-student map, kept under the student's
 * Id, and applied to the ratings only after Import has saved each student and created its ratings.
 * Class name and year arrive as separate fields and are held until both are known. Students who
 * lack either stay in a placeholder class, which is deleted at the end if no student uses it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.DataLayer;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.DataAccessLayer;


namespace Jalbebex.Ttg.Data
{
   public sealed class OldClassicImporter : DatabaseImport
   {
      #region Constructors

      public OldClassicImporter()
      {
         this.studentsSubjects = new Dictionary<Guid, Dictionary<Subject, string>>();

         // Each time BeforeImportField fires, a fresh subject map is started, so grades collected
         // afterwards never land in an earlier object's map.
         this.BeforeImportField += (s, e) =>
            {
               this.subjects = new Dictionary<Subject, string>();
            };

         // A student's map is stored under its Id. Import later reads it with the indexer, so each
         // imported student needs an entry, and Dictionary.Add throws if the same Id is stored
         // twice.
         this.AfterImportField += (s, e) =>
            {
               if (e.BusinessObject is Student)
               {
                  this.studentsSubjects.Add(e.BusinessObject.Id, this.subjects);
               }
            };

         // Reuses a class whose name matches case-insensitively, or creates one. It then rewrites
         // the name to this exact casing and saves it, because Import later searches for the class
         // by exact name. Every new student starts in this class until a real one is assigned.
         this.unknownSchoolClass = SchoolClass.Repository.Where(c => c.ClassName != null && c.ClassName.ToLower() == "unbekannte klasse").FirstOrDefault() ?? SchoolClass.CreateNew(true);
         this.unknownSchoolClass.ClassName = "Unbekannte Klasse";
         this.unknownSchoolClass.Save();
      }

      #endregion


      #region Methods

      public void Import()
      {
         using (new WaitCursor())
         {
            try
            {
               // The connection stays open for the whole import and is closed in the finally
               // block, even when a step throws.
               DataAccessManager.Provider.OpenConnection(true);

               using (var dialog = new WaitDialog("Datenübernahme", "Die Daten aus TLH-Klassisch werden übernommen...", isCancelAllowed: false))
               {
                  // All existing students are deleted before importing, so the import replaces
                  // rather than merges. The query is turned into a list first, so deletion runs
                  // over a fixed set.
                  var students = Student.Repository.Select(s => s).ToList();
                  foreach (var student in students)
                     student.Delete();

                  // The cast relies on CreateBusinessObject returning a Student for every object
                  // from the "Schüler" table.
                  students = ImportTable("Schüler").Cast<Student>().ToList();

                  var modules = TextModule.Repository.Select(t => t).ToList();
                  foreach (var module in modules)
                     module.Delete();

                  modules = ImportTable("Textbausteine").Cast<TextModule>().ToList();

                  // One tick is added per student saved, per student-and-subject pair, and per
                  // text module. For example, 20 students, 10 subjects and 50 modules give 20 +
                  // 200 + 50 = 270.
                  dialog.MaxValue = students.Count + (students.Count * Subject.Repository.Count) + modules.Count;

                  foreach (var student in students)
                  {
                     // With no parent name but a last name L, both parents are assumed: "Frau
                     // L\r\nHerr L".
                     if (string.IsNullOrWhiteSpace(student.ParentName) && !string.IsNullOrWhiteSpace(student.LastName))
                     {
                        student.ParentName = string.Format("Frau {0}\r\nHerr {0}", student.LastName);
                     }

                     // Builds the address from street S, zip Z and place P as "S\r\nZ P". Without
                     // a zip it becomes "S\r\nP". An empty street leaves the address starting with
                     // the line break.
                     if (string.IsNullOrWhiteSpace(student.ParentAddress))
                     {
                        student.ParentAddress = !string.IsNullOrWhiteSpace(student.Street) ? student.Street : string.Empty;

                        if (!string.IsNullOrWhiteSpace(student.ZipCode))
                        {
                           student.ParentAddress += "\r\n" + student.ZipCode;
                        }

                        if (!string.IsNullOrWhiteSpace(student.Place))
                        {
                           student.ParentAddress += (string.IsNullOrWhiteSpace(student.ZipCode) ? "\r\n" : " ") + student.Place;
                        }
                     }

                     if (string.IsNullOrWhiteSpace(student.ParentTelephone) && !string.IsNullOrWhiteSpace(student.Telephone))
                     {
                        student.ParentTelephone = student.Telephone;
                     }

                     // The student must be saved before CreateRatings, and the second loop below
                     // depends on the ratings that call creates.
                     student.Save();

                     student.CreateRatings(false);

                     dialog.Value++;
                  }

                  foreach (var student in students)
                  {
                     // The indexer throws KeyNotFoundException for a student that AfterImportField
                     // never stored.
                     this.subjects = this.studentsSubjects[student.Id];
                     foreach (var subject in Subject.Repository)
                     {
                        // A subject without a rating for this student is skipped, but it still
                        // counts one progress tick, which keeps the total equal to MaxValue.
                        var rating = student.Ratings.Where(r => r.Subject.Equals(subject)).FirstOrDefault();
                        if (rating != null)
                        {
                           // Subjects that had no matching column keep the rating's existing
                           // value, but the rating is saved either way.
                           if (this.subjects.Keys.Contains(subject))
                              rating.Current = this.subjects[subject] ?? string.Empty;

                           rating.Save();
                        }

                        dialog.Value++;
                     }
                  }

                  const string placeholderVorname = "[Vorname]";
                  const string placeholderNachname = "[Nachname]";
                  const string placeholderEr_Sie = "[Er/Sie]";
                  const string placeholder_er_sie = "[er/sie]";
                  const string placeholderSeine_Ihre = "[Seine/Ihre]";
                  const string placeholder_seine_ihre = "[seine/ihre]";
                  const string placeholderSeiner_Ihrer = "[Seiner/Ihrer]";
                  const string placeholder_seiner_ihrer = "[seiner/ihrer]";
                  const string placeholderSein_Ihr = "[Sein/Ihr]";
                  const string placeholder_sein_ihr = "[sein/ihr]";
                  const string placeholderIhm_Ihr = "[Ihm/Ihr]";
                  const string placeholder_ihm_ihr = "[ihm/ihr]";

                  foreach (var module in modules)
                  {
                     var text = module.Text;

                     // Only texts containing "#" are rewritten. Replace is ordinal and
                     // case-sensitive, so the uppercase and lowercase codes map to capitalized and
                     // lowercase placeholders. No placeholder contains "#", so one replacement can
                     // never feed a later one.
                     if (text != null && text.IndexOf("#") >= 0)
                     {
                        text = text.Replace("#V", placeholderVorname);
                        text = text.Replace("#N", placeholderNachname);
                        text = text.Replace("#E", placeholderEr_Sie);
                        text = text.Replace("#e", placeholder_er_sie);
                        text = text.Replace("#S", placeholderSeine_Ihre);
                        text = text.Replace("#s", placeholder_seine_ihre);
                        text = text.Replace("#R", placeholderSeiner_Ihrer);
                        text = text.Replace("#r", placeholder_seiner_ihrer);
                        text = text.Replace("#I", placeholderSein_Ihr);
                        text = text.Replace("#i", placeholder_sein_ihr);
                        text = text.Replace("#M", placeholderIhm_Ihr);
                        text = text.Replace("#m", placeholder_ihm_ihr);

                        module.Text = text;
                     }

                     // Every module is saved, whether or not its text changed, because each one
                     // was newly created by the import.
                     module.Save();

                     dialog.Value++;
                  }

                  // The exact-name search finds the placeholder class because the constructor
                  // normalized its name. It is deleted only if no imported student still points to
                  // it.
                  var schoolClass = SchoolClass.Repository.Where(c => c.ClassName == "Unbekannte Klasse").FirstOrDefault();
                  if (schoolClass != null && !students.Any(s => schoolClass.Equals(s.SchoolClass)))
                     schoolClass.Delete();
               }
            }
            finally
            {
               DataAccessManager.Provider.CloseConnection();
            }
         }
      }

      protected override IDbConnection CreateConnection()
      {
         return new OleDbConnection(ConnectionString);
      }

      protected override IDbCommand CreateSelectCommand(string tableName)
      {
         // Brackets let table names containing umlauts or spaces, such as "Schüler", be used as
         // identifiers.
         return new OleDbCommand(string.Format(@"SELECT * FROM [{0}]", tableName), (OleDbConnection)Connection);
      }

      /// <summary>
      /// Each new student clears the class name and year held from the previous student, so one
      /// student's half-known class never carries over to the next. The student starts in the
      /// placeholder class. Text modules are tagged with the "TLH-Klassisch" packet. Any other
      /// table throws.
      /// </summary>
      protected override BusinessObject CreateBusinessObject(string tableName)
      {
         switch (tableName)
         {
            case "Schüler":
               this.className = null;
               this.classYear = null;

               return Student.CreateNew(this.unknownSchoolClass, true);

            case "Textbausteine":
               var module = TextModule.CreateNew(true);
               module.Packet = "TLH-Klassisch";

               return module;

            default:
               throw new DatabaseImportException(string.Format(@"Database table '{0}' is not supported.", tableName));
         }
      }

      /// <summary>
      /// Dispatches on the runtime type returned by CreateBusinessObject. Any other type throws
      /// DatabaseImportException.
      /// </summary>
      protected override void ImportField(BusinessObject businessObject, DatabaseField field)
      {
         if (businessObject is Student)
         {
            ImportStudentField(businessObject, field);
         }
         else if (businessObject is TextModule)
         {
            ImportTextModuleField(businessObject, field);
         }
         else
         {
            throw new DatabaseImportException(string.Format(@"Business object type '{0}' is not supported.", businessObject.GetType()));
         }
      }

      private void ImportStudentField([NotNull] BusinessObject businessObject, [NotNull] DatabaseField field)
      {
         var student = (Student)businessObject;
         string subjectTitle;

         // Translates source column names into subject titles. Names that are not listed are tried
         // as titles unchanged.
         switch (field.FieldName)
         {
            case "Sachkunde":
               subjectTitle = "Sachunterricht";
               break;
            case "GestaltWerken":
               subjectTitle = "Gestaltendes Werken";
               break;
            case "TextilesGestalten":
               subjectTitle = "Textiles Gestalten";
               break;
            case "Fremdsprache":
               subjectTitle = "Englisch";
               break;
            case "Interessen":
               subjectTitle = "Interessen, Fähigkeiten, Fertigkeiten";
               break;
            case "Lesen":
               subjectTitle = "Lesen und mit Texten umgehen";
               break;
            case "Sprechen":
               subjectTitle = "Sprechen und Zuhören";
               break;
            case "Schreiben":
               subjectTitle = "Schreiben, Texte verfassen";
               break;
            case "Raum":
               subjectTitle = "Raum und Form";
               break;
            case "Messen":
               subjectTitle = "Größen und Messen";
               break;
            case "Rechnen":
               subjectTitle = "Zahlen und Operationen";
               break;
            case "Arbeitsgemeinschaften":
               subjectTitle = "Teilnahme an folgenden Arbeitsgemeinschaften/Fördermaßnahmen";
               break;
            case "NoteFreiesFach":
               subjectTitle = "Freies Fach 1";
               break;
            default:
               subjectTitle = field.FieldName;
               break;
         }

         var title = subjectTitle;
         // If a subject with that title exists, the value is treated as a grade and stored in the
         // current map; a null value becomes an empty string. Add throws if two columns resolve to
         // the same subject for one student.
         var subject = Subject.Repository.Where(s => s.Title == title).FirstOrDefault();
         if (subject != null)
         {
            this.subjects.Add(subject, (string)field.Value ?? string.Empty);

            // The "Interessen" column also fills a second subject, if one with that title exists.
            if (subject.Title == "Interessen, Fähigkeiten, Fertigkeiten")
            {
               subjectTitle = "Besondere Interessen und Fähigkeiten";

               subject = Subject.Repository.Where(s => s.Title == subjectTitle).FirstOrDefault();
               if (subject != null)
               {
                  this.subjects.Add(subject, (string)field.Value ?? string.Empty);
               }
            }

            // Grade columns end here, so they never reach the personal-data switch below. Columns
            // that match neither a subject nor a case there are ignored.
            return;
         }

         switch (field.FieldName)
         {
            // Whichever of "Klasse" or "Jahrgang" arrives second assigns the class. For example,
            // "Klasse" 4a followed by "Jahrgang" 4 looks up class 4a (case-insensitively) with
            // year 4 and creates and saves it if it is missing.
            case "Klasse":
               this.className = (string)field.Value;

               if ((this.classYear != null) && (this.className != null))
               {
                  var schoolClass = SchoolClass.Repository.Where(c => c.ClassName != null && c.ClassName.ToLower() == this.className.ToLower() && c.ClassYear == this.classYear).FirstOrDefault();
                  if (schoolClass == null)
                  {
                     schoolClass = SchoolClass.CreateNew(true);
                     schoolClass.ClassYear = this.classYear;
                     schoolClass.ClassName = this.className;
                     schoolClass.Save();
                  }
                  student.SchoolClass = schoolClass;
               }
               break;

            case "Jahrgang":
               if ((field.Value != null) && (field.Value != DBNull.Value))
               {
                  // Unboxing requires the value to be exactly a byte. A null or DBNull year leaves
                  // classYear unchanged, which is null right after CreateBusinessObject.
                  this.classYear = (int)(byte)field.Value;
               }

               if ((this.classYear != null) && (this.className != null))
               {
                  var schoolClass = SchoolClass.Repository.Where(c => c.ClassName != null && c.ClassName.ToLower() == this.className.ToLower() && c.ClassYear == this.classYear).FirstOrDefault();
                  if (schoolClass == null)
                  {
                     schoolClass = SchoolClass.CreateNew(true);
                     schoolClass.ClassYear = this.classYear;
                     schoolClass.ClassName = this.className;
                     schoolClass.Save();
                  }
                  student.SchoolClass = schoolClass;
               }
               break;

            case "Geschlecht":
               student.Gender = (string)field.Value ?? string.Empty;
               break;

            case "Nachname":
               student.LastName = (string)field.Value ?? string.Empty;
               break;

            case "Rufname":
               student.ProperName = (string)field.Value ?? string.Empty;
               break;

            case "Vorname":
               student.FirstName = (string)field.Value ?? string.Empty;
               break;

            case "Geburtstag":
               // A null birthday falls back to today's date.
               student.Birthday = (DateTime?)field.Value ?? MyDateTime.Today;
               break;

            case "Geburtsort":
               student.Birthplace = (string)field.Value ?? string.Empty;
               break;

            case "Strasse":
               student.Street = (string)field.Value ?? string.Empty;
               break;

            case "PLZ":
               student.ZipCode = (string)field.Value ?? string.Empty;
               break;

            case "Ort":
               student.Place = (string)field.Value ?? string.Empty;
               break;

            case "Telefon":
               student.Telephone = (string)field.Value ?? string.Empty;
               break;

            case "Elternanschrift":
               student.ParentAddress = (string)field.Value ?? string.Empty;
               break;

            // The mother's and father's names are joined by a line break, in the order the columns
            // arrive, for example "Frau M\r\nHerr F". A non-empty result stops Import from
            // substituting its default.
            case "NameMutter":
               var motherName = (string)field.Value ?? string.Empty;
               if (!string.IsNullOrWhiteSpace(motherName))
               {
                  motherName = "Frau " + motherName;
                  student.ParentName = string.IsNullOrEmpty(student.ParentName) ? motherName : student.ParentName + "\r\n" + motherName;
               }
               break;

            case "NameVater":
               var fatherName = (string)field.Value ?? string.Empty;
               if (!string.IsNullOrWhiteSpace(fatherName))
               {
                  fatherName = "Herr " + fatherName;
                  student.ParentName = string.IsNullOrEmpty(student.ParentName) ? fatherName : student.ParentName + "\r\n" + fatherName;
               }
               break;

            case "Begründung":
               student.Reason = (string)field.Value ?? string.Empty;
               break;

            case "Beratungsdatum":
               student.ConsultationDate = (DateTime?)field.Value ?? MyDateTime.Today;
               break;

            case "Beratungsuhrzeit":
               // A missing consultation time falls back to the current time, not to midnight.
               student.ConsultationTime = (DateTime?)field.Value ?? MyDateTime.Now;
               break;

            case "EmpfehlungSchulform":
               student.Trend = (string)field.Value ?? string.Empty;
               break;

            case "SchulnameEmpfehlung":
               student.TargetSchool = (string)field.Value ?? string.Empty;
               break;

            // The same value becomes both the recommendation and the decision.
            case "Schulform2":
               student.Recommendation = (string)field.Value ?? string.Empty;
               student.Decision = (string)field.Value ?? string.Empty;
               break;

            case "Konferenzdatum":
               // These dates are global settings rather than student data. Each student row writes
               // them again, so the last row imported wins.
               Setting.Set("FirstConferenceDate", (DateTime?)field.Value ?? MyDateTime.Today);
               break;

            case "Ausstellungsdatum":
               Setting.Set("FirstIssueDate", (DateTime?)field.Value ?? MyDateTime.Today);
               break;

            case "Rücksendedatum":
               Setting.Set("FirstReceiptDate", (DateTime?)field.Value ?? MyDateTime.Today);
               break;

            case "Anmeldedatum":
               student.RegistrationDate = (DateTime?)field.Value ?? MyDateTime.Today;
               break;

            case "Konferenzdatum2":
               Setting.Set("SecondConferenceDate", (DateTime?)field.Value ?? MyDateTime.Today);
               break;

            case "Ausstellungsdatum2":
               Setting.Set("SecondIssueDate", (DateTime?)field.Value ?? MyDateTime.Today);
               break;

            case "Rücksendedatum2":
               Setting.Set("SecondReceiptDate", (DateTime?)field.Value ?? MyDateTime.Today);
               break;

            // Only values that parse as a decimal are passed on. A null value, or DBNull (whose
            // text is empty), leaves the absence unchanged.
            case "Versaeumnistage":
               if (field.Value != null)
               {
                  decimal days;
                  if (decimal.TryParse(field.Value.ToString(), out days))
                  {
                     student.SetAbsence(days.ToString());
                  }
               }
               break;

            case "Unentschuldigt":
               if (field.Value != null)
               {
                  decimal days;
                  if (decimal.TryParse(field.Value.ToString(), out days))
                  {
                     student.SetAbsenceWithoutExcuse(days.ToString());
                  }
               }
               break;
         }
      }

      /// <summary>
      /// Maps text-module columns onto the module. Unknown column names are ignored.
      /// </summary>
      private static void ImportTextModuleField([NotNull] BusinessObject businessObject, [NotNull] DatabaseField field)
      {
         var module = (TextModule)businessObject;

         switch (field.FieldName)
         {
            case "Fach":
               module.Category = (string)field.Value ?? string.Empty;
               break;

            case "Gruppe":
               // ToString accepts a group stored as a number as well as text. A null value gives
               // an empty group.
               string groupString = null;
               if (field.Value != null)
               {
                  groupString = field.Value.ToString();
               }
               module.Group = groupString ?? string.Empty;
               break;

            case "Text":
               module.Text = (string)field.Value ?? string.Empty;
               break;

            // A missing or non-numeric number becomes 0.
            case "Nr":
               int number = 0;
               if ((field.Value != null) && !int.TryParse(field.Value.ToString(), out number))
               {
                  number = 0;
               }
               module.Number = number;
               break;
         }
      }

      #endregion

      #region Fields

      /// <summary>
      /// Fixed OLE DB connection string naming a single database file. CreateConnection uses it for
      /// every import.
      /// </summary>
      private const string ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\niedersachsenDB.mdb;User Id=admin;Password=;";

      /// <summary>
      /// Placeholder class assigned to each new student until both class fields are known.
      /// </summary>
      private readonly SchoolClass unknownSchoolClass;
      /// <summary>
      /// Grade maps for all imported students, keyed by student Id, filled during table import and
      /// read by Import's second loop.
      /// </summary>
      private readonly Dictionary<Guid, Dictionary<Subject, string>> studentsSubjects;

      /// <summary>
      /// The map for the object currently being imported. It is replaced by BeforeImportField and
      /// reassigned per student in Import.
      /// </summary>
      private Dictionary<Subject, string> subjects;
      /// <summary>
      /// Class name and year of the current student. They are cleared per student and combined once
      /// both are set.
      /// </summary>
      private string className;
      private int? classYear;

      #endregion
   }
}

/*
 * Builds a keyed field set for one student through the base indexer, for report templates to fill
 * from. The constructor reads display settings once, then walks every subject that is visible in
 * some class year or has tags. For each it stores a cleaned, optionally rounded or spelled-out
 * value, plus optional per-year, per-term history fields. It then adds absence counts, class data,
 * dates and signature labels from settings, and greeting and address blocks from the static block
 * builders. Last come the school year and term fields. Several keys, such as ClassName, are
 * written more than once, so the last write wins.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using System.IO;

namespace Jalbebex.Ttg.BusinessLogicLayer.VirtualModels
{
    // ReSharper disable CheckNamespace
    public sealed class StudentData : DynamicModel
    {
        /// <summary>
        /// The parameters choose which values are read. Passing both selectedClassYear and
        /// selectedTerm reads that stored year and term instead of the current value.
        /// isSecondaryContactEnabled left null gives the combined contact blocks, true the
        /// secondary contact only, and false the primary contact only. disableHalfGradeConversion
        /// overrides the HalfGradeConversion setting.
        /// </summary>
        public StudentData(Student student, int? selectedClassYear = null, int? selectedTerm = null, string previousClassName = null, bool showHistoryFields = true, bool? isSecondaryContactEnabled = null, bool disableHalfGradeConversion = false)
            : base(student)
        {
            // Grade words looked up by grade number minus one, so grade 1 maps to index 0 and
            // grade 6 to index 5.
            var gradeTranslation = new[]
            {
                "sehr gut",
                "gut",
                "befriedigend",
                "ausreichend",
                "mangelhaft",
                "ungenügend"
            };
            // Each setting falls back to a default when Setting.Get returns null: half-grade
            // conversion and whitespace cleanup default to on, the other switches to off, and the
            // invalidation text to an empty string.
            var useHalfGradeConversion = (bool?)Setting.Get("HalfGradeConversion") ?? true;
            var printAsText = (bool?)Setting.Get("PrintAsText") ?? false;
            var showEndOfText = (bool?)Setting.Get("ShowEndOfText") ?? false;
            var invalidateEmtpyJudgements = (bool?)Setting.Get("InvalidateEmptyJudgements") ?? false;
            var removeRedundantWhiteSpaces = (bool?)Setting.Get("RemoveRedundantWhiteSpaces") ?? true;
            var endOfTextSymbol = (string)Setting.Get("EndOfTextSymbol") ?? DefaultEndOfTextSymbol;
            var invalidationText = (string)Setting.Get("InvalidationText") ?? "";

            if (disableHalfGradeConversion)
            {
                useHalfGradeConversion = false;
            }

            this["Id"] = student.Id;

            foreach (var subject in Subject.Repository)
            {
                // Checks visibility for year indices 0 through 13, so a subject shown in any class
                // year counts here; subjects with non-blank tags are kept even when never visible.
                bool isVisibleInCurrentYear = Enumerable.Range(0, 14).Any(v => subject.GetVisibility(v, student));
                if (isVisibleInCurrentYear || !string.IsNullOrWhiteSpace(subject.Tags))
                {
                    // A student with no rating for the subject gets an empty string in the
                    // branches below, never null.
                    var rating = student.Ratings.FirstOrDefault(r => r.Subject == subject);
                    var fieldname = subject.Name;
                    string value;
                    // Both year and term must be given to read a stored value; with only one of
                    // them the current value is used.
                    if (!selectedClassYear.HasValue || !selectedTerm.HasValue)
                    {
                        value = rating?.Current ?? string.Empty;
                    }
                    else
                    {
                        value = rating?.GetValue(selectedClassYear.Value, selectedTerm.Value) ?? string.Empty;
                    }
                    
                    if (removeRedundantWhiteSpaces)
                    {
                        // Trims the ends, then collapses runs of spaces by repeated replacement,
                        // so four spaces shrink to two and then to one.
                        value = value.Trim(' ', '\r', '\n', '\t');
                        while (value.IndexOf("  ", StringComparison.Ordinal) >= 0)
                            value = value.Replace("  ", " ");
                    }
                    
                    // Drops trailing plus and minus signs, keeps whole numbers as they are, and
                    // rounds decimals away from zero. For example "2-" becomes "2", and 2.5 parsed
                    // in the current culture becomes "3". Text that parses as neither number is
                    // restored with its signs intact.
                    if ((subject.IsGrade ?? false) && useHalfGradeConversion)
                    {
                        var s = value;
                        value = value.TrimEnd('+', '-');
                        if (!int.TryParse(value, out var grade))
                        {
                            value = decimal.TryParse(value, out var d) ? Math.Round(d, 0, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture) : s;
                        }
                    }

                    // substring is the value without asterisks. suffix is the value minus a
                    // trailing " )*", so "2 )*" gives suffix "2"; any other value gives an empty
                    // suffix.
                    string substring = value?.Trim('*');
                    string suffix = value?.EndsWith(" )*") == true
                        ? value.Substring(0, value.Length - 3)
                        : string.Empty;

                    if ((subject.IsGrade ?? false) && printAsText)
                    {
                        // A single digit from 1 to 6 becomes its grade word, and a trailing
                        // asterisk on the original value is kept, so "3*" turns into the third
                        // word plus "*".
                        if (substring.Length == 1)
                        {
                            if (int.TryParse(substring, out int i) && i >= 1 && i <= 6)
                            {
                                value = gradeTranslation[i - 1] + (value?.EndsWith("*") == true ? "*" : string.Empty);
                            }
                        }
                        else if (useHalfGradeConversion)
                        {
                            // Try to convert double numbers and do this again above;
                            // Possibliy bothered by "TrimEnd('+', '-')" above
                            value = substring.TrimEnd('+', '-');
                            // After this branch, value is the stripped text even when it is not a
                            // grade from 1 to 6; only a valid grade gets the word plus an
                            // asterisk.
                            if (int.TryParse(value, out int i) && i >= 1 && i <= 6)
                            {
                                value = gradeTranslation[i - 1] + "*";
                            }

                            // Clearing suffix keeps the block below from rewriting a value this
                            // branch has already handled.
                            suffix = string.Empty;
                        }
                    }

                    // Temp. fix: Try to convert double numbers even if "HalfGradeConversion" is NOT checked
                    if ((subject.IsGrade ?? false) && printAsText && 
                        suffix.Length == 1 && int.TryParse(suffix, out int j) && j >= 1 && j <= 6)
                    {
                        // A suffix of one digit from 1 to 6 is spelled out with the " )*" ending
                        // put back, for example "4 )*" becoming the fourth word plus " )*".
                        value = gradeTranslation[j - 1] + " )*";
                    }

                    // A trailing line break can only survive when whitespace cleanup is off,
                    // because the trim above removes line breaks; such text gets one extra line
                    // break.
                    if (subject.IsGrade == false && value.EndsWith(Environment.NewLine))
                    {
                        value += Environment.NewLine;
                    }

                    if (subject.IsGrade == false)
                    {
                        // The end-of-text symbol is added to non-blank text, and also to blank
                        // text when invalidation is off. With invalidation on, blank text skips
                        // the symbol and is replaced by the invalidation text below.
                        if (showEndOfText && (!string.IsNullOrWhiteSpace(value) || !invalidateEmtpyJudgements))
                        {
                            value += endOfTextSymbol;
                        }

                        if (string.IsNullOrWhiteSpace(value) && invalidateEmtpyJudgements)
                        {
                            value = invalidationText;
                        }
                    }

                    // The field key is the subject name itself; the letter field for the two named
                    // behaviour subjects is added under the name plus "x[A-E]".
                    this[fieldname] = value;
                    if (subject.Title == "Arbeitsverhalten" || subject.Title == "Sozialverhalten")
                    {
                        fieldname += "x[A-E]";
                        // The letter comes from LetterConverter.GetLetter and is empty when it
                        // returns null.
                        value = LetterConverter.GetLetter(value) ?? string.Empty;
                        this[fieldname] = value;
                    }

                    if (showHistoryFields)
                    {
                        // The year range defaults to 0 through 13 and is read again for each
                        // subject.
                        var minClassYear = (int?)Setting.Get("MinClassYear") ?? 0;
                        var maxClassYear = (int?)Setting.Get("MaxClassYear") ?? 13;
                        var selectedYear = student.SchoolClass.GetClassYear();
                        var selectedClassOrder = student.SchoolClass.GetClassTerm();
                        // Visits every year in the range for terms 1 and 2, but only years where
                        // the subject is visible, or where it has tags, produce fields.
                        for (int y = minClassYear; y <= maxClassYear; y++)
                        {
                            for (int t = 1; t <= 2; t++)
                            {
                                bool isVisibleInPreviousYear = subject.GetVisibility(y, student);
                                if (isVisibleInPreviousYear || !string.IsNullOrWhiteSpace(subject.Tags))
                                {
                                    string title = y + "." + t;
                                    // The key embeds year and term, so subject "Math" in year 3,
                                    // term 2 is stored as "Mathx{3.2}".
                                    fieldname = subject.Name + "x{" + title + "}";
                                    // The slot matching the class's own year and term takes the
                                    // live current value; all other slots read stored history.
                                    if (y == selectedYear && t == selectedClassOrder)
                                    {
                                        value = rating?.Current ?? string.Empty;
                                    }
                                    else
                                    {
                                        value = rating?.GetValue(y, t) ?? string.Empty;
                                    }

                                    if (removeRedundantWhiteSpaces)
                                    {
                                        value = value.Trim(' ', '\r', '\n', '\t');
                                        while (value.IndexOf("  ", StringComparison.Ordinal) >= 0)
                                            value = value.Replace("  ", " ");
                                    }

                                    if ((subject.IsGrade ?? false) && useHalfGradeConversion)
                                    {
                                        var s = value;
                                        value = value.TrimEnd('+', '-');
                                        if (!int.TryParse(value, out var grade))
                                        {
                                            value = decimal.TryParse(value, out var d) ? Math.Round(d, 0, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture) : s;
                                        }
                                    }

                                    // History values only get the single-digit spelling; the
                                    // asterisk, suffix, end-of-text and invalidation steps above
                                    // are not applied here.
                                    if ((subject.IsGrade ?? false) && printAsText && value.Length == 1 && int.TryParse(value, out int i) && i >= 1 && i <= 6)
                                    {
                                        value = gradeTranslation[i - 1];
                                    }

                                    if (subject.IsGrade == false && value.EndsWith(Environment.NewLine))
                                    {
                                        value += Environment.NewLine;
                                    }

                                    this[fieldname] = value;
                                    if (subject.Title == "Arbeitsverhalten" || subject.Title == "Sozialverhalten")
                                    {
                                        // The letter field key puts the letter marker before the
                                        // year and term part, for example "Mathx[A-E]x{3.2}".
                                        fieldname = subject.Name + "x[A-E]x{" + title + "}";
                                        value = LetterConverter.GetLetter(value) ?? string.Empty;
                                        this[fieldname] = value;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            this["VisitedYears"] = student.GetVisitedYears();
            // With no ratings at all, the three counts are the text "0" and the student's getters
            // are not called.
            this["Absence"] = student.Ratings.Count > 0 ? student.GetAbsence(selectedClassYear, selectedTerm) : "0";
            this["AbsenceWithoutExcuse"] = student.Ratings.Count > 0 ? student.GetAbsenceWithoutExcuse(selectedClassYear, selectedTerm) : "0";
            this["Delay"] = student.Ratings.Count > 0 ? student.GetDelay(selectedClassYear, selectedTerm) : "0";

            // Stored as last name, comma and space, then first name.
            this["StudentName"] = student.LastName + ", " + student.FirstName;
            this["ClassYear"] = student.SchoolClass.ClassYear;
            this["ClassTeacher"] = student.SchoolClass.Teacher;
            // An archived class keeps its earlier name in parentheses. The text between the first
            // "(" and the last ")" replaces any previousClassName passed in, so "Archiv (4a)"
            // gives "4a".
            if (student.SchoolClass.IsArchived)
            {
                var name = student.SchoolClass.ClassName;
                var index = name.IndexOf('(') + 1;
                previousClassName = name.Substring(index, name.LastIndexOf(')') - index);
            }

            // ClassName is only set here when a previous name exists; the angle-bracket check at
            // the end can still overwrite it.
            if (previousClassName != null)
            {
                this["ClassName"] = previousClassName;
            }

            this["FirstConferenceDate"] = Setting.Get("FirstConferenceDate");
            this["FirstIssueDate"] = Setting.Get("FirstIssueDate");
            this["FirstReceiptDate"] = Setting.Get("FirstReceiptDate");
            this["SecondConferenceDate"] = Setting.Get("SecondConferenceDate");
            this["SecondIssueDate"] = Setting.Get("SecondIssueDate");
            this["SecondReceiptDate"] = Setting.Get("SecondReceiptDate");

            if (showHistoryFields)
            {
                // Averages are computed for class years 3 and 4 only, and only when history fields
                // are enabled.
                this["Average31"] = GetAverage(student.Ratings, 3, 1);
                this["Average32"] = GetAverage(student.Ratings, 3, 2);
                this["Average41"] = GetAverage(student.Ratings, 4, 1);
                this["Average42"] = GetAverage(student.Ratings, 4, 2);
                this["WeightedAverage31"] = GetWeightedAverage(student.Ratings, 3, 1);
                this["WeightedAverage32"] = GetWeightedAverage(student.Ratings, 3, 2);
                this["WeightedAverage41"] = GetWeightedAverage(student.Ratings, 4, 1);
                this["WeightedAverage42"] = GetWeightedAverage(student.Ratings, 4, 2);
            }

            // Report issue date and place
            this["ReportIssueDate"] = Setting.Get("ReportIssueDate") ?? MyDateTime.Today;
            // A blank or missing issue place falls back to the School.Place setting, then to an
            // empty string.
            var issuePlace = (string)Setting.Get("ReportIssuePlace");
            this["ReportIssuePlace"] = string.IsNullOrWhiteSpace(issuePlace) ? (Setting.Get("School.Place") ?? string.Empty) : issuePlace;

            // The whole list file is stored as one string, and it is empty when the file does not
            // exist.
            var listPath = Path.Combine(Folder.DynamicLists, "SchoolNames.lst");
            var fieldData = string.Empty;
            if (File.Exists(listPath))
            {
                fieldData = File.ReadAllText(listPath);
            }
            this["SchoolNames"] = fieldData;

            // Adressat(en) im Anschreiben (optionale Details)
            if (!isSecondaryContactEnabled.HasValue)
            {
                // With no contact choice given, the shared blocks may name both contacts.
                AddSharedBlockFields(student);
            }
            else
            {
                AddSeparateBlockFields(student, isSecondaryContactEnabled.Value);
            }

            // Namen und Bezeichnungen am Ende des Zeugnis
            this["SchoolLead"] = Setting.Get("SchoolLead") ?? "Schulleitung";
            // Both signature labels fall back to fixed default texts when their settings are null.
            this["ClassLead"] = Setting.Get("ClassLead") ?? "Klassenleitung";

            // LastPromotion may be null; the subtraction below then yields null and the current
            // timestamp is used.
            int? lastPromo = student.SchoolClass.LastPromotion;
            {
                // An archived class uses its last promotion timestamp as is, while an active one
                // steps back two units.
                var pro = student.SchoolClass.IsArchived ? 0 : 2;
                var lastTime = new SchoolTimestamp(lastPromo - pro ?? SchoolTimestamp.Current.Timestamp);
                {
                    if (selectedClassYear.HasValue)
                    {
                        // Steps back two timestamp units per year of difference. For example,
                        // class year 4 with selected year 2 gives a difference of 2, so four units
                        // before the last promotion.
                        var diff = student.SchoolClass.ClassYear.Value - selectedClassYear.Value;
                        // ReSharper disable once AssignNullToNotNullAttribute
                        var schoolYear = new SchoolTimestamp(student.SchoolClass.GetLastPromotion().Timestamp - (2 * diff)).SchoolYear;
                        this["SchoolYear"] = schoolYear;
                    }
                    else
                    {
                        // lastTime is only read here, for archived classes without a selected
                        // year; active classes use the current school year.
                        this["SchoolYear"] = student.SchoolClass.IsArchived
                            ? lastTime.SchoolYear
                            : SchoolTimestamp.Current.SchoolYear;
                    }
                }
                // An explicit term wins; otherwise archived classes use term 2 and active classes
                // the current term.
                int term = selectedTerm ?? (student.SchoolClass.IsArchived ? 2 : SchoolTimestamp.Current.Term);
                // The school year and this term form a timestamp, and the school year two units
                // later becomes NextSchoolYear.
                this["TermNumber"] = term;
                // Any term other than 1 gets the text covering both half-years.
                this["TermText"] = term == 1 ? "1. Halbjahr" : "1. und 2. Halbjahr";

                // VERSETZUNGSTIMESTAMP
                var promotion = new SchoolTimestamp(new SchoolTimestamp(this["SchoolYear"].ToString(), term).Timestamp + 2);

                // SCHULJAHR
                this["NextSchoolYear"] = promotion.SchoolYear;
            }
            // ZULÄSSIG FÜR DAS KOMMENDE SCHULJAHR
            if (student.SchoolClass?.ClassName != null && student.SchoolClass.ClassName.Contains("<") && student.SchoolClass.ClassName.Contains(">"))
            {
                // A name with angle brackets is kept whole in OriginalClassName, and ClassName
                // becomes its last non-empty piece. "5a<6a>" gives "6a", and this overwrites the
                // archived or previous name set earlier.
                this["OriginalClassName"] = student.SchoolClass.ClassName;
                this["ClassName"] = student.SchoolClass.ClassName.Split(new[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? student.SchoolClass.ClassName;
            }
        }

        /// <summary>
        /// Used for the end-of-text symbol whenever the EndOfTextSymbol setting is null.
        /// </summary>
        public const string DefaultEndOfTextSymbol = "-/-";

        /// <summary>
        /// Returns two empty blocks when the class is missing, or when it has neither a name nor a
        /// class year, because &amp;&amp; binds tighter than ||. Otherwise the secondary contact
        /// appears in both blocks only when it has a first or last name and IsSharedAddress is
        /// true. The primary address always closes the address block.
        /// </summary>
        private static void GetSharedBlockFields(Student student, out string computedTitleBlock, out string computedAddressBlock)
        {
            if (student.SchoolClass == null || student.SchoolClass.ClassName == null && student.SchoolClass.ClassYear == null)
            {
                computedTitleBlock = string.Empty;
                computedAddressBlock = string.Empty;

                return;
            }

            var titleBlockBuilder = new StringBuilder();
            var addressBlockBuilder = new StringBuilder();
            
            var isPrimaryContactSexMale = student.PrimaryContactTitle == "Herr";
            // The title joins the extended title when that is not blank, so "Herr" with "Dr."
            // gives "Herr Dr.".
            var primaryFlag = string.IsNullOrWhiteSpace(student.PrimaryContactTitleExtended) ? student.PrimaryContactTitle : (student.PrimaryContactTitle + " " + student.PrimaryContactTitleExtended);
            var isSecondaryContactSexMale = student.SecondaryContactTitle == "Herr";
            var secondaryFlag = string.IsNullOrWhiteSpace(student.SecondaryContactTitleExtended) ? student.SecondaryContactTitle : (student.SecondaryContactTitle + " " + student.SecondaryContactTitleExtended);

            titleBlockBuilder.Append("Sehr ");
            // A title of exactly "Herr" takes the "geehrter" form; any other title, including an
            // extended one, takes "geehrte".
            titleBlockBuilder.Append(isPrimaryContactSexMale ? ("geehrter ") : ("geehrte "));
            titleBlockBuilder.Append(primaryFlag);
            titleBlockBuilder.Append(" ");
            titleBlockBuilder.Append(student.PrimaryContactLastName);
            titleBlockBuilder.Append(",");
            if (!string.IsNullOrWhiteSpace(student.SecondaryContactLastName) || !string.IsNullOrWhiteSpace(student.SecondaryContactFirstName))
            {
                if (student.IsSharedAddress == true)
                {
                    // The second greeting starts on a new line with a lowercase "sehr", continuing
                    // the first greeting.
                    titleBlockBuilder.Append("\r\n");
                    titleBlockBuilder.Append("sehr ");
                    titleBlockBuilder.Append(isSecondaryContactSexMale ? ("geehrter ") : ("geehrte "));
                    titleBlockBuilder.Append(secondaryFlag);
                    titleBlockBuilder.Append(" ");
                    titleBlockBuilder.Append(student.SecondaryContactLastName);
                    titleBlockBuilder.Append(",");
                }
            }

            // A title beginning with "Herr" gets "n" inserted after those four letters, so "Herr
            // Dr." becomes "Herrn Dr."; other titles stay as they are.
            addressBlockBuilder.Append(primaryFlag.StartsWith("Herr") ? primaryFlag.Insert(4, "n") : primaryFlag);
            addressBlockBuilder.Append(" ");
            addressBlockBuilder.Append(student.PrimaryContactFirstName);
            addressBlockBuilder.Append(" ");
            addressBlockBuilder.Append(student.PrimaryContactLastName);
            addressBlockBuilder.Append("\r\n");
            if (!string.IsNullOrWhiteSpace(student.SecondaryContactLastName) || !string.IsNullOrWhiteSpace(student.SecondaryContactFirstName))
            {
                if (student.IsSharedAddress == true)
                {
                    addressBlockBuilder.Append(secondaryFlag.StartsWith("Herr") ? secondaryFlag.Insert(4, "n") : secondaryFlag);
                    addressBlockBuilder.Append(" ");
                    addressBlockBuilder.Append(student.SecondaryContactFirstName);
                    addressBlockBuilder.Append(" ");
                    addressBlockBuilder.Append(student.SecondaryContactLastName);
                    addressBlockBuilder.Append("\r\n");
                }
            }
            // A blank line separates the name lines from the primary address.
            addressBlockBuilder.Append("\r\n");
            addressBlockBuilder.Append(student.PrimaryContactAddress);

            computedTitleBlock = titleBlockBuilder.ToString();
            computedAddressBlock = addressBlockBuilder.ToString();
        }

        /// <summary>
        /// Builds a single greeting and an address block from the primary contact only, ignoring
        /// any secondary contact and the shared-address flag.
        /// </summary>
        private static void GetPrimaryBlockFields(Student student, out string computedTitleBlock, out string computedAddressBlock)
        {
            var titleBlockBuilder = new StringBuilder();
            var addressBlockBuilder = new StringBuilder();

            var isSexMale = student.PrimaryContactTitle == "Herr";
            var flag = string.IsNullOrWhiteSpace(student.PrimaryContactTitleExtended) ? student.PrimaryContactTitle : (student.PrimaryContactTitle + " " + student.PrimaryContactTitleExtended);

            titleBlockBuilder.Append("Sehr ");
            titleBlockBuilder.Append(isSexMale ? ("geehrter ") : ("geehrte "));
            titleBlockBuilder.Append(flag);
            titleBlockBuilder.Append(" ");
            titleBlockBuilder.Append(student.PrimaryContactLastName);
            titleBlockBuilder.Append(",");
            
            addressBlockBuilder.Append(flag.StartsWith("Herr") ? flag.Insert(4, "n") : flag);
            addressBlockBuilder.Append(" ");
            addressBlockBuilder.Append(student.PrimaryContactFirstName);
            addressBlockBuilder.Append(" ");
            addressBlockBuilder.Append(student.PrimaryContactLastName);
            addressBlockBuilder.Append("\r\n");
            addressBlockBuilder.Append("\r\n");
            addressBlockBuilder.Append(student.PrimaryContactAddress);

            computedTitleBlock = titleBlockBuilder.ToString();
            computedAddressBlock = addressBlockBuilder.ToString();
        }

        /// <summary>
        /// Mirrors the primary builder with the secondary contact's title, names and address.
        /// </summary>
        private static void GetSecondaryBlockFields(Student student, out string computedTitleBlock, out string computedAddressBlock)
        {
            var titleBlockBuilder = new StringBuilder();
            var addressBlockBuilder = new StringBuilder();

            var isSexMale = student.SecondaryContactTitle == "Herr";
            var flag = string.IsNullOrWhiteSpace(student.SecondaryContactTitleExtended) ? student.SecondaryContactTitle : (student.SecondaryContactTitle + " " + student.SecondaryContactTitleExtended);

            titleBlockBuilder.Append("Sehr ");
            titleBlockBuilder.Append(isSexMale ? ("geehrter ") : ("geehrte "));
            titleBlockBuilder.Append(flag);
            titleBlockBuilder.Append(" ");
            titleBlockBuilder.Append(student.SecondaryContactLastName);
            titleBlockBuilder.Append(",");
            
            addressBlockBuilder.Append(flag.StartsWith("Herr") ? flag.Insert(4, "n") : flag);
            addressBlockBuilder.Append(" ");
            addressBlockBuilder.Append(student.SecondaryContactFirstName);
            addressBlockBuilder.Append(" ");
            addressBlockBuilder.Append(student.SecondaryContactLastName);
            addressBlockBuilder.Append("\r\n");
            addressBlockBuilder.Append("\r\n");
            addressBlockBuilder.Append(student.SecondaryContactAddress);

            computedTitleBlock = titleBlockBuilder.ToString();
            computedAddressBlock = addressBlockBuilder.ToString();
        }

        /// <summary>
        /// Writes the combined blocks to the same two keys the separate-contact path uses, so
        /// templates read TitleBlock and AddressBlock either way.
        /// </summary>
        private void AddSharedBlockFields(Student student)
        {
            GetSharedBlockFields(student, out string titleBlockField, out string addressBlockField);
            this["TitleBlock"] = titleBlockField;
            this["AddressBlock"] = addressBlockField;
        }

        /// <summary>
        /// true selects the secondary contact and false the primary one; both write TitleBlock and
        /// AddressBlock.
        /// </summary>
        private void AddSeparateBlockFields(Student student, bool isSecondaryContactEnabled)
        {
            if (isSecondaryContactEnabled)
            {
                GetSecondaryBlockFields(student, out string titleBlockField, out string addressBlockField);
                this["TitleBlock"] = titleBlockField;
                this["AddressBlock"] = addressBlockField;
            }
            else
            {
                GetPrimaryBlockFields(student, out string titleBlockField, out string addressBlockField);
                this["TitleBlock"] = titleBlockField;
                this["AddressBlock"] = addressBlockField;
            }
        }

        /// <summary>
        /// Only grade subjects visible in the given class year count. Values
        /// GradeToColorConverter.GetGrade cannot turn into a number are skipped, and an empty set
        /// yields 0. For example, grades 2, 3 and 4 give 9 / 3 = 3.
        /// </summary>
        private static decimal GetAverage(IEnumerable<Rating> studentRatings, int classYear, int term)
        {
            var ratings = studentRatings.Where(r => (r.Subject.IsGrade ?? false) && r.Subject.GetVisibility(classYear, r.Student)).ToList();
            decimal sum = 0.0M, count = 0.0M;
            foreach (var rating in ratings)
            {
                var v = rating.GetValue(classYear, term);
                // When the student's class is in this year and the school is currently in this
                // term, the live value replaces the stored one.
                if (rating.Student?.SchoolClass?.ClassYear == classYear && SchoolTimestamp.Current.Term == term)
                {
                    v = rating.Current;
                }

                var grade = GradeToColorConverter.GetGrade(v);
                if (grade.HasValue)
                {
                    sum += grade.Value;
                    count += 1.0M;
                }
            }

            return (count == 0.0M) ? count : sum / count;
        }

        /// <summary>
        /// Each grade is multiplied by its subject weight, and only weights above zero count. Grade
        /// 2 with weight 2 and grade 4 with weight 1 give (4 + 4) / 3 ≈ 2.67, and the result is 0
        /// when nothing qualifies.
        /// </summary>
        private static decimal GetWeightedAverage(IEnumerable<Rating> studentRatings, int classYear, int term)
        {
            var ratings = studentRatings.Where(r => (r.Subject.IsGrade ?? false) && r.Subject.GetVisibility(classYear, r.Student)).ToList();
            decimal sum = 0.0M, count = 0.0M;
            foreach (var rating in ratings)
            {
                var v = rating.GetValue(classYear, term);
                if (rating.Student?.SchoolClass?.ClassYear == classYear && SchoolTimestamp.Current.Term == term)
                {
                    v = rating.Current;
                }

                var grade = GradeToColorConverter.GetGrade(v);
                var weight = rating.Subject.Weight;
                // A null or non-positive weight, or a value that does not convert to a grade,
                // leaves both sum and total weight unchanged.
                if (weight != null && (weight > 0.0M && grade != null))
                {
                    sum += grade.Value * weight.Value;
                    count += weight.Value;
                }
            }

            return (count == 0.0M) ? count : sum / count;
        }
    }
}

/*
 * Reads subject definitions from XML into new saved subjects, and holds an identity record for a
 * school plus a template object that exposes a list of table-scheme names. CreateSubjects walks
 * each Subject element, fills a new subject from its attributes, resets and then applies per-year
 * visibility flags by reflection, and saves the subject only when the repository holds no
 * duplicate. SchoolNotUsedAnymore also keeps a settable static Current instance. SchoolTemplate
 * validates its path argument and starts with an empty scheme list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Jalbebex.Ttg.Framework
{
    /// <summary>
    /// State and operations associated with the current school instance.
    /// </summary>
    public sealed class SchoolNotUsedAnymore
    {
        public const string SchoolsFileName = "Schools.xml";

        public SchoolNotUsedAnymore(
            [Engine.Diagnostics.NotNull]string id, 
            [Engine.Diagnostics.NotNull]string type,
            [Engine.Diagnostics.NotNull]string name)
        {
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(id != null);
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(type != null);
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(name != null);

            Id = id;
            Type = type;
            Name = name;
        }

        /// <summary>
        /// Gets the current school.
        /// </summary>
        /// <value>The current school.</value>
        /// <remarks>
        /// For convenience, we make the current school a static property that can be set
        /// but should never be null, e.g. can always be safely used.
        /// </remarks>
        public static SchoolNotUsedAnymore Current { get; set; }

        [Engine.Diagnostics.NotNull]
        public string Id { get; private set; }

        [Engine.Diagnostics.NotNull]
        public string Type { get; private set; }

        [Engine.Diagnostics.NotNull]
        public string Name { get; private set; }

        public override string ToString()
        {
            // Formats as name, then type in brackets; e.g. Name "Hillside" and Type "Primary" give
            // "Hillside (Primary)".
            return String.Format("{0} ({1})", Name, Type);
        }

        public override int GetHashCode()
        {
            // Hashes by Id alone, so two instances with the same Id hash alike whatever their
            // names.
            return Id.GetHashCode();
        }

        public static void CreateSubjects(XContainer root, bool isGrade)
        {
            foreach (XElement subjectEntry in root.Elements("Subject")) {
                XAttribute nameEntry = subjectEntry.Attribute("name");
                XAttribute groupEntry = subjectEntry.Attribute("group");
                XAttribute titleEntry = subjectEntry.Attribute("title");
                XAttribute abbreviationEntry = subjectEntry.Attribute("abbreviation");
                XAttribute isCoreSubjectEntry = subjectEntry.Attribute("isCoreSubject");
                XAttribute isEditableEntry = subjectEntry.Attribute("isEditable");

                // Elements missing either the name or the title attribute are skipped without
                // creating anything.
                if ((nameEntry != null) && (titleEntry != null)) {
                    var subject = BusinessLogicLayer.Models.Subject.CreateNew(true);

                    subject.Group = groupEntry != null ? groupEntry.Value : String.Empty;
                    subject.Title = titleEntry.Value;
                    subject.Abbreviation = abbreviationEntry != null ? abbreviationEntry.Value : String.Empty;
                    subject.IsGrade = isGrade;
                    // Flags are true only for the exact text "True"; "true", "1" or a missing
                    // attribute all give false.
                    subject.IsCoreSubject = (isCoreSubjectEntry != null) && (isCoreSubjectEntry.Value == Boolean.TrueString);
                    subject.IsEditable = (isEditableEntry != null) && (isEditableEntry.Value == Boolean.TrueString);

                    IEnumerable<XElement> availabilityEntries = subjectEntry.Elements("IsVisible");
                    var type = subject.GetType();
                    // Clears IsVisible0 through IsVisible4 first, so years without an IsVisible
                    // element end up hidden; the subject type must expose all five properties,
                    // which Require checks.
                    for (int i = 0; i <= 4; ++i) {
                        var property = type.GetProperty("IsVisible" + i);
                        Engine.Diagnostics.Release.Require(property != null);
                        property.SetValue(subject, false, null);
                    }

                    foreach (XElement availability in availabilityEntries) {
                        XAttribute timeSpanEntry = availability.Attribute("year");
                        XAttribute flagEntry = availability.Attribute("value");

                        if ((timeSpanEntry != null) && (flagEntry != null)) {
                            string timeSpan = timeSpanEntry.Value;
                            string flag = flagEntry.Value;

                            int timeSpanValue;
                            // Years outside 0 to 4, or non-numeric years, are ignored; e.g.
                            // year="2" value="True" sets IsVisible2, and a later entry for the
                            // same year overwrites it.
                            if (Int32.TryParse(timeSpan, out timeSpanValue) && (timeSpanValue >= 0) && (timeSpanValue <= 4)) {
                                var property = type.GetProperty("IsVisible" + timeSpanValue);
                                Engine.Diagnostics.Release.Require(property != null);
                                bool flagValue = flag == Boolean.TrueString;
                                property.SetValue(subject, flagValue, null);
                            }
                        }
                    }

                    // NOTE It makes no sense to create a subject that already exists.
                    if (!BusinessLogicLayer.Models.Subject.Repository.Any(s => s.IsDuplicateOf(subject))) {
                        // Saving is skipped when any repository subject reports IsDuplicateOf for
                        // this one.
                        subject.Save();
                    }
                }
            }
        }
    }

public sealed class SchoolTemplate
{
    private readonly System.Collections.Generic.List<string> tableSchemes;

    public SchoolTemplate([Jalbebex.Ttg.Engine.Diagnostics.NotNull] string blueprintPath)
    {
        Jalbebex.Ttg.Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(blueprintPath != null);
        // Starts with an empty list; blueprintPath must be non-null.
        this.tableSchemes = new System.Collections.Generic.List<string>();
    }
    public System.Collections.Generic.IEnumerable<string> TableSchemes
    {
        // Returns an array copy, so callers cannot change the internal list through this property.
        get { return this.tableSchemes.ToArray(); }
    }
}
}

namespace Jalbebex.Ttg.Framework
{
    using Jalbebex.Ttg.BusinessLogicLayer.Models;

    /// <summary>
    /// Provides objects with enum-like behaviour used 
    /// to select one of a group of wildcard items of certain type,
    /// e.g. to select "All students" in the students overview.
    /// </summary>
    /// <remarks>
    /// We cannot use the term "Wildcard" for this class since Enum is not
    /// able to hand over a parameter to its constructor; "TypeWildCard" would
    /// be confusing and "Filter" was already in use with another meaning.
    /// So we chose the broader term "Wildcard" to express the semantic that
    /// there is a set of items which all have the same type.  
    /// </remarks>
    public static class Wildcard
    {
        /// <summary>
        /// Each sentinel is created once, so every caller gets the same instance to compare
        /// against.
        /// </summary>
        static Wildcard()
        {
            AllSchoolClasses = new SchoolClass { Description = "Alle Klassen" };
            // This line must come after AllSchoolClasses because the student is built from that
            // class.
            AllStudents = new Student(AllSchoolClasses) { Description = "Alle Schüler" };
            AllPackets = "Alle Pakete";
            AllCategories = "Alle Kategorien";
            AllGroups = "Alle Gruppen";
            // Both wildcards are Subject objects and differ only in their German display titles.
            AllGrades = new Subject { Title = "Alle Fächer" };
            AllJudgements = new Subject { Title = "Alle Beurteilungen" };
        }

        public static SchoolClass AllSchoolClasses { get; private set; }

        public static Student AllStudents { get; private set; }

        public static string AllPackets { get; private set; }

        public static string AllCategories { get; private set; }

        public static string AllGroups { get; private set; }

        public static Subject AllGrades { get; private set; }

        public static Subject AllJudgements { get; private set; }
    }
}

/*
 * Holds the key names of application settings as string constants. Callers use a compiler-checked
 * identifier instead of a repeated literal. Each value is identical to its identifier. The keys
 * cover the school year and term, conference, issue and receipt dates, signatories, grade
 * conversion limits, and printing and text layout options.
 */
namespace Jalbebex.Ttg.BusinessLogicLayer
{
    public static class Settings
    {
        /// <summary>
        /// Changing a value changes the key used wherever the constant is read, while code that
        /// uses the identifier still compiles unchanged.
        /// </summary>
        public const string SchoolYear = "SchoolYear";
        public const string Term = "Term";
        public const string FirstConferenceDate = "FirstConferenceDate";
        public const string FirstIssueDate = "FirstIssueDate";
        public const string FirstReceiptDate = "FirstReceiptDate";
        public const string SecondConferenceDate = "SecondConferenceDate";
        public const string SecondIssueDate = "SecondIssueDate";
        public const string SecondReceiptDate = "SecondReceiptDate";
        public const string ReportIssueDate = "ReportIssueDate";
        public const string ReportIssuePlace = "ReportIssuePlace";
        public const string SchoolLead = "SchoolLead";
        public const string ClassLead = "ClassLead";
        public const string HalfGradeConversion = "HalfGradeConversion";
        public const string PrintAsText = "PrintAsText";
        public const string MemoTextAlignment = "MemoTextAlignment";
        public const string GradeBackground = "GradeBackground";
        public const string IntermediateSchoolLimit = "IntermediateSchoolLimit";
        public const string GrammarSchoolLimit = "GrammarSchoolLimit";
        public const string ShowEndOfText = "ShowEndOfText";
        public const string EndOfTextSymbol = "EndOfTextSymbol";
        public const string UseAlternativeGradesBlock = "UseAlternativeGradesBlock";
        public const string JudgementFontSize = "JudgementFontSize";
        public const string GradeFontSize = "GradeFontSize";
        public const string InvalidateEmptyJudgements = "InvalidateEmptyJudgements";
        public const string RemoveRedundantWhiteSpaces = "RemoveRedundantWhiteSpaces";
        public const string InvalidationText = "InvalidationText";
        public const string IsCenteringEnabled = "IsCenteringEnabled";
        public const string IsGradesBlockFontResizeEnabled = "IsGradesBlockFontResizeEnabled";
    }
}

/*
 * Accepts a subject title only if it is non-empty and every character is a Unicode letter, digit,
 * slash, hyphen, space or comma; null throws.
 */
using System.Linq;

namespace Jalbebex.Ttg.ViewModels
{
    public partial class SubjectAssignmentViewModel
    {
        public static bool ValidateSubjectTitle(string subjectTitle)
        {
            if (subjectTitle.Length > 0)
            {
                return subjectTitle.All(c => char.IsLetterOrDigit(c) || c == '/' || c == '-' || c == ' ' || c == ',');
            }
            else
            {
                return false;
            }
        }
    }
}

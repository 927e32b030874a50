using System.Globalization;

namespace Jalbebex.Ttg.Engine.UI
{
    public class GradeToColorConverter
    {
        /// <summary>
        /// Reads the numeric grade of a grade text; tendencies such as 1+ or 1- count as 1.
        /// </summary>
        /// <returns> Returns the grade, or <b>null</b> if the text holds none. </returns>
        public static decimal? GetGrade(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            var gradeText = text.Trim().TrimEnd('+', '-').Trim().Replace(',', '.');

            decimal grade;
            if (!decimal.TryParse(gradeText, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out grade))
            {
                return null;
            }

            return grade;
        }
    }
}

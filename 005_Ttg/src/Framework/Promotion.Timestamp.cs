using Jalbebex.Ttg.Engine.Core;

namespace Jalbebex.Ttg.Framework
{
  public static partial class Promotion
  {
    /// <summary>Gibt das aktuell korrekte Halbjahr anhand der abgespeicherten Daten zurück.</summary>
    /// <returns>Der aktuell korrekte Term.</returns>
    public static int GetCorrectTerm()
    {
      var now = MyDateTime.Today;
      // August to January is term 1 and February to July is term 2. For example, January gives 1
      // and March gives 2.
      if (now.Month >= 8 || now.Month <= 1)
      {
        return 1;
      }
      return 2;
    }

    /// <summary>Gibt das aktuell korrekte Schuljahr anhand der abgespeicherten Daten zurück.</summary>
    /// <returns>Das aktuell korrekte Schuljahr.</returns>
    public static string GetCorrectSchoolYear()
    {
      var now = MyDateTime.Today;
      var previousYear = string.Format("{0}/{1}", now.Year - 1, now.Year);
      var nextYear = string.Format("{0}/{1}", now.Year, now.Year + 1);

      // The school year changes in August. July 2024 gives "2023/2024" and August 2024 gives
      // "2024/2025", so January belongs to term 1 of the year begun the previous August.
      if (now.Month >= 8)
      {
        return nextYear;
      }
      return previousYear;
    }
  }
}

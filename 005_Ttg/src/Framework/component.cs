using System.Windows;
using System.Windows.Controls;

namespace Jalbebex.Ttg.Framework
{
  /// <summary>Stellt einen Validierungsvorgang für Dezimalzahlen bereit.</summary>
  public class DecimalValidationRule : ValidationRule
  {
    /// <summary>Validiert den angegebenen Wert unter Berücksichtigung der angegebenen Kultur.</summary>
    /// <param name="value">Der zu validierende Wert.</param>
    /// <param name="cultureInfo">Die zu berücksichtigende Kultur.</param>
    /// <returns>Gibt ein Validierungsergebnis vom Typ <see cref="ValidationResult"/> zurück.</returns>
    public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
    {
      decimal dec;
      // The as cast turns null and any non-string into null, which TryParse rejects. TryParse here
      // uses the thread's current culture, not cultureInfo, so the accepted decimal separator
      // follows the thread.
      return decimal.TryParse(value as string, out dec) ? new ValidationResult(true, null) : new ValidationResult(false, "Der eingegebene Wert muss eine Dezimalzahl sein.");
    }
  }

  /// <summary>Stellt einen Validierungsvorgang für ganze Zahlen bereit.</summary>
  public class IntegerValidationRule : ValidationRule
  {
    /// <summary>Validiert den angegebenen Wert unter Berücksichtigung der angegebenen Kultur.</summary>
    /// <param name="value">Der zu validierende Wert.</param>
    /// <param name="cultureInfo">Die zu berücksichtigende Kultur.</param>
    /// <returns>Gibt ein Validierungsergebnis vom Typ <see cref="ValidationResult"/> zurück.</returns>
    public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
    {
      int integer;
      // Values outside the Int32 range fail too, for example "3000000000". Parsing uses the
      // thread's culture, not cultureInfo.
      return int.TryParse(value as string, out integer) ? new ValidationResult(true, null) : new ValidationResult(false, "Der eingegebene Wert muss eine Ganzzahl sein.");
    }
  }
}

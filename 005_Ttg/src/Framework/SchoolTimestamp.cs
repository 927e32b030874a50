using System;
using System.Linq;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Framework
{
  /// <summary>Stellt eine Klasse zur Organisation von Schuljahren und Halbjahren bereit.</summary>
  public sealed class SchoolTimestamp : IEquatable<SchoolTimestamp>, IComparable, IComparable<SchoolTimestamp>
  {
    /// <summary>Initialisiert eine neue Instanz der <see cref="SchoolTimestamp"/>-Klasse.</summary>
    /// <param name="schoolYear">Das Schuljahr. Format muss YYYY/YYYY sein.</param>
    /// <param name="term">Das Halbjahr. 1 für das erste Halbjahr und 2 für das Zweite.</param>
    public SchoolTimestamp(string schoolYear, int term)
    {
      Release.Validate<ArgumentNullException>(schoolYear != null);
      Release.Validate<ArgumentOutOfRangeException>(term >= 1 && term <= 2);

      SchoolYear = schoolYear;
      Term = term;
      // Exactly one slash is required, so Split yields exactly two parts. "2020" and
      // "2020/2021/2022" throw ArgumentException.
      if (SchoolYear.Count(c => c == '/') != 1)
      {
        throw new ArgumentException();
      }
      var splitted = SchoolYear.Split('/');
      int year0;
      if (!int.TryParse(splitted[0], out year0))
      {
        throw new ArgumentException();
      }
      int year1;
      if (!int.TryParse(splitted[1], out year1))
      {
        throw new ArgumentException();
      }
      // Encodes year0 + year1 + (term - 1). "2020/2021" gives 4041 for term 1 and 4042 for term 2.
      // "2021/2022" term 1 gives 4043, so consecutive half-years differ by exactly 1. The int
      // constructor can only reproduce the string when year1 is year0 + 1.
      Timestamp = year0 + year1 + (Term - 1);
    }

    /// <summary>Initialisiert eine neue Instanz der <see cref="SchoolTimestamp"/>-Klasse.</summary>
    /// <param name="timestamp">Der Timestamp. Format ist Jahr0 + Jahr1 + HJahr, wobei HJahr 0 (1. Halbjahr) oder 1 (2. Halbjahr) ist.</param>
    public SchoolTimestamp(int timestamp)
    {
      // This is the inverse of the string constructor and assumes consecutive years. The timestamp
      // itself is not validated.
      Timestamp = timestamp;
      // For consecutive years the sum is odd in term 1 and even in term 2.
      Term = (Timestamp % 2) != 0 ? 1 : 2;
      // 4041 gives term 1 and 4041 / 2 = 2020, so year0 = 2020 and year1 = 2021. 4042 gives term 2
      // and 2021, so year0 = 2020 and year1 = 2021. Both give "2020/2021".
      var year0 = Timestamp / 2 - (Term - 1);
      var year1 = Timestamp / 2 + (2 - Term);
      SchoolYear = year0 + "/" + year1;
    }

    /// <summary>Gibt den Zeitstempel des Schuljahres zurück, dessen Halbjahr angegeben wurde.</summary>
    /// <returns>Der Zeitstempel.</returns>
    public int Timestamp { get; private set; }

    /// <summary>Gibt das Schuljahr zurück.</summary>
    /// <returns>Das Schuljahr.</returns>
    public string SchoolYear { get; private set; }

    /// <summary>Gibt das Halbjahr zurück.</summary>
    /// <returns>Das Halbjahr.</returns>
    public int Term { get; private set; }

    /// <summary>Gibt das aktuelle Schuljahr-Halbjahr Zeitstempel zurück.</summary>
    /// <returns>Das aktuelle Schuljahr-Halbjahr.</returns>
    public static SchoolTimestamp Current
    {
      get
      {
        var term = Promotion.GetCorrectTerm();

        return new SchoolTimestamp(Promotion.GetCorrectSchoolYear(), term);
      }
    }

    /// <summary>Ruft die Zeichenfolgendarstellung dieser Instanz ab.</summary>
    /// <returns>Die zeichenfolgenformatierte Darstellung dieser Instanz.</returns>
    public override string ToString()
    {
      return string.Format("{0} {1}. Halbjahr", SchoolYear, Term);
    }

    #region IComparable & IEquatable Members

    /// <summary>Gibt den Hashcode dieser Instanz zurück.</summary>
    /// <returns>Der Hashcode dieser Instanz.</returns>
    public override int GetHashCode()
    {
      // Equality and hashing use only Timestamp. Two instances built from different year strings
      // with the same sum are therefore equal and hash alike.
      return Timestamp;
    }

    /// <summary>Gibt einen Wert zurück, der angibt, ob das angegebene <see cref="SchoolTimestamp"/>-Objekt gleich ist wie diese Instanz.</summary>
    /// <param name="obj">Ein SchoolTimestamp-Objekt, dessen Timestamp mit dem Timestamp dieser Instanz verglichen werden soll.</param>
    /// <returns>true, wenn die Timestampes gleich sind, andernfalls false.</returns>
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }
      // Objects of another type become null through the as cast and compare unequal.
      return Equals(obj as SchoolTimestamp);
    }

    /// <summary>Gibt einen Wert zurück, der angibt, ob das angegebene <see cref="SchoolTimestamp"/>-Objekt gleich ist wie diese Instanz.</summary>
    /// <param name="other">Ein SchoolTimestamp-Objekt, dessen Timestamp mit dem Timestamp dieser Instanz verglichen werden soll.</param>
    /// <returns>true, wenn die Timestampes gleich sind, andernfalls false.</returns>
    public bool Equals(SchoolTimestamp other)
    {
      // The cast to object bypasses the overloaded ==. That operator calls Equals, so using it
      // here would recurse without end.
      if ((object)other == null)
      {
        return false;
      }

      return Timestamp.Equals(other.Timestamp);
    }

    /// <summary>Gibt die relative Reihenfolge dieses <see cref="SchoolTimestamp"/>-Objekts zu einem angegebenen <see cref="SchoolTimestamp"/>-Objekt zurück.</summary>
    /// <param name="obj">Ein SchoolTimestamp-Objekt, das mit dieser Instanz verglichen werden soll.</param>
    /// <returns>Eine 32-Bit-Ganzzahl mit Vorzeichen, die die Anordnung von this in Bezug auf das <paramref name="obj"/>-Objekt angibt.</returns>
    public int CompareTo(object obj)
    {
      if (obj == null)
      {
        // Null sorts before any instance.
        return 1;
      }
      var ttg = obj as SchoolTimestamp;
      if (ttg != null)
      {
        return CompareTo(ttg);
      }
      // Comparing with an object of another type throws instead of guessing an order.
      throw new ArgumentException();
    }

    /// <summary>Gibt die relative Reihenfolge dieses <see cref="SchoolTimestamp"/>-Objekts zu einem angegebenen <see cref="SchoolTimestamp"/>-Objekt zurück.</summary>
    /// <param name="other">Ein SchoolTimestamp-Objekt, das mit dieser Instanz verglichen werden soll.</param>
    /// <returns>Eine 32-Bit-Ganzzahl mit Vorzeichen, die die Anordnung von this in Bezug auf das <paramref name="other"/>-Objekt angibt.</returns>
    public int CompareTo(SchoolTimestamp other)
    {
      if ((object)other == null)
      {
        return 1;
      }

      return Timestamp.CompareTo(other.Timestamp);
    }
    #endregion

    #region Operator Overloads

    /// <summary>Führt eine implizite Typkonvertierung von <see cref="SchoolTimestamp"/> zu <see cref="int"/> durch.</summary>
    /// <param name="value">Die <see cref="SchoolTimestamp"/>-Instanz.</param>
    /// <returns>Der Timestamp welcher für den Vergleich von <see cref="int"/> genutzt wird.</returns>
    public static implicit operator int(SchoolTimestamp value)
    {
      // Null converts to 0, which is below any timestamp built from positive years.
      if ((object)value == null)
      {
        return 0;
      }
      return value.Timestamp;
    }

    /// <summary>Gibt einen Wert zurück, der angibt, ob ein <see cref="SchoolTimestamp"/>-Wert kleiner als ein anderer Wert ist.</summary>
    /// <param name="value1">Ein <see cref="SchoolTimestamp"/>.</param>
    /// <param name="value2">Ein <see cref="SchoolTimestamp"/>.</param>
    /// <returns>true, wenn value1 kleiner als value2 ist, andernfalls false.</returns>
    public static bool operator <(SchoolTimestamp value1, SchoolTimestamp value2)
    {
      // The ordering operators treat null as smaller than any instance, matching CompareTo. Two
      // nulls are equal, so < is false for them.
      if (ReferenceEquals(value1, value2))
      {
        return false;
      }
      if ((object)value1 == null)
      {
        return true;
      }
      if ((object)value2 == null)
      {
        return false;
      }
      return value1.Timestamp < value2.Timestamp;
    }

    /// <summary>Gibt einen Wert zurück, der angibt, ob ein <see cref="SchoolTimestamp"/>-Wert größer als ein anderer Wert ist.</summary>
    /// <param name="value1">Ein <see cref="SchoolTimestamp"/>.</param>
    /// <param name="value2">Ein <see cref="SchoolTimestamp"/>.</param>
    /// <returns>true, wenn value1 größer als value2 ist, andernfalls false.</returns>
    public static bool operator >(SchoolTimestamp value1, SchoolTimestamp value2)
    {
      if (ReferenceEquals(value1, value2))
      {
        return false;
      }
      if ((object)value1 == null)
      {
        return false;
      }
      if ((object)value2 == null)
      {
        return true;
      }
      return value1.Timestamp > value2.Timestamp;
    }

    /// <summary>Gibt einen Wert zurück, der angibt, ob ein <see cref="SchoolTimestamp"/>-Wert kleiner als oder gleich wie ein anderer Wert ist.</summary>
    /// <param name="value1">Ein <see cref="SchoolTimestamp"/>.</param>
    /// <param name="value2">Ein <see cref="SchoolTimestamp"/>.</param>
    /// <returns>true, wenn value1 kleiner als oder gleich wie value2 ist, andernfalls false.</returns>
    public static bool operator <=(SchoolTimestamp value1, SchoolTimestamp value2)
    {
      // Two nulls, or the same instance, count as equal, so <= is true.
      if (ReferenceEquals(value1, value2))
      {
        return true;
      }
      if ((object)value1 == null)
      {
        return true;
      }
      if ((object)value2 == null)
      {
        return false;
      }
      return value1.Timestamp <= value2.Timestamp;
    }

    /// <summary>Gibt einen Wert zurück, der angibt, ob ein <see cref="SchoolTimestamp"/>-Wert größer als oder gleich wie ein anderer Wert ist.</summary>
    /// <param name="value1">Ein <see cref="SchoolTimestamp"/>.</param>
    /// <param name="value2">Ein <see cref="SchoolTimestamp"/>.</param>
    /// <returns>true, wenn value1 größer als oder gleich wie value2 ist, andernfalls false.</returns>
    public static bool operator >=(SchoolTimestamp value1, SchoolTimestamp value2)
    {
      if (ReferenceEquals(value1, value2))
      {
        return true;
      }
      if ((object)value1 == null)
      {
        return false;
      }
      if ((object)value2 == null)
      {
        return true;
      }
      return value1.Timestamp >= value2.Timestamp;
    }

    /// <summary>Gibt einen Wert zurück, der angibt, ob ein <see cref="SchoolTimestamp"/>-Wert gleich wie ein anderer Wert ist.</summary>
    /// <param name="value1">Ein <see cref="SchoolTimestamp"/>.</param>
    /// <param name="value2">Ein <see cref="SchoolTimestamp"/>.</param>
    /// <returns>true, wenn value1 gleich wie value2 ist, andernfalls false.</returns>
    public static bool operator ==(SchoolTimestamp value1, SchoolTimestamp value2)
    {
      // Two nulls are equal; exactly one null is unequal. Otherwise only Timestamp is compared.
      if (ReferenceEquals(value1, value2))
      {
        return true;
      }
      if ((object)value1 == null || (object)value2 == null)
      {
        return false;
      }
      return value1.Equals(value2);
    }

    /// <summary>Gibt einen Wert zurück, der angibt, ob ein <see cref="SchoolTimestamp"/>-Wert ungleich wie ein anderer Wert ist.</summary>
    /// <param name="value1">Ein <see cref="SchoolTimestamp"/>.</param>
    /// <param name="value2">Ein <see cref="SchoolTimestamp"/>.</param>
    /// <returns>true, wenn value1 ungleich wie value2 ist, andernfalls false.</returns>
    public static bool operator !=(SchoolTimestamp value1, SchoolTimestamp value2)
    {
      if (ReferenceEquals(value1, value2))
      {
        return false;
      }
      if ((object)value1 == null || (object)value2 == null)
      {
        return true;
      }
      return !value1.Equals(value2);
    }

    /// <summary>Subtrahiert die Timestampes, um festzustellen, um wie viele Halbjahre/Zeitstempel die Objekte zeitlich zueinander verschoben sind.</summary>
    /// <param name="value1">Erstes Zeitstempelobjekt.</param>
    /// <param name="value2">Zweites Zeitstempelobjekt.</param>
    /// <returns>Die Anzahl der Halbjahre, um die die beiden im Zeitstrahl verschoben sind.</returns>
    public static int operator -(SchoolTimestamp value1, SchoolTimestamp value2)
    {
      // The difference counts half-years. For example, "2021/2022" term 1 minus "2020/2021" term 1
      // is 4043 - 4041 = 2, one school year.
      if ((object)value1 == null || (object)value2 == null)
      {
        throw new ArgumentException();
      }
      return value1.Timestamp - value2.Timestamp;
    }

    /// <summary>Addiert die Timestampes, um die Summe festzustellen, also einfach angefangen mal Jahr0+Jahr1+Halbjahr.</summary>
    /// <param name="value1">Erstes Zeitstempelobjekt.</param>
    /// <param name="value2">Zweites Zeitstempelobjekt.</param>
    /// <returns>Die Summe der beiden im Zeitstrahl.</returns>
    public static int operator +(SchoolTimestamp value1, SchoolTimestamp value2)
    {
      // Adds the raw timestamps. The result is a plain int, not a valid SchoolTimestamp.
      if ((object)value1 == null || (object)value2 == null)
      {
        throw new ArgumentException();
      }
      return value1.Timestamp + value2.Timestamp;
    }
    #endregion
  }
}

/*
 * Sorts Type objects by a fixed rank: SchoolClass 1, Student 2, Subject 3, Rating 4, TextModule 5,
 * Appointment 6, Setting 7. Any other type gets 0 and sorts first. Compare uses int.CompareTo on
 * the two ranks, so Student against Rating gives a negative result.
 */
using System;
using System.Collections.Generic;
using Jalbebex.Ttg.BusinessLogicLayer.Models;

namespace Jalbebex.Ttg.Data
{
  /// <summary>
  /// Objekttypen vergleichen.
  /// </summary>
  public class BusinessObjectTypeComparer : IComparer<Type>
  {
    public int Compare(Type x, Type y)
    {
      int valueX = GetValue(x);
      int valueY = GetValue(y);

      return valueX.CompareTo(valueY);
    }

    static int GetValue(Type type)
    {
      // Matching uses exact type equality, so a derived type ranks 0.
      if (type == typeof(SchoolClass))
      {
        return 1;
      }

      if (type == typeof(Student))
      {
        return 2;
      }

      if (type == typeof(Subject))
      {
        return 3;
      }

      if (type == typeof(Rating))
      {
        return 4;
      }

      if (type == typeof(TextModule))
      {
        return 5;
      }

      if (type == typeof(Appointment))
      {
        return 6;
      }

      if (type == typeof(Setting))
      {
        return 7;
      }

      return 0;
    }
  }
}

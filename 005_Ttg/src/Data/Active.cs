/*
 * Keeps one application-wide current school class, student, packet, category, group and sheet, and
 * persists them between sessions under AppConfig keys that start with "Active.". Load reads the
 * stored ids and strings, looks the ids up in the SchoolClass and Student repositories, and passes
 * every value through the same setters other callers use, so the same acceptance rules apply at
 * startup. Save writes each current value, or removes its key when the value is null. The setters
 * subscribe to PropertyChanged on the chosen class and student, so a current object that becomes
 * deleted is cleared from this state without any call from outside.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;

namespace Jalbebex.Ttg.Data
{
  /// <summary>
  /// Hält sämtliche Verweise auf das aktuell aktive Objekt der betreffenden Kategorie.
  /// </summary>
  public static class Active
  {
    public static SchoolClass SchoolClass { get; private set; }

    public static Student Student { get; private set; }

    public static string Packet { get; private set; }

    public static string Category { get; private set; }

    public static string Group { get; private set; }

    public static string Sheet { get; private set; }

    /// <summary>
    /// Setzt die zuletzt aktiven Klassen und Schüler anhand der gespeicherten Referenzen in der App-Config.
    /// </summary>
    public static void Load()
    {
      // The ids are read as nullable Guids; a missing or unknown id leads to no repository match
      // below.
      Guid? schoolClassId = (Guid?)AppConfig.GetValue("Active.SchoolClass");
      Guid? studentId = (Guid?)AppConfig.GetValue("Active.Student");
      string packet = (string)AppConfig.GetValue("Active.Packet");
      string category = (string)AppConfig.GetValue("Active.Category");
      string group = (string)AppConfig.GetValue("Active.Group");
      string sheet = (string)AppConfig.GetValue("Active.Sheet");

      // Comparing a Guid with a null Guid? is always false, so a missing id yields null here
      // rather than matching anything.
      SchoolClass schoolClass = SchoolClass.Repository.FirstOrDefault(c => c.Id == schoolClassId);
      Student student = Student.Repository.FirstOrDefault(s => s.Id == studentId);

      // The setters ignore null, so Load never clears a value that is already set; it only
      // overwrites values it can resolve.
      SetSchoolClass(schoolClass);
      SetStudent(student);
      SetPacket(packet);
      SetCategory(category);
      SetGroup(group);
      SetSheet(sheet);
    }

    /// <summary>
    /// Speichert die aktiven Klassen und Schüler in der App-Config.
    /// </summary>
    public static void Save()
    {
      // Each value is either written or its key is removed, so after a deletion cleared the class
      // or student, no stale id remains for the next Load to resolve.
      if (SchoolClass != null)
      {
        AppConfig.SetValue("Active.SchoolClass", SchoolClass.Id);
      }
      else
      {
        AppConfig.RemoveKey("Active.SchoolClass");
      }

      if (Student != null)
      {
        AppConfig.SetValue("Active.Student", Student.Id);
      }
      else
      {
        AppConfig.RemoveKey("Active.Student");
      }

      if (Packet != null)
      {
        AppConfig.SetValue("Active.Packet", Packet);
      }
      else
      {
        AppConfig.RemoveKey("Active.Packet");
      }

      if (Category != null)
      {
        AppConfig.SetValue("Active.Category", Category);
      }
      else
      {
        AppConfig.RemoveKey("Active.Category");
      }

      if (Group != null)
      {
        AppConfig.SetValue("Active.Group", Group);
      }
      else
      {
        AppConfig.RemoveKey("Active.Group");
      }

      if (Sheet != null)
      {
        AppConfig.SetValue("Active.Sheet", Sheet);
      }
      else
      {
        AppConfig.RemoveKey("Active.Sheet");
      }
    }

    /// <summary>
    /// Für das Dokument gültige Klasse setzen.
    /// </summary>
    /// <param name="schoolClass">Die zu setzende Klasse.</param>
    public static void SetSchoolClass(SchoolClass schoolClass)
    {
      // Accepts only a non-null class whose Error is null or empty; otherwise the call does
      // nothing. As a result, only the deletion handler can set SchoolClass back to null.
      if (schoolClass != null && string.IsNullOrEmpty(schoolClass.Error))
      {
        if (SchoolClass != null)
        {
          // Unsubscribing from the previous class first keeps at most one class wired to the
          // handler; otherwise deleting a former class later would null out the current one.
          SchoolClass.PropertyChanged -= BusinessObjectPropertyChanged;
        }

        SchoolClass = schoolClass;
        SchoolClass.PropertyChanged += BusinessObjectPropertyChanged;
      }
    }

    /// <summary>
    /// Für das Dokument gültigen Schüler setzen.
    /// </summary>
    /// <param name="student">Der zu setzende Schüler.</param>
    public static void SetStudent(Student student)
    {
      // Same acceptance rule and subscription swap as SetSchoolClass, applied to the current
      // student.
      if (student != null && string.IsNullOrEmpty(student.Error))
      {
        if (Student != null)
        {
          Student.PropertyChanged -= BusinessObjectPropertyChanged;
        }

        Student = student;
        Student.PropertyChanged += BusinessObjectPropertyChanged;
      }
    }

    /// <summary>
    /// Null is ignored and keeps the old value, while an empty string is stored; the three setters
    /// below follow the same rule.
    /// </summary>
    public static void SetPacket(string packet)
    {
      if (packet != null)
      {
        Packet = packet;
      }
    }

    public static void SetCategory(string category)
    {
      if (category != null)
      {
        Category = category;
      }
    }

    public static void SetGroup(string group)
    {
      if (group != null)
      {
        Group = @group;
      }
    }

    public static void SetSheet(string sheet)
    {
      if (sheet != null)
      {
        Sheet = sheet;
      }
    }


    static void BusinessObjectPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      {
        // Reacts only to IsDeleted notifications from BusinessObject senders; every other property
        // change is ignored.
        if (sender is BusinessObject && args != null && args.PropertyName == nameof(BusinessObject.IsDeleted))
        {
          BusinessObject businessObject = (BusinessObject)sender;
          // A change back to not deleted does nothing, because the object is still current and
          // subscribed.
          if (businessObject.IsDeleted)
          {
            // The handler detaches before clearing, so a deleted object never triggers it again.
            businessObject.PropertyChanged -= BusinessObjectPropertyChanged;
            // Since only the current class and student are subscribed, checking the sender's type
            // is enough to know which property to clear.
            if (sender is SchoolClass)
            {
              SchoolClass = null;
            }

            if (sender is Student)
            {
              Student = null;
            }
          }
        }
      }
    }
  }
}

/*
 * Supplies a collection of student data models with German display names for the list and for
 * property names. The alias lookup first tries fixed names for the absence fields. It then
 * resolves names starting with Gx or Jx to a subject title through the subject repository. After
 * that it tries a fixed table, then an Alias attribute on the matching Student property, and
 * finally the base class. GetTranslatedFieldName exposes this lookup publicly.
 */
using System.Linq;
using System.Reflection;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;

namespace Jalbebex.Ttg.BusinessLogicLayer {
  public class StudentDataCollection : DynamicModelCollection<StudentData> {
    public StudentDataCollection(System.Collections.Generic.IEnumerable<StudentData> students = null)
      : base(students) {}

    public StudentDataCollection(params StudentData[] students)
      : base(students) {}

    /// <summary>
    /// Returns the override's alias, and falls back to the base lookup only when that yields null.
    /// </summary>
    public string GetTranslatedFieldName(string propertyName) {
      return GetPropertyNameAlias(propertyName) ?? base.GetPropertyNameAlias(propertyName);
    }

    protected override string ListName {
      get { return "Schüler"; }
    }

    protected override string GetPropertyNameAlias(string propertyName) {
      if (propertyName == "Absence")
        return "Versäumniszeit";
      if (propertyName == "AbsenceWithoutExcuse")
        return "Unentschuldigt";
      if (propertyName == "Delay")
        return "Verspätung";
      // First throws InvalidOperationException when no subject has the stripped name, so every Gx
      // or Jx name must match a subject in the repository.
      if (propertyName.StartsWith("Gx") || propertyName.StartsWith("Jx")) {
        // IndexOf greater than 0 means the literal text x[A-E] appears after the first character.
        // It is matched as plain text, not as a pattern, and is removed before the subject lookup;
        // for example GxMathx[A-E] becomes GxMath and the alias gains " A-E".
        var iscore = propertyName.IndexOf("x[A-E]") > 0;
        if (iscore)
          propertyName = propertyName.Replace("x[A-E]", string.Empty);
        // The Gx or Jx prefix itself contains an x, so the split always gives at least two parts.
        // For example GxMathx{1} splits into G, Math and {1}; the braced last part becomes the
        // annex, the name shrinks to GxMath and the alias ends with a space and 1.
        var ja = propertyName.Split('x');
        if (ja.Length >= 2) {
          var annex = ja[ja.Length - 1];
          if (annex.StartsWith("{") && annex.EndsWith("}")) {
            // Cuts off the annex plus the x in front of it, so the remaining name can be matched
            // against Subject.Name.
            propertyName = propertyName.Substring(0, propertyName.Length - annex.Length - 1);
            annex = annex.Substring(1, annex.Length - 2);

            return Subject.Repository.First(s => s.Name == propertyName).Title + (iscore ? " A-E" : string.Empty) + " " + annex;
          }
        }

        return Subject.Repository.First(s => s.Name == propertyName).Title + (iscore ? " A-E" : string.Empty);
      }

      switch (propertyName) {
        case "VisitedYears":
          return "Schulbesuchsjahre";
        case "StudentName":
          return "Schülername";
        case "ReportIssueDate":
          return "Ausgabedatum";
        case "ReportIssuePlace":
          return "Ausgabeort";
        case "ClassYear":
          return "Jahrgang";
        case "ClassTeacher":
          return "Klassenlehrer";
        case "SchoolNames":
          return "Liste der Schulen";
        case "FirstConferenceDate":
          return "Konferenzdatum 1. HJ";
        case "FirstIssueDate":
          return "Ausstellungsdatum 1. HJ";
        case "FirstReceiptDate":
          return "Empfangsbestätigung 1. HJ";
        case "SecondConferenceDate":
          return "Konferenzdatum 2. HJ";
        case "SecondIssueDate":
          return "Ausstellungsdatum 2. HJ";
        case "SecondReceiptDate":
          return "Empfangsbestätigung 2. HJ";
        case "TitleBlock":
          return "Anredeblock";
        case "AddressBlock":
          return "Adressblock";
        case "SchoolLead":
          return "Schulleitung";
        case "ClassLead":
          return "Klassenleitung";
        case "Average31":
          return "Durchschnitt 3.1";
        case "Average32":
          return "Durchschnitt 3.2";
        case "Average41":
          return "Durchschnitt 4.1";
        case "Average42":
          return "Durchschnitt 4.2";
        case "WeightedAverage31":
          return "Durchschnitt Gewichtet 3.1";
        case "WeightedAverage32":
          return "Durchschnitt Gewichtet 3.2";
        case "WeightedAverage41":
          return "Durchschnitt Gewichtet 4.1";
        case "WeightedAverage42":
          return "Durchschnitt Gewichtet 4.2";
      }

      // Reflection on Student, not StudentData, supplies aliases for plain student fields;
      // GetProperty returns null for unknown names, which leads on to the base lookup.
      var property = typeof(Student).GetProperty(propertyName);
      if (property != null) {
        var alias = (AliasAttribute)property.GetCustomAttributes(typeof(AliasAttribute), true).FirstOrDefault();
        if (alias != null)
          return alias.Text;
      }

      return base.GetPropertyNameAlias(propertyName);
    }
  }
}

/*
 * Immutable summary of a student transfer, holding four counts fixed in the constructor: students
 * added, updated, ignored and invalid. The setters are private, so the counts never change after
 * construction.
 */
namespace Jalbebex.Ttg.Data
{
   public sealed class TransferResult
   {
      #region Constructors

      public TransferResult(int addedStudents, int updatedStudents, int ignoredStudents, int invalidStudents)
      {
         AddedStudents = addedStudents;
         UpdatedStudents = updatedStudents;
         IgnoredStudents = ignoredStudents;
         InvalidStudents = invalidStudents;
      }

      #endregion


      #region Properties

      public int AddedStudents { get; private set; }

      public int UpdatedStudents { get; private set; }

      public int IgnoredStudents { get; private set; }

      public int InvalidStudents { get; private set; }

      #endregion
   }
}

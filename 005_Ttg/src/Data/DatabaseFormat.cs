/*
 * Abstract base for a database file format: a subclass reads the file at a path into a DataTable
 * through Load, while the base holds the format's display title, file filter and a settable header
 * flag.
 */
using System;
using System.Data;
using System.Text;
using Jalbebex.Ttg.Engine.Diagnostics;


namespace Jalbebex.Ttg.Data
{
   public abstract class DatabaseFormat
   {
      public abstract bool Load(string path, out DataTable table);

      #region Constructors

      /// <summary>
      /// Runs once before the type is first used, registering the code-page encodings that legacy
      /// database files need for decoding.
      /// </summary>
      static DatabaseFormat()
      {
         // dBASE-Dateien sind in Codepage 858 geschrieben.
         Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
      }

      protected DatabaseFormat(string title, string filter)
      {
         Release.Validate<ArgumentNullException>(title != null);
         Release.Validate<ArgumentNullException>(filter != null);

         Title = title;
         Filter = filter;
      }

      #endregion

      #region Properties

      public string Title { get; private set; }

      public string Filter { get; private set; }
      public bool HasHeaders { get; set; }

      #endregion
   }
}

/*
 * Holds one student's check marks for a checked-report template. The constructor splits the
 * template entries into hidden sentences (subject texts, subject titles and plain text) and
 * visible sentences; of these, only Sentence entries carry check marks. Load and Save keep the
 * check-mark state in a per-student, per-template file under Folder.DynamicCheckedReports, stored
 * as XML that is first compressed and then AES-encrypted. When no password is given, the editor's
 * default password is used. CreateReport loads the template's report layout and writes a symbol
 * into the check-mark cells of every checked sentence.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.Network;
using Jalbebex.Ttg.Engine.Security;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.IO;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Data
{
  /// <summary>
  /// Dynamischer Satzbau-Baustein für den Lernsatzbericht.
  /// </summary>
  public sealed class CheckedReport : IPersistent
  {
    /// <summary>
    /// Backing lists for the read-only Sentences and HiddenSentences; they are filled once, during
    /// construction.
    /// </summary>
    readonly ObservableCollection<CheckedReportSentence> sentences;
    readonly ObservableCollection<CheckedReportSentence> hiddenSentences;

    /// <summary>
    /// Erzeuge ein neues Dataset für einen gegebenen Schüler aus einer gegebenen CheckedReportTemplate.
    /// </summary>
    /// <param name="student">Schüler für den die Tabelle geladen werden soll.</param>
    /// <param name="template">Template für diese Tabelle.</param>
    public CheckedReport(Student student, CheckedReportTemplate template)
    {
      Student = student;
      Template = template;
      sentences = new ObservableCollection<CheckedReportSentence>();
      hiddenSentences = new ObservableCollection<CheckedReportSentence>();
      LoadSentences();
      // The read-only wrappers view these same collections rather than copies.
      Sentences = new ReadOnlyObservableCollection<CheckedReportSentence>(sentences);
      HiddenSentences = new ReadOnlyObservableCollection<CheckedReportSentence>(hiddenSentences);
    }

    /// <summary>
    /// Referenz auf die Vorlage, enthält alles was wir wissen müssen.
    /// </summary>
    [IgnoreDataMember]
    public CheckedReportTemplate Template { get; }

    /// <summary>
    /// Schüler soweit bekannt, kann auch auf null stehen.
    /// </summary>
    [IgnoreDataMember]
    public Student Student { get; }

    /// <summary>
    /// Titel.
    /// </summary>
    public string Title => Template.Title;

    /// <summary>
    /// Student Id.
    /// (Optional, don't rely on it, use Student instead)
    /// </summary>
    public Guid StudentId => Student.Id;

    /// <summary>
    /// Template Id.
    /// (Optional, don't rely on it, use Template instead)
    /// </summary>
    public Guid TemplateId => Template.Id;

    /// <summary>
    /// Alle Einträge in der Tabelle.
    /// </summary>
    public ReadOnlyObservableCollection<CheckedReportSentence> Sentences { get; }

    /// <summary>
    /// Alle Sätze die aus Gründen ausgefiltert wurden.
    /// </summary>
    public ReadOnlyObservableCollection<CheckedReportSentence> HiddenSentences { get; private set; }

    /// <summary>
    /// If any sentence has changed.
    /// </summary>
    [IgnoreDataMember]
    public bool HasChanged => Sentences.Any(s => s.HasChanged);

    /// <summary>
    /// Built from Student.Id, so Load and Save need a non-null Student. The "N" format gives 32 hex
    /// digits without hyphens for each id.
    /// </summary>
    string FileName => $@"{Student.Id:N}.{Template.Id:N}.ttgrep";

    /// <summary>
    /// Entschlüsselt, entpackt und liest die gespeicherten Häkchen als XML.
    /// </summary>
    /// <param name="password">If omitted, we will use a default password.</param>
    public static bool? LoadFromEncryptedFile(byte[] encryptedData, out XDocument xml, SecureString password = null)
    {
      // Holds a password only when none was passed in, so only a password created here is disposed
      // below; a password supplied by the caller stays the caller's to dispose.
      SecureString autoDisposePassword = null;
      if (password == null)
      {
        autoDisposePassword = EditorViewModel.GetDefaultPassword();
      }

      byte[] decrypted;
      try
      {
        // A decryption failure, reported as CryptographicException or IndexOutOfRangeException, is
        // logged and returns false with xml set to null.
        decrypted = Cipher.DecryptData<AesManaged>(encryptedData, password ?? autoDisposePassword);
      }
      catch (CryptographicException exception)
      {
        Event.LogException(exception, true);
        xml = null;
        return false;
      }
      catch (IndexOutOfRangeException exception)
      {
        Event.LogException(exception, true);
        xml = null;
        return false;
      }

      byte[] decompressed;
      try
      {
        // If decompression throws InvalidDataException, the decrypted bytes are used as they are,
        // so uncompressed content can still be read.
        decompressed = Transmitter.DecompressByteArray(decrypted);
      }
      catch (InvalidDataException exception)
      {
        Event.LogException(exception, true);
        decompressed = decrypted;
      }

      autoDisposePassword?.Dispose();

      // Decoded as UTF-8, matching the encoding used in SaveToEncryptedFile.
      string text = Encoding.UTF8.GetString(decompressed);

      try
      {
        // Malformed XML is logged and returns false; true is returned only after a successful
        // parse.
        xml = XDocument.Parse(text);
        return true;
      }
      catch (XmlException exception)
      {
        Event.LogException(exception, true);
        xml = null;
        return false;
      }
    }

    /// <summary>
    /// Applies the reverse of LoadFromEncryptedFile: UTF-8 bytes, then compression, then
    /// encryption, then File.WriteAllBytes, which replaces any existing file. The result is always
    /// true; exceptions from encryption or writing propagate to the caller.
    /// </summary>
    public static bool SaveToEncryptedFile(string path, XDocument xml, SecureString password = null)
    {
      string text = xml.ToString();
      SecureString autoDisposePassword = null;
      if (password == null)
      {
        autoDisposePassword = EditorViewModel.GetDefaultPassword();
      }

      byte[] encrypted = Cipher.EncryptData<AesManaged>(Transmitter.CompressByteArray(Encoding.UTF8.GetBytes(text)), password ?? autoDisposePassword);
      autoDisposePassword?.Dispose();

      File.WriteAllBytes(path, encrypted);
      return true;
    }

    /// <summary>
    /// Load.
    /// </summary>
    public bool Load()
    {
      // Returns true even when the file is missing or cannot be read; in those cases every check
      // mark keeps its constructed false value.
      string path = Path.Combine(Folder.DynamicCheckedReports, FileName);
      if (DiskProxy.FileExists(path))
      {
        bool? decrypted = LoadFromEncryptedFile(File.ReadAllBytes(path), out XDocument xml);
        // Only an explicit true applies the XML.
        if (decrypted == true)
        {
          LoadFromXml(xml);
        }
      }

      return true;
    }

    /// <summary>
    /// Save.
    /// </summary>
    public bool Save()
    {
      string path = Path.Combine(Folder.DynamicCheckedReports, FileName);
      XDocument xml = SaveToXml();
      bool result = SaveToEncryptedFile(path, xml);
      if (result)
      {
        // save was successfull - remove the changed-indicator
        foreach (CheckedReportSentence sentence in Sentences)
        {
          sentence.HasChanged = false;
        }
      }

      return result;
    }

    void LoadSentences()
    {
      // Loads the template on demand, because Entries is read right after.
      if (!Template.IsLoaded)
      {
        Template.Load();
      }

      // pageIndex starts at 1, so the first page break is numbered page 2.
      CheckedReportEntry previousEntry = null;
      int pageIndex = 1;
      foreach (CheckedReportEntry entry in Template.Entries)
      {
        if (previousEntry != null)
        {
          // When the last kept entry and the current one are both Space or PageBreak, the current
          // one is skipped but still becomes previousEntry. For example, Space, PageBreak, Space
          // keeps only the first Space. The following sentence can still be marked as a page
          // start, because EndsWithPageBreak scans the full template list.
          if (previousEntry.Type == CheckedReportEntryType.Space || previousEntry.Type == CheckedReportEntryType.PageBreak)
          {
            if (entry.Type == CheckedReportEntryType.Space || entry.Type == CheckedReportEntryType.PageBreak)
            {
              // reduce multiple adjacent linebreaks to one
              previousEntry = entry;
              continue;
            }
          }
        }

        if (entry.Type == CheckedReportEntryType.SubjectText || entry.Type == CheckedReportEntryType.SubjectTitle || entry.Type == CheckedReportEntryType.Text)
        {
          // Hidden sentences get no student, so their Text is the raw entry text and is never
          // evaluated.
          CheckedReportSentence hiddenSentence = new CheckedReportSentence(null, entry);
          hiddenSentences.Add(hiddenSentence);
          // notice that we do NOT set previousEntry, because hidden sentences are fully transparent
          // for the purpose of eliminating duplicate line breaks.
        }
        else
        {
          // IsOddIndex is true for a Sentence entry when the visible list so far has an even
          // count. The count includes non-sentence entries, so a Sentence added first (count 0) is
          // marked true.
          CheckedReportSentence sentence = new CheckedReportSentence(Student, entry)
          {
            IsOddIndex = entry.Type == CheckedReportEntryType.Sentence && sentences.Count % 2 == 0,
            IsPageBreak = EndsWithPageBreak(entry)
          };
          if (sentence.IsPageBreak)
          {
            // Pre-increment: the first break gets 2, the next gets 3.
            sentence.PageIndex = ++pageIndex;
          }

          // A freshly built sentence starts as unchanged.
          sentence.HasChanged = false;
          sentences.Add(sentence);
          previousEntry = entry;
        }
      }
    }

    /// <summary>
    /// Scans the template entries backwards, starting just before this entry and skipping Spaces,
    /// and reports whether the nearest other entry is a PageBreak. PageBreak, Space, Sentence gives
    /// true; PageBreak, Text, Sentence gives false, because hidden entries count here. The result
    /// is false at the start of the list, and also for an entry not in the list (IndexOf gives -1,
    /// so the loop never runs).
    /// </summary>
    bool EndsWithPageBreak(CheckedReportEntry entry)
    {
      // search backwards until you find a space or a pagebreak
      for (int index = Template.Entries.IndexOf(entry) - 1; index >= 0; index--)
      {
        CheckedReportEntryType type = Template.Entries[index].Type;
        if (type == CheckedReportEntryType.Space)
        {
          continue;
        }

        return type == CheckedReportEntryType.PageBreak;
      }

      return false;
    }

    void LoadFromXml(XDocument xml)
    {
      if (xml.Root != null)
      {
        foreach (XElement sentenceElement in xml.Root.Elements(@"CheckedReportSentence"))
        {
          // Elements without an id, or whose id matches no visible sentence, are skipped.
          string sentenceId = sentenceElement.Attribute(@"id")?.Value;
          if (!string.IsNullOrWhiteSpace(sentenceId))
          {
            CheckedReportSentence sentence = sentences.FirstOrDefault(s => s.Id == sentenceId);
            if (sentence != null)
            {
              // Check marks are matched by position: extra stored elements are ignored, and
              // missing ones are handled below.
              List<XElement> checkMarkElements = sentenceElement.Elements(@"CheckMark").ToList();
              for (int index = 0; index < sentence.CheckMarks.Count; index++)
              {
                if (index >= checkMarkElements.Count)
                {
                  // in case the document has too few checkmarks, set the rest to "false":
                  sentence.CheckMarks[index].Value = false;
                }
                else
                {
                  string checkMarkText = checkMarkElements[index].Value.Trim();
                  // Only the exact text "True" (bool.TrueString, the form SaveToXml writes) counts
                  // as checked; "true" reads as false. Setting a mark true clears the sentence's
                  // other marks, so if two stored marks are True, the later one wins.
                  sentence.CheckMarks[index].Value = checkMarkText == bool.TrueString;
                }
              }

              // Reset after loading, because each assignment above sets HasChanged through the
              // check-mark change handlers.
              sentence.HasChanged = false;
            }
          }
        }
      }
    }

    XDocument SaveToXml()
    {
      // Produces a root CheckedReportSentences element. It contains one CheckedReportSentence per
      // sentence that has check marks, with its id attribute and one CheckMark child holding
      // "True" or "False" for each mark, in order.
      XDocument xml = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
      XElement sentencesElement = new XElement(@"CheckedReportSentences");

      foreach (CheckedReportSentence sentence in sentences)
      {
        if (sentence.CheckMarks.Count > 0)
        {
          XElement sentenceElement = new XElement(@"CheckedReportSentence");
          sentenceElement.SetAttributeValue(@"id", sentence.Id);
          foreach (BoolValue value in sentence.CheckMarks)
          {
            XElement checkMarkElement = new XElement(@"CheckMark")
            {
              Value = value.Value.ToString()
            };
            sentenceElement.Add(checkMarkElement);
          }

          sentencesElement.Add(sentenceElement);
        }
      }

      xml.Add(sentencesElement);

      return xml;
    }

    /// <summary>
    /// Erzeuge einen Report.
    /// </summary>
    /// <returns>XtraReport</returns>
    public XtraReport CreateReport()
    {
      XtraReport report = new XtraReport();
      report.LoadLayout(Template.Path);

      // Without a Detail band, no report is returned.
      Band band = report.Bands[BandKind.Detail];
      if (band == null)
      {
        return null;
      }

      Parameter symbolParam = report.Parameters.Cast<Parameter>().FirstOrDefault(p => p.Name == "CheckMarkSymbol");

      foreach (CheckedReportEntry entry in Template.Entries)
      {
        if (entry.Type == CheckedReportEntryType.Sentence)
        {
          // Tables, rows and cells are located by names built from the entry type name and the
          // "N"-formatted id, such as Sentence_Table_<id>, Sentence_Row_<id> and
          // Sentence_CheckMarkCell1_<id>.
          string id = entry.Id.ToString("N");
          string entryType = Enum.GetName(typeof(CheckedReportEntryType), entry.Type);
          string tableName = $@"{entryType}_Table_{id}";
          XRTable table = (XRTable)band.Controls.Cast<XRControl>().FirstOrDefault(c => c.Name == tableName);
          if (table != null)
          {
            string rowName = $"{entryType}_Row_{id}";
            XRTableRow row = table.Rows.Cast<XRTableRow>().FirstOrDefault(r => r.Name == rowName);
            if (row != null)
            {
              // Cells 1 to 10 map to check marks 0 to 9; cells beyond the sentence's mark count,
              // and missing cells, are left as laid out.
              for (int j = 1; j <= 10; j++)
              {
                XRTableCell cell = row.Cells.Cast<XRTableCell>().FirstOrDefault(c => c.Name == $"{entryType}_CheckMarkCell{j}_{id}");
                if (cell != null)
                {
                  CheckedReportSentence checkedReportSentence = Sentences.FirstOrDefault(s => s.Id == entry.Id.ToString("N"));
                  if (checkedReportSentence != null && j-1 < checkedReportSentence.CheckMarks.Count)
                  {
                    // A checked mark gets the CheckMarkSymbol parameter's value, or "r" if that
                    // parameter or its value is missing; an unchecked mark gets an empty text.
                    cell.Text = checkedReportSentence.CheckMarks[j-1].Value ? symbolParam?.Value?.ToString() ?? "r" : string.Empty;
                  }
                }
              }
            }
          }
        }
      }

      return report;
    }
  }
}

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Data
{
  /// <summary>
  /// Einzelner Satz (Entry) eines "CheckedReport".
  /// </summary>
  public sealed class CheckedReportSentence : INotifyPropertyChanged
  {
    readonly Student student;
    readonly CheckedReportEntry entry;
    readonly ObservableCollection<BoolValue> checkMarks;

    /// <summary>
    /// Only entries of type Sentence get checkmark values. Other types keep an empty CheckMarks
    /// collection, but CheckMarkTexts is always copied from the entry.
    /// </summary>
    public CheckedReportSentence(Student student, CheckedReportEntry entry)
    {
      this.student = student;
      this.entry = entry;
      checkMarks = new ObservableCollection<BoolValue>();
      if (Type == CheckedReportEntryType.Sentence)
      {
        for (int index = 0; index < entry.CheckMarkCount; index++)
        {
          BoolValue value = new BoolValue(false);
          // Setting a mark to true clears every other mark, so at most one mark of a sentence is
          // true at a time. Clearing another mark may re-enter this handler with a false value,
          // which only sets HasChanged again.
          value.PropertyChanged += (s, a) =>
          {
            // If the new value is TRUE, we want to unset all others:
            BoolValue boolValue = s as BoolValue;
            if (boolValue != null && boolValue.Value)
            {
              foreach (BoolValue other in CheckMarks)
              {
                if (!ReferenceEquals(other, boolValue))
                {
                  other.Value = false;
                }
              }
            }

            // Any change, including a reset to false, flags the sentence as changed.
            HasChanged = true;
            RaisePropertyChanged(nameof(IsAllEmpty));
          };
          checkMarks.Add(value);
        }
      }

      CheckMarks = new ReadOnlyObservableCollection<BoolValue>(checkMarks);
      // ToArray takes a snapshot, so later changes to the entry's text list are not seen here.
      CheckMarkTexts = Array.AsReadOnly(entry.CheckMarkTexts.ToArray());
    }

    /// <summary>
    /// Id.
    /// </summary>
    public string Id => entry.Id.ToString("N");

    /// <summary>
    /// Id.
    /// </summary>
    public Guid EntryId => entry.Id;

    /// <summary>
    /// Art des Satzes (sentence, title, rating, etc.)
    /// </summary>
    public CheckedReportEntryType Type => entry.Type;

    /// <summary>
    /// Der Text dieses Satzes.
    /// </summary>
    public string Text
    {
      get
      {
        // Page breaks show the raw entry text plus the page number, without student evaluation.
        // With PageIndex 3 the suffix is " (Beginn Seite 3)".
        if (IsPageBreak)
        {
          return $"{entry.Text} (Beginn Seite {PageIndex})";
        }

        if (student != null)
        {
          return entry.Text.Evaluate(student);
        }

        return entry.Text;
      }
    }

    /// <summary>
    /// Contents of all checkmarks.
    /// </summary>
    public ReadOnlyObservableCollection<BoolValue> CheckMarks { get; private set; }

    /// <summary>
    /// Source xml contents of all checkmarks.
    /// </summary>
    public ReadOnlyCollection<CheckMarkText> CheckMarkTexts { get; private set; }

    /// <summary>
    /// If the index of this entry is odd or even in the list that it belongs to.
    /// </summary>
    public bool IsOddIndex { get; set; }

    public bool IsRotated => entry.IsRotated;

    /// <summary>
    /// If all new checkmarks are empty.
    /// </summary>
    public bool IsAllEmpty
    {
      get
      {
        // Non-sentence entries always report false, so they never count as empty.
        if (entry.Type == CheckedReportEntryType.Sentence)
        {
          return CheckMarks.All(c => !c.Value);
        }

        return false;
      }
    }

    public bool HasChanged { get; set; }

    /// <summary>
    /// If this sentence begins a new page.
    /// </summary>
    public bool IsPageBreak { get; set; }

    /// <summary>
    /// Page index, only valid if IsPageBreak is true.
    /// </summary>
    public int PageIndex { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    void RaisePropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}

/*
 * Holds whether preview documents are archived and whether PDF and RTF files are produced, and
 * loads and saves these switches under AppConfig keys that start with "Preview.Archive.". Each
 * setter raises PropertyChanged only when the value actually changes.
 */
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
  /// <summary>
  /// Options for archiving Text-Preview-Documents
  /// </summary>
  public sealed class ArchiveOptionsViewModel : ViewModelBase, IPersistent
  {
    bool isEnabled;
    bool isPdf;
    bool isRtf;

    /// <summary>
    /// Not persisted; Load reads it from Folder.Archive each time.
    /// </summary>
    public string TargetFolder { get; private set; }

    public bool IsEnabled
    {
      get { return isEnabled; }
      set
      {
        if (isEnabled != value)
        {
          isEnabled = value;
          RaisePropertyChanged(nameof(IsEnabled));
        }
      }
    }

    public bool IsPdf
    {
      get { return isPdf; }
      set
      {
        if (isPdf != value)
        {
          isPdf = value;
          RaisePropertyChanged(nameof(IsPdf));
        }
      }
    }

    public bool IsRtf
    {
      get { return isRtf; }
      set
      {
        if (isRtf != value)
        {
          isRtf = value;
          RaisePropertyChanged(nameof(IsRtf));
        }
      }
    }

    public bool Load()
    {
      TargetFolder = Folder.Archive;
      // A missing stored value falls back to true, so all three options start out on.
      IsEnabled = (bool?)AppConfig.GetValue("Preview.Archive.IsEnabled") ?? true;
      IsPdf = (bool?)AppConfig.GetValue("Preview.Archive.IsPdf") ?? true;
      IsRtf = (bool?)AppConfig.GetValue("Preview.Archive.IsRtf") ?? true;

      return true;
    }

    public bool Save()
    {
      // All three switches are written on every Save, and the result is always true.
      AppConfig.SetValue("Preview.Archive.IsEnabled", IsEnabled);
      AppConfig.SetValue("Preview.Archive.IsPdf", IsPdf);
      AppConfig.SetValue("Preview.Archive.IsRtf", IsRtf);

      return true;
    }
  }
}

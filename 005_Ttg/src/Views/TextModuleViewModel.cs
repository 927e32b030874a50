using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Engine.UI.Views;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Views
{
  /// <summary>
  /// This is an edit buffer for one TextModule. Load copies its fields into the properties, and
  /// only Save writes them back. HasChanged marks edits not yet written back.
  /// </summary>
  public class TextModuleViewModel : ViewModelBase, IProceedControl
  {
    private TextModule textModule;
    private bool isNew;
    private string packet;
    private string category;
    private string group;
    private string number;
    private string text;
    private string usage;
    private int? flag;
    private bool? isFavorite;
    /// <summary>
    /// Held weakly; see PreviewText.
    /// </summary>
    private WeakReference previewStudent;
    private ICommand createNewCommand;
    private ICommand deleteCommand;
    private ICommand editPlaceholdersCommand;
    private ICommand insertPlaceholderCommand;

    /// <summary>
    /// Initialisiert die Instanz als Ansicht für einen Textbaustein des angegebenen Textbausteins oder als Ansicht für einen neuen Textbaustein, falls dem Parameter kein Textbaustein zugewiesen wird.
    /// </summary>
    public TextModuleViewModel(TextModule textModule = null) : this()
    {
      // A null argument creates a new module prefilled from the active filters. Wildcard filters
      // are not copied.
      IsNew = textModule == null;
      if (IsNew)
      {
        // Aktive Packet-/Kategorie-/Gruppenfilter voreinstellen.
        textModule = TextModule.CreateNew(true);
        if (Data.Active.Packet != null && Data.Active.Packet != Wildcard.AllPackets)
          textModule.Packet = Data.Active.Packet;
        if (Data.Active.Category != null && Data.Active.Category != Wildcard.AllCategories)
          textModule.Category = Data.Active.Category;
        if (Data.Active.Group != null && Data.Active.Group != Wildcard.AllGroups)
          textModule.Group = Data.Active.Group;
        textModule.IsFavorite = false;
        textModule.Flag = TextModuleFlag.None;
      }

      // Assigning TextModule runs Load, which copies the fields and clears HasChanged.
      TextModule = textModule;
      Title = "Textbausteineingabe";
      HelpId = "00D";
    }

    /// <summary>
    /// Initialisiert eine neue Ansicht für einen Textbaustein.
    /// </summary>
    private TextModuleViewModel()
    {
      // Runs through this() before the public constructor body, so Placeholders already exists
      // when the TextModule setter calls Load and Load calls LoadPlaceholders.
      Placeholders = new ObservableCollection<string>();
    }

    /// <summary>
    /// Ruft die Packetbezeichnung ab oder legt sie fest.
    /// </summary>
    public string Packet
    {
      get { return packet; }
      set
      {
        if (packet != value)
        {
          packet = value;
          HasChanged = true;
          RaisePropertyChanged(nameof(Packet));
        }
      }
    }

    /// <summary>
    /// Ruft die Kategoriebezeichnung ab oder legt sie fest.
    /// </summary>
    public string Category
    {
      get { return category; }
      set
      {
        if (category != value)
        {
          category = value;
          HasChanged = true;
          RaisePropertyChanged(nameof(Category));
        }
      }
    }

    /// <summary>
    /// Ruft die Gruppenbezeichnung ab oder legt sie fest.
    /// </summary>
    public string Group
    {
      get { return group; }
      set
      {
        if (group != value)
        {
          group = value;
          HasChanged = true;
          RaisePropertyChanged(nameof(Group));
        }
      }
    }

    /// <summary>
    /// Ruft die Nummer des Textbausteins ab oder legt sie fest.
    /// </summary>
    public string Number
    {
      get { return number; }
      set
      {
        if (number != value)
        {
          number = value;
          HasChanged = true;
          RaisePropertyChanged(nameof(Number));
        }
      }
    }

    /// <summary>
    /// Ruft den Text des Textbausteins ab oder legt ihn fest.
    /// </summary>
    public string Text
    {
      get { return text; }
      set
      {
        if (text != value)
        {
          text = value;
          HasChanged = true;
          RaisePropertyChanged(nameof(Text));
        }
      }
    }

    /// <summary>
    /// Ruft die Verwendungsbeschreibung ab oder legt sie fest.
    /// </summary>
    public string Usage
    {
      get { return usage; }
      set
      {
        if (usage != value)
        {
          usage = value;
          HasChanged = true;
          RaisePropertyChanged(nameof(Usage));
          // Hint is derived from Usage and must be refreshed with it.
          RaisePropertyChanged(nameof(Hint));
        }
      }
    }

    /// <summary>
    /// Ruft die Markierung ab oder legt sie fest.
    /// </summary>
    public int? Flag
    {
      get { return flag; }
      set
      {
        if (flag != value)
        {
          flag = value;
          HasChanged = true;
          RaisePropertyChanged(nameof(Flag));
        }
      }
    }

    /// <summary>
    /// Ruft ab oder legt fest, ob der Textbaustein als Favorit markiert ist.
    /// </summary>
    public bool? IsFavorite
    {
      get { return isFavorite; }
      set
      {
        if (isFavorite != value)
        {
          isFavorite = value;
          HasChanged = true;
          RaisePropertyChanged(nameof(IsFavorite));
        }
      }
    }

    /// <summary>
    /// Ruft die Verwendungsbeschreibung des Textbausteins ab.
    /// </summary>
    public string Hint
    {
      // Whitespace-only usage counts as none; for example, "  " gives null.
      get { return !string.IsNullOrWhiteSpace(Usage) ? Usage : null; }
    }

    /// <summary>
    /// Ruft den ausgewerteten Text des Textbausteins ab.
    /// </summary>
    public string PreviewText
    {
      get
      {
        // The student is held weakly so the preview does not keep it alive. Once it is collected,
        // the raw unevaluated Text is shown.
        if (previewStudent != null && previewStudent.IsAlive)
          return TextModule.Evaluate((Student) previewStudent.Target, false);
        else
          return Text;
      }
    }

    public void SetPreviewStudent(Student student)
    {
      previewStudent = student != null ? new WeakReference(student) : null;
      RaisePropertyChanged(nameof(PreviewText));
    }

    /// <summary>
    /// Ruft ab, ob im Fenster ein neuer Textbaustein erstellt wird.
    /// </summary>
    public bool IsNew
    {
      get { return isNew; }
      private set
      {
        if (isNew != value)
        {
          isNew = value;
          RaisePropertyChanged(nameof(IsNew));
        }
      }
    }

    /// <summary>
    /// Ruft einen Wert ab, der angibt, dass Textbaustein zum Speichern bereit ist.
    /// </summary>
    public bool CanProceed
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Ruft bereits im Textbaustein-Repository verfügbare Packetnamen ab.
    /// </summary>
    public IEnumerable<string> ExistingPackets
    {
      get
      {
        // Each name appears once, sorted with the default string comparer, and empty names are
        // left out. For example, "b", "", "a", "b" gives "a", "b". The query runs anew on every
        // read.
        return TextModule.Repository
                                    .GroupBy(s => s.Packet)
                                    .OrderBy(d => d.Key)
                                    .Where(d => d.Key != string.Empty)
                                    .Select(d => d.Key);
      }
    }

    /// <summary>
    /// Ruft bereits im Textbaustein-Repository verfügbare Kategorienamen ab.
    /// </summary>
    public IEnumerable<string> ExistingCategories
    {
      get
      {
        return TextModule.Repository
                                    .GroupBy(s => s.Category)
                                    .OrderBy(d => d.Key)
                                    .Where(d => d.Key != string.Empty)
                                    .Select(d => d.Key);
      }
    }

    /// <summary>
    /// Ruft bereits im Textbaustein-Repository verfügbare Gruppennamen ab.
    /// </summary>
    public IEnumerable<string> ExistingGroups
    {
      get
      {
        return TextModule.Repository
                                    .GroupBy(s => s.Group)
                                    .OrderBy(d => d.Key)
                                    .Where(d => d.Key != string.Empty)
                                    .Select(d => d.Key);
      }
    }

    /// <summary>
    /// Ruft ab, welche Platzhalter zur Verfügung stehen.
    /// </summary>
    public ObservableCollection<string> Placeholders { get; private set; }

    /// <summary>
    /// Ruft den Befehl ab, mit dem ein neuer Textbaustein erstellt wird.
    /// </summary>
    public ICommand CreateNewCommand
    {
      get
      {
        // Only enabled without validation errors, because CreateNew saves pending edits and Save
        // parses Number.
        return createNewCommand ?? (createNewCommand = new RelayCommand(CreateNew, p => string.IsNullOrEmpty(Error), "Neu"));
      }
    }

    /// <summary>
    /// Ruft den Befehl ab, mit dem der Textbaustein gelöscht wird.
    /// </summary>
    public ICommand DeleteCommand
    {
      get
      {
        // A module that was never saved cannot be deleted.
        return deleteCommand ?? (deleteCommand = new RelayCommand(Delete, p => !IsNew, "Löschen"));
      }
    }

    public ICommand EditPlaceholdersCommand
    {
      get
      {
        return editPlaceholdersCommand ?? (editPlaceholdersCommand = new RelayCommand(p => EditPlaceholders(), null, "Platzhalter"));
      }
    }

    public ICommand InsertPlaceholderCommand
    {
      get
      {
        return insertPlaceholderCommand ?? (insertPlaceholderCommand = new RelayCommand(InsertPlaceholder, null, null));
      }
    }

    /// <summary>
    /// Ruft den Textbaustein ab, auf den die TextModuleViewModel verweist, oder legt ihn fest.
    /// </summary>
    public TextModule TextModule
    {
      get { return textModule; }
      private set
      {
        if (textModule != value)
        {
          // Switching to another module first writes back the pending edits of the current one.
          // Load then replaces every field and clears HasChanged.
          if (textModule != null && HasChanged)
            Save();

          textModule = value;
          Load();

          RaisePropertyChanged(nameof(TextModule));
        }
      }
    }

    /// <summary>
    /// Ruft einen Wert ab, mit dem bestimmt wird, ob die geänderten Werte noch nicht gespeichert wurden.
    /// </summary>
    public bool HasChanged { get; private set; }

    /// <summary>
    /// Methode für IProceedControl. Wird ProceedCommand aufgerufen, speichert der Textbaustein die geänderten Werte und signalisiert, dass weitere Aktionen durchgeführt werden können.
    /// </summary>
    public bool Proceed()
    {
      // Returns false only when the edits are invalid and the user chooses to keep them.
      // Discarding returns true without saving.
      if (HasChanged)
      {
        if (string.IsNullOrEmpty(Error))
        {
          Save();
        }
        else
        {
          if (!Dialog.ShowQuestion("Möchten Sie die Änderungen an diesem Textbaustein wirklich verwerfen?",
            "Die Änderungen an diesem Textbaustein können nicht gespeichert werden, da mindestens ein (markiertes) Pflichtfeld nicht gefüllt ist.",
            "Verwerfen", "Nicht verwerfen", false))
            return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Ruft eine Darstellung der Nummer des Textbausteins als Zeichenfolge ab.
    /// </summary>
    public override string ToString()
    {
      return TextModule.Number.ToString();
    }

    protected override string ValidateProperty(string propertyName)
    {
      string localizedName = BusinessObject.GetLocalizedName(propertyName);
      // Die meisten Properties (Packet, Category, Group, Number, ...) haben ein Pendant in der Klasse TextModule.
      var property = GetType().GetProperty(propertyName);
      // Number is kept as a string here but as a number in TextModule, so parsing is checked
      // first; for example, "12a" fails. A null or parsable Number still goes on to the annotation
      // check below.
      if (propertyName == nameof(Number) && Number != null && !int.TryParse(Number, out int intValue))
        return string.Format(Strings.ValueMustBeNumber, localizedName);
      else if (property != null)
      {
        var value = property.GetValue(this, null);
        // TextModule.ValidatePropertyValue prüft, ob das angegebene Property anhand seiner DataAnnotations gültig ist.
        return TextModule.ValidatePropertyValue(propertyName, value);
      }

      return base.ValidateProperty(propertyName);
    }

    private void EditPlaceholders()
    {
      var viewModel = new PlaceholderViewModel();
      var view = new PlaceholderView();
      // Placeholders are reloaded when the dialog closes, so entries edited there show up in the
      // list.
      var childWindow = new ChildWindow(viewModel, view, Strings.Close, null, result => LoadPlaceholders());
      childWindow.ShowModal();
    }

    private void Load()
    {
      Packet = TextModule.Packet;
      Category = TextModule.Category;
      Group = TextModule.Group;
      Number = TextModule.Number?.ToString();
      Text = TextModule.Text;
      Usage = TextModule.Usage ?? string.Empty;
      Flag = TextModule.Flag;
      IsFavorite = TextModule.IsFavorite;
      // This must come last, because every setter above sets HasChanged even when Load is the one
      // assigning it.
      HasChanged = false;

      LoadPlaceholders();
    }

    /// <summary>
    /// Speichert den Textbaustein.
    /// </summary>
    public void Save()
    {
      // int.Parse throws on a non-numeric Number, so Save expects a validated Number.
      if (Number == null)
        throw new System.InvalidOperationException();

      int intNumber = int.Parse(Number);

      TextModule.Packet = Packet;
      TextModule.Category = Category;
      TextModule.Group = Group;
      TextModule.Number = intNumber;
      TextModule.Text = Text;
      TextModule.Usage = Usage;
      TextModule.Flag = Flag;
      TextModule.IsFavorite = IsFavorite;

      if (IsNew)
        IsNew = false;

      TextModule.Save();
      HasChanged = false;
    }

    private void CreateNew(object parameter)
    {
      // Erst den aktuell angezeigten Textbaustein auf Änderungen überprüfen.
      if (HasChanged)
        Save();

      // The Save above already cleared HasChanged, so assigning TextModule below does not save a
      // second time.
      IsNew = true;

      var textModule = TextModule.CreateNew(true);
      // Aktive Packet-/Kategorie-/Gruppenfilter voreinstellen.
      if (Data.Active.Packet != null && Data.Active.Packet != Wildcard.AllPackets)
        textModule.Packet = Data.Active.Packet;
      if (Data.Active.Category != null && Data.Active.Category != Wildcard.AllCategories)
        textModule.Category = Data.Active.Category;
      if (Data.Active.Group != null && Data.Active.Group != Wildcard.AllGroups)
        textModule.Group = Data.Active.Group;
      textModule.IsFavorite = false;
      TextModule = textModule;

      // Raising the change makes bound pickers re-read the lists, so names saved just before are
      // included.
      RaisePropertyChanged(nameof(ExistingPackets));
      RaisePropertyChanged(nameof(ExistingCategories));
      RaisePropertyChanged(nameof(ExistingGroups));
    }

    private void Delete(object parameter)
    {
      if (Dialog.ShowQuestion("Möchten Sie den Textbaustein wirklich löschen?", null, "Löschen", "Nicht löschen", false))
      {
        TextModule.Delete();

        // HasChanged vor der Anzeige anderer Textbausteine löschen, sonst wird Save aufgerufen.
        HasChanged = false;
        RaiseRequestClose(null);
      }
    }

    private void InsertPlaceholder(object parameter)
    {
      if (parameter == null)
        return;

      // The parameter carries the placeholder text and the TextBox whose caret marks the insert
      // position. CaretIndex is used as an index into Text, so the TextBox must show this Text.
      var tuple = (Tuple<string, TextBox>) parameter;
      string text = tuple.Item1;
      var textBox = tuple.Item2;

      int insertIndex = textBox.CaretIndex;

      // An empty Text is simply replaced, and the caret is not moved.
      if (string.IsNullOrEmpty(Text))
      {
        Text = text;
        return;
      }

      // Spaces are added only where a neighbour is not whitespace. For example, Text "abcd", caret
      // 2 and placeholder "X" give "ab X cd", and the caret lands at 5, before "c".
      if (insertIndex > 0 && !char.IsWhiteSpace(Text[insertIndex - 1]))
        text = " " + text;
      if (insertIndex < Text.Length && !char.IsWhiteSpace(Text[insertIndex]))
        text += " ";

      if (text == null)
        return;

      Text = Text.Insert(insertIndex, text);
      textBox.Focus();
      textBox.CaretIndex = insertIndex + text.Length;
    }

    private void LoadPlaceholders()
    {
      var viewModel = new PlaceholderViewModel();
      // The collection is refilled in place, so bindings to it keep working.
      Placeholders.Clear();
      foreach (string placeholder in viewModel.Entries)
        Placeholders.Add(placeholder);
    }

    /// <summary>
    /// Raises change notifications for the bound fields without reloading them from TextModule.
    /// </summary>
    public void Update()
    {
      RaisePropertyChanged(nameof(Packet));
      RaisePropertyChanged(nameof(Category));
      RaisePropertyChanged(nameof(Group));
      RaisePropertyChanged(nameof(Number));
      RaisePropertyChanged(nameof(Text));
      RaisePropertyChanged(nameof(Usage));
      RaisePropertyChanged(nameof(Flag));
      RaisePropertyChanged(nameof(PreviewText));
    }
  }
}

/*
 * Hosts a DevExpress rich-text editor as a WPF user control, with German and English spell
 * checking and a set of requests raised by an EditorViewModel. The constructor wires the control's
 * events and builds the spell checker at once through OnTick. When an EditorViewModel becomes the
 * DataContext, its RTF text is loaded and its request events are routed to the handlers here, so
 * the view model can read, replace or insert content, query or set the modified flag, and reload
 * dictionaries. Mouse clicks toggle an "X" mark in table cells, ribbon tool tabs follow the
 * selection, and text modules can be dropped from a panel. Dispose detaches all of this and must
 * be called to release the spell checker and the control.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Compression;
using DevExpress.Utils.Localization;
using DevExpress.Xpf.RichEdit;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Model;
using DevExpress.XtraRichEdit.SpellChecker;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraSpellChecker.Localization;
using DevExpress.XtraSpellChecker.Native;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
   public partial class EditorView : UserControl, IDisposable
   {
      /// <summary>
      /// Makes a second Dispose call return at once, since MainRichEdit and SpellChecker are null
      /// after the first.
      /// </summary>
      private bool isDisposed;
      /// <summary>
      /// Registered in the static constructor and read and written only through the SpellChecker
      /// property.
      /// </summary>
      public static readonly DependencyProperty SpellCheckerProperty;
      /// <summary>
      /// Set to 3 seconds, but OnTick stops it and removes its handler, so it stays enabled only
      /// until the first OnTick runs; OnRequestReloadDictionaries reads IsEnabled.
      /// </summary>
      public DispatcherTimer timer;
      /// <summary>
      /// Stays true until the first EditorViewModel is applied as DataContext; until then,
      /// dictionary reload requests are ignored.
      /// </summary>
      private bool isInitialStart;
      /// <summary>
      /// Set by PreviewDragOver and checked and reset by Drop, so only a drop that came after a
      /// drag-over inserts a text module.
      /// </summary>
      private bool isDragging;

      /// <summary>
      /// Runs once for the type: it installs the custom spell checker localizer, registers
      /// RichEditControl with the rich-edit spell-check controller so a spell checker can work on
      /// it, and registers the SpellChecker dependency property.
      /// </summary>
      static EditorView()
      {
         XtraLocalizer<SpellCheckerStringId>.Active = new CustomSpellCheckerLocalizer();
         SpellCheckTextControllersManager.Default.RegisterClass(typeof(RichEditControl), typeof(RichEditSpellCheckController));
         SpellCheckerProperty = DependencyProperty.Register(nameof(SpellChecker), typeof(DevExpress.Xpf.SpellChecker.SpellChecker), typeof(EditorView));
      }

      public EditorView()
      {
         // The wait dialog stays visible while the XAML loads and the spell checker is built, and
         // closes at the end of the using block.
         using (new WaitDialog("Textverarbeitung wird geladen..."))
         {
            InitializeComponent();

            isInitialStart = true;
            timer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(3)};

            MainRichEdit.Loaded += MainRichEditLoaded;

            timer.Tick += OnTick;
            MainRichEdit.MouseLeftButtonUp += MainRichEditOnMouseLeftButtonUp;
            DataContextChanged += OnDataContextChanged;
            MainRichEdit.Unloaded += MainRichEditUnloaded;

            // OnTick is called directly right after Start, so the spell checker is attached before
            // the constructor returns, and OnTick then stops the timer again.
            timer.Start();
            OnTick(null, EventArgs.Empty);
            MainRichEdit.Unit = DevExpress.Office.DocumentUnit.Millimeter;

            pageHome.Ribbon.SelectedPage = pageHome;
         }
      }

      private void MainRichEditUnloaded(object sender, RoutedEventArgs args)
      {
      }

      /// <summary>
      /// Builds or refreshes the spell checker, attaches it to the editor in as-you-type mode, then
      /// unhooks itself and stops the timer so that it does its work only once.
      /// </summary>
      private void OnTick(object sender, EventArgs args)
      {
         CreateSpellChecker();
         MainRichEdit.SpellChecker = SpellChecker;
         SpellChecker.SpellCheckMode = SpellCheckMode.AsYouType;

         timer.Tick -= OnTick;
         timer.Stop();
      }

      /// <summary>
      /// Toggles an "X" mark in the table cell under the caret. An empty cell reads as "\r\n" and
      /// gets an X at the caret; a cell holding only "X\r\n" or "x\r\n" has its range deleted.
      /// Example: the first click in an empty cell gives "X\r\n", and a second click clears it.
      /// </summary>
      private void MainRichEditOnMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
      {
         var viewModel = DataContext as EditorViewModel;
         // When the DataContext is an EditorViewModel, clicks do nothing unless a student is
         // selected and IsXEnabled is true; any other DataContext lets the toggle run.
         if (viewModel != null)
         {
            if (viewModel.CurrentStudent == null || !viewModel.IsXEnabled)
            {
               return;
            }  		
         }

         var position = MainRichEdit.Document.CaretPosition;
         foreach (var table in MainRichEdit.Document.Tables)
         {
            for (var r = 0; r < table.Rows.Count; r++) 
            {
               var row = table.Rows[r];
               for (var c = 0; c < row.Cells.Count; c++)
               {
                  var cell = row.Cells[c];
                  if (!cell.Range.Contains(position))
                  {
                     continue;
                  }

                  // Exceptions of type InvalidOperationException are swallowed, and the method
                  // returns after the first cell that contains the caret, so at most one cell
                  // changes per click.
                  try
                  {
                     var text = MainRichEdit.Document.GetText(cell.Range);
                     if (text == "\r\n")
                     {
                        MainRichEdit.Document.InsertText(position, "X"); 
                        return;
                     }
                     
                     if (text == "X\r\n" || text == "x\r\n")
                     {
                        MainRichEdit.Document.Delete(cell.Range);
                     }
                  }
                  catch (InvalidOperationException)
                  {
                  }
                  return;
               }
            }
         }
      }

      /// <summary>
      /// Tears down in a fixed order: the spell checker is detached from the editor before its
      /// dictionaries are cleared and it is disposed, then the editor's handlers are removed and
      /// the control is disposed, and last the view model subscriptions go.
      /// </summary>
      public void Dispose()
      {
         if (isDisposed)
         {
            return;
         }

         MainRichEdit.SpellChecker = null;
         // The loop runs over a copy of the dictionary list because each pass removes an item from
         // the live collection.
         foreach (var dictionary in new List<ISpellCheckerDictionary>(SpellChecker.Dictionaries))
         {
            dictionary.Clear();
            SpellChecker.Dictionaries.Remove(dictionary);
         }

         SpellChecker.Dispose();
         SpellChecker = null;

         MainRichEdit.MouseLeftButtonUp -= MainRichEditOnMouseLeftButtonUp;
         MainRichEdit.Loaded -= MainRichEditLoaded;
         MainRichEdit.Unloaded -= MainRichEditUnloaded;

         MainRichEdit.Ribbon = null;
         MainRichEdit.BarManager = null;
         MainRichEdit.Dispose();
         MainRichEdit = null;

         // The cast expects the DataContext to be an EditorViewModel or null.
         var viewModel = (EditorViewModel) DataContext;
         if (viewModel != null)
         {
            viewModel.RequestSetModifiedState -= OnRequestSetModifiedState;
            viewModel.RequestGetModifiedState -= OnRequestGetModifiedState;
            viewModel.RequestInsertRtfFile -= OnRequestInsertRtfFile;
            viewModel.RequestInsertRtfText -= OnRequestInsertRtfText;
            viewModel.RequestInsertText -= OnRequestInsertText;
            viewModel.RequestSetRtfText -= OnRequestSetRtfText;
            viewModel.RequestGetRtfText -= OnRequestGetRtfText;
            viewModel.RequestReloadDictionaries -= OnRequestReloadDictionaries;
         }

         // The handler is removed before DataContext is cleared, because OnDataContextChanged
         // would otherwise run and use MainRichEdit, which is already null.
         DataContextChanged -= OnDataContextChanged;
         DataContext = null;

         isDisposed = true;
      }

      /// <summary>
      /// Once the control is loaded, new comments get the Windows user name as author and comments
      /// from all authors are shown. After the template is applied, the layout unit is set to twips
      /// and LayoutPanel is closed.
      /// </summary>
      private void MainRichEditLoaded(object sender, RoutedEventArgs e)
      {
         MainRichEdit.Options.Comments.Author = Environment.UserName;
         MainRichEdit.Options.Comments.ShowAllAuthors = true;
         MainRichEdit.Options.Comments.Visibility = RichEditCommentVisibility.Visible;
         MainRichEdit.ApplyTemplate();
         MainRichEdit.LayoutUnit = DocumentLayoutUnit.Twip;
         LayoutPanel.Closed = true;
      }

      #region Spell checking

      /// <summary>
      /// The setter is private, so only CreateSpellChecker and Dispose replace the instance.
      /// </summary>
      public DevExpress.Xpf.SpellChecker.SpellChecker SpellChecker
      {
         get { return (DevExpress.Xpf.SpellChecker.SpellChecker) GetValue(SpellCheckerProperty); }
         private set { SetValue(SpellCheckerProperty, value); }
      }

      /// <summary>
      /// Clears any existing dictionaries first so that repeated calls (reload requests) do not add
      /// duplicates, then adds four in a fixed order: German and US English Hunspell, the user's
      /// custom dictionary, and the names dictionary.
      /// </summary>
      private static void RegisterDictionaries(DevExpress.Xpf.SpellChecker.SpellChecker spellChecker)
      {
         if (spellChecker.Dictionaries.Count > 0)
         {
            spellChecker.Dictionaries.Clear();
         }

         spellChecker.Dictionaries.Add(CreateDictionary(new CultureInfo("de-DE")));
         spellChecker.Dictionaries.Add(CreateDictionary(new CultureInfo("en-US")));
         spellChecker.Dictionaries.Add(GetCustomDictionary());
         spellChecker.Dictionaries.Add(GetNamesDictionary());
      }

      /// <summary>
      /// Builds the archive name from the culture name, e.g. "de-DE" splits into "de" and "DE" and
      /// gives "de_DE.zip" in Folder.StaticDataObsolete; a name without a region part would make
      /// parts[1] throw.
      /// </summary>
      private static ISpellCheckerDictionary CreateDictionary(CultureInfo culture)
      {
         var parts = culture.Name.Split('-');

         var d = new HunspellDictionary();
         var fileName = $"{parts[0]}_{parts[1]}.zip";
         using (var stream = File.OpenRead(Path.Combine(Folder.StaticDataObsolete, fileName)))
         {
            // The .dic and .aff entries are copied into memory streams, which are disposed once
            // the Hunspell dictionary has loaded them.
            var archive = ZipArchive.Read(stream);
            using (Stream dictionaryStream = GetZipFileStream(archive, ".dic"))
            using (Stream affixStream = GetZipFileStream(archive, ".aff"))
            {
               d.LoadFromStream(dictionaryStream, affixStream);
            }
         }

         d.Culture = culture;
         return d;
      }

      /// <summary>
      /// Picks the first archive entry whose name contains the given text, so First throws
      /// InvalidOperationException if there is none. The entry's stream is copied to memory and
      /// closed, and the caller owns the returned stream.
      /// </summary>
      private static Stream GetZipFileStream(IEnumerable<ZipItem> archive, string zipFileName)
      {
         using (Stream gzipStream = archive.First(f => f.Name.IndexOf(zipFileName) >= 0).Open())
         {
            return CreateMemoryStream(gzipStream);
         }
      }

      /// <summary>
      /// Copies byte by byte until ReadByte returns -1 at end of stream, then rewinds to position 0
      /// so the reader starts at the first byte.
      /// </summary>
      private static Stream CreateMemoryStream(Stream stream)
      {
         var memoryStream = new MemoryStream();
         while (true)
         {
            var b = stream.ReadByte();
            if (b < 0)
            {
               break;
            }

            memoryStream.WriteByte((byte) b);
         }

         memoryStream.Position = 0;
         return memoryStream;
      }

      /// <summary>
      /// Reuses the current spell checker, or creates one with German culture, and reloads its
      /// dictionaries. It then tags the whole document's text with the checker's culture as its
      /// language, so checking applies that language to existing text.
      /// </summary>
      private void CreateSpellChecker()
      {
         var spellChecker = SpellChecker ?? new DevExpress.Xpf.SpellChecker.SpellChecker { Culture = new CultureInfo("de-DE") };
         RegisterDictionaries(spellChecker);
         SpellChecker = spellChecker;

         var properties = MainRichEdit.Document.BeginUpdateCharacters(MainRichEdit.Document.Range);
         properties.Language = new LangInfo(spellChecker.Culture, spellChecker.Culture, spellChecker.Culture);
         MainRichEdit.Document.EndUpdateCharacters(properties);
      }

      /// <summary>
      /// Opening and closing a StreamWriter in append mode creates an empty CustomDictionary.lex in
      /// Folder.DynamicData if it is missing and leaves an existing file unchanged, so Load always
      /// finds a file.
      /// </summary>
      private static ISpellCheckerDictionary GetCustomDictionary()
      {
         var dict = new SpellCheckerCustomDictionary
         {
            Encoding = Encoding.UTF8
         };

         var userDictPath = Path.Combine(Folder.DynamicData, @"CustomDictionary.lex");
         using (new StreamWriter(userDictPath, true, Encoding.UTF8))
         {
         }

         var alphabetPath = Path.Combine(Folder.StaticDataObsolete, @"Alphabet.txt");
         // Without the alphabet file the custom dictionary cannot load, so its absence is reported
         // as an InvalidStateException.
         if (!File.Exists(alphabetPath))
         {
            throw new InvalidStateException("Die Programmdatei 'Alphabet.txt' wurde nicht gefunden.");
         }

         dict.DictionaryPath = userDictPath;
         dict.AlphabetPath = alphabetPath;
         dict.Culture = new CultureInfo("de-DE");
         dict.Load();
         return dict;
      }

      /// <summary>
      /// Loads NamesDictionary.lex from Folder.StaticDataObsolete. The second stream is built in
      /// memory from the uppercase letter string, including umlauts and ß, and is read as the
      /// dictionary's alphabet.
      /// </summary>
      private static ISpellCheckerDictionary GetNamesDictionary()
      {
         var dict = new SpellCheckerCustomDictionary();

         // Namenswörterbuch
         using (var streamMain = File.OpenRead(Path.Combine(Folder.StaticDataObsolete, "NamesDictionary.lex")))
         using (var headerStream = new MemoryStream(Encoding.UTF8.GetBytes(@"ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÜß")))
         {
            dict.Load(streamMain, headerStream);
         }

         dict.Culture = new CultureInfo("de-DE");
         return dict;
      }

      #endregion

      #region ViewModel subscriptions

      /// <summary>
      /// Detaches all eight request handlers from the old view model and attaches them to the new
      /// one. The new model's RTF is loaded and Modified is reset so that loading does not count as
      /// an edit. It then calls OnRequestSetRtfText with the same text, so an empty text becomes
      /// the blank A4 template.
      /// </summary>
      private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
      {
         if (args.OldValue is EditorViewModel)
         {
            var viewModel = args.OldValue as EditorViewModel;
            viewModel.RequestGetRtfText -= OnRequestGetRtfText;
            viewModel.RequestSetRtfText -= OnRequestSetRtfText;
            viewModel.RequestInsertText -= OnRequestInsertText;
            viewModel.RequestInsertRtfText -= OnRequestInsertRtfText;
            viewModel.RequestInsertRtfFile -= OnRequestInsertRtfFile;
            viewModel.RequestGetModifiedState -= OnRequestGetModifiedState;
            viewModel.RequestSetModifiedState -= OnRequestSetModifiedState;
            viewModel.RequestReloadDictionaries -= OnRequestReloadDictionaries;
         }

         if (args.NewValue is EditorViewModel)
         {
            var viewModel = args.NewValue as EditorViewModel;
            var rtfText = viewModel.RtfText;
            MainRichEdit.RtfText = rtfText;
            MainRichEdit.Modified = false;

            viewModel.RequestGetRtfText += OnRequestGetRtfText;
            viewModel.RequestSetRtfText += OnRequestSetRtfText;
            viewModel.RequestInsertText += OnRequestInsertText;
            viewModel.RequestInsertRtfText += OnRequestInsertRtfText;
            viewModel.RequestInsertRtfFile += OnRequestInsertRtfFile;
            viewModel.RequestGetModifiedState += OnRequestGetModifiedState;
            viewModel.RequestSetModifiedState += OnRequestSetModifiedState;
            viewModel.RequestReloadDictionaries += OnRequestReloadDictionaries;

            OnRequestSetRtfText(this, new SetRtfTextEventArgs(rtfText));
            isInitialStart = false;
         }
      }

      /// <summary>
      /// Rebuilds dictionaries only after the constructor's OnTick has stopped the timer and a view
      /// model has been applied.
      /// </summary>
      private void OnRequestReloadDictionaries(object sender, EventArgs e)
      {
         if (!timer.IsEnabled && !isInitialStart)
         {
            CreateSpellChecker();
         }
      }

      /// <summary>
      /// The view model reads the editor's dirty flag through the event args it passed in.
      /// </summary>
      private void OnRequestGetModifiedState(object sender, ModifiedStateEventArgs e)
      {
         e.Modified = MainRichEdit.Modified;
      }

      private void OnRequestSetModifiedState(object sender, ModifiedStateEventArgs e)
      {
         MainRichEdit.Modified = e.Modified;
      }

      /// <summary>
      /// Gives the caller the control itself rather than a text copy, so it can read RtfText or any
      /// other format it needs.
      /// </summary>
      private void OnRequestGetRtfText(object sender, GetRtfTextEventArgs e)
      {
         e.RichEditControl = MainRichEdit;
      }

      private void OnRequestSetRtfText(object sender, SetRtfTextEventArgs e)
      {
         // Only the exact empty string triggers the template; any other value is assigned as RTF
         // directly.
         if (e.RtfText != string.Empty)
         {
            MainRichEdit.RtfText = e.RtfText;
         }
         else
         {
            // Builds a blank portrait A4 document in millimetres, with margins of 20 left, 10 top,
            // 10 right and 15 bottom, and Calibri 11 over the whole range, then copies its RTF
            // into the editor.
            using (var txt = new RichEditDocumentServer())
            {
               txt.Unit = DevExpress.Office.DocumentUnit.Millimeter;
               txt.CreateNewDocument(false);
               txt.Document.Sections[0].Page.Landscape = false;                            
               txt.Document.Sections[0].Page.PaperKind = PaperKind.A4;
               txt.Document.Sections[0].Margins.Left = 20f;
               txt.Document.Sections[0].Margins.Top = 10f;
               txt.Document.Sections[0].Margins.Right = 10f;
               txt.Document.Sections[0].Margins.Bottom = 15f;

               txt.Document.SelectAll();
               var properties = txt.Document.BeginUpdateCharacters(txt.Document.Range);
               properties.FontName = "Calibri";
               properties.FontSize = 11f;
               txt.Document.EndUpdateCharacters(properties);

               MainRichEdit.RtfText = txt.RtfText;
            } 
         }
      }    

      private void OnRequestInsertText(object sender, InsertTextEventArgs e)
      {
         // A new section starts only when the document holds more than its single final paragraph
         // mark (Length > 1), so an empty document gets no blank leading page.
         if (e.OnNewPage)
         {
            if (MainRichEdit.Document.Range.Length > 1)
            {
               MainRichEdit.Document.AppendSection();
            }

            MainRichEdit.Document.AppendText(e.Text); 
         }
         else
         {
            // The caret offset is read before inserting so that the new text can be selected
            // afterwards; e.g. caret at 10 and text "abc" select offsets 10 to 13. The insert runs
            // between BeginUpdateDocument and EndUpdateDocument on the caret position.
            var modelPosition = MainRichEdit.Document.CaretPosition.BeginUpdateDocument();       
            int position = MainRichEdit.Document.CaretPosition.ToInt();   
            modelPosition.InsertText(MainRichEdit.Document.CaretPosition, e.Text);
            MainRichEdit.Document.Selection = MainRichEdit.Document.CreateRange(position, e.Text.Length);              
            MainRichEdit.Document.CaretPosition.EndUpdateDocument(modelPosition);

            MainRichEdit.Focus();
         }
      }

      /// <summary>
      /// Uses the same new-section rule as OnRequestInsertText for RTF, then moves the caret to the
      /// document end in both branches.
      /// </summary>
      private void OnRequestInsertRtfText(object sender, InsertRtfTextEventArgs e)
      {
         if (e.OnNewPage)
         {
            if (MainRichEdit.Document.Range.Length > 1)
            {
               MainRichEdit.Document.AppendSection();
            }

            MainRichEdit.Document.AppendRtfText(e.RtfText);
         }
         else
         {
            MainRichEdit.Document.InsertRtfText(MainRichEdit.Document.CaretPosition, e.RtfText);
         }

         ScrollToLastPage(); 
      }

      /// <summary>
      /// Inserts RTF passed as bytes. It is loaded into a document server first so that the first
      /// section's paper kind and orientation can be copied onto the editor's last section, which
      /// is the new one when a section was appended.
      /// </summary>
      private void OnRequestInsertRtfFile(object sender, InsertRtfFileEventArgs e)
      {
         if (e.OnNewPage && MainRichEdit.Document.Range.Length > 1)
         {
            MainRichEdit.Document.AppendSection();
         }

         using (var richEdit = new RichEditDocumentServer())
         using (var stream = new MemoryStream(e.Content))
         {
            // PaperKind of Section copied from template section
            richEdit.LoadDocument(stream, DocumentFormat.Rtf);
            MainRichEdit.Document.Sections[MainRichEdit.Document.Sections.Count - 1].Page.PaperKind =
               richEdit.Document.Sections[0].Page.PaperKind;
            MainRichEdit.Document.Sections[MainRichEdit.Document.Sections.Count - 1].Page.Landscape =
               richEdit.Document.Sections[0].Page.Landscape;

            // Appending keeps the source formatting; inserting at the caret uses the default
            // insert options.
            if (e.OnNewPage)
            {
               MainRichEdit.Document.AppendRtfText(richEdit.RtfText, InsertOptions.KeepSourceFormatting);
            }
            else
            {
               var position = MainRichEdit.Document.CaretPosition;
               MainRichEdit.Document.InsertRtfText(position, richEdit.RtfText);
            }              
         }
         ScrollToLastPage();
      }

      /// <summary>
      /// Moves the caret to the end of the document range.
      /// </summary>
      private void ScrollToLastPage()
      {
         MainRichEdit.Document.CaretPosition = MainRichEdit.Document.Range.End;
      }
      #endregion

      #region HeaderFooter Contextual Tabs

      /// <summary>
      /// Shows the header/footer tools category and switches the ribbon to its design page while
      /// editing is active; the finish handler hides it again.
      /// </summary>
      private void MainRichEditStartHeaderFooterEditing(object sender, HeaderFooterEditingEventArgs e)
      {
         catHeaderFooterTools.IsVisible = true;
         MainRibbon.SelectedPage = pageHeaderFooterToolsDesign;
      }

      private void MainRichEditFinishHeaderFooterEditing(object sender, HeaderFooterEditingEventArgs e)
      {
         catHeaderFooterTools.IsVisible = false;
      }

      #endregion

      #region Table Contextual Tabs

      /// <summary>
      /// Changing a contextual category's visibility can change the ribbon's selected page, so the
      /// page selected before the change is restored; nothing happens when visibility is already
      /// correct.
      /// </summary>
      private void MainRichEditSelectionChanged(object sender, EventArgs e)
      {
         var selectedRibbonPage = MainRibbon.SelectedPage;
         var isSelectionInTable = MainRichEdit.IsSelectionInTable();

         if (catTableTools.IsVisible != isSelectionInTable)
         {
            catTableTools.IsVisible = isSelectionInTable;
            MainRibbon.SelectedPage = selectedRibbonPage;
         }

         var isFloatingObjectSelected = MainRichEdit.IsFloatingObjectSelected;
         if (catPictureTools.IsVisible != isFloatingObjectSelected)
         {
            catPictureTools.IsVisible = isFloatingObjectSelected;
            MainRibbon.SelectedPage = selectedRibbonPage;
         }
      }

      #endregion

      /// <summary>
      /// Each document loaded into the editor gets Calibri 11 as its default character format.
      /// </summary>
      private void MainRichEditDocumentLoaded(object sender, EventArgs args)
      {
         MainRichEdit.Document.DefaultCharacterProperties.FontName = "Calibri";
         MainRichEdit.Document.DefaultCharacterProperties.FontSize = 11;
      }

      #region Drag & Drop Textmodule

      /// <summary>
      /// Any drag over the editor sets isDragging, but the copy effect is offered only when the
      /// data carries a text module panel and text module pair.
      /// </summary>
      private void MainRichEdit_OnPreviewDragOver(object sender, DragEventArgs args)
      {
         isDragging = true;
         var t = args.Data.GetData(typeof(Tuple<TextModulePanelViewModel, TextModuleViewModel>)) as
            Tuple<TextModulePanelViewModel, TextModuleViewModel>;
         if (t != null)
         {
            args.Effects = DragDropEffects.Copy;
            args.Handled = true;
         }
      }

      private void MainRichEdit_OnDrop(object sender, DragEventArgs args)
      {
         if (!isDragging)
         {
            return;
         }

         // The module is inserted at the caret position, not at the mouse point; DropTarget calls
         // DropTextModule with the dragged pair.
         var insertPosition = MainRichEdit.Document.CaretPosition;
         if (insertPosition != null)
         {
            var dropTarget =
               new DropTarget<Tuple<TextModulePanelViewModel, TextModuleViewModel>>(t => DragDropEffects.Copy,
                                                                                    t =>
                                                                                    DropTextModule(t.Item1, t.Item2,
                                                                                                   insertPosition));

            dropTarget.Drop(args.Data);
            MainRichEdit.Focus();
         }

         isDragging = false;
         args.Handled = true;
      }

      /// <summary>
      /// Evaluates the module for the panel's preview student, adds a leading space, inserts it and
      /// selects it; e.g. caret at 5 and result "Gut" insert " Gut" and select offsets 5 to 9.
      /// </summary>
      private void DropTextModule(TextModulePanelViewModel textModulePanelViewModel, TextModuleViewModel textModuleViewModel, DocumentPosition insertPosition)
      {
         var textModule = textModuleViewModel.TextModule;
         var text = " " + textModule.Evaluate(textModulePanelViewModel.PreviewStudent, true);
         int start = insertPosition.ToInt();
         MainRichEdit.Document.InsertText(insertPosition, text);
         MainRichEdit.Document.Selection = MainRichEdit.Document.CreateRange(start, text.Length);

         // Only modules with no colour flag set and not marked as favourite are added to the
         // recently used list.
         if (!textModule.IsYellow && !textModule.IsGreen && !textModule.IsBlue && !textModule.IsViolet
             && !textModule.IsRed && textModule.IsFavorite == false)
         {
            RecentlyUsed.AddTextModule(textModule);
         }
      }

      #endregion
   }
}

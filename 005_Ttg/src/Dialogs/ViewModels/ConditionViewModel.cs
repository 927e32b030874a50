using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.ConditionalFormatting;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// stellt ein MVVM-Modell für bedingte Formatierungen der Excelansicht
    /// im Dialog zur Bearbeitung der Schuldaten im TTG 8000 GO dar
    /// </summary>
    public sealed class ConditionViewModel : ViewModelBase, IProceedControl
    {
        #region Private fields

        private Guid id;

        private String name;
        private String toolTip;
        private String fieldName;
        private String expression;

        private Color foreground;
        private Color background;
        private Boolean isForegroundEnabled;
        private Boolean isBackgroundEnabled;

        private String fontName;
        private Int32 fontSize;
        private Boolean isFontNameEnabled;
        private Boolean isFontSizeEnabled;

        private Boolean isBold;
        private Boolean isItalic;
        private Boolean isUnderline;

        private Boolean isActive;

        private Boolean isLoaded;

        #endregion

        #region Constructor

        /// <summary>
        /// erzeugt ein neues MVVM-Modell für bedingte Formatierungen der Excelansicht
        /// im Dialog zur Bearbeitung der Schuldaten im TTG 8000 GO 
        /// </summary>
        /// <param name="parent">das übergeordnete MVVM-Modell der bedingten Formatierung</param>
        public ConditionViewModel(ConditionManagerViewModel parent)
        {
            // Parent is required by ShowEditor and CorrectFieldNames, which reach the grid through
            // Parent.GridControl.
            this.Parent = parent;

            // A new Guid gives every new condition its own file name under
            // Folder.DynamicConditions.
            this.id = Guid.NewGuid();

            this.foreground = Colors.Black;
            this.background = Colors.White;

            this.fontName = "Calibri";
            this.fontSize = 9;

            this.isActive = true;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// ruft das übergeordnete MVVM-Modell der bedingten Formatierung ab
        /// </summary>
        public ConditionManagerViewModel Parent { get; private set; }

        /// <summary>
        /// ruft die <see cref="Guid"/> der bedingten Formatierung ab
        /// </summary>
        public Guid Id
        {
            get { return this.id; }
            private set
            {
                // A change of Id also changes Path, so bindings are notified only on a real
                // change.
                if (!EqualityComparer<Guid>.Default.Equals(this.id, value))
                {
                    this.id = value;
                    this.RaisePropertyChanged(nameof(this.Id));
                }
            }
        }

        /// <summary>
        /// ruft den Namen der bedingten Formatierung ab oder legt diesen fest
        /// </summary>
        public String Name
        {
            get { return this.name; }
            set
            {
                // null and an empty string count as different values here, so switching between
                // them raises a notification.
                if (this.name != value)
                {
                    this.name = value;
                    this.RaisePropertyChanged(nameof(this.Name));
                }
            }
        }
        /// <summary>
        /// ruft den Namen des Feldes ab, für welches die bedingte Formatierung
        /// angewendet werden soll, oder legt diesen fest
        /// </summary>
        public String FieldName
        {
            get { return this.fieldName; }
            set
            {
                if (this.fieldName != value)
                {
                    this.fieldName = value;
                    this.RaisePropertyChanged(nameof(this.FieldName));
                }
            }
        }
        /// <summary>
        /// ruft den Ausdruck ab, welcher die Bedingung für die bedinge Formatierung bestimmt, oder legt diesen fest
        /// </summary>
        public String Expression
        {
            get { return this.expression; }
            set
            {
                if (this.expression != value)
                {
                    this.expression = value;
                    this.RaisePropertyChanged(nameof(this.Expression));
                }
            }
        }

        /// <summary>
        /// ruft die Schriftfarbe der bedingten Formatierung ab oder legt diese fest
        /// </summary>
        public Color Foreground
        {
            get { return this.foreground; }
            set
            {
                if (!EqualityComparer<Color>.Default.Equals(this.foreground, value))
                {
                    this.foreground = value;
                    this.RaisePropertyChanged(nameof(this.Foreground));
                }
            }
        }
        /// <summary>
        /// ruft die Hintergrundfarbe der bedingten Formatierung ab oder legt diese fest
        /// </summary>
        public Color Background
        {
            get { return this.background; }
            set
            {
                if (!EqualityComparer<Color>.Default.Equals(this.background, value))
                {
                    this.background = value;
                    this.RaisePropertyChanged(nameof(this.Background));
                }
            }
        }
        /// <summary>
        /// ruft einen Wert ab, der bestimmt, ob die bedingte Formatierung angibt, 
        /// ob die Schriftfarbe der bedingten Formatierung verwendet werden soll,
        /// oder legt diesen fest
        /// </summary>
        public Boolean IsForegroundEnabled
        {
            get { return this.isForegroundEnabled; }
            set
            {
                if (this.isForegroundEnabled != value)
                {
                    this.isForegroundEnabled = value;
                    this.RaisePropertyChanged(nameof(this.IsForegroundEnabled));
                }
            }
        }
        /// <summary>
        /// ruft einen Wert ab, der bestimmt, ob die bedingte Formatierung angibt, 
        /// ob die Hintergrundfarbe der bedingten Formatierung verwendet werden soll,
        /// oder legt diesen fest
        /// </summary>
        public Boolean IsBackgroundEnabled
        {
            get { return this.isBackgroundEnabled; }
            set
            {
                if (this.isBackgroundEnabled != value)
                {
                    this.isBackgroundEnabled = value;
                    this.RaisePropertyChanged(nameof(this.IsBackgroundEnabled));
                }
            }
        }

        /// <summary>
        /// ruft den Schriftnamen der bedingten Formatierung ab oder legt diesen fest
        /// </summary>
        public String FontName
        {
            get { return this.fontName; }
            set
            {
                if (this.fontName != value)
                {
                    this.fontName = value;
                    this.RaisePropertyChanged(nameof(this.FontName));
                }
            }
        }
        /// <summary>
        /// ruft die Schriftgröße der bedingten Formatierung ab oder legt diese fest
        /// </summary>
        public Int32 FontSize
        {
            get { return this.fontSize; }
            set
            {
                if (this.fontSize != value)
                {
                    this.fontSize = value;
                    this.RaisePropertyChanged(nameof(this.FontSize));
                }
            }
        }
        /// <summary>
        /// ruft einen Wert ab, welcher angibt, ob der Schriftname der bedingten Formatierung
        /// verwendet werden soll, oder legt diesen fest
        /// </summary>
        public Boolean IsFontNameEnabled
        { 
            get { return this.isFontNameEnabled; }
            set
            {
                if (this.isFontNameEnabled != value)
                {
                    this.isFontNameEnabled = value;
                    this.RaisePropertyChanged(nameof(this.IsFontNameEnabled));
                }
            }
        }
        /// <summary>
        /// ruft einen Wert ab, welcher angibt, ob die Schriftgröße der bedingten Formatierung
        /// verwendet werden soll, oder legt diesen fest
        /// </summary>
        public Boolean IsFontSizeEnabled
        {
            get { return this.isFontSizeEnabled; }
            set
            {
                if (this.isFontSizeEnabled != value)
                {
                    this.isFontSizeEnabled = value;
                    this.RaisePropertyChanged(nameof(this.IsFontSizeEnabled));
                }
            }
        }

        /// <summary>
        /// ruft einen Wert ab, welcher angibt, ob die Schriftgröße der bedingen Formatierung 
        /// auf "Fett" festgelegt werden soll, oder legt diesen fest
        /// </summary>
        public Boolean IsBold
        { 
            get { return this.isBold; }
            set
            {
                if (this.isBold != value)
                {
                    this.isBold = value;
                    this.RaisePropertyChanged(nameof(this.IsBold));
                }
            }
        }
        /// <summary>
        /// ruft einen Wert ab, welcher angibt, ob die Schriftgröße der bedingen Formatierung 
        /// auf "Kursiv" festgelegt werden soll, oder legt diesen fest
        /// </summary>
        public Boolean IsItalic
        {
            get { return this.isItalic; }
            set
            {
                if (this.isItalic != value)
                {
                    this.isItalic = value;
                    this.RaisePropertyChanged(nameof(this.IsItalic));
                }
            }
        }
        /// <summary>
        /// ruft einen Wert ab, welcher angibt, ob die Schriftgröße der bedingen Formatierung 
        /// auf "Unterstrichen" festgelegt werden soll, oder legt diesen fest
        /// </summary>
        public Boolean IsUnderline
        {
            get { return this.isUnderline; }
            set
            {
                if (this.isUnderline != value)
                {
                    this.isUnderline = value;
                    this.RaisePropertyChanged(nameof(this.IsUnderline));
                }
            }
        }
        
        /// <summary>
        /// ruft einen Wert ab, welcher angibt, ob die bedingte Formatierung aktiv ist,
        /// oder legt diesen fest
        /// </summary>
        public Boolean IsActive
        {
            get { return this.isActive; }
            set
            {
                if (this.isActive != value)
                {
                    this.isActive = value;
                    this.RaisePropertyChanged(nameof(this.IsActive));
                    // Every change of IsActive writes the file at once, so toggling a condition in
                    // the list saves it without a separate call. The constructor sets the field
                    // directly, so no file is written for a fresh instance.
                    this.Save();
                }
            }
        }

        /// <summary>
        /// ruft den Tooltiptext der bedingten Formatierung ab, welcher ihre Tabellendefinition 
        /// in Textform enthält, oder legt diesen fest
        /// </summary>
        public String ToolTip
        {
            get { return this.toolTip; }
            set
            {
                if (this.toolTip != value)
                {
                    this.toolTip = value;
                    this.RaisePropertyChanged(nameof(this.ToolTip));
                }
            }
        }

        /// <summary>
        /// ruft einen Wert ab, welcher angibt, ob der bedingte Formatierung von
        /// der Datenbank Daten übergeben wurden (vergeben ist dabei auch ein gültiger
        /// Zustand), oder legt diesen fest
        /// </summary>
        public Boolean IsLoaded
        {
            get { return this.isLoaded; }
            set
            {
                if (this.isLoaded != value)
                {
                    this.isLoaded = value;
                    this.RaisePropertyChanged(nameof(this.IsLoaded));
                }
            }
        }

        /// <summary>
        /// ruft den Dateipfad der XML-Datei ab, in welcher die bedingte Formatierung gespeichert wird
        /// </summary>
        public String Path => System.IO.Path.Combine(Folder.DynamicConditions, this.Id.ToString("N") + ".xml");

        #endregion

        #region IProceedControl

        /// <summary>
        /// ruft einen Wert ab, welcher angibt, ob der Bedingungsdialog mittels der
        /// "Bestätigen"-Schaltfläche beendet werden kann
        /// </summary>
        public Boolean CanProceed => !String.IsNullOrWhiteSpace(this.Name) && 
                                     !String.IsNullOrWhiteSpace(this.FieldName) && 
                                     !String.IsNullOrWhiteSpace(this.Expression);

        #endregion

        #region Public commands

        /// <summary>
        /// ruft den Befehl zum Bearbeiten der bedingten Formatierung ab
        /// </summary>
        public ICommand ShowEditorCommand => this.CreateOrGetCommand(this.ShowEditor);

        #endregion

        #region Protected functions

        /// <summary>
        /// bestimmt, ob der Dialog zur Bearbeitung der bedingten Formatierung
        /// mit den übergebenen Daten beendet werden kann, oder nicht
        /// </summary>
        /// <returns><see langword="true"/>, wenn der Dialog zur Bearbeitung der bedingten Formatierung
        /// beendet werden kann, andernfalls <see langword="false"/></returns>
        public Boolean Proceed() => true;

        #endregion

        #region Public functions

        /// <summary>
        /// lädt die bedingte Formatierung anhand der übergebenen <see cref="Guid"/> aus dem dynamischen
        /// Ordner und MVVM-konvertiert diese
        /// </summary>
        /// <param name="id">enthält die <see cref="Guid"/> der bedingten Formatierung, die geladen werden soll</param>
        /// <returns><see langword="true"/> bei Erfolg, andernfalls <see langword="false"/></returns>
        public Boolean Load(Guid id)
        {
            // IsLoaded is set before anything else, so it is true even when the file is missing or
            // Load returns false.
            this.IsLoaded = true;
            // Id must be set before the File.Exists check, because Path is derived from it.
            this.Id = id;

            // Datei laden
            if (File.Exists(this.Path))
            {
                // A malformed document throws from XDocument.Load and is not caught here.
                var rootElement = XDocument.Load(this.Path).Root;
                if (rootElement == null) return false;

                // Daten auslesen
                var idElement = rootElement.Element("Id");
                var nameElement = rootElement.Element("Name");
                var fieldNameElement = rootElement.Element("FieldName");
                var expressionElement = rootElement.Element("Expression");
                var foregroundElement = rootElement.Element("Foreground");
                var backgroundElement = rootElement.Element("Background");
                var isForegroundEnabledElement = rootElement.Element("IsForegroundEnabled");
                var isBackgroundEnabledElement = rootElement.Element("IsBackgroundEnabled");

                var fontNameElement = rootElement.Element("FontName");
                var fontSizeElement = rootElement.Element("FontSize");
                var isFontNameEnabledElement = rootElement.Element("IsFontNameEnabled");
                var isFontSizeEnabledElement = rootElement.Element("IsFontSizeEnabled");

                var isBoldElement = rootElement.Element("IsBold");
                var isItalicElement = rootElement.Element("IsItalic");
                var isUnderlineElement = rootElement.Element("IsUnderline");

                var isActiveElement = rootElement.Element("IsActive");
                var toolTipElement = rootElement.Element("ToolTip");

                // The Id stored in the file replaces the one passed in. If the two differ, Path
                // and the later Save point to a different file than the one just read.
                if (idElement != null && Guid.TryParse(idElement.Value, out var parsedId)) this.Id = parsedId;
                else return false;

                // Each failed step returns false at once. Values assigned before that point stay
                // on the instance, so a false result can leave it partly filled.
                if (nameElement != null) this.Name = nameElement.Value;
                else return false;

                if (fieldNameElement != null) this.FieldName = fieldNameElement.Value;
                else return false;

                if (expressionElement != null) this.Expression = expressionElement.Value;
                else return false;

                try
                {
                    // Save writes a Color through its ToString, such as "#FF000000" for black, and
                    // ColorConverter reads that form back. Only FormatException is turned into
                    // false.
                    var color = foregroundElement != null ? ColorConverter.ConvertFromString(foregroundElement.Value) : null;
                    if (color == null) return false;

                    this.Foreground = (Color)color;
                }
                catch (FormatException)
                {
                    return false;
                }

                try
                {
                    var color = backgroundElement != null ? ColorConverter.ConvertFromString(backgroundElement.Value) : null;
                    if (color == null) return false;

                    this.Background = (Color)color;
                }
                catch (FormatException)
                {
                    return false;
                }

                if (isForegroundEnabledElement != null && Boolean.TryParse(isForegroundEnabledElement.Value, out var isForegroundEnabled)) this.IsForegroundEnabled = isForegroundEnabled;
                else return false;

                if (isBackgroundEnabledElement != null && Boolean.TryParse(isBackgroundEnabledElement.Value, out var isBackgroundEnabled)) this.IsBackgroundEnabled = isBackgroundEnabled;
                else return false;

                if (fontNameElement != null) this.FontName = fontNameElement.Value;
                else return false;

                if (fontSizeElement != null && Int32.TryParse(fontSizeElement.Value, out var fontSize)) this.FontSize = fontSize;
                else return false;

                if (isFontNameEnabledElement != null && Boolean.TryParse(isFontNameEnabledElement.Value, out var isFontNameEnabled)) this.IsFontNameEnabled = isFontNameEnabled;
                else return false;

                if (isFontSizeEnabledElement != null && Boolean.TryParse(isFontSizeEnabledElement.Value, out var isFontSizeEnabled)) this.IsFontSizeEnabled = isFontSizeEnabled;
                else return false;

                if (isBoldElement != null && Boolean.TryParse(isBoldElement.Value, out var isBold)) this.IsBold = isBold;
                else return false;

                if (isItalicElement != null && Boolean.TryParse(isItalicElement.Value, out var isItalic)) this.IsItalic = isItalic;
                else return false;

                if (isUnderlineElement != null && Boolean.TryParse(isUnderlineElement.Value, out var isUnderline)) this.IsUnderline = isUnderline;
                else return false;

                // Setting IsActive here writes the file again whenever the stored value differs
                // from the current one. ToolTip has not been read yet at that point, and Save
                // leaves out a blank ToolTip.
                if (isActiveElement != null && Boolean.TryParse(isActiveElement.Value, out var isActive)) this.IsActive = isActive;
                else return false;

                // ToolTip is optional. When it is missing or blank, the previous value of the
                // property is kept rather than cleared.
                if (toolTipElement != null && !String.IsNullOrWhiteSpace(toolTipElement.Value)) this.ToolTip = toolTipElement.Value;
            }

            return true;
        }

        /// <summary>
        /// speichert die bedingte Formatierung in eine XML-Datei
        /// </summary>
        public void Save()
        {
            // Datei erstellen
            var document = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));

            // bedingte Formatierung
            var condition = new XElement("Condition");
            // XElement writes the Guid with hyphens, while Path uses the "N" form without them.
            // Guid.TryParse in Load accepts both.
            condition.SetElementValue("Id", this.Id);
            condition.SetElementValue("Name", this.Name);
            condition.SetElementValue("FieldName", this.FieldName);
            condition.SetElementValue("Expression", this.Expression);
            condition.SetElementValue("Foreground", this.Foreground);
            condition.SetElementValue("Background", this.Background);
            // Booleans are written as "true" or "false", which Boolean.TryParse reads back.
            condition.SetElementValue("IsForegroundEnabled", this.IsForegroundEnabled);
            condition.SetElementValue("IsBackgroundEnabled", this.IsBackgroundEnabled);
            condition.SetElementValue("FontName", this.FontName);
            condition.SetElementValue("FontSize", this.FontSize);
            condition.SetElementValue("IsFontNameEnabled", this.IsFontNameEnabled);
            condition.SetElementValue("IsFontSizeEnabled", this.IsFontSizeEnabled);
            condition.SetElementValue("IsBold", this.IsBold);
            condition.SetElementValue("IsItalic", this.IsItalic);
            condition.SetElementValue("IsUnderline", this.IsUnderline);
            condition.SetElementValue("IsActive", this.IsActive);
            // A blank ToolTip is left out entirely, matching the optional handling in Load.
            if (!String.IsNullOrWhiteSpace(this.ToolTip)) condition.SetElementValue("ToolTip", this.ToolTip);
            document.Add(condition);
            
            // und speichern
            document.Save(this.Path);
        }

        /// <summary>
        /// löscht die aktuelle bedingte Formatierung aus dem dynamischen Ordner
        /// im TTG 8000 GO
        /// </summary>
        public void Delete() => File.Delete(this.Path);

        /// <summary>
        /// wandelt die bedingte Formatierung in eine DevExpress-Formatierung
        /// für die Excelansicht um
        /// </summary>
        /// <param name="gridControl">enthält das DevExpress-Steuerelement,
        /// für das die bedingte Formatierung angewendet werden soll</param>
        /// <returns>ein von DevExpress bereitgestelltes Steuerelement, welches
        /// die Formatierung erzeugt</returns>
        public FormatCondition ToDevExpressCondition(GridControl gridControl)
        {
            // Only properties whose flag is set are assigned; the rest stay unset on the Format,
            // so the grid's normal styling shows through.
            var format = new Format();
            if (this.IsForegroundEnabled) format.Foreground = new SolidColorBrush(this.Foreground);
            if (this.IsBackgroundEnabled) format.Background = new SolidColorBrush(this.Background);
            if (this.IsFontNameEnabled) format.FontFamily = new FontFamily(this.FontName);
            // FontSize is kept in points and converted to device-independent pixels at 96 per
            // inch; for example, 9 pt * 4 / 3 = 12.
            if (this.IsFontSizeEnabled) format.FontSize = Convert.ToDouble(this.FontSize * 4d / 3);
            // Bold, italic and underline have no separate enable flag; their own value decides.
            if (this.IsBold) format.FontWeight = FontWeights.Bold;
            if (this.IsItalic) format.FontStyle = FontStyles.Italic;
            if (this.IsUnderline) format.TextDecorations = new TextDecorationCollection(TextDecorations.Underline);

            // neue Datenbank erzeugen, um Funktion zur Übersetzung von Spaltenbezeichnern verwenden zu können
            var studentDataCollection = new StudentDataCollection(null);

            // Ausdruck konvertieren
            var column = gridControl.Columns.FirstOrDefault(c => studentDataCollection.GetTranslatedFieldName(c.FieldName) == this.FieldName);
            // The stored expression uses translated field names or column headers. The grid needs
            // the internal FieldName, so both forms are mapped back for every column. For example,
            // "[Header]" becomes "[FieldName]".
            var expression = this.Expression;
            foreach (var columnBase in gridControl.Columns)
            {
                var translatedFieldName = studentDataCollection.GetTranslatedFieldName(columnBase.FieldName);
                // The replacement runs column by column on the running result. A translated name
                // or header that matches another column's FieldName text can therefore be
                // rewritten more than once.
                expression = expression.Replace("[" + translatedFieldName + "]", "[" + columnBase.FieldName + "]");
                expression = expression.Replace("[" + columnBase.Header + "]", "[" + columnBase.FieldName + "]");
            }

            // When no column's translated name matches FieldName, column is null and the condition
            // gets a null FieldName.
            return new FormatCondition { FieldName = column?.FieldName, Expression = expression, Format = format };
        }

        /// <summary>
        /// kopiert dieses MVVM-Modell der bedingten Formatierung in ein anderes
        /// </summary>
        /// <param name="otherCondition">das Modell, in welches kopiert wird</param>
        /// <param name="copyId">gibt an, ob die <see cref="Guid"/> übernommen werden soll</param>
        public void CopyTo(ConditionViewModel otherCondition, Boolean copyId = true)
        {
            // Id is copied first so the target's Path is already final when setting IsActive below
            // saves it. With copyId false the copy gets its own file name.
            otherCondition.Id = copyId ? this.Id : Guid.NewGuid();
            otherCondition.Name = this.Name;
            otherCondition.FieldName = this.FieldName;
            otherCondition.Expression = this.Expression;
            otherCondition.Foreground = this.Foreground;
            otherCondition.Background = this.Background;
            otherCondition.IsForegroundEnabled = this.IsForegroundEnabled;
            otherCondition.IsBackgroundEnabled = this.IsBackgroundEnabled;
            otherCondition.FontName = this.FontName;
            otherCondition.FontSize = this.FontSize;
            otherCondition.IsFontNameEnabled = this.IsFontNameEnabled;
            otherCondition.IsFontSizeEnabled = this.IsFontSizeEnabled;
            otherCondition.IsBold = this.IsBold;
            otherCondition.IsItalic = this.IsItalic;
            otherCondition.IsUnderline = this.IsUnderline;
            // This can trigger Save on the target, but only if its IsActive value actually
            // changes.
            otherCondition.IsActive = this.IsActive;
            // IsLoaded is copied as well, so the target reports the same load state as the source.
            otherCondition.IsLoaded = this.IsLoaded;
            otherCondition.ToolTip = this.ToolTip;
        }
        
        /// <summary>
        /// überschreibt die ToString-Methode der Klasse <see cref="ConditionViewModel"/>
        /// und gibt die bedingte Formatierung als Zeichenfolge zurück
        /// </summary>
        /// <returns>die Zeichenfolgendarstellung der bedingten Formatierung</returns>
        public override String ToString() => this.Name;

        #endregion

        #region Private functions

        /// <summary>
        /// The grid's own filter is parked in Tag while the filter editor edits this condition's
        /// expression. FilterEditorUnloaded restores it from there.
        /// </summary>
        private void ShowEditor(Object parameter)
        {
            // aktualisiere globalen Filter im ControllerViewModel
            this.Parent.GridControl.Tag = this.Parent.GridControl.FilterString;

            // aktualisiere Filter in GridView
            this.Parent.GridControl.BeginDataUpdate();
            // A null Expression opens the editor with an empty filter.
            this.Parent.GridControl.FilterString = this.Expression ?? String.Empty;
            // The handler must be attached before ShowFilterEditor, because the editor is created
            // inside that call.
            this.Parent.GridControl.View.FilterEditorCreated += this.OnFilterEditorCreated;

            // Filterdialog in den Designmodus schalten und anzeigen
            // dieser Schalter übernimmt die Korrektur der Spaltenbezeichner
            DesignerProperties.SetIsInDesignMode(this.Parent.GridControl.View, true);
            this.Parent.GridControl.View.ShowFilterEditor(null);
            DesignerProperties.SetIsInDesignMode(this.Parent.GridControl.View, false);
        }
        private void OnFilterEditorCreated(Object sender, FilterEditorEventArgs args)
        {
            // The handler detaches itself, so only the editor opened by this call gets the
            // Unloaded hook. Later editors opened elsewhere are left alone.
            this.Parent.GridControl.View.FilterEditorCreated -= this.OnFilterEditorCreated;
            args.FilterControl.Unloaded += this.FilterEditorUnloaded;
        }
        private void FilterEditorUnloaded(Object sender, RoutedEventArgs args)
        {
            // Filterdialogschließen
            if (sender is DevExpress.Xpf.Editors.Filtering.FilterControl control)
            {
                // This detaches the hook so a reused control does not apply the result twice. If
                // the editor leaves an empty filter, Expression keeps its previous value.
                control.Unloaded -= this.FilterEditorUnloaded;

                // wenn die Bedingung nicht leer ist,
                // korrigiere den Ausdruck
                if (!String.IsNullOrWhiteSpace(this.Parent.GridControl.FilterString)) this.Expression = this.CorrectFieldNames(this.Parent.GridControl.FilterString);

                // zusätzlich globalen Filter zurücksetzen
                this.Parent.GridControl.FilterString = (String)this.Parent.GridControl.Tag;
                
                // zuletzt das Anwenden der Filter wieder aktivieren
                this.Parent.GridControl.EndDataUpdate();
            }
        }
        /// <summary>
        /// This is the reverse of the mapping in ToDevExpressCondition. Internal FieldNames in the
        /// filter string are turned into translated names, so the stored expression uses the
        /// translated names.
        /// </summary>
        private String CorrectFieldNames(String filterString)
        {
            // neue Datenbank erzeugen, um Funktionen zur Durchführung von Übersetzungen nutzen zu können
            var studentDataCollection = new StudentDataCollection(null);

            foreach (var column in this.Parent.GridControl.Columns)
            {
                // sind die Feldnamen übersetzbar, weil sie gültige Felder sind?
                var fieldName = studentDataCollection.GetTranslatedFieldName(column.FieldName) ?? (column.FieldName == "Tendency" ? "Tendenz" : column.FieldName);
                // When GetTranslatedFieldName gives null, "Tendency" is mapped to "Tendenz" and
                // any other field keeps its own name.
                if (fieldName != null) filterString = filterString.Replace("[" + column.FieldName + "]", "[" + fieldName + "]");
            }

            return filterString;
        }
        #endregion
    }
}

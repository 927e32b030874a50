using System;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// Eine Vorlagendatei: ihr Pfad und, wenn sie aus einer Datenweitergabe stammt, ihr Inhalt und ihre Beschreibung.
    /// </summary>
    public sealed class TemplateInfo
    {
        public TemplateInfo(string path)
            : this(path, null, null)
        {
        }

        public TemplateInfo(string path, byte[] content, byte[] note)
        {
            this.Path = path;
            this.Content = content;
            // Description bytes are decoded as UTF-8. Null stays null.
            this.Note = note == null ? null : System.Text.Encoding.UTF8.GetString(note);
        }

        public string Path { get; private set; }

        /// <summary>
        /// Der Dateiname ohne Endung.
        /// </summary>
        public string Name
        {
            // Derived from Path on every call. For example, "…\Zeugnis.repx" gives "Zeugnis".
            get { return System.IO.Path.GetFileNameWithoutExtension(this.Path); }
        }

        public byte[] Content { get; private set; }

        public string Note { get; private set; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalbebex.Ttg.IO;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// Eine Gruppe von Vorlagen, etwa die Kopfbereiche der Zeugnisse: aus ihrem Ordner gelesen oder aus einer Datenweitergabe.
    /// </summary>
    public sealed class TemplateCategory
    {
        public TemplateCategory(string title, string directory, string extension)
        {
            this.Title = title;
            this.Directory = directory;
            this.Extension = extension;
            this.Templates = System.IO.Directory.Exists(directory)
                ? DiskProxy.GetFiles(directory, "*" + extension, SearchOption.AllDirectories).OrderBy(f => f).Select(CreateTemplateInfo).ToList()
                : new List<TemplateInfo>();
        }

        public TemplateCategory(string title, IList<TemplateInfo> templates)
        {
            this.Title = title;
            this.Templates = templates;
        }

        public string Title { get; private set; }

        public string Directory { get; private set; }

        public string Extension { get; private set; }

        public IList<TemplateInfo> Templates { get; private set; }

        public override string ToString()
        {
            return this.Title;
        }

        /// <summary>
        /// Die Beschreibung einer Vorlage steht in einer Textdatei gleichen Namens daneben.
        /// </summary>
        private static TemplateInfo CreateTemplateInfo(string path)
        {
            string notePath = Path.ChangeExtension(path, ".txt");
            return new TemplateInfo(path, null, File.Exists(notePath) ? File.ReadAllBytes(notePath) : null);
        }
    }
}

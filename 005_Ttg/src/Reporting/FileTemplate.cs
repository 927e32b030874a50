using Jalbebex.Ttg.Engine.Security;
using Jalbebex.Ttg.Framework;
using System;
using System.IO;

namespace Jalbebex.Ttg.Reporting
{
    /// <summary>
    /// Represents a file based XpressReporting template.
    /// </summary>
    public sealed class FileTemplate : PersistentTemplate, ILoadable
    {
        /// <summary>
        /// Creates a new instance of the <see cref="FileTemplate"/> class from a file path.
        /// </summary>
        /// <param name="path">Path to the XML representing the report.</param>
        public FileTemplate(string path)
            : base(GetMd5Guid(path), false)
        {
            Path = path;

            // Rewinds the designer's stream when it can, so the whole template is written over the
            // file at Path and not just the unread tail.
            DesignerRequestSave += (s, a) =>
            {
                using (var writer = File.Create(Path))
                {
                    if (a.Value.CanSeek)
                    {
                        a.Value.Seek(0, SeekOrigin.Begin);
                    }
                    a.Value.CopyTo(writer);
                }
            };
        }

        /// <summary>
        /// Path of the related XML file.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Indicates whether the template has been loaded.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Loads the template from disk into memory.
        /// </summary>
        public void Load()
        {
            if (IsLoaded)
            {
                IsLoaded = false;
            }

            // A missing file is not an error. IsLoaded stays false and the in-memory template is
            // left as it was.
            if (File.Exists(Path))
            {
                // Reads the whole file and closes it before parsing, so the file is not held open
                // while LoadFromStream runs.
                var data = File.ReadAllBytes(Path);
                using (var stream = new MemoryStream(data))
                {
                    LoadFromStream(stream, false);
                }
                IsLoaded = true;
            }
        }

        /// <summary>
        /// Saves the template from memory to the disk.
        /// </summary>
        public void Save()
        {
            using (var stream = new MemoryStream())
            {
                SaveToStream(stream);
                File.WriteAllBytes(Path, stream.ToArray());
            }
        }

        /// <summary>
        /// Generates an MD5 Guid from the specified path.
        /// </summary>
        public static Guid GetMd5Guid(string text)
        {
            // The same path text always gives the same id, so a template keeps its identity across
            // runs. The Guid constructor needs exactly 16 bytes.
            return new Guid(Md5.Generate(text));
        }

        public override void ShowDesigner()
        {
            // Loads on first use. If the file does not exist, the designer still opens.
            if (!IsLoaded)
            {
                Load();
            }
            base.ShowDesigner();
        }
    }
}

using System;

namespace Jalbebex.Ttg.Engine.IO
{
    /// <summary>
    /// Die Datei hat nicht das erwartete Format oder ist beschädigt.
    /// </summary>
    [Serializable]
    public sealed class InvalidFileFormatException : Exception
    {
        public InvalidFileFormatException(string path)
            : this(path, null)
        {
        }

        public InvalidFileFormatException(string path, Exception innerException)
            : base("Die Datei \"" + path + "\" ist beschädigt oder hat ein unbekanntes Format.", innerException)
        {
            this.Path = path;
        }

        public string Path { get; private set; }
    }
}

using System.Collections.Generic;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;

namespace Jalbebex.Ttg.Engine.Core
{
    /// <summary>
    /// In-memory key/value store with case-sensitive keys. Subclasses read and write the file at
    /// Path and fill values through the indexer.
    /// </summary>
    public abstract class Configuration
    {
        /// <summary>
        /// Path to file contain information
        /// </summary>
        protected readonly string Path;

        /// <summary>
        /// Dictionary with Key/Value pairs containing information
        /// about a certain entity
        /// </summary>
        private readonly Dictionary<string, object> values;

        protected Configuration([NotNull] string path)
        {
            // Rejects an invalid path before anything is read or stored.
            if (!FileSystem.IsValidPath(path))
            {
                throw new PathNotValidException();
            }

            Path = path;
            values = new Dictionary<string, object>();
        }

        /// <summary>
        /// Loads the Configuration
        /// </summary>
        public abstract void Load();

        /// <summary>
        /// Saves the Configuration
        /// </summary>
        public abstract void Save();

        /// <summary>
        /// Gets/Sets the value associated with the specified key
        /// </summary>
        /// <param name="key"></param>
        /// <returns>Value associated with the specified key</returns>
        /// <exception cref="System.ArgumentNullException">key</exception>
        /// <exception cref="System.ArgumentException">Key cannot be only white space;key</exception>
        public object this[[NotNull] string key]
        {
            get
            {
                Release.Validate<System.ArgumentNullException>(key != null);
                Release.Validate<System.ArgumentException>(!string.IsNullOrWhiteSpace(key));

                object value;
                // A missing key yields null instead of throwing. The setter refuses null, so null
                // always means the key is absent.
                return !values.TryGetValue(key, out value) ? null : value;
            }
            [NotNull]
            set
            {
                Release.Validate<System.ArgumentNullException>(key != null);
                Release.Validate<System.ArgumentException>(!string.IsNullOrWhiteSpace(key));
                Release.Validate<System.ArgumentNullException>(value != null);

                // Overwrites any existing value for the key.
                values[key] = value;
            }
        }

        /// <summary>
        /// Gets list of all the keys in this Configuration
        /// </summary>
        [NotNull]
        public IEnumerable<string> GetKeys()
        {
            // Returns the live key collection. Changing the store while enumerating it throws
            // InvalidOperationException.
            return values.Keys;
        }

        /// <summary>
        /// Removes the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <exception cref="System.ArgumentNullException">key</exception>
        /// <exception cref="System.ArgumentException">Key cannot be only white space;key</exception>
        public void RemoveKey([NotNull] string key)
        {
            Release.Validate<System.ArgumentNullException>(key != null);
            Release.Validate<System.ArgumentException>(!string.IsNullOrWhiteSpace(key));

            // Removing a key that is not present does nothing.
            values.Remove(key);
        }

        /// <summary>
        /// Clear contents from the storage
        /// </summary>
        protected void Clear()
        {
            values.Clear();
        }
    }
}

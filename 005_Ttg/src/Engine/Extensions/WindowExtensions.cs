using System;
using System.Linq;
using System.Windows;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.Extensions
{
    /// <summary>
    /// Provides extension methods, which expand standard features of the <see cref="Window"/> type.
    /// </summary>
    public static class WindowExtensions
    {
        #region Methods

        /// <summary>
        /// Removes the old visual design time theme for visual studio designer.
        /// </summary>
        /// <param name="self">The <see cref="Window"/> instance to apply this extension on.</param>
        public static void RemoveDesignTimeResourceDictionary(this Window self)
        {
            Release.Validate<ArgumentNullException>(self != null);
            // Only dictionaries loaded from a Source can match. Any path ending in "/Generic.xaml"
            // counts, whatever its folder.
            var oldTheme =
                self.Resources.MergedDictionaries
                    .FirstOrDefault(d => d.Source != null && d.Source.AbsolutePath.EndsWith("/Generic.xaml"));

            // At most one dictionary is removed. If none matches, the window's resources stay as
            // they are.
            if (oldTheme != null)
                self.Resources.MergedDictionaries.Remove(oldTheme);
        }
        #endregion
    }
}

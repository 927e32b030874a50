/*
 * Holds one lazily created provider per thread.
 */
namespace DevExpress.Xpf.DataAccess.Native {
    using System;
    using System.Windows;
    using System.Windows.Markup;

    public class DataAccessResourceProvider {
        /// <summary>
        /// ThreadStatic gives each thread its own instance, so threads never share a provider.
        /// </summary>
        [ThreadStatic]
        private static DataAccessResourceProvider instance;

        static DataAccessResourceProvider Instance {
            get {
                return instance ?? (instance = new DataAccessResourceProvider());
            }
        }

        private DataAccessResourceProvider() {
        }
    }
}

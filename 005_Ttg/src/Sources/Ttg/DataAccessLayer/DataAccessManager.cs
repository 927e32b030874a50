namespace Jalbebex.Ttg.DataAccessLayer {
    using System;
    using System.Net;
    using Jalbebex.Ttg.Engine.BusinessLogicLayer;
    using Jalbebex.Ttg.Engine.Core;
    using Jalbebex.Ttg.Engine.DataAccessLayer;
    using Jalbebex.Ttg.Engine.Diagnostics;

    public static class DataAccessManager {
        static DataAccessManager() {
            Provider = new MySqlProvider("localhost", 3306, "Jalbebex" + EntryAssembly.Title, "root");
        }

        [NotNull]
        public static IBusinessObjectProvider Provider { get; private set; }

        public static void SetProvider([NotNull] IBusinessObjectProvider provider) {
            Release.Validate<ArgumentNullException>(provider != null, null);

            if(Provider is IDisposable) {
                ((IDisposable)Provider).Dispose();
            }

            Provider = provider;
        }
    }
}

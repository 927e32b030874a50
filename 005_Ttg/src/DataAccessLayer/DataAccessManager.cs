/*
 * Holds the process-wide business object provider and loads the database through it. A static
 * constructor installs a local MySQL provider by default, and SetProvider can replace it.
 * LoadDatabase first creates the database, then creates and loads one table per business object
 * type.
 */
namespace Jalbebex.Ttg.DataAccessLayer {
    using System;
    using System.Collections.Generic;
    using System.Net;
    using Jalbebex.Ttg.BusinessLogicLayer.Models;
    using Jalbebex.Ttg.Data;
    using Jalbebex.Ttg.Engine.BusinessLogicLayer;
    using Jalbebex.Ttg.Engine.Core;
    using Jalbebex.Ttg.Engine.DataAccessLayer;
    using Jalbebex.Ttg.Engine.Diagnostics;

    public static class DataAccessManager {
        static DataAccessManager() {
            // The database name is "Jalbebex" followed by the entry assembly's title.
            Provider = new MySqlProvider("localhost", 3306, "Jalbebex" + EntryAssembly.Title, "root");
        }

        [NotNull]
        public static IBusinessObjectProvider Provider { get; private set; }

        public static void SetProvider([NotNull] IBusinessObjectProvider provider) {
            Release.Validate<ArgumentNullException>(provider != null, null);

            // The old provider is disposed before it is replaced, so callers must not keep using
            // it afterwards.
            if(Provider is IDisposable) {
                ((IDisposable)Provider).Dispose();
            }

            Provider = provider;
        }

        /// <summary>
        /// Creates the database and the tables that are missing, then loads all business objects into their repositories.
        /// </summary>
        /// <returns> Returns <b>true</b> if every table has been loaded; otherwise <b>false</b>. </returns>
        public static bool LoadDatabase() {
            var mySqlProvider = Provider as MySqlProvider;
            // Only a MySqlProvider is asked to create the database; other providers go straight to
            // the per-type steps.
            if(mySqlProvider != null && !mySqlProvider.CreateDatabase()) {
                return false;
            }

            var businessObjectTypes = new List<Type> { typeof(SchoolClass), typeof(Student), typeof(Subject), typeof(Rating), typeof(TextModule), typeof(Appointment), typeof(Setting) };
            // The comparer decides the order in which types are processed, not their order in the
            // list.
            businessObjectTypes.Sort(new BusinessObjectTypeComparer());

            var isLoaded = true;
            foreach(var businessObjectType in businessObjectTypes) {
                var arguments = new object[0];
                typeof(IBusinessObjectStructureService).GetMethod("CreateStructure").MakeGenericMethod(businessObjectType).Invoke(Provider, arguments);
                // The non-short-circuiting &= means a failed type does not stop the loop. If
                // Rating fails, the later types still load and the method returns false.
                isLoaded &= (bool)typeof(IBusinessObjectDataService).GetMethod("LoadRepository").MakeGenericMethod(businessObjectType).Invoke(Provider, arguments);
            }

            return isLoaded;
        }
    }
}

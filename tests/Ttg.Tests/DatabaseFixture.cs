/*
 * Gives the tests a database of their own and helpers to query it directly. The constructor drops
 * any leftover schema of the same name, points DataAccessManager at it and lets LoadDatabase
 * create the tables. Execute, Count and Reload then read rows or repository copies without going
 * through the model. One instance is shared by every class in the "Database" collection, and it
 * drops the schema again on Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.DataAccessLayer;
using Jalbebex.Ttg.Engine.IO;
using MySql.Data.MySqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalbebex.Ttg.Tests
{
    /// <summary>
    /// Points the program at an empty MariaDB database of its own (on the server .ci/start-mariadb.sh starts)
    /// and at a portable data folder beside the test binaries.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public const string Server = "127.0.0.1";
        /// <summary>
        /// The process id in the name keeps separate test runs on one server apart.
        /// </summary>
        public static readonly string DatabaseName = "JalbebexTtgTests" + Environment.ProcessId;

        public DatabaseFixture()
        {
            Directory.CreateDirectory(Path.Combine(Folder.Root, "Data"));

            // Connects to the "mysql" database because the test schema may not exist yet.
            Execute("DROP DATABASE IF EXISTS `" + DatabaseName + "`", "mysql");

            DataAccessManager.SetProvider(new MySqlProvider(Server, 3306, DatabaseName, "root"));
            IsLoaded = DataAccessManager.LoadDatabase();
        }

        public bool IsLoaded { get; private set; }

        public void Dispose()
        {
            // The provider's connection is closed before its schema is dropped.
            DataAccessManager.Provider.CloseConnection();
            Execute("DROP DATABASE IF EXISTS `" + DatabaseName + "`", "mysql");
        }

        /// <summary>
        /// Opens a new connection for each call and returns the first column of the first row, or
        /// null when no rows come back.
        /// </summary>
        public static object Execute(string commandText, string database = null)
        {
            using (var connection = new MySqlConnection($"Server={Server};Port=3306;Database={database ?? DatabaseName};Uid=root"))
            using (var command = new MySqlCommand(commandText, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public static long Count(string table, string where)
        {
            return Convert.ToInt64(Execute($"SELECT COUNT(*) FROM {table} WHERE {where}"));
        }

        /// <summary>
        /// Loads the table of <typeparamref name="T"/> again and returns the copy of <paramref name="original"/> that was read.
        /// </summary>
        public static T Reload<T>(T original) where T : BusinessObject
        {
            Assert.True(((IBusinessObjectDataService)DataAccessManager.Provider).LoadRepository<T>());

            var repository = (System.Collections.IEnumerable)typeof(T).GetProperty("Repository").GetValue(null);
            // LoadRepository reads the table again into a repository that may still hold the
            // original, so the last entry with the same Id that is a different instance is the
            // copy just read.
            return repository.Cast<T>().Last(b => b.Id == original.Id && !ReferenceEquals(b, original));
        }
    }

    [CollectionDefinition("Database")]
    public sealed class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}

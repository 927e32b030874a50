/*
 * Implements the MySQL side of DatabaseProvider: it builds connection strings, creates the
 * database and its tables, adds columns, and turns business objects into SQL text. Tables and
 * commands are built from each business object type's persistent properties. Identifiers are
 * wrapped in backticks and values are written inline as literals, except where AddField and
 * DatabaseExists bind a parameter. The static DatabaseExists and CreateDatabase open their own
 * short-lived connections to the mysql schema. Instance methods use the base Connection, opening
 * it only when it is closed and closing only what they opened.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Reflection;
using System.Text;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.DataLayer;
using Jalbebex.Ttg.Engine.Diagnostics;
using MySql.Data.MySqlClient;
using System.Linq;
using System.Security;

namespace Jalbebex.Ttg.Engine.DataAccessLayer
{
    public sealed class MySqlProvider : DatabaseProvider
    {
        /// <summary>
        /// Placeholders in order are server, port, database and user id; the protected form appends
        /// the password as {4}.
        /// </summary>
        public const string ConnectionString = "Server={0};Port={1};Database={2};Uid={3}";
        public const string ProtectedConnectionString = "Server={0};Port={1};Database={2};Uid={3};Pwd={4}";

        /// <summary>
        /// Set only by the five-argument constructor, so GetPassword returns null for a provider
        /// built without a password.
        /// </summary>
        private SecureString securePassword;

        public MySqlProvider(string server, int port, string databaseName, string userName)
            : base(string.Format(ConnectionString, server, port, databaseName, userName), DatabaseType.MySql)
        {
            Release.Validate<ArgumentNullException>(server != null);
            // The base constructor has already formatted the connection string by the time these
            // checks run. Port 3306 passes, while 80 or 50000 throws ArgumentOutOfRangeException.
            Release.Validate<ArgumentOutOfRangeException>(port >= 1024 && port <= 49151);
            Release.Validate<ArgumentNullException>(databaseName != null);
            Release.Validate<ArgumentNullException>(userName != null);
        }

        public MySqlProvider(string server, int port, string databaseName, string userName, string password)
            : base(string.Format(ProtectedConnectionString, server, port, databaseName, userName, password), DatabaseType.MySql)
        {
            Release.Validate<ArgumentNullException>(server != null);
            Release.Validate<ArgumentOutOfRangeException>(port >= 1024 && port <= 49151);
            Release.Validate<ArgumentNullException>(databaseName != null);
            Release.Validate<ArgumentNullException>(userName != null);
            Release.Validate<ArgumentNullException>(password != null);

            // Workaround for implementing the secure password functionality.
            this.securePassword = new SecureString();

            // Copies the password one character at a time into the SecureString returned by
            // GetPassword.
            foreach (var c in password)
            {
                this.securePassword.AppendChar(c);
            }
        }

        /// <summary>
        /// True because CreateTable declares every foreign key with ON DELETE CASCADE.
        /// </summary>
        public override bool CanDeleteCascade { get { return true; } }

        /// <summary>
        /// Returns true or false from the server's schema list, and null when no connection could
        /// be created, when a MySqlException is logged, or when the scalar is not a string. Callers
        /// must treat null as "unknown" rather than "absent".
        /// </summary>
        public static bool? DatabaseExists(string server, int port, string databaseName, string userName = "root", string password = null)
        {
            var connection = password == null
                ? (MySqlConnection)DatabaseFactory.CreateConnection(string.Format("Server={0};Port={1};Database={2};Uid={3}", server, port, "mysql", userName), DatabaseType.MySql)
                : (MySqlConnection)DatabaseFactory.CreateConnection(string.Format("Server={0};Port={1};Database={2};Uid={3};Pwd={4}", server, port, "mysql", userName, password), DatabaseType.MySql);

            if (connection != null)
            {
                // The server returns the literal 'True' or 'False', which bool.Parse turns into
                // the result. The name is bound as @DatabaseName rather than placed in the text.
                using (var command = new MySqlCommand("SELECT IF( EXISTS (SELECT SCHEMA_NAME FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = @DatabaseName) , 'True','False') as DB;", connection))
                {
                    command.Parameters.AddWithValue("@DatabaseName", databaseName);

                    try
                    {
                        connection.Open();
                        var result = command.ExecuteScalar() as string;

                        if (result == null)
                        {
                            return null;
                        }

                        return bool.Parse(result);
                    }
                    catch (MySqlException exception)
                    {
                        Event.LogException(exception, true);
                        return null;
                    }
                    finally
                    {
                        // Runs on every exit path, including the early returns above. A failing
                        // Close is ignored so that Dispose still runs.
                        if (connection.State == System.Data.ConnectionState.Open)
                        {
                            try
                            {
                                connection.Close();
                            }
                            catch { }
                        }

                        connection.Dispose();
                    }
                }
            }

            return null;
        }

        public static bool CreateDatabase(string server, int port, string databaseName, string userName = "root", string password = null)
        {
            var connection = password == null
                ? (MySqlConnection)DatabaseFactory.CreateConnection(string.Format("Server={0};Port={1};Database={2};Uid={3}", server, port, "mysql", userName), DatabaseType.MySql)
                : (MySqlConnection)DatabaseFactory.CreateConnection(string.Format("Server={0};Port={1};Database={2};Uid={3};Pwd={4}", server, port, "mysql", userName, password), DatabaseType.MySql);

            if (connection != null)
            {
                // A backtick inside the name is doubled so it stays part of the quoted identifier.
                // For example, a`b becomes `a``b`, and a null name becomes an empty one. IF NOT
                // EXISTS makes a repeated call harmless.
                using (var command = new MySqlCommand(string.Format("CREATE DATABASE IF NOT EXISTS `{0}`", (databaseName ?? string.Empty).Replace("`", "``")), connection))
                {
                    try
                    {
                        connection.Open();
                        command.ExecuteNonQuery();
                    }
                    catch (MySqlException exception)
                    {
                        Event.LogException(exception, true);
                        // False is returned only for a MySqlException, which is logged first.
                        return false;
                    }
                    finally
                    {
                        if (connection.State == System.Data.ConnectionState.Open)
                        {
                            try
                            {
                                connection.Close();
                            }
                            catch { }
                        }
                    }
                }

                connection.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Creates the database this provider connects to, if it does not exist yet.
        /// </summary>
        public bool CreateDatabase()
        {
            var builder = new MySqlConnectionStringBuilder(Connection.ConnectionString);
            // An empty password becomes null so the static helpers choose the connection string
            // without Pwd.
            var password = string.IsNullOrEmpty(builder.Password) ? null : builder.Password;

            // Short-circuits: creation is attempted only when the existence check gives false or
            // null.
            return DatabaseExists(builder.Server, (int)builder.Port, builder.Database, builder.UserID, password) == true ||
                   CreateDatabase(builder.Server, (int)builder.Port, builder.Database, builder.UserID, password);
        }

        public override SecureString GetPassword()
        {
            return securePassword;
        }

        /// <summary>
        /// Adds a NOT NULL column to a table that may already hold rows, in three steps: the column
        /// is added nullable, existing NULLs are filled with the bound default, then it is changed
        /// to NOT NULL. The change comes last so no row is NULL when the constraint is applied. A
        /// DbException at any step is logged and not rethrown, so steps that already ran stay
        /// applied.
        /// </summary>
        public override void AddField(string tableName, string fieldName, string fieldType, object defaultValue)
        {
            var addCommand = string.Format("ALTER TABLE `{0}` ADD `{1}` {2}", tableName, fieldName, fieldType);
            var modifyCommand = string.Format("ALTER TABLE `{0}` MODIFY `{1}` {2} NOT NULL", tableName, fieldName, fieldType);
            var updateCommand = string.Format("UPDATE `{0}` SET `{1}` = @DefaultValue WHERE `{1}` IS NULL", tableName, fieldName);
            var connect = false;

            try
            {
                // Only a connection found closed is opened here, and the flag makes sure only that
                // one is closed afterwards.
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    OpenConnection(true);
                    connect = true;
                }

                using (var command = (MySqlCommand)CreateCommand(addCommand))
                {
                    command.ExecuteNonQuery();
                }

                using (var command = (MySqlCommand)CreateCommand(updateCommand))
                {
                    command.Parameters.AddWithValue("@DefaultValue", defaultValue);
                    command.ExecuteNonQuery();
                }

                using (var command = (MySqlCommand)CreateCommand(modifyCommand))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch (DbException exception)
            {
                Event.LogException(exception, true);
            }
            finally
            {
                if (connect && Connection.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        CloseConnection();
                    }
                    catch (MySqlException) { }
                }
            }
        }

        protected override System.Data.IDbCommand CreateCommand(string commandText)
        {
            // Every command is bound to the provider's shared connection, so the caller must have
            // it open before executing.
            return new MySqlCommand(commandText, (MySqlConnection)Connection);
        }

        /// <summary>
        /// Builds one CREATE TABLE statement: Id first, then a CHAR(36) NOT NULL column per foreign
        /// key named after its business object, then the fields, the foreign-key constraints and
        /// the primary key. Each fragment ends in ", " so the fragments chain into PRIMARY KEY. For
        /// example, table Order with key Customer to Customers and a non-null decimal Total gives
        /// `Id` CHAR(36) NOT NULL, `Customer` CHAR(36) NOT NULL, `Total` DECIMAL(18,4) NOT NULL,
        /// FOREIGN KEY (`Customer`) REFERENCES `Customers` (`Id`) ON DELETE CASCADE, PRIMARY KEY
        /// (`Id`).
        /// </summary>
        protected override bool CreateTable(string tableName, IList<BusinessLogicLayer.ForeignKey> foreignKeys, IList<BusinessLogicLayer.Field> fields)
        {
            var sb = new StringBuilder();

            foreach (var key in foreignKeys)
            {
                sb.Append("`");
                sb.Append(key.BusinessObjectName);
                sb.Append("` ");
                sb.Append(GetFieldType(typeof(Guid)));
                sb.Append(" NOT NULL, ");
            }

            foreach (var field in fields)
            {
                var type = GetFieldType(field.Type, field.Length);
                sb.Append("`");
                sb.Append(field.Name);
                sb.Append("` ");
                sb.Append(type);

                if (!field.AllowNull)
                {
                    sb.Append(" NOT NULL");
                }

                sb.Append(", ");
            }

            var keySb = new StringBuilder();

            foreach (var key in foreignKeys)
            {
                keySb.Append("FOREIGN KEY (`");
                keySb.Append(key.BusinessObjectName);
                keySb.Append("`) REFERENCES `");
                keySb.Append(key.TableName);
                keySb.Append("` (`Id`) ON DELETE CASCADE, ");
            }

            var connected = false;
            var commandText = string.Format("CREATE TABLE IF NOT EXISTS `{0}` (`Id` {1} NOT NULL, {2}{3}PRIMARY KEY (`Id`))", tableName, GetFieldType(typeof(Guid)), sb, keySb);

            try
            {
                using (var command = new MySqlCommand(commandText, (MySqlConnection)Connection))
                {
                    // The connection is opened for anything other than Open, and closed in finally
                    // only when it was opened here.
                    if (Connection.State != System.Data.ConnectionState.Open)
                    {
                        OpenConnection(true);
                        connected = true;
                    }

                    command.ExecuteNonQuery();
                }
            }
            catch (MySqlException exception)
            {
                Event.LogException(exception, true);
                // A MySqlException is logged and reported as false. Any other exception
                // propagates.
                return false;
            }
            finally
            {
                if (connected)
                {
                    try
                    {
                        CloseConnection();
                    }
                    catch (MySqlException) { }
                }
            }

            return true;
        }

        protected override string GetSelectCommandText(Type businessObjectType)
        {
            var tableName = GetTableName(businessObjectType);
            // Selects every column, so rows carry all persisted properties plus any foreign-key
            // columns.
            var commandText = string.Format("SELECT * FROM `{0}`", tableName);
            return commandText;
        }

        /// <summary>
        /// Writes SET assignments for each property marked Persistent but not PrimaryKey, in
        /// reflection order, and targets the row by Id. Values are inlined as literals, as set out
        /// in the branches below.
        /// </summary>
        protected override string GetUpdateCommandText(BusinessObject businessObject)
        {
            var type = businessObject.GetType();
            var tableName = GetTableName(type);
            var assignments = new StringBuilder();

            foreach (var property in type.GetProperties())
            {
                var persistent = property.GetCustomAttributes(typeof(PersistentAttribute), true).FirstOrDefault();
                var primaryKey = property.GetCustomAttributes(typeof(PrimaryKeyAttribute), true).FirstOrDefault();

                if (persistent != null && primaryKey == null)
                {
                    if (assignments.Length > 0)
                    {
                        assignments.Append(", ");
                    }

                    var value = property.GetValue(businessObject, null);

                    // MySql adds micro as a default parameter
                    // make MySql work with SQLite datetime format
                    // this way we can write database independent SQL
                    assignments.Append("`");
                    assignments.Append(property.Name);
                    assignments.Append("` = ");

                    if (value is DateTime)
                    {
                        assignments.Append("'");
                        // Written to whole seconds, so any fraction of a second is dropped.
                        assignments.Append(((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"));
                        assignments.Append("'");
                    }
                    else if (value is decimal)
                    {
                        assignments.Append("'");
                        // The en-US culture makes the decimal separator a point. For example, 12.5
                        // is written as '12.5' whatever the current culture is.
                        assignments.Append(((decimal)value).ToString(CultureInfo.CreateSpecificCulture("en-US")));
                        assignments.Append("'");
                    }
                    else if (value is byte[])
                    {
                        // Byte arrays are stored as Base64 text, which is why GetFieldType maps
                        // byte[] to LONGTEXT.
                        var data = Convert.ToBase64String((byte[])value);
                        assignments.Append("'");
                        assignments.Append(data);
                        assignments.Append("'");
                    }
                    else if (value is string || value is Guid)
                    {
                        assignments.Append("'");
                        // Backslashes are doubled and apostrophes replaced by &#39;. For example,
                        // it's becomes 'it&#39;s', so stored text holds the entity rather than the
                        // apostrophe. A Guid is written through its string form.
                        assignments.Append(value is string ? ((string)value).Replace("\\", "\\\\").Replace("'", "&#39;") : value);
                        assignments.Append("'");
                    }
                    else if (value is BusinessObject)
                    {
                        assignments.Append("'");
                        // A referenced business object is stored by its Id, matching the CHAR(36)
                        // foreign-key columns.
                        assignments.Append(((BusinessObject)value).Id);
                        assignments.Append("'");
                    }
                    else if (value is bool)
                    {
                        // Booleans become 1 or 0 for the TINYINT(1) columns.
                        assignments.Append((bool)value ? 1 : 0);
                    }
                    else
                    {
                        // Null becomes the NULL keyword. Any other value is written in invariant
                        // culture, so a double such as 1.5 uses a point.
                        assignments.Append(value == null ? "NULL" : Convert.ToString(value, CultureInfo.InvariantCulture));
                    }
                }
            }

            var commandText = string.Format("UPDATE `{0}` SET {1} WHERE `Id` = '{2}'", tableName, assignments, businessObject.Id);
            return commandText;
        }

        /// <summary>
        /// Unlike the update text, every Persistent property is included, the primary key among
        /// them. Names and values are appended in the same pass, so column and value positions
        /// always line up.
        /// </summary>
        protected override string GetInsertCommandText(BusinessObject businessObject)
        {
            var type = businessObject.GetType();
            var tableName = GetTableName(type);
            var names = new StringBuilder();
            var values = new StringBuilder();

            foreach (var property in type.GetProperties())
            {
                var persistent = property.GetCustomAttributes(typeof(PersistentAttribute), true).FirstOrDefault();

                if (persistent != null)
                {
                    if (names.Length > 0)
                    {
                        names.Append(", ");
                    }

                    if (values.Length > 0)
                    {
                        values.Append(", ");
                    }

                    names.Append("`");
                    names.Append(property.Name);
                    names.Append("`");
                    var value = property.GetValue(businessObject, null);

                    // Same literal rules as GetUpdateCommandText: DateTime to whole seconds,
                    // Base64 for bytes, en-US decimals, the escaped string form, an Id for
                    // business objects, and 1 or 0 for booleans.
                    if (value is DateTime)
                    {
                        values.Append("'");
                        values.Append(((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"));
                        values.Append("'");
                    }
                    else if (value is byte[])
                    {
                        var data = Convert.ToBase64String((byte[])value);
                        values.Append("'");
                        values.Append(data);
                        values.Append("'");
                    }
                    else if (value is decimal)
                    {
                        values.Append("'");
                        values.Append(((decimal)value).ToString(CultureInfo.CreateSpecificCulture("en-US")));
                        values.Append("'");
                    }
                    else if (value is string || value is Guid)
                    {
                        values.Append("'");
                        values.Append(value is string ? ((string)value).Replace("\\", "\\\\").Replace("'", "&#39;") : value);
                        values.Append("'");
                    }
                    else if (value is BusinessObject)
                    {
                        values.Append("'");
                        values.Append(((BusinessObject)value).Id);
                        values.Append("'");
                    }
                    else if (value is bool)
                    {
                        values.Append((bool)value ? 1 : 0);
                    }
                    else
                    {
                        values.Append(value == null ? "NULL" : Convert.ToString(value, CultureInfo.InvariantCulture));
                    }
                }
            }

            var commandText = string.Format("INSERT INTO `{0}` ({1}) VALUES ({2})", tableName, names, values);
            return commandText;
        }

        protected override string GetDeleteCommandText(BusinessObject businessObject)
        {
            var type = businessObject.GetType();
            var tableName = GetTableName(type);
            // Deletes a single row by Id. Dependent rows in tables that reference it go with it
            // through ON DELETE CASCADE.
            var commandText = string.Format("DELETE FROM `{0}` WHERE `Id` = '{1}'", tableName, businessObject.Id);
            return commandText;
        }

        /// <summary>
        /// Maps CLR types to MySQL column types, treating a nullable form like its base type. Guids
        /// take 36 characters, and byte[] is LONGTEXT because it holds Base64 text.
        /// </summary>
        protected override string GetFieldType(Type type, int? length = null)
        {
            if (type == typeof(Guid) || type == typeof(Guid?))
            {
                return "CHAR(36)";
            }

            if (type == typeof(long) || type == typeof(long?))
            {
                return "BIGINT";
            }

            if (type == typeof(int) || type == typeof(int?))
            {
                return "INT";
            }

            if (type == typeof(bool) || type == typeof(bool?))
            {
                return "TINYINT(1)";
            }

            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                return "DATETIME";
            }

            if (type == typeof(double) || type == typeof(double?))
            {
                return "DOUBLE";
            }

            if (type == typeof(float) || type == typeof(float?))
            {
                return "FLOAT";
            }

            if (type == typeof(decimal) || type == typeof(decimal?))
            {
                return "DECIMAL(18,4)";
            }

            if (type == typeof(byte[]))
            {
                return "LONGTEXT";
            }

            // The default length of 255 matters only for strings. A string with no length gives
            // VARCHAR(255), length 50 gives VARCHAR(50), and int.MaxValue selects LONGTEXT.
            if (!length.HasValue)
            {
                length = 255;
            }

            if (type == typeof(string))
            {
                if (length != int.MaxValue)
                {
                    return string.Format("VARCHAR({0})", length);
                }
                else
                {
                    return "LONGTEXT";
                }
            }

            // Any type not listed above, such as short or char, is rejected with
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }
}

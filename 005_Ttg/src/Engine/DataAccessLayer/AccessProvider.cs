using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Linq;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.DataLayer;
using Jalbebex.Ttg.Engine.UI;
using System.Data;
using System.Data.OleDb;
using Jalbebex.Ttg.Text.Resources;
namespace Jalbebex.Ttg.Engine.DataAccessLayer
{
	/// <summary>
	/// Provides methods for retrieving and manipulating data from an Access database.
	/// </summary>
	public sealed class AccessProvider : DatabaseProvider
	{
		/// <summary>
		/// Represents the connection string used for connections without password.
		/// </summary>
		private const string ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};User Id=admin;Password=;Mode=Share Exclusive;";
		/// <summary>
		/// Represents the connection string used for connections with password.
		/// </summary>
		private const string ProtectedConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Jet OLEDB:Database Password='{1}';Mode=Share Exclusive;";

		/// <summary>
		/// Gets the path for the database file.
		/// </summary>
		public string Path { get; }
		/// <summary>
		/// Null when the provider was created without a password, and GetPassword then returns
		/// null.
		/// </summary>
		private SecureString securePassword;

		/// <summary>
		/// Initializes a new instance of the <see cref="AccessProvider"/> class.
		/// </summary>
		/// <param name="path">Path to the database file.</param>
		/// <exception cref="ArgumentNullException"><paramref name="path"/> is null.</exception>
		public AccessProvider(string path)
			: base(string.Format(ConnectionString, path), DatabaseType.Access)
		{
			// Checked after the base call has already formatted the connection string, where a
			// null path becomes an empty string.
			Release.Validate<ArgumentNullException>(path != null);
			this.Path = path;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AccessProvider"/> class.
		/// </summary>
		/// <param name="path">Path to the database file.</param>
		/// <param name="password">Password to open the database file.</param>
		/// <exception cref="ArgumentNullException"><paramref name="path"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="password"/> is null.</exception>
		public AccessProvider(string path, string password)
			: base(string.Format(ProtectedConnectionString, path, password), DatabaseType.Access)
		{
			Release.Validate<ArgumentNullException>(path != null);
			Release.Validate<ArgumentNullException>(password != null);
			this.Path = path;
			this.securePassword = new SecureString();
			foreach (char c in password)
			{
				this.securePassword.AppendChar(c);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this database supports deleting child records when deleting their parent (cascade).
		/// </summary>
		/// <value>
		/// Always <c>true</c>; deleting parent records deletes their child records.
		/// </value>
		public override bool CanDeleteCascade
		{
			get
			{
				// CreateTable gives every foreign key ON DELETE CASCADE, so deleting a parent row
				// removes its children in the database.
				return true;
			}
		}

		/// <summary>
		/// Creates a new Access database by copying the system default database.
		/// </summary>
		/// <param name="path">Database full path.</param>
		/// <exception cref="System.IO.IOException">Some exceptions related to the method are thrown by the Stream class.</exception>
		public static void CreateDatabase(string path)
		{
			// The resource name must match the embedded file. A missing resource fails the Require
			// check.
			using (Stream stream = typeof(AccessProvider).Assembly.GetManifestResourceStream("Jalbebex.Ttg.Engine.Resources.Binary.Access.mdb"))
			{
				Release.Require(stream != null);
				byte[] buffer = new byte[stream.Length];
				stream.Read(buffer, 0, buffer.Length);
				// FileMode.Create overwrites any existing file at the path.
				using (FileStream fileStream = new FileStream(path, FileMode.Create))
				{
					fileStream.Write(buffer, 0, buffer.Length);
				}
			}
		}


		/// <summary>
		/// Gets the password to unlock the database.
		/// </summary>
		/// <returns>Returns the passwword to unlock the database or a null reference if the database is not protected with a password.</returns>
		public override SecureString GetPassword()
		{
			return this.securePassword;
		}

		/// <summary>
		/// Adds a new field to the same table with the specified name, type and default value.
		/// </summary>
		/// <param name="tableName">The name of the table.</param>
		/// <param name="fieldName">The name of the field.</param>
		/// <param name="fieldType">The type of the field.</param>
		/// <param name="defaultValue">The default value used to initialize all existing records.</param>
		public override void AddField(string tableName, string fieldName, string fieldType, object defaultValue)
		{
			// Table and field names go into brackets as given. The default value is passed as a
			// parameter, not in the SQL text.
			string addCommandText = $"ALTER TABLE [{tableName}] ADD COLUMN [{fieldName}] {fieldType} NOT NULL";
			string updateCommandText = $"UPDATE [{tableName}] SET [{fieldName}] = @DefaultValue WHERE [{fieldName}] IS NULL";
			// Only a connection opened by this call is closed again. A connection that was already
			// open stays open.
			bool isOpen = false;
			try
			{
				if (this.Connection.State == ConnectionState.Closed)
				{
					OpenConnection(true);
					isOpen = true;
				}
				using (OleDbCommand addCommand = (OleDbCommand)CreateCommand(addCommandText))
				{
					addCommand.ExecuteNonQuery();
				}
				using (OleDbCommand updateCommand = (OleDbCommand)CreateCommand(updateCommandText))
				{
					updateCommand.Parameters.AddWithValue("@DefaultValue", defaultValue);
					updateCommand.ExecuteNonQuery();
				}
			}
			catch (DbException exception)
			{
				// Database errors are logged and not rethrown, so callers cannot tell from this
				// method whether the field was added.
				Event.LogException(exception, true);
			}
			finally
			{
				if (isOpen)
				{
					if (this.Connection.State == ConnectionState.Open)
					{
						try
						{
							// Errors while closing are ignored.
							CloseConnection();
						}
						catch (OleDbException)
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates a command object for the current connection.
		/// </summary>
		/// <param name="commandText">A string that represents the SQL command to execute.</param>
		/// <returns>An command object for the current connection.</returns>
		protected override IDbCommand CreateCommand(string commandText)
		{
			return new OleDbCommand(commandText, (OleDbConnection)this.Connection);
		}

		/// <summary>
		/// Creates a table with the specified foreign keys and fields.
		/// </summary>
		/// <param name="tableName">Name of the table.</param>
		/// <param name="foreignKeys">Foreign keys of the table.</param>
		/// <param name="fields">Fields of the table.</param>
		/// <returns>
		/// Returns <c>true</c> if the table is created successfully; otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="tableName"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="foreignKeys"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="fields"/> is null.</exception>
		protected override bool CreateTable(string tableName, IList<ForeignKey> foreignKeys, IList<Field> fields)
		{
			// Column order: foreign-key Guid columns named after the referenced business object,
			// then the fields, then one cascading constraint per foreign key.
			StringBuilder definition = new StringBuilder();
			foreach (ForeignKey foreignKey in foreignKeys)
			{
				if (definition.Length > 0) definition.Append(", ");
				string type = this.GetFieldType(typeof(Guid), null);
				definition.Append("[");
				definition.Append(foreignKey.BusinessObjectName);
				definition.Append("] ");
				definition.Append(type);
				definition.Append(" NOT NULL");
			}
			foreach (Field field in fields)
			{
				if (definition.Length > 0) definition.Append(", ");
				string type = this.GetFieldType(field.Type, field.Length);
				definition.Append("[");
				definition.Append(field.Name);
				definition.Append("] ");
				definition.Append(type);
				if (!field.AllowNull)
				{
					definition.Append(" NOT NULL");
				}
			}
			foreach (ForeignKey foreignKey in foreignKeys)
			{
				if (definition.Length > 0) definition.Append(", ");
				definition.Append("CONSTRAINT ");
				definition.Append("[");
				definition.Append(foreignKey.BusinessObjectName);
				definition.Append("Constraint");
				definition.Append("] ");
				definition.Append(" FOREIGN KEY ([");
				definition.Append(foreignKey.BusinessObjectName);
				definition.Append("]) ");
				definition.Append(" REFERENCES [");
				definition.Append(foreignKey.TableName);
				definition.Append("] ON DELETE CASCADE");
			}
			bool connected = false;
			try
			{
				// Every table gets a Guid primary key column named Id ahead of the other columns.
				using (OleDbCommand command = new OleDbCommand(string.Format("CREATE TABLE [{0}] ([Id] {1} PRIMARY KEY NOT NULL, {2})", tableName, this.GetFieldType(typeof(Guid), null), definition), (OleDbConnection)this.Connection))
				{
					// Same rule as AddField: only a connection opened here is closed in finally.
					if (!IsConnectionOpen)
					{
						OpenConnection(true);
						connected = true;
					}
					command.ExecuteNonQuery();
				}
			}
			catch (OleDbException exception)
			{
				Event.LogException(exception, true);
				// Creation errors are logged and reported as false.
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
					catch (OleDbException)
					{
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Creates the SQL to select all records for the specified business object.
		/// </summary>
		/// <param name="businessObjectType">Business object type.</param>
		/// <returns>
		/// Returns the SQL to select all records for the specified business object.
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="businessObjectType"/> is null.</exception>
		protected override string GetSelectCommandText(Type businessObjectType)
		{
			string tableName = GetTableName(businessObjectType);
			return string.Format("SELECT * FROM [{0}]", tableName);
		}

		/// <summary>
		/// Creates the SQL to update a business object.
		/// </summary>
		/// <param name="businessObject">The business object to update.</param>
		/// <returns>
		/// Returns the SQL to update the business object.
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="businessObject"/> is null.</exception>
		protected override string GetUpdateCommandText(BusinessObject businessObject)
		{
			string tableName = GetTableName(businessObject.GetType());
			StringBuilder updateFields = new StringBuilder();
			// Every public property with the persistent attribute becomes a column of the same
			// name. The primary key is left out of SET and used in WHERE.
			foreach (PropertyInfo property in businessObject.GetType().GetProperties())
			{
				object persistentAttribute = property.GetCustomAttributes(typeof(PersistentAttribute), true).FirstOrDefault();
				object primaryKeyAttribute = property.GetCustomAttributes(typeof(PrimaryKeyAttribute), true).FirstOrDefault();
				if (persistentAttribute != null && primaryKeyAttribute == null)
				{
					if (updateFields.Length > 0) updateFields.Append(", ");
					object value = property.GetValue(businessObject, null);
					updateFields.Append("[");
					updateFields.Append(property.Name);
					updateFields.Append("] = ");
					// Values are embedded as literals: dates as #yyyy-MM-dd HH:mm:ss#, Guids and
					// referenced business objects as {guid {...}}, byte arrays as Base64 text and
					// null as NULL.
					if (value is DateTime)
					{
						updateFields.Append("#");
						updateFields.Append(((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"));
						updateFields.Append("#");
					}
					else if (value is decimal)
					{
						updateFields.Append("'");
						// Decimals are written with the current culture, unlike the last branch,
						// which uses the invariant culture.
						updateFields.Append(((decimal)value).ToString());
						updateFields.Append("'");
					}
					else if (value is byte[])
					{
						string encodedValue = Convert.ToBase64String((byte[])value);
						updateFields.Append("'");
						updateFields.Append(encodedValue);
						updateFields.Append("'");
					}
					else if (value is string)
					{
						updateFields.Append("'");
						// Single quotes are stored as the entity "&#39;", e.g. it's becomes
						// it&#39;s.
						updateFields.Append(((string)value).Replace("'", "&#39;"));
						updateFields.Append("'");
					}
					else if (value is Guid)
					{
						updateFields.Append("{guid {");
						updateFields.Append(value);
						updateFields.Append("}}");
					}
					else if (value is BusinessObject)
					{
						updateFields.Append("{guid {");
						updateFields.Append(((BusinessObject)value).Id);
						updateFields.Append("}}");
					}
					else
					{
						// Other values such as int, bool and double use the invariant culture, so
						// the decimal separator is always '.'.
						updateFields.Append(value == null ? "NULL" : Convert.ToString(value, CultureInfo.InvariantCulture));
					}
				}
			}
			return string.Format("UPDATE [{0}] SET {1} WHERE [Id] = {2}", tableName, updateFields, "{guid {" + businessObject.Id + "}}");
		}

		/// <summary>
		/// Creates the SQL to insert a business object.
		/// </summary>
		/// <param name="businessObject">The business object to insert.</param>
		/// <returns>
		/// Returns the SQL to insert the business object.
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="businessObject"/> is null.</exception>
		protected override string GetInsertCommandText(BusinessObject businessObject)
		{
			string tableName = GetTableName(businessObject.GetType());
			StringBuilder insertFields = new StringBuilder();
			StringBuilder insertValues = new StringBuilder();
			foreach (PropertyInfo property in businessObject.GetType().GetProperties())
			{
				// Same literal rules as the update, but properties with the primary key attribute
				// are included here.
				if (property.GetCustomAttributes(typeof(PersistentAttribute), true).FirstOrDefault() != null)
				{
					if (insertFields.Length > 0) insertFields.Append(", ");
					if (insertValues.Length > 0) insertValues.Append(", ");
					insertFields.Append("[");
					insertFields.Append(property.Name);
					insertFields.Append("]");
					object value = property.GetValue(businessObject, null);
					if (value is DateTime)
					{
						insertValues.Append("#");
						insertValues.Append(((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"));
						insertValues.Append("#");
					}
					else if (value is byte[])
					{
						string encodedValue = Convert.ToBase64String((byte[])value);
						insertValues.Append("'");
						insertValues.Append(encodedValue);
						insertValues.Append("'");
					}
					else if (value is string)
					{
						insertValues.Append("'");
						insertValues.Append(((string)value).Replace("'", "&#39;"));
						insertValues.Append("'");
					}
					else if (value is decimal)
					{
						insertValues.Append("'");
						insertValues.Append(((decimal)value).ToString());
						insertValues.Append("'");
					}
					else if (value is Guid)
					{
						insertValues.Append("{guid {");
						insertValues.Append(value);
						insertValues.Append("}}");
					}
					else if (value is BusinessObject)
					{
						insertValues.Append("{guid {");
						insertValues.Append(((BusinessObject)value).Id);
						insertValues.Append("}}");
					}
					else
					{
						insertValues.Append(value == null ? "NULL" : Convert.ToString(value, CultureInfo.InvariantCulture));
					}
				}
			}
			return string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", tableName, insertFields, insertValues);
		}

		/// <summary>
		/// Creates the SQL to delete a business object.
		/// </summary>
		/// <param name="businessObject">The business object to delete.</param>
		/// <returns>
		/// Returns the SQL to delete the business object.
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="businessObject"/> is null.</exception>
		protected override string GetDeleteCommandText(BusinessObject businessObject)
		{
			string tableName = GetTableName(businessObject.GetType());
			// Deletes by Id only, and child rows follow through the cascading constraints.
			return string.Format("DELETE FROM [{0}] WHERE [Id] = {1}", tableName, "{guid {" + businessObject.Id + "}}");
		}

		/// <summary>
		/// Returns the related Access data type.
		/// </summary>
		/// <param name="type">The type for a field, variable, parameter or constant.</param>
		/// <param name="length">Maximum length in bytes (1 character is 2 bytes) for a type that requires length.</param>
		/// <returns>Returns the Access data type.</returns>
		/// <exception cref="NotSupportedException">Type <paramref name="type"/> is not supported.</exception>
		protected override string GetFieldType(Type type, int? length = null)
		{
			// Nullable and plain forms map to the same Access type. Nullability comes from NOT
			// NULL in CreateTable.
			if (type == typeof(Guid) || type == typeof(Guid?))
			{
				return "UNIQUEIDENTIFIER";
			}
			if (type == typeof(int) || type == typeof(int?))
			{
				return "INTEGER";
			}
			if (type == typeof(bool) || type == typeof(bool?))
			{
				return "BIT";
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
				return "SINGLE";
			}
			if (type == typeof(decimal) || type == typeof(decimal?))
			{
				return "CURRENCY";
			}
			// Byte arrays are stored as Base64 text, so they need a text column.
			if (type == typeof(byte[]))
			{
				return "LONGTEXT";
			}
			// Strings default to 255. A length of int.MaxValue gives LONGTEXT, and e.g. 50 gives
			// "TEXT(50)".
			if (length == null)
			{
				length = 255;
			}
			if (type == typeof(string))
			{
				if (length != int.MaxValue)
				{
					return string.Format("TEXT({0})", length);
				}
				return "LONGTEXT";
			}
			// Any other type, enums included, is rejected.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Compacts a Microsoft Access database.
		/// </summary>
		/// <param name="databasePath">The full path of the source database.</param>
		/// <param name="databasePassword">The database password.</param>
		/// <returns>
		/// Returns <c>true</c> if the database was compacted successfully; otherwise, <c>false</c>.
		/// </returns>
		public static bool Compact(string databasePath, SecureString databasePassword = null)
		{
			// Compacts into a .bak file beside the database and copies it over the original only
			// when compaction succeeded. Every failure is shown and returns false.
			object jet = null;
			try
			{
				// Without a registered JRO.JetEngine, the ProgID lookup yields null and
				// CreateInstance throws.
				jet = Activator.CreateInstance(Type.GetTypeFromProgID("JRO.JetEngine"));
			}
			catch (Exception e)
			{
				ShowError(e);
				if (jet != null)
				{
					Marshal.ReleaseComObject(jet);
				}
				return false;
			}
			// Data.mdb becomes Data.bak in the same folder. An old copy is deleted first, since
			// CompactDatabase needs a target that does not exist yet.
			string tempPath = System.IO.Path.ChangeExtension(databasePath, ".bak");
			if (File.Exists(tempPath))
			{
				try
				{
					File.Delete(tempPath);
				}
				catch (IOException e)
				{
					ShowError(e);
					Marshal.ReleaseComObject(jet);
					return false;
				}
			}
			object[] parameters;
			// Engine Type=5 writes the target in Jet 4.0 format. With a password, the same
			// password is set on the target, so the compacted copy stays protected.
			if (databasePassword == null)
			{
				parameters = new object[] { "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + databasePath, string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Jet OLEDB:Engine Type=5", tempPath) };
			}
			else
			{
				string password = Marshal.PtrToStringBSTR(Marshal.SecureStringToBSTR(databasePassword));
				parameters = new object[] { string.Format("Provider=Microsoft.Jet.OLEDB.4.0; Data Source={0};Jet OLEDB:Database Password='{1}'", databasePath, password), string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Jet OLEDB:Database Password='{1}';Jet OLEDB:Engine Type=5", tempPath, password) };
			}
			try
			{
				// Late-bound call, so no interop reference to JRO is needed.
				jet.GetType().InvokeMember("CompactDatabase", BindingFlags.InvokeMethod, null, jet, parameters);
			}
			catch (Exception e)
			{
				ShowError(e);
				Marshal.ReleaseComObject(jet);
				return false;
			}
			try
			{
				// If copying fails, the original stays untouched and false is returned.
				File.Copy(tempPath, databasePath, true);
				File.Delete(tempPath);
			}
			catch (IOException e)
			{
				ShowError(e);
				Marshal.ReleaseComObject(jet);
				return false;
			}
			// The COM object is released on every path after it was created.
			Marshal.ReleaseComObject(jet);
			return true;
		}

		/// <summary>
		/// Shows the error message.
		/// </summary>
		private static void ShowError(Exception exception)
		{
			// Every failure in Compact shows this same message, with the exception passed along
			// for details.
			Dialog.ShowError("Die Datenbank konnte nicht komprimiert werden", "Sie können auch ohne Komprimierung der Datenbank weiterarbeiten, jedoch wird diese mit der Zeit immer größer und dadurch anfälliger für Datenbankfehler.", exception, true, false);
		}
	}
}

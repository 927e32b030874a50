using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Security;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.DataLayer;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.DataAccessLayer
{
/// <summary>
/// Represents a database provider.
/// </summary>
/// <remarks>
/// Database providers are the gate way to the database.
/// They provide functionality for executing various database tasks such as loading data, saving and deleting data,
/// and executing arbitrary commands.
/// </remarks>
public abstract class DatabaseProvider : IBusinessObjectProvider, IBusinessObjectStructureService, IBusinessObjectDataService, IDisposable
{
/// <summary>
/// Represents the data of the ConnectionStateChanged event.
/// </summary>
public class ConnectionStateChangedEventArgs : EventArgs
{
/// <summary>
/// Initializes a new instance of the ConnectionStateChangedEventArgs class.
/// </summary>
/// <param name="isOpen"> Specifies whether a connection is open. </param>
public ConnectionStateChangedEventArgs(bool isOpen)
{
IsOpen = isOpen;
}

/// <summary>
/// Gets the value indicating whether a connection is open.
/// </summary>
public bool IsOpen { get; private set; }
}

/// <summary>
/// Raised with true just before an open attempt and with false after a failed open or any close
/// attempt. It is not raised when the connection is already in the requested state.
/// </summary>
public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

/// <summary>
/// Gets a value indicating whether this database connection provider has been disposed.
/// </summary>
/// <remarks>
/// Returns <b>true</b> if disposed; otherwise <b>false</b>.
/// </remarks>
public bool IsDisposed { get; private set; }

/// <summary>
/// Gets a value indicating whether the connection is open.
/// </summary>
public bool IsConnectionOpen { get; private set; }

/// <summary>
/// Gets the underlying database connection.
/// </summary>
public IDbConnection Connection { get; private set; }

/// <summary>
/// Gets a value indicating whether to cascade delete the dependent objects.
/// </summary>
/// <value> Returns <b>true</b> to cascade, <b>false</b> to set dependent fields to <b>null</b>. </value>
public abstract bool CanDeleteCascade { get; }

/// <summary>
/// Gets the connection password for accessing the database.
/// </summary>
public abstract SecureString GetPassword();

/// <summary>
/// Adds a new field to a database table.
/// </summary>
/// <param name="tableName"> The table name. </param>
/// <param name="fieldName"> The field name. </param>
/// <param name="fieldType"> The field's datatype. </param>
/// <param name="defaultValue"> The default value of the new field. </param>
public abstract void AddField(string tableName, string fieldName, string fieldType,
object defaultValue);

/// <summary>
/// Creates a new instance of the database command.
/// </summary>
protected abstract IDbCommand CreateCommand(string commandText);

/// <summary>
/// Creates a database table.
/// </summary>
/// <param name="tableName"> Name of the table to create. </param>
/// <param name="foreignKeys"> A list of foreign keys contained by the table. </param>
/// <param name="fields"> A list of the fields to create. A database field supports only basic datatypes. </param>
/// <returns>
/// Returns <b>true</b> if a table has been successfully created;
/// otherwise <b>false</b>.
/// <note type="note">
/// If the table already exists in the database the method returns <b>false</b>.
/// </note>
/// </returns>
protected abstract bool CreateTable([NotNull] string tableName, [NotNull] IList<ForeignKey> foreignKeys,
[NotNull] IList<Field> fields);

/// <summary>
/// Gets the provider specific select command text for the specific business object type.
/// </summary>
/// <param name="businessObjectType"> Business object type to get the command text. </param>
/// <returns> Returns select command text according to the provider. </returns>
protected abstract string GetSelectCommandText([NotNull] Type businessObjectType);

/// <summary>
/// Gets the provider specific update command text for the specific business object type.
/// </summary>
/// <param name="businessObject"> The document entry to get the command text. </param>
/// <returns> Returns update command text according to the provider. </returns>
protected abstract string GetUpdateCommandText([NotNull] BusinessObject businessObject);

/// <summary>
/// Gets the provider specific insert command text for the specific business object type.
/// </summary>
/// <param name="businessObject"> The document entry to get the command text. </param>
/// <returns> Returns insert command text according to the provider. </returns>
protected abstract string GetInsertCommandText([NotNull] BusinessObject businessObject);

/// <summary>
/// Gets the provider specific delete command text for the specific business object type.
/// </summary>
/// <param name="businessObject"> The document entry to get the command text. </param>
/// <returns> Returns delete command text according to the provider. </returns>
protected abstract string GetDeleteCommandText([NotNull] BusinessObject businessObject);

/// <summary>
/// Gets the provider specific field type of the specified .NET type.
/// </summary>
/// <param name="type"> The .NET type to get the right field type. </param>
/// <param name="length">
/// The maximum allowed known size of the value represented by the <paramref name="type" />.
/// This param is used with variable sized types such as <see cref="string" />.
/// </param>
/// <returns> Returns provider specific type. </returns>
protected abstract string GetFieldType(Type type, int? length = null);

/// <summary>
/// Initializes a new instance of the DatabaseProvider class.
/// </summary>
protected DatabaseProvider(string connectionString, DatabaseType databaseType)
{
#region Validation

// @cop-disable-next-line(universal-resource)
Release.Validate<ArgumentNullException>(connectionString != null);

#endregion

// The connection is only created here; it is opened on demand by OpenConnection or by the data
// methods.
Connection = DatabaseFactory.CreateConnection(connectionString, databaseType);
}

/// <summary>
/// Opens the database connection.
/// </summary>
/// <param name="catchExceptions"> Indicates whether to catch and log exceptions or rethrow them. </param>
/// <returns> Returns <b>true</b> if the connection has been successfully opened; otherwise <b>false</b>. </returns>
/// <exception cref="Exception"> Connection could not be opened. </exception>
public bool OpenConnection(bool catchExceptions = true)
{
// Returns true without raising ConnectionStateChanged when already open.
if (Connection.State == ConnectionState.Open)
return true;
try
{
// The true notification goes out before Open is attempted, so a handler can see true followed by
// false when opening fails.
RaiseConnectionStateChanged(true);
Connection.Open();
IsConnectionOpen = true;
}
catch (DbException e) when (catchExceptions)
{
// Only a DbException is caught, and only when catchExceptions is true. Otherwise the exception
// from Open propagates to the caller.
Event.LogException(e);

try
{
// Close only if the connection actually reached Open. Close errors are swallowed so that this
// method still returns false.
if (Connection.State == ConnectionState.Open)
{
try
{
CloseConnection();
}
catch (DbException) {}
}
}
finally
{
RaiseConnectionStateChanged(false);
}
return false;
}
return true;
}

/// <summary>
/// The handler is copied to a local so that a handler unsubscribing between the null check and the
/// call cannot cause a NullReferenceException.
/// </summary>
private void RaiseConnectionStateChanged(bool newValue)
{
var connectionStateChanged = ConnectionStateChanged;
if (connectionStateChanged != null)
connectionStateChanged(this, new ConnectionStateChangedEventArgs(newValue));
}

/// <summary>
/// Closes the database connection.
/// </summary>
/// <returns> Returns <b>true</b> if the connection has been successfully closed; otherwise <b>false</b>. </returns>
/// <exception cref="Exception"> Connection could not be closed. </exception>
public bool CloseConnection()
{
// Returns true without raising ConnectionStateChanged when already closed.
if (Connection.State == ConnectionState.Closed)
return true;
try
{
Connection.Close();
IsConnectionOpen = false;
}
catch (DbException e)
{
Event.LogException(e);

return false;
}
finally
{
// False is reported even when Close throws, so subscribers hear "closed" whether or not the close
// succeeded.
RaiseConnectionStateChanged(false);
}

return true;
}

/// <summary>
/// Creates a database structure sufficient for saving and loading of a business object of the specified type.
/// </summary>
/// <typeparam name="T"> Type of the <see cref="BusinessObject" /> to create the structure for. </typeparam>
/// <returns> Returns <b>true</b> if the structure has been created; otherwise <b>false</b>. </returns>
public bool CreateStructure<T>() where T : BusinessObject
{
// One table per business object type, named by its BusinessObjectAttribute.
var businessObjectType = typeof (T);

// the new table is named according to the type of the document entry

var tableName = GetTableName(businessObjectType);

// create a complete list of the constraints to ensure data integrity

var foreignKeys = new List<ForeignKey>();
// Primary-key properties go into neither list; the provider's CreateTable supplies the key column
// itself.
var fields = new List<Field>();
// for each property of the document entry type check if it is a primary/foreign key of a data field
foreach (var propertyInfo in businessObjectType.GetProperties()) 
{
// primary key?
var attribute = propertyInfo.GetCustomAttributes(typeof(PrimaryKeyAttribute), true).FirstOrDefault();

// Precedence is primary key, then foreign key, then persistent field. A property carrying several
// of these attributes is counted only once.
if (attribute == null)
{
// foreign key?
attribute = propertyInfo.GetCustomAttributes(typeof (ForeignKeyAttribute), true).FirstOrDefault();
if (attribute != null)
{
var foreignKeyAttribute = (ForeignKeyAttribute)attribute;
var foreignKeysBusinessObjectType = foreignKeyAttribute.BusinessObjectType;
// determine the referenced table name
var foreignKeysTableName = GetTableName(foreignKeysBusinessObjectType);
// The column is named after the referenced type's Name. For example, a property referencing type
// Customer gives a column "Customer" pointing at that type's table.
foreignKeys.Add(new ForeignKey(foreignKeysTableName, foreignKeysBusinessObjectType.Name));
}
else
{
// field?
attribute = propertyInfo.GetCustomAttributes(typeof (PersistentAttribute), true).FirstOrDefault();
if (attribute != null)
{
int? fieldLength = null;

var maxLengthAttribute =
propertyInfo.GetCustomAttributes(typeof (MaxLengthAttribute), true).FirstOrDefault();
if (maxLengthAttribute != null)
{
// MaxLength wins over Length. int.MaxValue means "unbounded" to GetFieldType (LONGTEXT for MySQL).
fieldLength = int.MaxValue;
}
else
{
var lengthAttribute =
(LengthAttribute)
propertyInfo.GetCustomAttributes(typeof (LengthAttribute), true).FirstOrDefault();
if (lengthAttribute != null)
fieldLength = ((LengthAttribute)lengthAttribute).Value;
}

// required for strings
if (propertyInfo.PropertyType == typeof (string) && !fieldLength.HasValue)
fieldLength = 255;

// add the field

fields.Add(new Field(propertyInfo.Name, propertyInfo.PropertyType, fieldLength, false));
}
}
}
}

// create and return the structure
return CreateTable(tableName, foreignKeys, fields);
}

/// <summary>
/// Loads the data of the business objects of the specified type, adding missing fields to the table first.
/// </summary>
/// <typeparam name="T"> Type of the business objects. </typeparam>
/// <returns> Returns <b>true</b> if the data has been loaded; otherwise <b>false</b>. </returns>
public bool LoadRepository<T>()
where T : BusinessObject
{
var businessObjectType = typeof (T);

var selectCommandText = GetSelectCommandText(businessObjectType);

// The connection is closed at the end only if this method opened it. A connection the caller
// already holds stays open.
var isNewConnection = false;
try
{
// Only the Closed state triggers an open; any other state is used as it is.
if (Connection.State == ConnectionState.Closed)
{
if (!OpenConnection())
return false;
isNewConnection = true;
}

using (var command = CreateCommand(selectCommandText))
{
// retrieve current fields

var fields = new List<string>();
// This first read only collects column names. Its reader is disposed before the schema is altered.
using (var reader = command.ExecuteReader())
{
for (var i = 0; i < reader.FieldCount; i++) 
{
var currentFieldName = reader.GetName(i);
fields.Add(currentFieldName);
}
}

// declare new fiels
var properties =
businessObjectType.GetProperties().Where(
p => p.GetCustomAttributes(typeof (PersistentAttribute), true).FirstOrDefault() != null).ToArray();
var tableName = GetTableName(businessObjectType);
foreach (var propertyInfo in properties)
{
// filter out existing fields
var propertyName = propertyInfo.Name;
// List.Contains is case-sensitive, so column names must match property names exactly or the column
// is added again.
if (fields.Contains(propertyName))
continue;

var propertyType = propertyInfo.PropertyType;
// Nullable<T> is unwrapped so the default below is built from T. For example, int? yields 0,
// whereas Activator.CreateInstance(typeof(int?)) yields null.
if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
{
// get the underlying type argument
propertyType = propertyType.GetGenericArguments()[0];
}

int? length = null;
var maxLengthAttribute = propertyInfo.GetCustomAttributes(typeof(MaxLengthAttribute), true).FirstOrDefault();
if (maxLengthAttribute != null)
{
length = int.MaxValue;
}
else
{
var lengthAttribute = propertyInfo.GetCustomAttributes(typeof(LengthAttribute), true).FirstOrDefault();
if (lengthAttribute != null)
length = ((LengthAttribute) lengthAttribute).Value;
}

// required for strings
if (propertyInfo.PropertyType == typeof(string) && !length.HasValue)
length = 255;

var fieldType = GetFieldType(propertyType, length);
var defaultValueAttribute = (DefaultValueAttribute) propertyInfo.GetCustomAttributes(typeof(DefaultValueAttribute), true).FirstOrDefault();

// Default order: the DefaultValueAttribute value, else "" for strings, else the zero value of the
// type (0, false, Guid.Empty).
var nonNullDefaultValueAttribute = defaultValueAttribute != null
? defaultValueAttribute.Value
: (propertyType == typeof(string) ? string.Empty : Activator.CreateInstance(propertyType));

// Existing rows get this value, so the provider's AddField is expected to backfill them before
// making the column required.
AddField(tableName, propertyName, fieldType, nonNullDefaultValueAttribute);
}

// populate the repository; the records are read first, so that loading an object may save it
var records = new DataTable();
// The command runs a second time so that columns added above are present in the loaded rows.
using (var reader = command.ExecuteReader())
{
records.Load(reader);
}

using (var reader = records.CreateDataReader())
{
while (reader.Read())
{
// The true argument allows a non-public constructor. The instance is not kept here, so Load alone
// determines its effect.
var businessObject = (BusinessObject)Activator.CreateInstance(businessObjectType, true);
businessObject.Load(reader);
}
}
}

// Also true when the table holds no rows.
return true;
}
catch (DbException e)
{
Event.LogException(e);
return false;
}
finally
{
// Close errors are swallowed so they neither replace the return value nor mask the original
// exception.
if (isNewConnection)
{
try
{
CloseConnection();
}
catch (DbException) { }
}
}
}

/// <summary>
/// Saves the business object to the database.
/// </summary>
/// <param name="businessObject"> Business object to save. </param>
/// <returns> Returns <b>true</b> if the object has been successfully saved; otherwise <b>false</b>. </returns>
public bool SaveBusinessObject([NotNull] BusinessObject businessObject)
{
// A persistent property that is null rejects the save before the database is touched, with no log
// entry.
var properties = businessObject.GetType().GetProperties();

// persist objects only when all required fields are supplied
foreach (var property in properties)
{
var attribute = property.GetCustomAttributes(typeof(PersistentAttribute), true).FirstOrDefault();
if (attribute == null)
continue;

// do not save where the value is null
if (property.GetValue(businessObject, null) == null)
return false;
}

// Any state other than Open counts as not yet open, so it is opened here and closed again
// afterwards.
var isNewConnection = Connection.State != ConnectionState.Open;
var rowsAffected = 0;
try
{
if (isNewConnection && !OpenConnection())
return false;

// IsNew decides between INSERT and UPDATE. An UPDATE that matches no row affects 0 records and
// yields false below.
var commandText = businessObject.IsNew
? GetInsertCommandText(businessObject)
: GetUpdateCommandText(businessObject);

using (var command = CreateCommand(commandText))
rowsAffected = command.ExecuteNonQuery();
}
catch (DbException e)
{
Event.LogException(e);
return false;
}
finally
{
if (isNewConnection)
{
try
{
CloseConnection();
}
catch (DbException){}
}
}

// the business object has been saved correctly only if single record has been affected
return rowsAffected == 1;
}

/// <summary>
/// Deletes the business object from the database.
/// </summary>
/// <param name="businessObject"> Business object to delete. </param>
/// <returns> Returns <b>true</b> if the object has been successfully deleted; otherwise <b>false</b>. </returns>
public bool DeleteBusinessObject([NotNull] BusinessObject businessObject)
{
var isNewConnection = Connection.State != ConnectionState.Open;
try
{
if (isNewConnection && !OpenConnection())
return false;

var commandText = GetDeleteCommandText(businessObject);

using (var command = CreateCommand(commandText))
command.ExecuteNonQuery();
}
catch (DbException e)
{
Event.LogException(e);
return false;
}
finally
{
if (isNewConnection)
{
try
{
CloseConnection();
}
catch (DbException){}
}
}

// Returns true whatever row count the delete reported, including 0 when no row matched.
return true;
}

/// <summary>
/// Executes a command on the underlying data connection.
/// </summary>
/// <returns> Returns a number of affected records, if possible; otherwise -1. </returns>
/// <exception cref="DbException"> Unable to execute the commandText. </exception>
public int ExecuteCommand(string commandText)
{
// The connection is neither opened nor closed here, so the caller must open it. Exceptions
// propagate unlogged.
using (var command = CreateCommand(commandText))
{
var rowsAffected = command.ExecuteNonQuery();

return rowsAffected;
}
}

/// <summary>
/// Releases all connection resources.
/// </summary>
/// <exception cref="DbException">
/// An exception occurred while attempting to release database resources.
/// </exception>
public void Dispose()
{
// A second Dispose is a no-op. The connection is disposed directly, so no ConnectionStateChanged
// event is raised.
if (IsDisposed)
return;

Connection.Dispose();

IsDisposed = true;
}

[NotNull]
protected static string GetTableName([NotNull] Type businessObjectType)
{
var tableAttribute = businessObjectType.GetCustomAttributes(typeof (BusinessObjectAttribute), true).FirstOrDefault();
#region Validation
// The type must carry a BusinessObjectAttribute; its Name is the table name.
Release.Require(tableAttribute != null);
#endregion
return ((BusinessObjectAttribute) tableAttribute).Name;
}

[NotNull]
protected static PropertyInfo GetPrimaryKeyProperty([NotNull]Type businessObjectType)
{
// Returns the first property in reflection order that carries PrimaryKeyAttribute.
return businessObjectType.GetProperties().Where(p => p.GetCustomAttributes(typeof(PrimaryKeyAttribute), true).FirstOrDefault() != null).FirstOrDefault();
}
}
}

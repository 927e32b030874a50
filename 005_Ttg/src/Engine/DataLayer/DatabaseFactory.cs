using Jalbebex.Ttg.Engine.Diagnostics;
using System;
using System.ComponentModel;
using System.Data;
using MySql.Data.MySqlClient;
namespace Jalbebex.Ttg.Engine.DataLayer
{
	/// <summary>
	/// Represents a factory to create or initialize ADO.NET classes.
	/// </summary>
	/// <example>
	/// <see cref="System.Data.OleDb"/> and <see cref="MySql.Data.MySqlClient"/> are ADO.NET classes.
	/// </example>
	internal static class DatabaseFactory
	{

		/// <summary>
		/// Creates an instance of the appropriate connection class for the specified database type.
		/// </summary>
		/// <param name="databaseType">The database type of the relational database management system.</param>
		/// <returns>Returns an instance of the <see cref="IDbConnection"/> interface for specified relational database type.</returns>
		/// <param name="connectionString">The connection string of the relational database management system.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="connectionString"/> is null.</exception>
		/// <exception cref="System.ComponentModel.InvalidEnumArgumentException">Value of <paramref name="databaseType"/> is not valid.</exception>
		/// <exception cref="System.ArgumentException">Invalid connection string.</exception>
		[NotNull]
		internal static IDbConnection CreateConnection([NotNull]string connectionString, DatabaseType databaseType)
		{
			Release.Validate<ArgumentNullException>(connectionString != null);
			// The enum is checked before the switch. An undefined value throws
			// InvalidEnumArgumentException instead of falling through the switch.
			Release.Validate<InvalidEnumArgumentException>(Enum.IsDefined(typeof(DatabaseType), databaseType));
			IDbConnection connection = null;
			switch (databaseType)
			{
				// Access and Access2007 both use OleDb. Any difference between them has to be in
				// the connection string.
				case DatabaseType.Access:
					// The constructor only parses the connection string; no connection to the
					// server is opened here.
					connection = new System.Data.OleDb.OleDbConnection(connectionString);
					break;
				case DatabaseType.Access2007:
					connection = new System.Data.OleDb.OleDbConnection(connectionString);
					break;
				case DatabaseType.MySql:
					connection = new MySqlConnection(connectionString);
					break;
			}
			return connection;
		}

		/// <summary>
		/// Creates an instance of the appropriate command class for the specified database type.
		/// </summary>
		/// <param name="databaseType">The database type of the relational database management system.</param>
		/// <returns>Returns an instance of the <see cref="IDbCommand"/> interface for specified relational database type.</returns>
		/// <param name="connection">The connection class of the relational database management system.</param>
		/// <param name="commandText">The SQL statement to execute.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="connection"/> is null.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="commandText"/> is null.</exception>
		/// <exception cref="System.ComponentModel.InvalidEnumArgumentException">Value of <paramref name="databaseType"/> is not valid.</exception>
		[NotNull]
		internal static IDbCommand CreateCommand([NotNull]IDbConnection connection, DatabaseType databaseType, [NotNull]string commandText)
		{
			Release.Validate<ArgumentNullException>(connection != null);
			// The type must be the one the connection was created with. Each case below casts the
			// connection to that provider's concrete class.
			Release.Validate<InvalidEnumArgumentException>(Enum.IsDefined(typeof(DatabaseType), databaseType));
			Release.Validate<ArgumentNullException>(commandText != null);
			IDbCommand command = null;
			switch (databaseType)
			{
				case DatabaseType.Access:
					// Throws InvalidCastException if the connection was created for MySql rather
					// than an Access type.
					command = new System.Data.OleDb.OleDbCommand(commandText, (System.Data.OleDb.OleDbConnection)connection);
					break;
				case DatabaseType.Access2007:
					command = new System.Data.OleDb.OleDbCommand(commandText, (System.Data.OleDb.OleDbConnection)connection);
					break;
				case DatabaseType.MySql:
					// Throws InvalidCastException if the connection is an OleDb connection.
					command = new MySqlCommand(commandText, (MySqlConnection)connection);
					break;
			}
			return command;
		}

		/// <summary>
		/// Creates an instance of the appropriate data adapter class for the specified database type.
		/// </summary>
		/// <param name="command">The command class of the relational database management system.</param>
		/// <param name="databaseType">The database type of the relational database management system.</param>
		/// <returns>
		/// Returns an instance of the <see cref="IDbDataAdapter"/> interface for specified relational database type.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="command"/> is null.</exception>
		/// <exception cref="System.ComponentModel.InvalidEnumArgumentException">Value of <paramref name="databaseType"/> is not valid.</exception>
		[NotNull]
		internal static IDbDataAdapter CreateAdapter([NotNull]IDbCommand command, DatabaseType databaseType)
		{
			Release.Validate<ArgumentNullException>(command != null);
			Release.Validate<InvalidEnumArgumentException>(Enum.IsDefined(typeof(DatabaseType), databaseType));
			// DbDataAdapter is used as the local type because both provider adapters derive from
			// it and implement IDbDataAdapter.
			System.Data.Common.DbDataAdapter adapter = null;
			switch (databaseType)
			{
				case DatabaseType.Access2007:
					// The command must come from CreateCommand with the same type, or this cast
					// fails.
					adapter = new System.Data.OleDb.OleDbDataAdapter((System.Data.OleDb.OleDbCommand)command);
					break;
				case DatabaseType.Access:
					adapter = new System.Data.OleDb.OleDbDataAdapter((System.Data.OleDb.OleDbCommand)command);
					break;
				case DatabaseType.MySql:
					adapter = new MySqlDataAdapter((MySqlCommand)command);
					break;
			}
			return adapter;
		}
	}
}

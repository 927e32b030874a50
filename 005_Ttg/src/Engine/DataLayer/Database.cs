using System;
using System.ComponentModel;
using System.Data;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.Engine.UI;
namespace Jalbebex.Ttg.Engine.DataLayer
{
	/// <summary>
	/// Represents a database in relational database management sytems (RDBMS).
	/// </summary>
	/// <example>
	/// Microsoft SQL Server, IBM DB2 for Universal Database, Oracle, MySQL and PostgreSQL are examples of database management systems.
	/// </example>
	public class Database : IDisposable
	{
		private readonly IDbConnection connection;
		private readonly DatabaseType databaseType;

		/// <summary>
		/// Initializes a new instance of the <see cref="Database"/> class.
		/// </summary>
		/// <param name="connectionString">The connection string of the relational database management system.</param>
		/// <param name="databaseType">The database type of the relational database management system.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="connectionString"/> is null.</exception>
		/// <exception cref="System.ComponentModel.InvalidEnumArgumentException">Value of <paramref name="databaseType"/> is not valid.</exception>
		public Database(string connectionString, DatabaseType databaseType)
		{
			Release.Validate<ArgumentNullException>(connectionString != null);
			Release.Validate<InvalidEnumArgumentException>(Enum.IsDefined(typeof(DatabaseType), databaseType));
			this.databaseType = databaseType;
			// The type is stored with the connection because DatabaseFactory.CreateCommand casts
			// the connection to the class chosen by this same type. A mismatch would throw
			// InvalidCastException on every query.
			this.connection = DatabaseFactory.CreateConnection(connectionString, databaseType);
		}

		/// <summary>
		/// Gets a value indicating whether this instance is disposed.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
		/// </value>
		public bool IsDisposed
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is connected.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is connected; otherwise, <c>false</c>.
		/// </value>
		public bool IsConnected
		{
			get;
			private set;
		}

		/// <summary>
		/// Closes the connection to the database.
		/// </summary>
		public void Dispose()
		{
			// Dispose can be called more than once; only the first call disposes the connection.
			// IsConnected is left unchanged.
			if (this.IsDisposed)
			{
				return;
			}
			this.connection.Dispose();
			this.IsDisposed = true;
		}

		/// <summary>
		/// Opens the connection to the database.
		/// </summary>
		/// <exception cref="ObjectDisposedException">Instance was disposed.</exception>
		public void OpenConnection()
		{
			Release.Require<ObjectDisposedException>(!this.IsDisposed);
			// IsConnected only tracks Open and Close made through this class. A second call while
			// connected does nothing.
			if (this.IsConnected)
			{
				return;
			}
			this.connection.Open();
			this.IsConnected = true;
		}

		/// <summary>
		/// Closes the connection to the database.
		/// </summary>
		/// <exception cref="ObjectDisposedException">Instance was disposed.</exception>
		public void CloseConnection()
		{
			Release.Require<ObjectDisposedException>(!this.IsDisposed);
			// Closing an already closed connection does nothing, so callers need not check
			// IsConnected first.
			if (!this.IsConnected)
			{
				return;
			}
			this.connection.Close();
			this.IsConnected = false;
		}

		/// <summary>
		/// Executes a Transact-SQL statement against the connection and returns the number of rows affected.
		/// </summary>
		/// <param name="commandText">The SQL statement to execute.</param>
		/// <returns>Returns the number of rows affected.</returns>
		/// <exception cref="ObjectDisposedException">Instance was disposed.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="commandText"/> is null.</exception>
		/// <exception cref="InvalidOperationException">Connection is not open.</exception>
		public int Execute([NotNull]string commandText)
		{
			Release.Require<ObjectDisposedException>(!this.IsDisposed);
			Release.Validate<ArgumentNullException>(commandText != null);
			// This checks the flag set by OpenConnection, not the provider's own connection state.
			Release.Require<InvalidOperationException>(this.IsConnected);
			int result;
			// A new command is built for each statement and disposed afterwards. Commands are
			// never reused between calls.
			using (IDbCommand command = DatabaseFactory.CreateCommand(this.connection, this.databaseType, commandText))
			{
				result = command.ExecuteNonQuery();
			}
			return result;
		}

		/// <summary>
		/// Executes the query, and returns the first column of the first row in the result set returned by the query. Extra columns or rows are ignored.
		/// </summary>
		/// <param name="commandText">The SQL statement to execute.</param>
		/// <returns>Returns the first column of the first row in the result set, or a null reference if the result set is empty.</returns>
		/// <exception cref="ObjectDisposedException">Instance was disposed.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="commandText"/> is null.</exception>
		/// <exception cref="InvalidOperationException">Connection is not open.</exception>
		public object ExecuteScalar([NotNull]string commandText)
		{
			Release.Require<ObjectDisposedException>(!this.IsDisposed);
			Release.Validate<ArgumentNullException>(commandText != null);
			Release.Require<InvalidOperationException>(this.IsConnected);
			object result;
			using (IDbCommand command = DatabaseFactory.CreateCommand(this.connection, this.databaseType, commandText))
			{
				result = command.ExecuteScalar();
			}
			return result;
		}

		/// <summary>
		/// Executes the query and returns a reader through which the results can be retrieved.
		/// In particular, this method executes a SQL query and returns a <see cref="IDataReader" /> that contains the results.
		/// </summary>
		/// <param name="commandText">The SQL statement to execute.</param>
		/// <returns>Returns <see cref="IDataReader" /> that contains the results.</returns>
		/// <exception cref="ObjectDisposedException">Instance was disposed.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="commandText"/> is null.</exception>
		/// <exception cref="InvalidOperationException">Connection is not open.</exception>
		/// <remarks>
		/// You are responsible for closing the resulting <see cref="IDataReader"/> with the <see cref="IDataReader.Close" /> method.
		/// </remarks>
		[NotNull]
		public IDataReader ExecuteReader([NotNull]string commandText)
		{
			Release.Require<ObjectDisposedException>(!this.IsDisposed);
			Release.Validate<ArgumentNullException>(commandText != null);
			Release.Require<InvalidOperationException>(this.IsConnected);
			IDataReader result;
			// Only the command is disposed here. The reader is returned open, and closing it is
			// left to the caller.
			using (IDbCommand command = DatabaseFactory.CreateCommand(this.connection, this.databaseType, commandText))
			{
				result = command.ExecuteReader();
			}
			return result;
		}
	}
}

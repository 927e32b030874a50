using System;
using System.Collections.Generic;
using System.Data;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Text.Resources;
namespace Jalbebex.Ttg.Engine.DataLayer
{
    /// <summary>
    /// Represents a class to import data from a <see cref="Database" />.
    /// </summary>
    /// <remarks>
    /// <para>This class should not be used directly.</para>
    /// <para>You should use a derived class that implements all abstract methods.</para>
    /// </remarks>
    public abstract class DatabaseImport : IDisposable
    {
        /// <summary>
        /// Represents the current database connection.
        /// </summary>
        protected IDbConnection Connection
        {
            get
            {
                // The connection is created on first access and then reused by every later
                // ImportTable call on this instance.
                return this.connection ?? (this.connection = CreateConnection());
            }
        }

        private IDbConnection connection;

        /// <summary>
        /// Abstract method that connects to a database.
        /// </summary>
        /// <returns>
        /// Returns a connection to the database.
        /// </returns>
        /// <remarks>
        /// <para>This method should not be used directly.</para>
        /// <para>You should use a derived class that implements this method.</para>
        /// </remarks>
        [NotNull]
        protected abstract IDbConnection CreateConnection();

        /// <summary>
        /// Abstract method that executes a query that selects all records from a table.
        /// </summary>
        /// <returns>
        /// Returns an initialized <see cref="IDbCommand"/> object to execute the query.
        /// </returns>
        /// <remarks>
        /// <para>This method should not be used directly.</para>
        /// <para>You should use a derived class that implements this method.</para>
        /// </remarks>
        [NotNull]
        protected abstract IDbCommand CreateSelectCommand([NotNull]string tableName);

        /// <summary>
        /// Abstract method that converts a row in a DataSet to a new instance of the <see cref="BusinessObject" />.
        /// </summary>
        /// <returns>
        /// Returns a new instance of the <see cref="BusinessObject"/> class.
        /// </returns>
        /// <remarks>
        /// <para>This method should not be used directly.</para>
        /// <para>You should use a derived class that implements this method.</para>
        /// </remarks>
        [NotNull]
        protected abstract BusinessObject CreateBusinessObject([NotNull]string tableName);

        /// <summary>
        /// Abstract method that converts the field into a business object.
        /// </summary>
        /// <remarks>
        /// <para>This method should not be used directly.</para>
        /// <para>You should use a derived class that implements this method.</para>
        /// </remarks>
        [NotNull]
        protected abstract void ImportField([NotNull]BusinessObject businessObject, [NotNull]DatabaseField field);

        /// <summary>
        /// Occurs before <see cref="ImportField"/> is called.
        /// </summary>
        public event EventHandler BeforeImportField;

        /// <summary>
        /// Occurs after <see cref="ImportField"/> is called.
        /// </summary>
        public event EventHandler<BusinessObjectEventArgs> AfterImportField;

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="DatabaseImport" /> is reclaimed by garbage collection.
        /// </summary>
        public void Dispose()
        {
            // The field is read instead of the property, so disposing an instance that never
            // connected does not create a connection.
            if (this.connection != null)
            {
                this.connection.Dispose();
            }
        }

        /// <summary>
        /// Converts the data in the table into a collection of business objects.
        /// </summary>
        /// <returns>Returns a collection of business objects.</returns>
        protected IEnumerable<BusinessObject> ImportTable([NotNull]string tableName)
        {
            List<BusinessObject> businessObjects = new List<BusinessObject>();
            using (IDbCommand command = CreateSelectCommand(tableName))
            {
                try
                {
                    // The connection is opened for each call and closed again in the finally
                    // block, so it is never left open between calls.
                    this.Connection.Open();
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            BusinessObject businessObject = CreateBusinessObject(tableName);
                            // Despite its name, this event fires once per row, before any field of
                            // that row is imported.
                            RaiseBeforeImportField();
                            DataTable schema = reader.GetSchemaTable();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                string fieldName = reader.GetName(i);
                                // The schema table has one row per result column in ordinal order,
                                // so schema row i describes field i. The value must unbox to int.
                                int fieldSize = (int)schema.Rows[i]["ColumnSize"];
                                object value = reader.GetValue(i);
                                // DBNull is turned into null so that ImportField implementations
                                // only ever see null for database NULLs.
                                if (value == DBNull.Value)
                                {
                                    value = null;
                                }
                                DatabaseField field = new DatabaseField(fieldName, fieldSize, value);
                                ImportField(businessObject, field);
                            }
                            // The object is added to the list before AfterImportField fires, so
                            // handlers get an object that is already in the result.
                            businessObjects.Add(businessObject);
                            RaiseAfterImportField(businessObject);
                        }
                    }
                }
                catch (System.Data.Common.DbException exception)
                {
                    // A DbException is shown to the user and not rethrown. The method then returns
                    // the objects read before the failure, which may be an empty list.
                    Dialog.ShowError("Der Import aus TLH-Klassisch ist fehlgeschlagen", Strings.ErrorRetry, exception, true, false);
                }
                finally
                {
                    // The connection is only closed if it is open, since Open itself may have
                    // failed. An error while closing is ignored, so it cannot replace the result
                    // or hide an exception raised while reading.
                    if (this.Connection.State == ConnectionState.Open)
                    {
                        try
                        {
                            this.Connection.Close();
                        }
                        catch (System.Data.Common.DbException)
                        {
                        }
                    }
                }
            }
            return businessObjects;
        }

        /// <summary>
        /// Raises the <see cref="BeforeImportField" /> event.
        /// </summary>
        private void RaiseBeforeImportField()
        {
            // The delegate is copied first, so a handler removed on another thread between the
            // check and the call cannot cause a null invocation.
            EventHandler method = this.BeforeImportField;
            if (method != null)
            {
                method(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="AfterImportField" /> event.
        /// </summary>
        private void RaiseAfterImportField(BusinessObject businessObject)
        {
            EventHandler<BusinessObjectEventArgs> method = this.AfterImportField;
            if (method != null)
            {
                method(this, new BusinessObjectEventArgs(businessObject));
            }
        }

    }
}

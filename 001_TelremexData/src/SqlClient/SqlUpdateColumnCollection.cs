using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;

using Telremex.Collections.Generic;
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient
{
    #region SqlUpdateColumnCollection Class

    /// <summary>
    /// Represents a collection of UpdateColumns for a UpdateColumnCollection.
    /// </summary>
    public class SqlUpdateColumnCollection : UpdateColumnCollection
    {
        #region Fields & Index

        // Cache a private key list.
        private MultiKeyValuePairCollection<Column, ContainerItem> _Columns;

        // Cache the table which the UpdateColumnCollection in.
        private SqlUpdateTable _Table;

        // Declare the Sql text builder for generating the Sql text.
        private DelimitedStringBuilder _SqlText;

        // Declare the parameters for generating the Sql command.
        private ParameterCollection _Parameters;

        // Declare the indexer to get the UpdateColumn by using the Column.
        /// <summary>
        /// Indexer to ge the UpdateColumn by using the Column.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlUpdateColumn this[Column column]
        {
            get
            {
                // Declare the return value.
                SqlUpdateColumn result = null;

                // Cast this object to SqlUpdateColumn object.
                result = this.GetColumn(column) as SqlUpdateColumn;

                return result;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the table of the SqlUpdateColumnCollection.
        /// </summary>
        public SqlUpdateTable Table
        {
            get { return this._Table; }
        }

        #endregion

        #region Constructors & Destructor

        /// <summary>
        /// Initializes a new instance of the SqlUpdateColumnCollection.
        /// <param name="table">The table of the UpdateColumns.</param>
        /// <param name="parent">The parent of the collection.</param>
        /// </summary>
        protected internal SqlUpdateColumnCollection(SqlUpdateTable table,
            ISqlContainer parent)
        {
            // The internal collections must exist before SetTable runs, since later calls read
            // them.
            this.InitInstance();

            // Setting a new table marks the collection changed, so a fresh instance always builds
            // on its first pass.
            this.SetTable(table);
            this.SetSqlContainer(parent);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds all columns to the collection.
        /// </summary>
        public override void All()
        {
            // Create all UpdateColumn objects.
            SqlUpdateAll all = new SqlUpdateAll(this.Table, this);
        }

        /// <summary>
        /// Adds a UpdateColumn to the collection.
        /// </summary>
        /// <param name="column">The column to add.</param>
        public override void Add(Column column)
        {
            // If the column is read-only or the column already exists.
            if (column.ReadOnly)
            {
                // then throw a SqlClientSqlObjectException.
                throw new SqlClientSqlObjectException(
                    ExceptionResources.AddReadOnlyColumn);
            }
            else if (this._Columns.Contains(column))
            {
                // then throw a SqlClientSqlObjectException.
                throw new SqlClientSqlObjectException(
                    SqlClientExceptionResources.ObjectIsAlreadyInCollection);
            }

            // The lookup on the table's column schema may throw; any failure there is reported as
            // one AddColumnError exception.
            SqlUpdateColumn columnSite = null;

            try
            {
                // Get Site object for UpdateColumn.
                columnSite = this.Table.Columns[column] as SqlUpdateColumn;
            }
            catch
            {
                // then throw a SqlClientSqlObjectException.
                throw new SqlClientSqlObjectException(
                    SqlClientExceptionResources.AddColumnError);
            }

            // Create UpdateColumn object and it automaticlly add itself to the parent.
            SqlUpdateColumn sqlColumn = new SqlUpdateColumn(columnSite, this, true);
        }

        /// <summary>
        /// Add a range of UpdateColumn into collection according to an array of Column.
        /// </summary>
        /// <param name="columns">An array of Column.</param>
        public void AddRange(Column[] columns)
        {
            // Declare the SqlUpdateColumn object.
            SqlUpdateColumn site;

            // Loop the array of Column.
            foreach (Column column in columns)
            {
                // If the column is not read-only or the column no exists.
                if (!column.ReadOnly &&
                    !this._Columns.Contains(column))
                {
                    // Unlike Add, read-only and duplicate columns are skipped silently here rather
                    // than throwing.
                    site = null;

                    try
                    {
                        // Get Site object for UpdateColumn.
                        site = this.Table.Columns[column] as SqlUpdateColumn;
                    }
                    catch
                    {
                        // then throw a SqlClientSqlObjectException.
                        throw new SqlClientSqlObjectException(
                            SqlClientExceptionResources.AddColumnError);
                    }

                    // Create UpdateColumn object and it automaticlly add itself to the parent.
                    SqlUpdateColumn sqlColumn = new SqlUpdateColumn(site, this, true);
                }
            }
        }

        /// <summary>
        /// Remove all UpdateColumns from the collection.
        /// </summary>
        public override void Clear()
        {
            // Remove all UpdateColumns.
            this._Columns.Clear();

            // Clearing only the key list leaves the sites of removed components set, unlike
            // RemoveComponent.
            this.Changed = true;
        }

        /// <summary>
        /// Removes a specific UpdateColumn from the collection.
        /// </summary>
        /// <param name="column">A specific column.</param>
        /// <returns>true, if the specific column successfully been removed;
        /// otherwise, false.
        /// </returns>
        public override bool Remove(Column column)
        {
            // Get the UpdateColumn and remove itself from the UpdateColumnCollection.
            return this._Columns.Contains(column) && this.RemoveComponent(this._Columns[column].Value.SqlComponent);
        }

        /// <summary>
        /// Retrieve an enumerator of the collection.
        /// </summary>
        /// <returns>Retrun an enumerator of the collection.</returns>
        public override IEnumerator GetEnumerator()
        {
            // Enumeration yields the Column keys, not the update column components.
            return this._Columns.Keys.GetEnumerator();
        }

        /// <summary>
        /// This method proivde the main implementation of building the Sql statement of the ISqlComponent object.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            // Declare the return value.
            bool result = true;

            // Is the component changed.
            if (this.Changed)
            {
                // Validate the collection.
                this.Validation();

                // Clear the command.
                this._SqlText.Clear();
                // Both buffers are cleared before rebuilding so text and parameters from an
                // earlier build are not appended twice.
                this._Parameters.Clear();

                // Compose the command from eatch comnponet.
                foreach (KeyValuePair<Column, ContainerItem> value in this._Columns)
                {
                    // Build the component Sql command.
                    result = value.Value.SqlComponent.SqlBuilder();

                    // If the building is failure.
                    if (!result)
                    {
                        // The first failing column stops the loop; nothing is registered with the
                        // parent, and Changed stays set below, so the next build retries.
                        break;
                    }
                }

                // If the building is success.
                if (result)
                {
                    // Get the parent.
                    ISqlContainer parent = this.GetSqlContainer();

                    // Compose the command from eatch comnponet.
                    foreach (KeyValuePair<Column, ContainerItem> value in this._Columns)
                    {
                        // If there are some SqlText.
                        if (!string.IsNullOrEmpty(value.Value.CommandData.SqlText))
                        {
                            // Add the SqlText.
                            this._SqlText.Add(value.Value.CommandData.SqlText);
                        }

                        // If there are parameters.
                        if (value.Value.CommandData.Parameters != null)
                        {
                            // Merger parameters.
                            this._Parameters.AddRange(
                                value.Value.CommandData.Parameters);
                        }
                    }

                    // Is the parent invaild.
                    if (parent != null)
                    {
                        // Register the component in the Sql command.
                        parent.RegisterSql(this, this._SqlText.ToString());

                        // Register the component parameter in the Sql command.
                        parent.RegisterParameter(this, this._Parameters.ToArray());
                    }
                }

                // Reset the stage of the component to unchanged once it built.
                this.Changed = !result;
            }
            else
            {
                // Nothing to do and no error.
                result = true;
            }

            return result;
        }

        #region Abstract MultiKeyValue Objects

        /// <summary>
        /// Adds a component and the LongPair into the collection.
        /// </summary>
        /// <param name="component">The ContainerComponent to added.</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Declare the Column.
            Column column = null;

            // Declare the component value.
            ContainerItem value = null;

            // If the UpdateColumn is not invalid.
            if (component is SqlUpdateColumn)
            {
                // Cast the object to UpdateColumn.
                SqlUpdateColumn sqlComponent = component as SqlUpdateColumn;

                // Get key from UpdateColumn.
                column = sqlComponent.ColumnSchema;

                // Create value for the component.
                value = new ContainerItem();
                // The item maps the Column key to its component; its CommandData later holds the
                // text and parameters the component registers.
                value.SqlComponent = component;
            }
            else
            {
                // then throw a SqlClientSqlObjectException.
                throw this.GetDataFactory().CreateSqlObjectException(
                    SqlClientExceptionResources.NotSqlUpdateColumn, null);
            }

            // If the UpdateColumn is not empty.
            if (column != null)
            {
                // If the UpdateColumn don't exists in the collection.
                if (!this._Columns.Contains(column))
                {
                    // Add the UpdateColumn with the parent.
                    this._Columns.Add(column, value);

                    // Composite the site of the SqlUpdateColumn.
                    component.Site = this.CreateSqlSite(component);

                    // Add the UpdateColumn with the column data source.
                    this._Columns.AddRefKey(column, component);

                    // Set the state is changed.
                    this.Changed = true;

                    // Returning here skips the throw below, which is reached only when the
                    // component has no column schema.
                    return;
                }
                else
                {
                    // then throw a SqlClientSqlObjectException.
                    throw this.GetDataFactory().CreateSqlObjectException(
                    SqlClientExceptionResources.ObjectIsAlreadyInCollection, null);
                }
            }

            // then throw a SqlClientSqlObjectException.
            throw this.GetDataFactory().CreateSqlObjectException(
                string.Format(ExceptionResources.ObjectIsNotValid, "Column",
                component), null);
        }

        /// <summary>
        /// Determines whether the specified UpdateColumn in the collection.
        /// </summary>
        /// <param name="component">The UpdateColumn to locate in the collection.</param>
        /// <returns>true, if it is find the specified UdateColumn;
        /// false, if the specified item no finds.</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Lookup is by the component reference, not by its Column key.
            return this._Columns.ContainsRefKey(component);
        }

        /// <summary>
        /// Remove the specified UpdateColumn in the collection.
        /// </summary>
        /// <param name="component">The specified UpdateColumn to remove.</param>
        /// <returns>true if component is successfully remove from the collection;
        /// false, if the specified component doesn't exists in Columns.
        /// </returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            // Declare the return value.
            bool result = false;

            // If the UpdateColumns is valid.
            if (component != null)
            {
                // Remove the UpdateColumn from another list.
                result = this._Columns.RemoveWithKey(component);
            }

            // If it is remove success.
            if (result)
            {
                // If the UpdateColumn is valid.
                if (component.Site != null)
                {
                    // Remove the UpdateColumn from the TableComponent.
                    component.Site = null;
                }

                // Set the changed status.
                this.Changed = true;
            }

            return result;
        }

        /// <summary>
        /// Register the Sql command in the UpdateColumn.
        /// </summary>
        /// <param name="component">A specific UpdateColumn.</param>
        /// <param name="sql">The Sql command.</param>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // Declare the return value.
            bool result = this._Columns.ContainsRefKey(component);

            // If the specific component is exist in the collection.
            if (result)
            {
                // If the component is match the condition of the collection.
                // Add the Sql command.
                this._Columns.Key[component].Value.CommandData.SqlText = sql;
            }

            // Text from a component not in this collection is ignored and false is returned.
            return result;
        }

        /// <summary>
        /// Register the Sql command paramters in the UpdateColumn.
        /// </summary>
        /// <param name="component">A specific UpdateColumn.</param>
        /// <param name="parameters">The Sql command paramters.</param>
        protected override bool RegisterParameter(
            ISqlComponent component, IDataParameter[] parameters)
        {
            // Declare the return value.
            bool result = this._Columns.ContainsRefKey(component);

            // If the specific component is exist in the collection.
            if (result)
            {
                // If the component is match the condition of the collection.
                // Get the the component command.
                ContainerItem item = this._Columns.Key[component].Value;

                // Clear the parameters.
                item.CommandData.Parameters.Clear();

                // Add the Sql command paramter.
                item.CommandData.Parameters.AddRange(parameters);
            }

            return result;
        }

        /// <summary>
        /// Create a ISqlComponentCollection object from member varibable.
        /// </summary>
        /// <returns>Returns a ISqlComponentCollection object from member varibable.</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> sqlComponents = new List<ISqlComponent>();

            // The key list may still be null if a base constructor calls this before InitInstance
            // has run.
            if (this._Columns != null)
            {
                // Loop the collection.
                foreach (KeyValuePair<Column, ContainerItem> item in this._Columns)
                {
                    // Add the SqlComponent into the result.
                    sqlComponents.Add(item.Value.SqlComponent);
                }
            }

            return new SqlComponentCollection(sqlComponents.ToArray());
        }

        /// <summary>
        /// Gets the count of items in the collection.
        /// </summary>
        /// <returns>The count of items in the collection.</returns>
        protected override int GetItemsCount()
        {
            return this._Columns.Count;
        }

        /// <summary>
        /// Gets an UpdateColumn by using a specific Column.
        /// </summary>
        /// <param name="column">Specific Column.</param>
        /// <returns>Return an UpdateColumn.</returns>
        protected override Data.Common.ColumnComponent GetColumn(Column column)
        {
            // Decalre the the return value.
            ColumnComponent result = null;

            // Determines whether the specified column is in the collection.
            if (this._Columns.Contains(column))
            {
                // Get the UpdateColumn.
                result = this._Columns[column].Value.SqlComponent as ColumnComponent;
            }

            // A column not in the collection gives null rather than an exception.
            return result;
        }

        /// <summary>
        /// Get the DataFactory.
        /// </summary>
        protected override Data.Common.DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        #endregion

        #region Abstract Table

        /// <summary>
        /// Gets the ColumnSchema of the TableComponent.
        /// </summary>
        protected override Column[] GetColumnSchema()
        {
            // Create a array of \Column object to contains all \Column objects of the collection.
            Column[] column = new Column[this._Columns.Count];

            // Copy all \Column objects from the internal collection.
            this._Columns.Keys.CopyTo(column, 0);

            // The array holds the keys in the collection's enumeration order, the same order the
            // SQL text is joined in.
            return column;
        }

        #endregion

        /// <summary>
        /// Get the Table.
        /// </summary>
        protected virtual SqlUpdateTable GetTable()
        {
            return this._Table;
        }

        /// <summary>
        /// Set the Table.
        /// </summary>
        /// <param name="table">The table to set.</param>
        protected virtual void SetTable(SqlUpdateTable table)
        {
            // If the current table is not equal the table.
            if (this._Table != table)
            {
                // Set the current table.
                this._Table = table;

                // Set the stage is changed.
                this.Changed = true;
            }
        }

        /// <summary>
        /// Initialize the instance.
        /// </summary>
        protected virtual void InitInstance()
        {
            // Intialize the cache columns.
            this._Columns = new MultiKeyValuePairCollection<Column, ContainerItem>();

            // Initialize command.
            this._SqlText = new DelimitedStringBuilder(",");
            this._Parameters = new ParameterCollection();
        }

        /// <summary>
        /// Validate the UpdateColumn collection.
        /// </summary>
        protected virtual void Validation()
        {
            // An empty collection throws instead of producing an UPDATE with no SET columns; this
            // runs before any text is cleared, so the old text stays registered.
            if (this._Columns.Count <= 0)
            {
                throw new InvalidOperationException(
                    SqlClientExceptionResources.InvalidCollection);
            }
        }

        #endregion
    }

    #endregion
}

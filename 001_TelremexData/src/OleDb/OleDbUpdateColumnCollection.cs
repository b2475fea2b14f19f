namespace Telremex.Data.OleDb
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using Telremex.Collections.Generic;
    using Telremex.Data.Common;

    /// <summary>
    /// Represents a collection of columns that should be updated by OLE DB data provider.
    /// </summary>
    public class OleDbUpdateColumnCollection : UpdateColumnCollection
    {
        #region Fields
        /// <summary>
        /// Each entry is keyed by the table column and also by its SQL component through AddRefKey,
        /// so lookups work from either side; both keys must be added and removed together.
        /// </summary>
        private MultiKeyValuePairCollection<Column, ContainerItem> mColumns;
        private OleDbUpdateTable mTable;
        /// <summary>
        /// Joins each column's SQL fragment with a comma, so three columns yield "a,b,c" with no
        /// trailing separator.
        /// </summary>
        private DelimitedStringBuilder mSqlBuilder;
        private ParameterCollection mParameters;
        #endregion

        #region Properties
        /// <summary>
        /// Retrieve the update column object with the specified table column.
        /// </summary>
        /// <value>The update column object.</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbUpdateColumn this[Column column] { get { return this.GetColumn(column) as OleDbUpdateColumn; } }

        /// <summary>
        /// Retrieve the related update table component of the current object.
        /// </summary>
        /// <value>The update table component</value>
        public OleDbUpdateTable Table { get { return this.mTable; } }
        #endregion

        #region Constructors

        /// <summary>
        /// Initialize a new instance of the <see cref="OleDbUpdateColumnCollection"/> class.
        /// </summary>
        /// <param name="table">The <see cref="OleDbUpdateTable"/> the current instance will associate with.</param>
        /// <param name="sqlContainer">The <see cref="ISqlContainer"/> that contains SQL and parameters logic.</param>
        protected internal OleDbUpdateColumnCollection(OleDbUpdateTable table, ISqlContainer sqlContainer)
        {
            // Storage must exist before SetTable runs, because SetTable sets Changed and later
            // calls expect mColumns to be non-null.
            this.InitInstance();
            this.SetTable(table);
            this.SetSqlContainer(sqlContainer);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Add all source columns to the update action defined in the child table column components.
        /// </summary>
        public override void All()
        {
            // The constructed object registers itself with this collection; no reference is kept
            // here.
            new OleDbUpdateAll(this.mTable, this);
        }

        /// <summary>
        /// Add a column to the update columns collection.
        /// </summary>
        /// <param name="column">The column to be updated in table.</param>
        public override void Add(Column column)
        {
            // Read-only columns are rejected here with an exception, whereas AddRange silently
            // skips them.
            if (column.ReadOnly)
            {
                throw new OleDbSqlObjectException(Resources.Messages.Column_ReadOnly);
            }
            // Duplicates are checked by column before the table lookup, so a repeated column fails
            // with the contains message rather than an invalid-object one.
            if (this.mColumns.Contains(column))
            {
                throw new OleDbSqlObjectException(Resources.Exceptions.SqlObjectCollection_Contains_Element);
            }
            OleDbUpdateColumn columnComponent = null;
            try
            {
                // Any failure of the table lookup, including a column that belongs to another
                // table, is reported uniformly as an invalid SQL object.
                columnComponent = this.mTable.Columns[column];
            }
            catch
            {
                throw new OleDbSqlObjectException(Resources.Exceptions.Invalid_SqlObject);
            }
            // The new component adds itself through AddComponent, which repeats the duplicate
            // check and marks the collection changed.
            new OleDbUpdateColumn(columnComponent, this, true);
        }

        /// <summary>
        /// Add a range of columns to the update columns collection.
        /// </summary>
        /// <param name="columns">The array of columns to be update in table.</param>
        public void AddRange(Column[] columns)
        {
            // Unlike Add, read-only and already present columns are skipped without error, but an
            // unknown column still throws and leaves earlier columns of the array added.
            foreach (Column schema in columns)
            {
                if (!schema.ReadOnly &&
                    !this.mColumns.Contains(schema))
                {
                    OleDbUpdateColumn columnComponent = null;
                    try
                    {
                        columnComponent = this.mTable.Columns[schema];
                    }
                    catch
                    {
                        throw new OleDbSqlObjectException(Resources.Exceptions.Invalid_SqlObject);
                    }
                    new OleDbUpdateColumn(columnComponent, this, true);
                }
            }
        }

        /// <summary>
        /// Remove all update columns in the current collection.
        /// </summary>
        public override void Clear()
        {
            this.mColumns.Clear();
            // Marks the collection dirty so the next build runs Validation, which then throws
            // because the collection is empty.
            this.Changed = true;
        }

        /// <summary>
        /// Returns an enumerator that iterates through all columns in the collection.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"/> object that can be used to iterate through all inserted columns.</returns>
        public override IEnumerator GetEnumerator()
        {
            return this.mColumns.Keys.GetEnumerator();
        }

        /// <summary>
        /// Remove the column with the specified column object from the collection of update columns.
        /// </summary>
        /// <param name="column">The specified column schema that associated with the update column.</param>
        /// <returns>true if the remove operation success; otherwise, false.</returns>
        public override bool Remove(Column column)
        {
            // The indexer is used without a Contains check, so removing a column that was never
            // added does not simply return false.
            return this.RemoveComponent(this.mColumns[column].Value.SqlComponent);
        }

        /// <summary>
        /// Inner sql and parameters builder that implement the abstract method declared in base class <see cref="UpdateColumnCollection"/>.
        /// </summary>
        /// <returns>true if building success; otherwise, false.</returns>
        /// <remarks>The method guarantee to assemble the real sql and parameters by the component sql attribute.</remarks>
        protected override bool ComponentSqlBuilder()
        {
            bool rtnValue = true;

            // Building is skipped entirely when nothing changed, and the last registered SQL and
            // parameters stay in the container.
            if (this.Changed)
            {
                // Validation components addition in the collection.
                this.Validation();

                // Reset sql and parameter collection.
                this.mSqlBuilder.Clear();
                this.mParameters.Clear();

                // Every component builds first; assembly only happens if all succeed, so a partial
                // fragment is never registered.
                foreach (KeyValuePair<Column, ContainerItem> item in this.mColumns)
                {
                    rtnValue = item.Value.SqlComponent.SqlBuilder();
                    if (!rtnValue)
                    {
                        break;
                    }
                }

                if (rtnValue)
                {
                    // If component successfully builds sql and parameters, then take 
                    // these sql and the parameters to the sql container.

                    ISqlContainer sqlContainer = this.GetSqlContainer();

                    foreach (KeyValuePair<Column, ContainerItem> item in this.mColumns)
                    {
                        // Components that produced no SQL are left out so the comma join gets no
                        // empty entries.
                        if (!string.IsNullOrEmpty(item.Value.CommandData.SqlText))
                        {
                            this.mSqlBuilder.Add(item.Value.CommandData.SqlText);
                        }

                        if (item.Value.CommandData.Parameters != null)
                        {
                            this.mParameters.AddRange(item.Value.CommandData.Parameters);
                        }
                    }

                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, this.mSqlBuilder.ToString());
                        sqlContainer.RegisterParameter(this, this.mParameters.ToArray());
                    }
                }

                // Cleared only when every component built, so a failed build is retried on the
                // next call.
                this.Changed = !rtnValue;
            }
            else
            {
                rtnValue = true;
            }

            return rtnValue;
        }

        /// <summary>
        /// Only OleDbUpdateColumn components are accepted; the site is assigned between adding the
        /// column key and the component key so the component is already stored when it is given its
        /// site.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            Column schema = null;
            ContainerItem item = null;

            if (component is OleDbUpdateColumn)
            {
                OleDbUpdateColumn columnComponent = component as OleDbUpdateColumn;
                schema = columnComponent.ColumnSchema;
                item = new ContainerItem();
                item.SqlComponent = component;
            }
            else
            {
                throw this.GetDataFactory().CreateSqlObjectException(Resources.Exceptions.Invalid_SqlObject_Component, null);
            }

            if (schema != null)
            {
                if (!this.mColumns.Contains(schema))
                {
                    this.mColumns.Add(schema, item);
                    component.Site = this.CreateSqlSite(component);
                    // Registers the component as a second key so RegisterSql, RegisterParameter
                    // and RemoveComponent can find the entry by component.
                    this.mColumns.AddRefKey(schema, component);
                    this.Changed = true;
                }
                else
                {
                    throw this.GetDataFactory().CreateSqlObjectException(Resources.Exceptions.SqlObjectCollection_Contains_Element, null);
                }
            }
            else
            {
                throw this.GetDataFactory().CreateSqlObjectException(String.Format(
                    Resources.Messages.Invalid_SqlObject_Member,
                    "Column",
                    component), null);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return this.mColumns.ContainsRefKey(component);
        }

        /// <summary>
        /// Returns false for null or unknown components; the site is detached only after a
        /// successful removal so a failed remove leaves the component attached.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool rtnValue = false;

            if (component != null)
            {
                rtnValue = this.mColumns.RemoveWithKey(component);
            }

            if (rtnValue)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }

                this.Changed = true;
            }

            return rtnValue;
        }

        /// <summary>
        /// Stores the fragment on the entry without setting Changed; returns false if the component
        /// does not belong to this collection.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool rtnValue = this.mColumns.ContainsRefKey(component);
            if (rtnValue)
            {
                this.mColumns.Key[component].Value.CommandData.SqlText = sql;
            }
            return rtnValue;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool rtnValue = this.mColumns.ContainsRefKey(component);
            if (rtnValue)
            {
                ContainerItem container = this.mColumns.Key[component].Value;
                // Parameters are replaced, not appended, so repeated builds do not accumulate
                // duplicates.
                container.CommandData.Parameters.Clear();
                container.CommandData.Parameters.AddRange(parameters);
            }
            return rtnValue;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> sqlComponentList = new List<ISqlComponent>();
            if (this.mColumns != null)
            {
                foreach (KeyValuePair<Column, ContainerItem> item in this.mColumns)
                {
                    sqlComponentList.Add(item.Value.SqlComponent);
                }
            }
            return new SqlComponentCollection(sqlComponentList.ToArray());
        }

        protected override int GetItemsCount()
        {
            return this.mColumns.Count;
        }

        protected override ColumnComponent GetColumn(Column column)
        {
            ColumnComponent rtnValue = null;
            if (this.mColumns.Contains(column))
            {
                rtnValue = this.mColumns[column].Value.SqlComponent as ColumnComponent;
            }
            return rtnValue;
        }

        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        protected override Column[] GetColumnSchema()
        {
            // Keys are copied in the collection's own order, the same order used to join the SQL
            // text.
            Column[] schemas = new Column[this.mColumns.Count];
            this.mColumns.Keys.CopyTo(schemas, 0);
            return schemas;
        }

        /// <summary>
        /// Retrieve the owner table object from the instance.
        /// </summary>
        /// <returns>The related update table component.</returns>
        protected virtual OleDbUpdateTable GetTable()
        {
            return this.mTable;
        }

        protected virtual void SetTable(OleDbUpdateTable table)
        {
            // Setting the same table again leaves Changed untouched, avoiding a needless rebuild.
            if (this.mTable != table)
            {
                this.mTable = table;
                this.Changed = true;
            }
        }

        protected virtual void InitInstance()
        {
            this.mColumns = new MultiKeyValuePairCollection<Column, ContainerItem>();
            this.mSqlBuilder = new DelimitedStringBuilder(",");
            this.mParameters = new ParameterCollection();
        }

        /// <summary>
        /// Perform the collection validation before Sql and parameter builder.
        /// </summary>
        protected virtual void Validation()
        {
            if (this.mColumns.Count <= 0)
            {
                throw new InvalidOperationException(Resources.Exceptions.Invalid_Operation);
            }
        }
        #endregion
    }
}

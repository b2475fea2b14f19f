/*
 * Keeps the columns of an Oracle UPDATE, keyed by column schema, and builds their combined SQL and
 * parameters. Components are added by schema through AddComponent, which also indexes each one by
 * the component itself, so RegisterSql and RegisterParameter can find its entry later.
 * ComponentSqlBuilder runs only when Changed is set. It has each column build its own text, then
 * gathers the text and parameters and registers them with the SQL container. Adding, removing,
 * clearing or changing the table sets Changed again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Telremex.Collections.Generic;
using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// 更新列集合
    /// </summary>
    public class OracleUpdateColumnCollection : UpdateColumnCollection
    {
        /// <summary>
        /// Each entry has two keys: the Column schema (main key) and the registered component
        /// (reference key, added by AddRefKey).
        /// </summary>
        private MultiKeyValuePairCollection<Column, ContainerItem> columns;

        /// <summary>
        /// Rebuilt on every build from each column's SQL text; it is created with a comma as its
        /// separator.
        /// </summary>
        private SqlTextList updateSql;
        private OracleUpdateTable table;
        private ParameterCollection parameters;

        #region properties

        /// <summary>
        /// Gets the <see cref="Telremex.Data.OracleClient.OracleUpdateColumn"/> with the specified column.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public OracleUpdateColumn this[Column column]
        {
            get {
                // The as-cast yields null both when the column is absent and when its component is
                // not an OracleUpdateColumn.
                return GetColumn(column) as OracleUpdateColumn;
            }
        }

        public OracleUpdateTable Table
        {
            get {
                return table;
            }
        }

        #endregion

        /// <summary>
        /// InitInstance runs first so that the column map and the buffers exist before SetTable
        /// sets Changed.
        /// </summary>
        protected internal OracleUpdateColumnCollection(OracleUpdateTable table, ISqlContainer sqlContainer) : base()
        {
            InitInstance();
            SetTable(table);
            SetSqlContainer(sqlContainer);
        }

        #region method

        public override void All()
        {
            // The created object is not kept; this method passes it only the table and this
            // collection.
            new OracleUpdateAll(table, this);
        }

        public override void Add(Column column)
        {
            // Add rejects read-only or duplicate columns with an exception, whereas AddRange
            // silently skips them.
            if (column.ReadOnly)
            {
                throw new OracleSqlObjectException(Resource.Data.SqlComponentCollection.ReadOnlyColumn);
            }

            if (columns.Contains(column))
            {
                throw new OracleSqlObjectException(Resource.Data.SqlComponentCollection.Exists);
            }

            OracleUpdateColumn updateColumn = null;
            try
            {
                // Any failure while looking up the table's column, whatever the cause, is rethrown
                // as an initialization failure.
                updateColumn = Table.Columns[column];
            }
            catch
            {
                throw new OracleSqlObjectException(Resource.Data.SqlObjectException.InitializationFailed);
            }
            // The result is discarded; the constructor receives this collection and the flag true.
            new OracleUpdateColumn(updateColumn, this, true);
        }

        public void AddRange(Column[] columns)
        {
            OracleUpdateColumn updateColumn;
            foreach (Column column in columns)
            {
                // Read-only columns and columns already present are skipped, so passing the same
                // column twice adds it once.
                if (!column.ReadOnly && !this.columns.Contains(column))
                {
                    updateColumn = null;
                    try
                    {
                        updateColumn = Table.Columns[column];
                    }
                    catch
                    {
                        // Columns added before a failure stay in the collection, because nothing
                        // is rolled back.
                        throw new OracleSqlObjectException(Resource.Data.SqlObjectException.InitializationFailed);
                    }
                    new OracleUpdateColumn(updateColumn, this, true);
                }
            }
        }

        public override void Clear()
        {
            this.columns.Clear();
            Changed = true;
        }

        public override bool Remove(Column column)
        {
            // A column that is not present returns false before its entry is read.
            if (!this.columns.Contains(column))
            {
                return false;
            }
            // Removal goes through the component's reference key, so the site is cleared and
            // Changed is set as in RemoveComponent.
            return this.RemoveComponent(this.columns[column].Value.SqlComponent);
        }

        public override IEnumerator GetEnumerator()
        {
            // Enumerates the Column schemas, not the components.
            return this.columns.Keys.GetEnumerator();
        }

        protected override bool ComponentSqlBuilder()
        {
            bool ret = true;
            if (Changed)
            {
                // An empty collection throws here instead of returning false.
                Validation();
                updateSql.Clear();
                parameters.Clear();
                foreach (KeyValuePair<Column, ContainerItem> column in columns)
                {
                    // Every component builds first; gathering only starts if all succeed. The
                    // first failure stops the loop and leaves the buffers empty.
                    ret = column.Value.SqlComponent.SqlBuilder();
                    if (!ret)
                    {
                        break;
                    }
                }

                if (ret)
                {
                    ISqlContainer sqlContainer = GetSqlContainer();
                    foreach (KeyValuePair<Column, ContainerItem> column in columns)
                    {
                        // Empty or null texts are left out of the joined text, but their
                        // parameters are still gathered.
                        if (!string.IsNullOrEmpty(column.Value.CommandData.SqlText))
                        {
                            updateSql.Add(column.Value.CommandData.SqlText);
                        }
                        if (column.Value.CommandData.Parameters != null)
                        {
                            parameters.AddRange(column.Value.CommandData.Parameters);
                        }
                    }
                    // With no container the text is built but not registered.
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, updateSql.ToString());
                        sqlContainer.RegisterParameter(this, parameters.ToArray());
                    }
                }
                // Changed is cleared only after a successful build, so the next call builds again
                // after a failure.
                if (ret)
                {
                    Changed = false;
                }
            }
            else
            {
                // When nothing changed, the earlier registration is taken to be current and no
                // rebuild happens.
                ret = true;
            }
            return ret;
        }

        protected override void AddComponent(ISqlComponent component)
        {
            Column columnSchema = null;
            ContainerItem containerItem = null;
            if (component is OracleUpdateColumn)
            {
                OracleUpdateColumn updateColumn = component as OracleUpdateColumn;
                columnSchema = updateColumn.ColumnSchema;
                containerItem = new ContainerItem();
                containerItem.SqlComponent = component;
            }
            else
            {
                // Only OracleUpdateColumn components are accepted; any other type fails before the
                // map is touched.
                throw GetDataFactory().CreateSqlObjectException(Resource.Data.SqlComponentCollection.InvalidComponent, null);
            }

            if (columnSchema != null)
            {
                if (!this.columns.Contains(columnSchema))
                {
                    this.columns.Add(columnSchema, containerItem);
                    // The entry is stored before the site is set, and the reference key is added
                    // last. After this the component can be found by itself as well as by its
                    // schema.
                    component.Site = CreateSqlSite(component);
                    this.columns.AddRefKey(columnSchema, component);
                    Changed = true;
                }
                else
                {
                    // A second component for the same schema is refused, so each column appears at
                    // most once in the SET list.
                    throw GetDataFactory().CreateSqlObjectException(string.Format(Resource.Data.SqlComponentCollection.SameColumn, columnSchema.Name), null);
                }
            }
            else
            {
                throw GetDataFactory().CreateSqlObjectException(string.Format(Resource.Data.SqlComponentCollection.NotAllowed, "Column", component), null);
            }
        }
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return this.columns.ContainsRefKey(component);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool ret = false;
            if (component != null)
            {
                // A null component or an unknown one returns false without setting Changed.
                ret = this.columns.RemoveWithKey(component);
            }

            if (ret)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                Changed = true;
            }


            return ret;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool ret = this.columns.ContainsRefKey(component);
            if (ret)
            {
                // Returns false for a component that is not in this collection, and then nothing
                // is written.
                this.columns.Key[component].Value.CommandData.SqlText = sql;
            }
            return ret;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool ret = this.columns.ContainsRefKey(component);
            if (ret)
            {
                ContainerItem item = this.columns.Key[component].Value;
                // The parameters are replaced rather than appended, so registering twice does not
                // duplicate them.
                item.CommandData.Parameters.Clear();
                item.CommandData.Parameters.AddRange(parameters);
            }
            return ret;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> comps = new List<ISqlComponent>();
            // The null check lets this work even before InitInstance has run.
            if (this.columns != null)
            {
                foreach (KeyValuePair<Column, ContainerItem> item in this.columns)
                {
                    comps.Add(item.Value.SqlComponent);
                }
            }
            // The array is a snapshot; later adds or removes do not change it.
            return new SqlComponentCollection(comps.ToArray());
        }

        protected override int GetItemsCount()
        {
            return this.columns.Count;
        }

        protected override ColumnComponent GetColumn(Column column)
        {
            ColumnComponent updateColumn = null;
            if (this.columns.Contains(column))
            {
                updateColumn = this.columns[column].Value.SqlComponent as ColumnComponent;
            }
            return updateColumn;
        }


        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        protected override Column[] GetColumnSchema()
        {
            // The array is exactly Count long. For example, two columns give a new two-slot array
            // in key order, and the caller may change it without affecting the map.
            Column[] columns = new Column[this.columns.Count];
            this.columns.Keys.CopyTo(columns, 0);
            return columns;
        }

        protected virtual OracleUpdateTable GetTable()
        {
            return this.table;
        }
        protected virtual void SetTable(OracleUpdateTable table)
        {
            // Only a different table reference sets Changed; passing the same table again keeps
            // the cached SQL.
            if (this.table != table)
            {
                this.table = table;
                Changed = true;
            }
        }

        protected virtual void InitInstance()
        {
            this.columns = new MultiKeyValuePairCollection<Column, ContainerItem>();
            // The comma is the separator placed between column fragments, as in "A = :a, B = :b".
            this.updateSql = new SqlTextList(",");
            this.parameters = new ParameterCollection();
        }

        protected virtual void Validation()
        {
            // Count can't be negative, so this fires exactly when no column has been added.
            if (this.columns.Count <= 0)
            {
                throw new InvalidOperationException(Resource.Data.SqlComponentCollection.NotBeEmpty);
            }
        }
        #endregion
    }
}

/*
 * Collects the columns that an Oracle update writes, keyed by their column schema, and builds from
 * them one SQL text and one merged parameter list. Add, AddRange and PopulateColumns look each
 * column up in the owning table and pass this collection to a new OracleUpdateColumn, and All
 * passes the table and this collection to OracleUpdateAll. Components send their SQL text and
 * parameters back through RegisterSql and RegisterParameter, which store them in the component's
 * ContainerItem. ComponentSqlBuilder rebuilds only while Changed is set, joins what the items hold
 * and passes the result to the SQL container. Changed is raised by the storing, removing and
 * clearing methods and by SetTable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Columns {
    public class OracleUpdateColumnCollection : UpdateColumnCollection {
        /// <summary>
        /// Each entry maps a column to its item and also gets a reference key from the component
        /// object, so items can be found by column or by component (AddRefKey, ContainsRefKey,
        /// Key[component]).
        /// </summary>
        private MultiKeyValuePairCollection<Column, ContainerItem> components;
        private SqlTextBuilder sqlText;
        private ParameterCollection parameterCollection;
        private OracleUpdateTable table;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleUpdateColumn this[Column column] {
            // Yields null when the column is not in the collection, because GetColumnComponent
            // returns null and the cast keeps it.
            get { return this.GetColumnComponent(column) as OracleUpdateColumn; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleUpdateTable Table {
            get { return this.table; }
        }

        /// <summary>
        /// InitInstance runs first so the components map and builders exist before the table and
        /// container are set.
        /// </summary>
        protected internal OracleUpdateColumnCollection(OracleUpdateTable table, ISqlContainer sqlContainer) {
            this.InitInstance();
            this.SetTable(table);
            this.SetSqlContainer(sqlContainer);
        }

        public override void All() {
            new OracleUpdateAll(table, this);
        }

        /// <summary>
        /// Checks run in order: null, read-only, already added, then lookup in the table's columns.
        /// A failed lookup is reported as an invalid column, not as the indexer's own exception.
        /// </summary>
        public override void Add(Column column) {
            if (column == null) {
                ExceptionHelper.ThrowArgumentNull("column");
            }
            if (column.ReadOnly) {
                ExceptionHelper.ThrowInvalidColumn("column", column.Name);
            }
            if (this.components.Contains(column)) {
                ExceptionHelper.ThrowColumnExists("column");
            }
            OracleUpdateColumn c = null;
            try {
                c = this.table.Columns[column];
            } catch {
                ExceptionHelper.ThrowInvalidColumn("column", column.Name);
            }
            new OracleUpdateColumn(c, this, true);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void AddRange(Column[] columns) {
            foreach (Column column in columns) {
                if (!column.ReadOnly && !this.components.Contains(column)) {
                    OracleUpdateColumn c = null;
                    try {
                        c = this.table.Columns[column];
                    } catch {
                        ExceptionHelper.ThrowInvalidColumn("columns", column.Name);
                    }
                    new OracleUpdateColumn(c, this, true);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear() {
            this.components.Clear();
            // Raising Changed makes the next build run again over an empty collection.
            this.Changed = true;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Remove(Column column) {
            // A column that is not in the collection returns false before the item is looked up.
            if (column == null || !this.components.Contains(column)) {
                return false;
            }
            // Removing by the stored component drops the entry together with its reference key.
            return this.RemoveComponent(this.components[column].Value.SqlComponent);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerator GetEnumerator() {
            // Enumerates the Column keys, not the components.
            return this.components.Keys.GetEnumerator();
        }

        protected override DataFactory GetDataFactory() {
            return OracleDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection() {
            List<ISqlComponent> components = new List<ISqlComponent>();
            // The null check covers a call made before InitInstance has created the map.
            if (this.components != null) {
                foreach (KeyValuePair<Column, ContainerItem> item in this.components) {
                    components.Add(item.Value.SqlComponent);
                }
            }
            return new SqlComponentCollection(components.ToArray());
        }

        protected override int GetItemsCount() {
            return this.components.Count;
        }

        protected override ColumnComponent GetColumnComponent(Column column) {
            ColumnComponent component = null;
            if (this.components.Contains(column)) {
                component = this.components[column].Value.SqlComponent as ColumnComponent;
            }
            return component;
        }

        protected override Column[] GetColumnSchema() {
            Column[] columns = new Column[this.components.Count];
            // Columns are copied in the map's key order.
            this.components.Keys.CopyTo(columns, 0);
            return columns;
        }

        protected virtual OracleUpdateTable GetTable() {
            return this.table;
        }

        protected virtual void SetTable(OracleUpdateTable table) {
            // Changed is raised only when a different table is assigned.
            if (this.table != table) {
                this.table = table;
                this.Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component) {
            Column column = null;
            ContainerItem item = null;
            // Only OracleUpdateColumn components are accepted; any other type raises an
            // invalid-component error.
            if (component is OracleUpdateColumn) {
                OracleUpdateColumn columnComponent = component as OracleUpdateColumn;
                column = columnComponent.ColumnSchema;
                item = new ContainerItem();
                item.SqlComponent = component;
            } else {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
            // A component whose ColumnSchema is null is rejected, as is a second component for a
            // column already present.
            if (column != null) {
                if (!this.components.Contains(column)) {
                    this.components.Add(column, item);
                    // The site is attached after the item is stored, and the reference key is
                    // added next, so a later RegisterSql from this component finds its item.
                    component.Site = this.CreateSqlSite(component);
                    this.components.AddRefKey(column, component);
                    this.Changed = true;
                } else {
                    ExceptionHelper.ThrowInvalidComponent("component", null);
                }
            } else {
                ExceptionHelper.ThrowInvalidComponent("ColumnSchema", component);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component) {
            return this.components.ContainsRefKey(component);
        }

        protected override bool RemoveComponent(ISqlComponent component) {
            bool removed = false;
            if (component != null) {
                // Lookup is by component reference; an unknown component returns false and leaves
                // Changed as it was.
                removed = this.components.RemoveWithKey(component);
            }
            if (removed) {
                if (component.Site != null) {
                    component.Site = null;
                }
                this.Changed = true;
            }
            return removed;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql) {
            // Text from a component this collection does not hold is not stored and false is
            // returned.
            bool result = this.components.ContainsRefKey(component);
            if (result) {
                this.components.Key[component].Value.CommandData.SqlText = sql;
            }
            return result;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
            bool result = this.components.ContainsRefKey(component);
            if (result) {
                ContainerItem item = this.components.Key[component].Value;
                // Parameters are replaced, not appended, so a rebuild does not duplicate them.
                item.CommandData.Parameters.Clear();
                item.CommandData.Parameters.AddRange(parameters);
            }
            return result;
        }

        /// <summary>
        /// The first pass asks each component to build and stops at the first failure; the second
        /// pass reads what each item now holds. With two columns whose stored texts are A and B,
        /// sqlText receives A then B, joined by the comma separator, and both parameter sets are
        /// merged; items with empty text add nothing to the SQL.
        /// </summary>
        protected override bool ComponentSqlBuilder() {
            bool passed = true;
            if (this.Changed) {
                this.sqlText.Clear();
                this.parameterCollection.Clear();
                foreach (KeyValuePair<Column, ContainerItem> item in this.components) {
                    passed = item.Value.SqlComponent.SqlBuilder();
                    if (!passed) {
                        break;
                    }
                }
                if (passed) {
                    ISqlContainer sqlContainer = this.GetSqlContainer();
                    foreach (KeyValuePair<Column, ContainerItem> item in this.components) {
                        if (!string.IsNullOrEmpty(item.Value.CommandData.SqlText)) {
                            this.sqlText.Add(item.Value.CommandData.SqlText);
                        }
                        if (item.Value.CommandData.Parameters != null) {
                            this.parameterCollection.AddRange(item.Value.CommandData.Parameters);
                        }
                    }
                    // Without a container the text is built but not passed on, and Changed is
                    // still cleared.
                    if (sqlContainer != null) {
                        sqlContainer.RegisterSql(this, this.sqlText.ToString());
                        sqlContainer.RegisterParameter(this, this.parameterCollection.ToArray());
                    }
                }
                // Changed stays set after a failed build, so the next call builds again.
                this.Changed = !passed;
            } else {
                passed = true;
            }
            return passed;
        }

        protected virtual void InitInstance() {
            this.components = new MultiKeyValuePairCollection<Column, ContainerItem>();
            // The comma passed here is what separates the column fragments.
            this.sqlText = new SqlTextBuilder(",");
            this.parameterCollection = new ParameterCollection();
        }

        internal void PopulateColumns() {
            // The map is cleared and the whole table schema is passed to AddRange, which skips
            // read-only columns.
            this.components.Clear();
            this.AddRange(this.table.Columns.Schema);
        }
    }
}

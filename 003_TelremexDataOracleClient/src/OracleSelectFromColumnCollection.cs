/*
 * Keeps the select list of an Oracle query: plain columns, aggregates, scalar user-defined
 * functions and analytic functions, each stored under the Column schema of its result and also
 * found by the component object itself. Public methods create components and pass this collection
 * to them, while AddComponent and RemoveComponent are the only places entries enter or leave
 * sqlComponents. ComponentSqlBuilder runs when Changed is set: it has every child build its SQL,
 * joins the text and parameters stored for the children, and passes the result to the parent
 * container. A handler on the table collection's change event drops columns whose source table is
 * removed. While isAll is set, the same handler adds every column of a newly added table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Functions.Aggregate;
using Telremex.Data.OracleClient.Functions.Analytic;
using Telremex.Data.OracleClient.Functions.User;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient
{
    public class OracleSelectFromColumnCollection : SelectColumnCollection 
    {
        /// <summary>
        /// Wraps one select-list entry and exposes it as a plain select column where one exists.
        /// </summary>
        protected internal class ContainerItem : Telremex.Data.Common.ContainerItem
        {
            public OracleSelectColumn SelectColumn
            {
                get
                {
                    return GetSelectColumn();
                }
            }

            /// <summary>
            /// A plain column is returned as is. An aggregate yields its return component when that
            /// is an OracleSelectColumn. Scalar user-defined and analytic functions yield null.
            /// </summary>
            protected virtual OracleSelectColumn GetSelectColumn()
            {
                OracleSelectColumn column = null;
                if (base.SqlComponent is OracleSelectColumn)
                {
                    column = base.SqlComponent as OracleSelectColumn;
                }
                else if (base.SqlComponent is OracleAggregateFunction)
                {
                    IAggregateFunction aggFunc = base.SqlComponent as IAggregateFunction;
                    column = aggFunc.ReturnComponent as OracleSelectColumn;
                }
                return column;
            }
        }

        /// <summary>
        /// Maps each result Column to its ContainerItem and, through AddRefKey, maps each component
        /// back to the same entry. RegisterSql, RegisterParameter, ContainsComponent and
        /// RemoveComponent find entries by that back-mapping.
        /// </summary>
        private MultiKeyValuePairCollection<Column, ContainerItem> sqlComponents;
        private OracleSelectTableCollection tables;
        private SqlTextBuilder sqlText;
        private ParameterCollection parameters;
        /// <summary>
        /// True while "all columns" mode is on. Tables_Changed reads it to decide whether a newly
        /// added table adds its columns.
        /// </summary>
        private bool isAll;

        /// <summary>
        /// Returns null when the column is absent, and also when its entry is a user-defined or
        /// analytic function, because GetColumnComponent goes through SelectColumn.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new OracleSelectColumn this[Column column]
        {
            get
            {
                return GetColumnComponent(column) as OracleSelectColumn;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new OracleSelectTableCollection Tables
        {
            get
            {
                return GetTableCollection();
            }
        }

        /// <summary>
        /// Evaluated lazily on each enumeration. It yields null for entries whose SelectColumn is
        /// null.
        /// </summary>
        internal IEnumerable<OracleSelectColumn> SelectColumns
        {
            get
            {
                return this.sqlComponents.Select(x => x.Value.SelectColumn);
            }
        }

        protected internal OracleSelectFromColumnCollection(OracleSelectTableCollection tables, ISqlContainer parent)
        {
            // Members are created first, so sqlComponents exists before SetTableCollection
            // subscribes to table events. Because tables is still null at this point,
            // SetTableCollection does not call Clear here.
            this.InitializeMembers();
            this.SetSqlContainer(parent);
            this.SetTableCollection(tables);
        }

        public OracleAvg Avg(Column column)
        {
            // The cast is non-null as long as CreateAvg returns an OracleAvg, which this class's
            // override does. Count, Max, Min and Sum follow the same pattern below.
            return CreateAvg(column) as OracleAvg;
        }

        public OracleCount Count(Column column)
        {
            return CreateCount(column) as OracleCount;
        }

        public OracleMax Max(Column column)
        {
            return CreateMax(column) as OracleMax;
        }

        public OracleMin Min(Column column)
        {
            return CreateMin(column) as OracleMin;
        }

        public OracleSum Sum(Column column)
        {
            return CreateSum(column) as OracleSum;
        }

        /// <summary>
        /// Adds a scalar user-defined function to the selected columns; it registers itself here.
        /// </summary>
        internal OracleScalarUserDefinedFunctionColumn AddUserScalarFunction(object scalarForm)
        {
            // The new column is not stored by this method.
            return new OracleScalarUserDefinedFunctionColumn(scalarForm, this.Tables, this);
        }

        public virtual void All()
        {
            this.All(null);
        }

        public void All(object tableForm)
        {
            // A null table is passed to OracleSelectAll when no table form is given.
            OracleSelectTable table = null;
            if (tableForm == null)
            {
                this.isAll = true;
            }
            else
            {
                this.isAll = false;
                // isAll has already been set to false, so an unknown table form throws with the
                // mode off.
                if (!this.tables.Contains(tableForm))
                {
                    throw new ArgumentException(Resources.GetString("InvalidAllTableForm"));
                }
                else
                {
                    table = this.tables[tableForm];
                }
            }
            new OracleSelectAll(table, this);
            // Gathering the columns above ends the "all columns" mode; with no table form it stays
            // on, so tables added later get all their columns.
            this.isAll = tableForm == null;
        }

        /// <summary>
        /// Columns already present are skipped rather than rejected, unlike Add, which throws on
        /// duplicates. Each new column still goes through Add's table validation.
        /// </summary>
        public void AddRange(Column[] columns)
        {
            foreach (Column column in columns)
            {
                if (!this.sqlComponents.Contains(column))
                {
                    this.Add(column);
                }
            }
            this.isAll = false;
        }

        public override void Clear()
        {
            // Component sites are not reset here, and Changed is set even when the collection was
            // already empty.
            this.sqlComponents.Clear();
            this.isAll = false;
            base.Changed = true;
        }

        public override bool Remove(Column column)
        {
            // A column that is not in the list returns false before its component is read.
            return this.sqlComponents.Contains(column) &&
                this.RemoveComponent(this.sqlComponents[column].Value.SqlComponent);
        }

        /// <summary>
        /// Enumerates the Column keys rather than the components.
        /// </summary>
        public override System.Collections.IEnumerator GetEnumerator()
        {
            return this.sqlComponents.Keys.GetEnumerator();
        }

        /// <summary>
        /// Positional access to the key at index. Its range depends on sqlComponents' own indexer.
        /// </summary>
        public Column GetColumnSchema(int index)
        {
            return this.sqlComponents[index].Key;
        }

        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> components = new List<ISqlComponent>();
            // Tolerates a null sqlComponents by returning an empty collection.
            if (this.sqlComponents != null)
            {
                foreach (KeyValuePair<Column, ContainerItem> column in this.sqlComponents)
                {
                    components.Add(column.Value.SqlComponent);
                }
            }
            return new SqlComponentCollection(components.ToArray());
        }

        protected override int GetItemsCount()
        {
            return this.sqlComponents.Count;
        }

        protected override IColumnComponent GetColumnComponent(Column column)
        {
            IColumnComponent col = null;
            if (this.sqlComponents.Contains(column))
            {
                // Reading SelectColumn returns null for user-defined and analytic functions, so
                // the method returns null for those keys too.
                col = this.sqlComponents[column].Value.SelectColumn;
            }
            return col;
        }

        protected override Column[] GetColumnSchema()
        {
            // A snapshot copy, so later adds or removes do not affect the returned array.
            Column[] tableArray = new Column[sqlComponents.Count];
            sqlComponents.Keys.CopyTo(tableArray, 0);
            return tableArray;
        }

        protected virtual OracleSelectTableCollection GetTableCollection()
        {
            return this.tables;
        }

        protected virtual void SetTableCollection(OracleSelectTableCollection tables)
        {
            // Assigning the same collection again is a no-op and keeps the current entries.
            if (this.tables != tables)
            {
                if (this.tables != null)
                {
                    // Entries tied to the old tables are cleared before the handler is detached,
                    // so no stale columns remain.
                    this.Clear();
                    this.tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(Tables_Changed);
                }
                this.tables = tables;
                // tables is dereferenced here without a check, so a non-null argument is required.
                this.tables.CollectionChanged += new NotifyCollectionChangedEventHandler(Tables_Changed);
                base.Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            Column column = null;
            ContainerItem item = null;
            // Each branch derives the key from the component's result schema. A plain column uses
            // its own ColumnSchema, and the function branches use their return column's schema.
            // Any other component type throws.
            if (component is OracleSelectColumn)
            {
                OracleSelectColumn selCol = component as OracleSelectColumn;
                column = selCol.ColumnSchema;
                item = new ContainerItem();
                item.SqlComponent = component;
            }
            else if (component is OracleAggregateFunction)
            {
                IAggregateFunction aggFunc = component as IAggregateFunction;
                column = aggFunc.ReturnComponent.ColumnSchema;
                item = new ContainerItem();
                item.SqlComponent = component;
            }
            else if (component is OracleScalarUserDefinedFunctionColumn)
            {
                column = (component as OracleScalarUserDefinedFunctionColumn).ColumnReturn.ColumnSchema;
                item = new ContainerItem();
                item.SqlComponent = component;
            }
            else if (component is OracleAnalyticFunction)
            {
                column = (component as OracleAnalyticFunction).ReturnComponent.ColumnSchema;
                item = new ContainerItem();
                item.SqlComponent = component;
            }
            else
            {
                throw this.GetDataFactory().CreateSqlObjectException(Resources.GetString("InvalidContainerChildType"), null);
            }
            if (column != null)
            {
                // A second component whose result has the same Column schema is rejected. For
                // example, two aggregates over the same column collide when their return
                // components share that schema.
                if (!this.sqlComponents.Contains(column))
                {
                    // The entry is stored under column before the component gets its site and
                    // before the component is registered as a reference key to that entry.
                    this.sqlComponents.Add(column, item);
                    component.Site = this.CreateSqlSite(component);
                    this.sqlComponents.AddRefKey(column, component);
                    base.Changed = true;
                }
                else
                {
                    throw this.GetDataFactory().CreateSqlObjectException(Resources.GetString("RepeatedSelectColumn"), null);
                }
            }
            else
            {
                // Reached when the derived schema is null. The message is formatted with the
                // literal "Column" and the component.
                throw this.GetDataFactory().CreateSqlObjectException(string.Format(Resources.GetString("NullContainerChild"), "Column", component), null);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Looks up by component identity through the back-mapping, not by Column.
            return this.sqlComponents.ContainsRefKey(component);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool removed = false;
            if (component != null)
            {
                // A null component or an unknown one leaves removed false, so nothing else
                // changes.
                removed = this.sqlComponents.RemoveWithKey(component);
            }
            if (removed)
            {
                // Only removing a plain column ends "all columns" mode. Removing an aggregate or
                // another function leaves isAll unchanged.
                if (component is OracleSelectColumn)
                {
                    this.isAll = false;
                }
                if (component.Site != null)
                {
                    component.Site = null;
                }
                base.Changed = true;
            }
            return removed;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // Only components registered through AddComponent can store SQL here. Any other
            // component gets false and nothing is stored.
            bool contains = this.sqlComponents.ContainsRefKey(component);
            if (contains)
            {
                this.sqlComponents.Key[component].Value.CommandData.SqlText = sql;
            }
            return contains;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool contains = this.sqlComponents.ContainsRefKey(component);
            if (contains)
            {
                ContainerItem ci = this.sqlComponents.Key[component].Value;
                // The parameter list is replaced rather than appended, so repeated builds of the
                // same child do not accumulate duplicates.
                ci.CommandData.Parameters.Clear();
                ci.CommandData.Parameters.AddRange(parameters);
            }
            return contains;
        }

        protected override bool ComponentSqlBuilder()
        {
            // Changed == true 要求重新生成SQL
            bool success = true;
            if (base.Changed)
            {
                // Both buffers are emptied first, so every rebuild starts from scratch instead of
                // appending to the previous build's text.
                ISqlContainer parent = this.GetSqlContainer();
                this.sqlText.Clear();
                this.parameters.Clear();
                foreach (KeyValuePair<Column, ContainerItem> component in this.sqlComponents)
                {
                    // The first pass stops at the first child that fails. In that case nothing is
                    // read from CommandData and nothing is reported to the parent.
                    success = component.Value.SqlComponent.SqlBuilder();
                    if (!success)
                    {
                        break;
                    }
                }
                // 所有成员对象运行正确且所有属性已登记，则开始组装SQL
                if (success)
                {
                    // The second pass reads the SqlText and Parameters that RegisterSql and
                    // RegisterParameter stored per entry. Entries with empty text are skipped, so
                    // they add no piece to sqlText, which InitializeMembers created with "," as
                    // its argument.
                    foreach (KeyValuePair<Column, ContainerItem> component in this.sqlComponents)
                    {
                        if (string.IsNullOrEmpty(component.Value.CommandData.SqlText) == false)
                        {
                            this.sqlText.Add(component.Value.CommandData.SqlText);
                        }
                        if (component.Value.CommandData.Parameters != null)
                        {
                            this.parameters.AddRange(component.Value.CommandData.Parameters);
                        }
                    }
                    // Without a parent, the SQL is built and Changed is cleared, but the result
                    // stays only in sqlText and parameters.
                    if (parent != null)
                    {
                        parent.RegisterSql(this, this.sqlText.ToString());
                        parent.RegisterParameter(this, this.parameters.ToArray());
                    }
                }
                // Changed is reset only when every child succeeded, so a later call rebuilds after
                // a failure.
                if (success)
                {
                    base.Changed = false;
                }
            }
            else
            {
                // With nothing changed, the previous build stands and counts as success.
                success = true;
            }
            return success;
        }

        protected override AggregateFunction CreateAvg(Column column)
        {
            // Each aggregate receives the table collection through the Tables property, which is
            // overridable via GetTableCollection, rather than through the field.
            return new OracleAvg(column, this.Tables, this);
        }

        protected override AggregateFunction CreateCount(Column column)
        {
            return new OracleCount(column, this.Tables, this);
        }

        protected override AggregateFunction CreateMax(Column column)
        {
            return new OracleMax(column, this.Tables, this);
        }

        protected override AggregateFunction CreateMin(Column column)
        {
            return new OracleMin(column, this.Tables, this);
        }

        protected override AggregateFunction CreateSum(Column column)
        {
            return new OracleSum(column, this.Tables, this);
        }

        private void InitializeMembers()
        {
            this.sqlComponents = new MultiKeyValuePairCollection<Column, ContainerItem>();
            // Created with "," as its argument, the delimiter for the select list.
            this.sqlText = new SqlTextBuilder(",");
            this.parameters = new ParameterCollection();
        }

        private OracleSelectColumn GetTableColumn(Column column)
        {
            OracleSelectColumn selCol = null;
            // With no table collection, null is returned and Add passes null to the
            // OracleSelectColumn constructor.
            if (this.tables != null)
            {
                try
                {
                    // Locates the table by the column's DataSchema, then the column within it. Any
                    // failure in either lookup is reported as the same ArgumentException, and the
                    // original exception is not kept.
                    selCol = this.tables[column.DataSchema].Columns[column] as OracleSelectColumn;
                }
                catch
                {
                    throw new ArgumentException(Resources.GetString("NotFromTableColumn"));
                }
            }
            return selCol;
        }

        private void Tables_Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace, Reset and Move actions fall through both branches and do nothing.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (this.isAll)
                {
                    // Only while "all columns" is active do newly added tables contribute their
                    // columns; AddRange skips columns already present and clears isAll, so it is
                    // set again for the tables added later.
                    foreach (KeyValuePair<object, OracleSelectTableCollection.SelectTableValue> item in e.NewItems)
                    {
                        // Entries without a Table contribute no columns.
                        if (item.Value.Table != null)
                        {
                            this.AddRange(item.Value.Table.Columns.Schema);
                        }
                    }
                    this.isAll = true;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // nativeColumns collects every column of the removed tables. Matching entries are
                // gathered in dataSourceColumns first and removed afterwards, because Remove
                // changes sqlComponents while its Keys would still be enumerated.
                List<Column> nativeColumns = new List<Column>();
                List<Column> dataSourceColumns = new List<Column>();
                foreach (KeyValuePair<object, OracleSelectTableCollection.SelectTableValue> item in e.OldItems)
                {
                    if (item.Value.Table == null)
                    {
                        continue;
                    }
                    foreach (Column col in item.Value.Table.Columns.Schema)
                    {
                        nativeColumns.Add(col);
                    }
                }
                if (nativeColumns.Count > 0)
                {
                    foreach (Column col in this.sqlComponents.Keys)
                    {
                        // Matching uses each entry's SourceColumn, so an entry is dropped when its
                        // source column belonged to a removed table. For example, removing table T
                        // with columns a and b drops every entry whose SourceColumn is a or b.
                        if (nativeColumns.Contains(col.SourceColumn))
                        {
                            dataSourceColumns.Add(col);
                        }
                    }
                    foreach (Column col in dataSourceColumns)
                    {
                        this.Remove(col);
                    }
                }
            }
        }

        public override void Add(Column column)
        {
            // 不允许重复添加表列，因为在Table中对于相同的列只添加一次而实际上表列可以多次出现
            if (this.sqlComponents.Contains(column))
            {
                throw new ArgumentException(Resources.GetString("RepeatedSelectColumn"));
            }
            // Only columns whose DataSchema the Oracle table factory accepts as a table type are
            // allowed. Anything else throws.
            if (OracleDataFactory.Instance.TableFactory.IsValidType(column.DataSchema))
            {
                // 验证列来源于已添加的源表或表连接
                OracleSelectColumn selCol = this.GetTableColumn(column);
                // The new object is not stored by this method.
                new OracleSelectColumn(selCol, this);
            }
            else
            {
                throw this.GetDataFactory().CreateSqlObjectException(Resources.GetString("InvalidSelectColumn"), null);
            }
            // Adding any single column ends "all columns" mode, so later table additions no longer
            // add their columns automatically.
            this.isAll = false;
        }
    }
}

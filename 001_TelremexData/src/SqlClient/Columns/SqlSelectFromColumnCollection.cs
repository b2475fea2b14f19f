using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Functions;
using Telremex.Data.SqlClient.Functions.Aggregate;
using Telremex.Data.SqlClient.Functions.Ranking;
using Telremex.Data.SqlClient.Functions.User;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Columns
{
    /// <summary>
    /// <b><i>SqlSelectFromColumnCollection</i></b> class represents the column collection of a SELECT statement, inherited from <see cref="T:Telremex.Data.Common.SelectColumnCollection">SelectColumnCollection</see> class.
    /// </summary>
    public class SqlSelectFromColumnCollection : SelectColumnCollection
    {
        #region Variables
        private SqlSelectTableCollection _tables;
        /// <summary>
        /// Maps each column schema to its container item. Each entry is also indexed by its SQL
        /// component (AddRefKey / ContainsRefKey / Key[component]), so entries can be found either
        /// by column or by component.
        /// </summary>
        internal MultiKeyValuePairCollection<Column, ContainerItem> _columns;
        private SqlTextBuilder _buffer;
        private ParameterCollection _parameters;
        /// <summary>
        /// True while the collection is in "all columns" mode. In that mode, tables added to the
        /// table collection later have their columns appended automatically in
        /// OnTablesCollectionChanged.
        /// </summary>
        private bool _isAll;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a <see cref="T:Telremex.Data.SqlClient.Columns.SqlSelectColumn">SqlSelectColumn</see> object from the collection that match the specified <see cref="T:Telremex.Data.Common.Column">Column</see> object.
        /// </summary>
        /// <param name="column">The specified <see cref="T:Telremex.Data.Common.Column">Column</see> object.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlSelectColumn this[Column column] { get { return GetColumnComponent(column) as SqlSelectColumn; } }

        internal SqlSelectTableCollection Tables { get { return _tables; } }

        /// <summary>
        /// A live view over _columns that yields the select column behind each entry, whatever the
        /// component kind. Entries with no such column yield null.
        /// </summary>
        internal IEnumerable<SqlSelectColumn> Sources
        {
            get
            {
                return new SqlSelectColumnEnumerable(_columns);
            }
        }

        #endregion

        #region Methods

        #region Constructor
        /// <summary>
        /// Creates a new instance of the <see cref="T:Telremex.Data.SqlClient.Columns.SqlSelectFromColumnCollection">SqlSelectFromColumnCollection</see> class with specified SQL table collection and SQL container.
        /// </summary>
        /// <param name="tables">The specified SQL table collection.</param>
        /// <param name="sqlContainer">The specified SQL container which created this collection.</param>
        protected internal SqlSelectFromColumnCollection(SqlSelectTableCollection tables, ISqlContainer sqlContainer)
            : base()
        {
            // The buffer and parameter list are rebuilt on each ComponentSqlBuilder pass that runs
            // while Changed is set.
            this._parameters = new ParameterCollection();
            this._buffer = new SqlTextBuilder(",");
            this._columns = new MultiKeyValuePairCollection<Column, ContainerItem>();

            // Setting the tables also subscribes to their CollectionChanged event, so the column
            // list follows tables being added or removed from the start.
            SetTableCollection(tables);
            SetSqlContainer(sqlContainer);
        }
        #endregion

        #region Avg
        /// <summary>
        /// Provides the average value inner this collection for the specified DataSchema. For information about using function, see <a href="http://msdn.microsoft.com/en-us/library/ms177677.aspx" target="_blank"><b>AVG (Transact-SQL)</b></a>.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>Returns the average value inner this collection for the specified DataSchema.</returns>
        public SqlAvg Avg(Column column)
        {
            // CreateAvg here always returns a SqlAvg, so the cast does not yield null for this
            // class. The same holds for Count, Max, Min and Sum.
            return CreateAvg(column) as SqlAvg;
        }
        #endregion

        #region Count
        /// <summary>
        /// Provides the count value inner this collection for the specified DataSchema. For information about using function, see <a href="http://msdn.microsoft.com/en-us/library/ms187809.aspx" target="_blank"><b>COUNT (Transact-SQL)</b></a>.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>Returns the count value inner this collection for the specified DataSchema.</returns>
        public SqlCount Count(Column column)
        {
            return CreateCount(column) as SqlCount;
        }
        #endregion

        #region Max
        /// <summary>
        /// Provides the maximum value inner this collection for the specified DataSchema. For information about using function, see <a href="http://msdn.microsoft.com/en-us/library/ms187751.aspx" target="_blank"><b>MAX (Transact-SQL)</b></a>.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>Returns the maximum value inner this collection for the specified DataSchema.</returns>
        public SqlMax Max(Column column)
        {
            return CreateMax(column) as SqlMax;
        }
        #endregion

        #region Min
        /// <summary>
        /// Provides the minimum value inner this collection for the specified DataSchema. For information about using function, see <a href="http://msdn.microsoft.com/en-us/library/ms187901.aspx" target="_blank"><b>MIN (Transact-SQL)</b></a>.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>Returns the minimum value inner this collection for the specified DataSchema.</returns>
        public SqlMin Min(Column column)
        {
            return CreateMin(column) as SqlMin;
        }
        #endregion

        #region Sum
        /// <summary>
        /// Provides the sum value inner this collection for the specified DataSchema. For information about using function, see <a href="http://msdn.microsoft.com/en-us/library/ms187810.aspx" target="_blank"><b>SUM (Transact-SQL)</b></a>.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>Returns the sum value inner this collection for specified DataSchema.</returns>
        public SqlSum Sum(Column column)
        {
            return CreateSum(column) as SqlSum;
        }
        #endregion

        #region DenseRank
        /// <summary>
        /// Provides the <b>DENSE_RANK</b> function as an ordinary column.
        /// </summary>
        /// <returns>The <see cref="T:Telremex.Data.SqlClient.Functions.Ranking.SqlDenseRankFunction">SqlDenseRankFunction</see> object.</returns>
        public SqlDenseRankFunction DenseRank()
        {
            // The function is given this collection and the tables but is not stored here. Keeping
            // it in the column list depends on its own construction.
            return new SqlDenseRankFunction(_tables, this);
        }
        #endregion

        #region Rank
        /// <summary>
        /// Provides the <b>RANK</b> function as an ordinary column.
        /// </summary>
        /// <returns>The <see cref="T:Telremex.Data.SqlClient.Functions.Ranking.SqlRankFunction">SqlRankFunction</see> object.</returns>
        public SqlRankFunction Rank()
        {
            return new SqlRankFunction(_tables, this);
        }
        #endregion

        #region RowNumber
        /// <summary>
        /// Provides the <b>ROW_NUMBER</b> function as an ordinary column.
        /// </summary>
        /// <returns>The <see cref="T:Telremex.Data.SqlClient.Functions.Ranking.SqlRowNumberFunction">SqlRowNumberFunction</see> object.</returns>
        public SqlRowNumberFunction RowNumber()
        {
            return new SqlRowNumberFunction(_tables, this);
        }
        #endregion

        #region NTile
        /// <summary>
        /// Provides the <b>NTILE</b> function as an ordinary column.
        /// </summary>
        /// <param name="numberOfGroups">The number determines how many groups to create in a partition and does not support variable reference.</param>
        /// <returns>The <see cref="T:Telremex.Data.SqlClient.Functions.Ranking.SqlNTileFunction">SqlNTileFunction</see> object.</returns>
        public SqlNTileFunction NTile(uint numberOfGroups)
        {
            // The count is unsigned, so a negative number of groups cannot be passed.
            return new SqlNTileFunction(numberOfGroups, _tables, this);
        }
        #endregion

        #region All
        /// <summary>
        /// Provides the auto-fill multi-columns operation.
        /// <para>
        /// This method will automatically fill all columns inner a database table which referenced the SQL. Usually it correspond to the <b>SELECT *</b> phrase of the standard SQL.
        /// </para>
        /// </summary>
        public virtual void All()
        {
            // A null table form means every table in the query, not one table.
            All(null);
        }

        /// <summary>
        /// Provides the auto-fill multi-columns operation of a table.
        /// <para>This method will automatically fill the specified table's all columns inner this SQL columns collection.</para>
        /// </summary>
        /// <param name="tableForm">The table which want to fill all columns.</param>
        public void All(object tableForm)
        {
            SqlSelectTable table = null;

            if (tableForm == null)
            {
                // All-tables mode stays on, so tables added later are filled in as well.
                _isAll = true;
            }
            else
            {
                // Filling one table turns auto-fill off, so tables added later are not expanded.
                _isAll = false;

                // The table form must already be part of the queried tables. The error names the
                // site's mapper when there is one, otherwise the table collection.
                if (_tables.Contains(tableForm) == false)
                {
                    ISqlSite site = GetSqlSite();
                    ExceptionHelper.ThrowArgumentOutOfRange("tableForm", (site != null && site.Mapper != null) ? (object)site.Mapper : _tables);
                }
                table = _tables[tableForm];
            }

            // The instance is not kept. A null table here stands for all tables.
            new SqlSelectAll(table, this);

            // SqlSelectAll fills the columns through AddRange, which ends all-columns mode, so the
            // mode is set again here.
            _isAll = (tableForm == null);
        }

        /// <summary>
        /// Adds a range of specified columns which are the <see cref="T:Telremex.Data.Common.Column">Column</see> objects.
        /// </summary>
        /// <param name="columns">The columns which inherited from <see cref="T:Telremex.Data.Common.Column">Column</see> class.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void AddRange(Column[] columns)
        {
            // Columns already present are skipped rather than rejected, unlike Add, which throws
            // on a duplicate. That lets overlapping schemas be merged.
            foreach (Column column in columns)
            {
                if (!_columns.Contains(column))
                {
                    this.Add(column);
                }
            }

            // Any explicit range add ends all-columns mode. ValuesAll sets the flag back after
            // calling this, so the order of those two steps matters there.
            _isAll = false;
        }

        /// <summary>
        /// Provides to add a column inner this columns collection by a specified <see cref="T:Telremex.Data.Common.Column">Column</see> object.
        /// <para>
        /// If the <see cref="P:Telremex.Data.Common.Column.DataSchema">DataSchema</see> property of the column is one of the types inner <see cref="P:Telremex.Data.Common.DataFactory.TableFactory">TableFactory</see> property or is the type of a scalar function, this method will add a new <see cref="T:Telremex.Data.SqlClient.Columns.SqlSelectColumn">SqlSelectColumn</see> object or <see cref="T:Telremex.Data.SqlClient.Functions.User.SqlScalarUserDefinedFunctionColumn">SqlScalarUserDefinedFunctionColumn</see> object to this collection, otherwise will throw a exception when the type invalid.
        /// </para>
        /// </summary>
        /// <param name="column">A <see cref="T:Telremex.Data.Common.Column">Column</see> which provides the data schema.</param>
        public override void Add(Column column)
        {
            // A column may appear only once. A second Add of the same column throws.
            if (this._columns.Contains(column))
            {
                ExceptionHelper.ThrowColumnExists("column");
            }

            // Table columns and table-valued function columns both resolve to an existing source
            // column from the queried tables. Scalar functions get their own wrapper instead.
            if (SqlDataFactory.Instance.TableFactory.IsValidType(column.DataSchema)
                || SqlDataFactory.Instance.FunctionFactory.IsValidType(column.DataSchema, FunctionType.Table))
            {
                // Throws column-not-found when the column's table is not among the queried tables.
                SqlSelectColumn componentObject = GetSourceColumn(column);
                new SqlSelectColumn(componentObject, this);
            }
            else if (SqlDataFactory.Instance.FunctionFactory.IsValidType(column.DataSchema, FunctionType.Scalar))
            {
                AddUserScalarFunction(column.DataSchema);
            }
            else
            {
                ISqlSite site = this.GetSqlSite();
                ExceptionHelper.ThrowTypeMismatch("column", new Type[] { typeof(TableAttribute), typeof(FunctionAttribute) });
            }

            // Adding a single column by hand ends all-columns mode.
            _isAll = false;
        }

        /// <summary>
        /// Add a inner scalar function column.
        /// </summary>
        /// <param name="scalarForm">The specified scalar form.</param>
        public void AddUserScalarFunction(object scalarForm)
        {
            // A null scalar form is rejected before any wrapper is built.
            if (scalarForm == null)
            {
                throw new ArgumentNullException("scalarForm");
            }

            new SqlScalarUserDefinedFunctionColumn(scalarForm, _tables, this);
        }

        /// <summary>
        /// Removes all columns inner this collection with any tables.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear()
        {
            // Only the entries are dropped. Setting Changed makes the next build regenerate the
            // text, which then comes out empty.
            this._columns.Clear();
            this._isAll = false;
            this.Changed = true;
        }

        /// <summary>
        /// Removes the element referenced by the specified <see cref="T:Telremex.Data.Common.Column">Column</see> object from this collection.
        /// </summary>
        /// <param name="column">The <see cref="T:Telremex.Data.Common.Column">Column</see> object which corresponds to the element want to remove.</param>
        /// <returns>Returns true if removed the element.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Remove(Column column)
        {
            return this._columns.Contains(column) && RemoveComponent(this._columns[column].Value.SqlComponent);
        }

        /// <summary>
        /// Gets an enumerator that iterates through the columns in this collection.
        /// </summary>
        /// <returns>Returns an IEnumerator instance that used to iterates through the columns inner this collection.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerator GetEnumerator()
        {
            return _columns.Keys.GetEnumerator();
        }

        #region IColumnCollection implementation
        /// <summary>
        /// Aggregates created by the base class go through this SQL factory.
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// Returns the components in the same order as the column entries. A null map gives an
        /// empty collection.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> componentList = new List<ISqlComponent>();

            if (this._columns != null)
            {
                foreach (KeyValuePair<Column, ContainerItem> pair in this._columns)
                {
                    componentList.Add(pair.Value.SqlComponent);
                }
            }

            return new SqlComponentCollection(componentList.ToArray());
        }

        protected override int GetItemsCount()
        {
            return this._columns.Count;
        }

        /// <summary>
        /// Returns null rather than throwing when the column is not in the collection.
        /// </summary>
        protected override IColumnComponent GetColumnComponent(Column column)
        {
            IColumnComponent result = null;

            if (this._columns.Contains(column))
            {
                result = this._columns[column].Value.SqlSelectColumn;
            }

            return result;
        }

        /// <summary>
        /// Copies the keys in entry order, which is also the order they appear in the SELECT text.
        /// </summary>
        protected override Column[] GetColumnSchema()
        {
            Column[] result = new Column[this._columns.Count];
            this._columns.Keys.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Runs only when the table collection really changes. The old columns are cleared and the
        /// old event is unhooked before the new tables are hooked, so no handler stays attached to
        /// a collection this object no longer uses.
        /// </summary>
        protected virtual void SetTableCollection(SqlSelectTableCollection tables)
        {
            if (this._tables != tables)
            {
                if (this._tables != null)
                {
                    this.Clear();
                    this._tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnTablesCollectionChanged);
                }

                this._tables = tables;
                this._tables.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnTablesCollectionChanged);
                this.Changed = true;
            }
        }

        /// <summary>
        /// Every component is keyed by the column schema it returns. A plain column uses its own
        /// schema, and a function uses its return column. Two components that return the same
        /// schema therefore collide.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            Column column = null;
            ContainerItem item = null;

            if (component is SqlSelectColumn)
            {
                SqlSelectColumn selectColumn = component as SqlSelectColumn;
                column = selectColumn.ColumnSchema;
                item = new ContainerItem();
                item.SqlComponent = component;
            }
            else if (component is SqlAggregateFunction)
            {
                IAggregateFunction function = component as IAggregateFunction;
                column = function.ReturnComponent.ColumnSchema;
                item = new ContainerItem();
                item.SqlComponent = component;
            }
            else if (component is SqlScalarUserDefinedFunctionColumn)
            {
                SqlScalarUserDefinedFunctionColumn function = component as SqlScalarUserDefinedFunctionColumn;
                column = function.ReturnColumn.ColumnSchema;
                item = new ContainerItem();
                item.SqlComponent = component;
            }
            else if (component is SqlRankingFunction)
            {
                SqlRankingFunction function = component as SqlRankingFunction;
                column = function.ReturnComponent.ColumnSchema;
                item = new ContainerItem();
                item.SqlComponent = component;
            }
            else
            {
                // Only the four listed component kinds are accepted.
                ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlSelectColumn), typeof(SqlAggregateFunction), typeof(SqlScalarUserDefinedFunctionColumn), typeof(SqlRankingFunction) });
            }

            // A null column means the component exposed no return schema, so it cannot be keyed
            // and a cast error is raised.
            if (column != null)
            {
                if (this._columns.Contains(column) == false)
                {
                    // The entry is stored before its site is created and before the component is
                    // registered as a second key. After this, RegisterSql and RegisterParameter
                    // can find the component through its key.
                    this._columns.Add(column, item);
                    component.Site = CreateSqlSite(component);
                    this._columns.AddRefKey(column, component);
                    Changed = true;
                }
                else
                {
                    //单列的视图不能返回相同名称的列
                    ExceptionHelper.ThrowColumnExists("column");
                }
            }
            else
            {
                ExceptionHelper.ThrowTypeMismatch("component", component);
            }
        }

        /// <summary>
        /// Looks up by component reference, not by column schema.
        /// </summary>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return this._columns.ContainsRefKey(component);
        }

        /// <summary>
        /// A null component or one not held here returns false and changes nothing.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;

            if (component != null)
            {
                result = this._columns.RemoveWithKey(component);
            }

            if (result)
            {
                // Removing a plain column breaks "all columns", so the mode is turned off.
                // Removing a function column leaves the mode as it was.
                if (component is SqlSelectColumn)
                {
                    this._isAll = false;
                }

                // Detaching the site stops the removed component from reaching this collection any
                // more.
                if (component.Site != null)
                {
                    component.Site = null;
                }

                Changed = true;
            }

            return result;
        }

        /// <summary>
        /// Only components held here can register text. For anything else this returns false and
        /// stores nothing.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = this._columns.ContainsRefKey(component);

            if (result)
            {
                this._columns.Key[component].Value.CommandData.SqlText = sql;
            }

            return result;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = this._columns.ContainsRefKey(component);

            if (result)
            {
                ContainerItem sqlComponent = this._columns.Key[component].Value;
                // Replaces the parameters instead of adding to them, so repeated builds of the
                // same component do not pile up duplicates.
                sqlComponent.CommandData.Parameters.Clear();
                sqlComponent.CommandData.Parameters.AddRange(parameters);
            }

            return result;
        }

        /// <summary>
        /// Builds only when something changed. Otherwise the last registered text and parameters
        /// still stand and true is returned.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                _buffer.Clear();
                this._parameters.Clear();

                // First every component must build itself. The first failure stops the pass, and
                // then nothing is joined or registered. With no columns the result stays false, so
                // an empty list registers no text.
                foreach (KeyValuePair<Column, ContainerItem> pair in _columns)
                {
                    result = pair.Value.SqlComponent.SqlBuilder();

                    if (result == false)
                    {
                        break;
                    }
                }

                if (result)
                {
                    foreach (KeyValuePair<Column, ContainerItem> pair in _columns)
                    {
                        // Empty component text is skipped so the comma-joined list has no blank
                        // items. For example, texts "a", "" and "b" join to "a,b".
                        if (string.IsNullOrEmpty(pair.Value.CommandData.SqlText) == false)
                        {
                            _buffer.Add(pair.Value.CommandData.SqlText);
                        }

                        // Parameters from all components are collected in column order, matching
                        // the text.
                        if (pair.Value.CommandData.Parameters != null)
                        {
                            this._parameters.AddRange(pair.Value.CommandData.Parameters);
                        }
                    }

                    // Without a container the text is built but not passed on.
                    if (container != null)
                    {
                        container.RegisterSql(this, _buffer.ToString());
                        container.RegisterParameter(this, this._parameters.ToArray());
                    }
                }

                // Changed is reset only when every component built, so a failed build is tried
                // again on the next call.
                Changed = !result;
            }
            else
            {
                result = true;
            }

            return result;
        }

        protected override AggregateFunction CreateAvg(Column column)
        {
            return new SqlAvg(column, _tables, this);
        }

        protected override AggregateFunction CreateCount(Column column)
        {
            return new SqlCount(column, _tables, this);
        }

        protected override AggregateFunction CreateMax(Column column)
        {
            return new SqlMax(column, _tables, this);
        }

        protected override AggregateFunction CreateMin(Column column)
        {
            return new SqlMin(column, _tables, this);
        }

        protected override AggregateFunction CreateSum(Column column)
        {
            return new SqlSum(column, _tables, this);
        }
        #endregion
        #endregion

        /// <summary>
        /// Returns the first scalar function column whose data schema equals the form, or null if
        /// there is none.
        /// </summary>
        internal SqlScalarUserDefinedFunctionColumn GetUserScalarFunction(object scalarForm)
        {
            SqlScalarUserDefinedFunctionColumn result = null;

            foreach (KeyValuePair<Column, ContainerItem> pair in this._columns)
            {
                if (pair.Value.SqlComponent is SqlScalarUserDefinedFunctionColumn)
                {
                    IDataEntity dataSchema = pair.Value.SqlComponent as IDataEntity;

                    if (dataSchema.DataSchema.Equals(scalarForm))
                    {
                        result = pair.Value.SqlComponent as SqlScalarUserDefinedFunctionColumn;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the list from every queried table's schema, in table order. The flag is set
        /// last because AddRange clears it.
        /// </summary>
        internal void ValuesAll()
        {
            _columns.Clear();
            foreach(TableComponent table in this._tables)
            {
                this.AddRange(table.Columns.Schema);
            }

            _isAll = true;
        }

        private SqlSelectColumn GetSourceColumn(Column column)
        {
            SqlSelectColumn result = null;

            // With no table collection this returns null instead of throwing.
            if (this._tables != null)
            {
                // Any failure in the lookup, whether the table or the column is missing, is
                // reported as column-not-found under the column's name.
                try
                {
                    result = this._tables[column.DataSchema].Columns[column];
                }
                catch
                {
                    ExceptionHelper.ThrowColumnNotFound(column.Name);
                }
            }

            return result;
        }
        #endregion

        #region EventHandler
        private void OnTablesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added tables only extend the list in all-columns mode. Table items with no select
            // table are skipped.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (this._isAll)
                {
                    foreach (KeyValuePair<object, SqlSelectTableCollection.TableDataSet> tableItem in e.NewItems)
                    {
                        if (tableItem.Value.tableComponent != null)
                        {
                            this.AddRange(tableItem.Value.tableComponent.Columns.Schema);
                        }
                    }

                    this._isAll = true;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Columns are matched through their Source, so the removed tables' columns are
                // gathered first. They are then removed in a second pass, because removing while
                // enumerating _columns.Keys would change the collection being walked.
                List<Column> columnList = new List<Column>();
                List<Column> removeList = new List<Column>();

                foreach (KeyValuePair<object, SqlSelectTableCollection.TableDataSet> tableItem in e.OldItems)
                {
                    foreach (Column column in tableItem.Value.tableComponent.Columns.Schema)
                    {
                        columnList.Add(column);
                    }
                }

                if (columnList.Count > 0)
                {
                    foreach (Column column in this._columns.Keys)
                    {
                        if (columnList.Contains(column))
                        {
                            removeList.Add(column);
                        }
                    }

                    foreach (Column column in removeList)
                    {
                        this.Remove(column);
                    }
                }
            }
        }
        #endregion

        #region SqlComponents
        #region SqlComponent
        /// <summary>
        /// Each column entry holds one SQL component plus its SQL text and parameters.
        /// SqlSelectColumn exposes the select column for any accepted component kind, or null for
        /// any other.
        /// </summary>
        protected internal class ContainerItem : Telremex.Data.Common.ContainerItem
        {
            public SqlSelectColumn SqlSelectColumn { get { return GetSqlSelectColumn(); } }

            protected virtual SqlSelectColumn GetSqlSelectColumn()
            {
                SqlSelectColumn result = null;

                if (this.SqlComponent is SqlSelectColumn)
                {
                    result = (this.SqlComponent as SqlSelectColumn);
                }
                else if (this.SqlComponent is SqlAggregateFunction)
                {
                    IAggregateFunction function = this.SqlComponent as IAggregateFunction;
                    // An aggregate whose return component is not a select column gives null here.
                    result = (function.ReturnComponent as SqlSelectColumn);
                }
                else if (this.SqlComponent is SqlScalarUserDefinedFunctionColumn)
                {
                    SqlScalarUserDefinedFunctionColumn function = this.SqlComponent as SqlScalarUserDefinedFunctionColumn;
                    result = function.ReturnColumn;
                }
                else if (this.SqlComponent is SqlRankingFunction)
                {
                    SqlRankingFunction function = this.SqlComponent as SqlRankingFunction;
                    result = function.ReturnComponent;
                }

                return result;
            }
        }
        #endregion
        #endregion

        #region Enumerators
        /// <summary>
        /// Wraps the live entry collection without copying, so enumeration sees the current
        /// entries.
        /// </summary>
        private sealed class SqlSelectColumnEnumerable : IEnumerable<SqlSelectColumn>, IEnumerable
        {
            private ICollection<KeyValuePair<Column, ContainerItem>> _list;

            public SqlSelectColumnEnumerable(ICollection<KeyValuePair<Column, ContainerItem>> list)
            {
                this._list = list;
            }

            IEnumerator<SqlSelectColumn> IEnumerable<SqlSelectColumn>.GetEnumerator()
            {
                return new SqlSelectColumnEnumerator(this._list);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new SqlSelectColumnEnumerator(this._list);
            }
        }

        private sealed class SqlSelectColumnEnumerator : IEnumerator<SqlSelectColumn>, IDisposable, IEnumerator
        {
            private IEnumerator<KeyValuePair<Column, ContainerItem>> _enumerator;

            public SqlSelectColumnEnumerator(ICollection<KeyValuePair<Column, ContainerItem>> list)
            {
                this._enumerator = list.GetEnumerator();
            }

            /// <summary>
            /// Only drops the inner enumerator. The enumerator is not usable after this.
            /// </summary>
            void IDisposable.Dispose()
            {
                this._enumerator = null;
            }

            private SqlSelectColumn CurrentColumn
            {
                get
                {
                    // Yields the select column of the entry, which may be a function's return
                    // column rather than a table column.
                    return _enumerator.Current.Value.SqlSelectColumn;
                }
            }

            SqlSelectColumn IEnumerator<SqlSelectColumn>.Current
            {
                get
                {
                    return this.CurrentColumn;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.CurrentColumn;
                }
            }

            bool IEnumerator.MoveNext()
            {
                return this._enumerator.MoveNext();
            }

            void IEnumerator.Reset()
            {
                this._enumerator.Reset();
            }
        }
        #endregion
    }
}

using System;
using System.Data;
using System.Collections.Generic;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Properties;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// 表示 SQL group by 子句。
    /// </summary>
    public sealed class OracleGroupByColumnCollection : GroupByColumnCollection
    {

        #region Event

        internal event NotifyCollectionChangedEventHandler ColumnsCollectionChanged;

        #endregion

        #region Fields

        private MultiKeyValuePairCollection<Column, ContainerItem> ColumnSet;
        private StreamString CommandText;
        private ParameterCollection Parameters;

        #endregion

        #region Constructors

        /// <summary>
        /// 初始化 OracleGroupByColumnCollection 类的新实例。
        /// </summary>
        public OracleGroupByColumnCollection(OracleSelectTableCollection tables, ISqlContainer container)
        {
            InitializeComponent();
            SetTables(tables);
            SetSqlContainer(container);
        }

        #endregion

        #region Properties

        /// <summary>
        /// 获取指定列对应的选择列。
        /// </summary>
        public OracleSelectColumn this[Column column]
        {
            get
            {
                return this.GetColumnComponent(column) as OracleSelectColumn;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 添加一个列。
        /// </summary>
        public override void Add(Column column)
        {
            if (this.Contains(column))
            {
                throw new ArgumentException(Resources.打不开_解析上级集合中已经存在元素);
            }

            OracleSelectTable table = this.GetSelectTable(column);
            new GroupByColumn(table.Columns[column], this);
        }

        /// <summary>
        /// 添加指定的列。
        /// </summary>
        public void AddRange(Column[] columns)
        {
            OracleSelectTable table = null;
            foreach (Column column in columns)
            {
                if (!this.Contains(column))
                {
                    table = this.GetSelectTable(column);
                    new GroupByColumn(table.Columns[column], this);
                }
            }
        }

        /// <summary>
        /// 从 System.Collections.IList 中移除所有项。
        /// </summary>
        public override void Clear()
        {
            this.ColumnSet.Clear();
            this.Changed = true;
        }

        /// <summary>
        /// 确定集合中是否包含指定的列。
        /// </summary>
        public bool Contains(Column column)
        {
            return this.ColumnSet.Contains(column);
        }

        /// <summary>
        /// 从 System.Collections.IList 中移除特定 System.Object 的第一个匹配项。
        /// </summary>
        public override bool Remove(Column column)
        {
            if (!this.ColumnSet.Contains(column))
            {
                return false;
            }
            return this.RemoveComponent(this.ColumnSet[column].Value.SqlComponent);
        }

        /// <summary>
        /// 返回迭代整个集合的枚举数。
        /// </summary>
        public override System.Collections.IEnumerator GetEnumerator()
        {
            return this.ColumnSet.Keys.GetEnumerator();
        }

        internal bool ContainsColumn(Column column)
        {
            bool flag = false;
            if (this.ColumnSet.Count > 0)
            {
                foreach (Column column0 in this.ColumnSet.Keys)
                {
                    flag = column.EqualsInDataSchema(column0);
                    if (flag)
                    {
                        break;
                    }
                }
            }
            return flag;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Adds the <see cref="T:Telremex.Data.Common.ISqlComponent"/> into the component container with unique identification.
        /// </summary>
        /// <param name="component">The <see cref="T:Telremex.Data.Common.ISqlComponent"/> object need to add in.</param>
        protected override void AddComponent(ISqlComponent component)
        {
            Column column = null;
            ContainerItem containerItem = null;
            if (component is OracleSelectColumn)
            {
                OracleSelectColumn selectColumn = component as OracleSelectColumn;
                column = selectColumn.ColumnSchema;
                containerItem = new ContainerItem();
                containerItem.SqlComponent = component;
            }
            else
            {
                throw this.GetDataFactory().CreateSqlObjectException(Resources.打不开_组件类型无效, null);
            }

            if (column != null)
            {
                if (!this.ColumnSet.Contains(column))
                {
                    this.ColumnSet.Add(column, containerItem);
                    component.Site = this.CreateSqlSite(component);
                    this.ColumnSet.AddRefKey(column, component);
                    this.Changed = true;
                }
                else
                {
                    throw this.GetDataFactory().CreateSqlObjectException(Resources.打不开_解析上级集合中已经存在元素, null);
                }
            }
            else
            {
                throw this.GetDataFactory().CreateSqlObjectException(String.Format(Resources.打不开_类型_标识_不可转换类型, "Column", component), null);
            }
        }

        /// <summary>
        /// Gets a value indicating whether container contains an <see cref="T:Telremex.Data.Common.ISqlComponent"/> object specific component.
        /// </summary>
        /// <param name="component">The component need to check.</param>
        /// <returns><c>true</c> if the container contains <paramref name="component"/>; otherwise returns <c>false</c>.</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return this.ColumnSet.ContainsRefKey(component);
        }

        /// <summary>
        /// Removes a specify <see cref="T:Telremex.Data.Common.ISqlComponent"/>.
        /// </summary>
        /// <param name="component"><see cref="T:Telremex.Data.Common.ISqlComponent"/> to remove.</param>
        /// <returns><c>true</c> if the component is successfully removed; otherwise, <c>false</c>. This method also returns <c>false</c> if component was not found in the container.</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool flag = false;
            if (component != null)
            {
                flag = this.ColumnSet.RemoveWithKey(component);
            }

            if (flag)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }

                if (this.ColumnsCollectionChanged != null && component is OracleSelectColumn)
                {
                    NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, null, 0, new Column[] { ((OracleSelectColumn)component).ColumnSchema.DataSchemaColumn }, 0);
                    this.ColumnsCollectionChanged(this, args);
                }
                this.Changed = true;
            }

            return flag;
        }

        /// <summary>
        /// Registers SQL statement to container.
        /// </summary>
        /// <param name="component">Specified <see cref="T:Telremex.Data.Common.ISqlComponent"/>.</param>
        /// <param name="sql">The SQL statement registed in container.</param>
        /// <returns><c>true</c> if register successfully, otherwise <c>false</c>.</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool flag = this.ColumnSet.ContainsRefKey(component);
            if (flag)
            {
                this.ColumnSet.Key[component].Value.CommandData.SqlText = sql;
            }
            return flag;
        }

        /// <summary>
        /// Registers parameters required by SQL statement.
        /// </summary>
        /// <param name="component"><see cref="T:Telremex.Data.Common.ISqlComponent"/> need to register.</param>
        /// <param name="parameters">Parameters need to register.</param>
        /// <returns><c>true</c> if register successfully, otherwise <c>false</c>.</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool flag = this.ColumnSet.ContainsRefKey(component);
            if (flag)
            {
                ContainerItem item = this.ColumnSet.Key[component].Value;
                item.CommandData.Parameters.Clear();
                item.CommandData.Parameters.AddRange(parameters);
            }
            return flag;
        }

        /// <summary>
        /// SQL构造器。
        /// </summary>
        /// <returns>如果解析成功返回<c>true</c>，否则返回<c>false</c>。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool flag = true;
            ISqlContainer container;
            if (this.Changed)
            {
                container = this.GetSqlContainer();
                this.CommandText.Clear();
                this.Parameters.Clear();

                foreach (KeyValuePair<Column, ContainerItem> kvp in this.ColumnSet)
                {
                    flag = kvp.Value.SqlComponent.SqlBuilder();

                    if (!flag) break;
                }
                

                if (flag)
                {
                    foreach (KeyValuePair<Column, ContainerItem> kvp in this.ColumnSet)
                    {
                        if (!String.IsNullOrEmpty(kvp.Value.CommandData.SqlText))
                        {
                            this.CommandText.Add(kvp.Value.CommandData.SqlText);
                        }
                        if (kvp.Value.CommandData.Parameters != null)
                        {
                            this.Parameters.AddRange(kvp.Value.CommandData.Parameters);
                        }
                    }

                    if (container != null)
                    {
                        container.RegisterSql(this, this.CommandText.ToString());
                        container.RegisterParameter(this, this.Parameters.ToArray());
                    }
                }
         
                this.Changed = false;
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 获取用于数据操作的数据厂。
        /// </summary>
        /// <returns>用于某种数据库的数据厂。</returns>
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// collection 中包含的元素数。
        /// </summary>
        /// <returns>collection 中包含的元素数。</returns>
        protected override int GetItemsCount()
        {
            return this.ColumnSet.Count;
        }

        /// <summary>
        /// Get <see cref="T:Telremex.Data.Common.ColumnComponent"/> data from container by a column.
        /// </summary>
        /// <param name="column">The column of <see cref="T:Telremex.Data.Common.ColumnComponent"/> to find.</param>
        /// <returns><see cref="T:Telremex.Data.Common.ColumnComponent"/> data.</returns>
        protected override ColumnComponent GetColumnComponent(Column column)
        {
            ColumnComponent component = null;

            if (this.ColumnSet.Contains(column))
            {
                component = this.ColumnSet[column].Value.SqlComponent as ColumnComponent;
            }

            return component;
        }

        /// <summary>
        /// Get the <see cref="T:Telremex.Data.Common.ISqlComponent"/> data in container.
        /// </summary>
        /// <returns><see cref="T:Telremex.Data.Common.ISqlComponent"/> data in container.</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> list = new List<ISqlComponent>();

            if (this.ColumnSet != null)
            {
                foreach (KeyValuePair<Column, ContainerItem> item in this.ColumnSet)
                {
                    list.Add(item.Value.SqlComponent);
                }
            }

            return new SqlComponentCollection(list.ToArray());
        }

        #endregion

        #region Privates

        private OracleSelectTableCollection _tables;
        private OracleSelectTableCollection GetTables()
        {
            return _tables;
        }

        private void SetTables(OracleSelectTableCollection Tables)
        {
            if (_tables != Tables)
            {
                if (_tables != null)
                {
                    this.Clear();
                    _tables.ColumnsCollectionChanged -= new NotifyCollectionChangedEventHandler(OnTables_CollectionChanged);
                }

                _tables = Tables;
                _tables.ColumnsCollectionChanged += new NotifyCollectionChangedEventHandler(OnTables_CollectionChanged);
                this.Changed = true;
            }
        }

        private void InitializeComponent()
        {
            this.ColumnSet = new MultiKeyValuePairCollection<Column, ContainerItem>();
            this.CommandText = new StreamString(",");
            this.Parameters = new ParameterCollection();
        }

        private OracleSelectTable GetSelectTable(Column column)
        {
            OracleSelectTable select = null;
            try
            {
                select = this._tables[column.DataSchema];
            }
            catch
            {
                throw new ArgumentException(Resources.打不开_加入的列对应的表必须存在于当前SELECT语句中);
            }

            return select;
        }

        void OnTables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                List<Column> oldColumns = new List<Column>();
                List<Column> columnsNeedRemove = new List<Column>();
                foreach (KeyValuePair<object, OracleSelectTableCollection.OracleSelectTableContainerItem> kvp in e.OldItems)
                {
                    foreach (Column item in kvp.Value.Table.Columns.Schema)
                    {
                        oldColumns.Add(item);
                    }
                }
                if (oldColumns.Count > 0)
                {
                    foreach (Column column in this.ColumnSet.Keys)
                    {
                        if (oldColumns.Contains(column.DataSchemaColumn))
                            columnsNeedRemove.Add(column);
                    }

                    foreach (Column column in columnsNeedRemove)
                    {
                        this.Remove(column);
                    }
                }
            }
        }

        #endregion

        #region Privates Class

        private sealed class GroupByColumn: OracleSelectColumn
        {
            internal GroupByColumn(Column dataSchemaColumn, OracleSelectTable table, ISqlContainer container)
                : base(dataSchemaColumn, table, container)
            {
            }

            internal GroupByColumn(OracleSelectColumn selectColumn, ISqlContainer container)
                : base(selectColumn, container)
            {
            }

            protected override bool ComponentSqlBuilder()
            {
                bool flag = false;

                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        container.RegisterSql(this, this.DataSchemaName);
                    }

                    flag = true;
                    this.Changed = false;
                }
                else
                {
                    flag = true;
                }
                return flag;
            }
        }

        #endregion
    }
}

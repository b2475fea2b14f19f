/*
 * Builds the ORDER BY clause of a MySQL DELETE statement as a small tree of SQL components. The
 * outer clause is bound to a delete table and owns a single ColumnCollection, which joins the
 * clause through AddComponent. That collection holds one ColumnComponent per sorted column, keyed
 * by column schema. When a component is marked Changed, it registers text such as "column ASC"
 * with its container. Giving the clause a new table passes that table on to the collection, and
 * attaching a site first checks the mapper's MySQL version.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Telremex.Data.MySql.Columns;
using MySql.Data.MySqlClient;

namespace Telremex.Data.MySql.Orders
{
    using Telremex.Data.Common;
    using Telremex.Data.MySql.Tables;
    
    
    /// <summary>
    /// 删除语句排序子句
    /// </summary>
    public sealed class MySqlDeleteFromOrderBy : MySqlOrderBy
    {
        
        /// <summary>
        /// The delete table being sorted. InitInstance sets it from the constructor values, and the
        /// Table setter keeps it in step with the collection's own table.
        /// </summary>
        private Telremex.Data.MySql.Tables.MySqlDeleteTable _Table;
        
        /// <summary>
        /// 排序字段集合
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public MySqlDeleteFromOrderBy.ColumnCollection Columns
        {
            get
            {
                return this.GetColumns() as MySqlDeleteFromOrderBy.ColumnCollection;
            }
        }
        
        /// <summary>
        /// 删除语句表对象
        /// </summary>
        internal Telremex.Data.MySql.Tables.MySqlDeleteTable Table
        {
            get
            {
                return this._Table;
            }
            set
            {
                // Assigning the same table does nothing, so the collection is neither cleared nor
                // marked changed.
                if ((this._Table != value))
                {
                    this._Table = value;
                    // cols stays null until a collection has registered, so before then only this
                    // field changes. CreateColumnCollection later gives the collection this
                    // _Table.
                    if ((this.cols != null))
                    {
                        // Columns is read through GetColumns, not cols, so it returns null if
                        // that collection is not a ColumnCollection.
                        Columns.Table = value;
                    }
                }
            }
        }
        
        /// <summary>
        /// The table is not stored here. It goes into the values array given to the base
        /// constructor, and InitInstance is what reads values[0] into _Table.
        /// </summary>
        public MySqlDeleteFromOrderBy(Telremex.Data.MySql.Tables.MySqlDeleteTable table, ISqlContainer container) : 
                base(container, new object[] {
                        table})
        {
        }
        
        /// <summary>
        /// 设置可编程接口对象
        /// </summary>
        protected override void SetSqlSite(ISqlSite site)
        {
            // Reassigning the current site is a no-op. A null site skips the version check and is
            // passed straight to the base.
            if ((this.GetSqlSite() != site))
            {
                if ((site != null))
                {
                    this.CheckVersion(site);
                }
                base.SetSqlSite(site);
            }
        }
        
        /// <summary>
        /// 参数验证
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only this nested ColumnCollection type is accepted; any other component, including
            // the base MySqlOrderBy.ColumnCollection, throws.
            if ((component is MySqlDeleteFromOrderBy.ColumnCollection))
            {
                // Adding the collection already held is ignored, while a second, different
                // collection throws because the clause keeps exactly one.
                if ((this.cols != component))
                {
                    if ((this.cols != null))
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.cols = (component as MySqlDeleteFromOrderBy.ColumnCollection);
                    // The site is created only after cols is set, so any callback from the
                    // site sees the collection already in place.
                    component.Site = CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }
        
        /// <summary>
        /// 参数初始化
        /// </summary>
        protected override void InitInstance(object[] values)
        {
            // Base initialization runs first. _Table is then taken from values[0] only when that
            // value is a MySqlDeleteTable; otherwise it stays null.
            base.InitInstance(values);
            if (((values != null) 
                        && ((values.Length > 0) 
                        && (values[0] is MySqlDeleteTable))))
            {
                this._Table = (values[0] as MySqlDeleteTable);
            }
        }
        
        /// <summary>
        /// 创建字段集合
        /// </summary>
        protected override void CreateColumnCollection()
        {
            // The constructor is not kept: the new collection is expected to register itself with
            // this container through AddComponent, which stores it in cols. Uses _Table, so
            // InitInstance must have run first.
            new MySqlDeleteFromOrderBy.ColumnCollection(this._Table, this);
        }

        /// <summary>
        /// Rejects a site whose mapper reports a MySQL version below 4.0. If ProviderVersion is not
        /// a MySqlVersion, the cast throws, the exception is swallowed, isMySql stays false and no
        /// check happens. The initial MySql5_6 value never reaches the comparison. For example,
        /// MySql5_6 passes, while any version ordered below MySql4_0 triggers
        /// ThrowVersionNotSupported.
        /// </summary>
        private void CheckVersion(ISqlSite site)
        {
            if (((site != null) 
                        && ((site.Mapper != null) 
                        && (site.Mapper.ProviderVersion != null))))
            {
                bool isMySql = false;
                MySqlVersion version = MySqlVersion.MySql5_6;
                try
                {
                    version = ((MySqlVersion)(site.Mapper.ProviderVersion));
                    isMySql = true;
                }
                catch
                {
                }
                if (((isMySql == true) 
                            && (version < MySqlVersion.MySql4_0)))
                {
                    ExceptionHelper.ThrowVersionNotSupported(this, MySqlVersion.MySql4_0);
                }
            }
        }
        
        /// <summary>
        /// 排序子句成分
        /// </summary>
        public sealed class ColumnComponent : MySqlDeleteColumn
        {
            
            /// <summary>
            /// The constructors without a sortOrder argument set this to Ascending.
            /// </summary>
            private SortOrder _SortOrder;
            
            /// <summary>
            /// 排列顺序
            /// </summary>
            public SortOrder SortOrder
            {
                get
                {
                    return this._SortOrder;
                }
                set
                {
                    // Only a real change marks the component Changed, so the next
                    // ComponentSqlBuilder call registers its SQL again.
                    if ((this._SortOrder != value))
                    {
                        this._SortOrder = value;
                        this.Changed = true;
                    }
                }
            }
            
            internal ColumnComponent(Column columnSchema, Telremex.Data.MySql.Tables.MySqlDeleteTable table, ISqlContainer parent) : 
                    this(columnSchema, table, SortOrder.Ascending, parent)
            {
            }
            
            /// <summary>
            /// SortOrder is set through the property, so construction marks the component Changed
            /// unless sortOrder equals the field's default enum value.
            /// </summary>
            internal ColumnComponent(Column columnSchema, Telremex.Data.MySql.Tables.MySqlDeleteTable table, SortOrder sortOrder, ISqlContainer parent) : 
                    base(columnSchema, table, parent)
            {
                this.SortOrder = sortOrder;
            }
            
            internal ColumnComponent(Telremex.Data.MySql.Columns.MySqlDeleteColumn column, ISqlContainer parent) : 
                    this(column, SortOrder.Ascending, parent)
            {
            }
            
            internal ColumnComponent(Telremex.Data.MySql.Columns.MySqlDeleteColumn column, SortOrder sortOrder, ISqlContainer parent) : 
                    base(column, parent)
            {
                this.SortOrder = sortOrder;
            }

            /// <summary>
            /// Every value other than Ascending maps to DESC, not just Descending.
            /// </summary>
            private string GetSortOrderKeyword()
            {
                if ((this._SortOrder == SortOrder.Ascending))
                {
                    return "ASC";
                }
                else
                {
                    return "DESC";
                }
            }
            
            /// <summary>
            /// 生成SQL脚本
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool result = false;
                // An unchanged component returns true without registering its text again.
                if ((this.Changed == true))
                {
                    ISqlContainer sqlContainer = this.GetSqlContainer();
                    if ((sqlContainer != null))
                    {
                        // The text is the column's TableSql, a space, then the keyword. For
                        // example, if TableSql were t.id and the order Descending, "t.id DESC" is
                        // registered.
                        sqlContainer.RegisterSql(this, string.Format("{0} {1}", this.TableSql, GetSortOrderKeyword()));
                    }
                    // Changed is cleared even when there is no container. The text is then not
                    // registered on a later call unless the component changes again.
                    result = true;
                    this.Changed = false;
                }
                else
                {
                    result = true;
                }
                return result;
            }
        }
        
        /// <summary>
        /// 排序子句成分集合
        /// </summary>
        public sealed class ColumnCollection : MySqlOrderBy.ColumnCollection
        {
            
            /// <summary>
            /// The table whose columns may be sort keys; Add and AddRange check each column against
            /// its Columns.
            /// </summary>
            private Telremex.Data.MySql.Tables.MySqlDeleteTable _Table;
            
            /// <summary>
            /// 获取排序字段
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public new MySqlDeleteFromOrderBy.ColumnComponent this[Column column]
            {
                get
                {
                    return this.GetColumnComponent(column) as MySqlDeleteFromOrderBy.ColumnComponent;
                }
            }
            
            /// <summary>
            /// 删除语句表对象
            /// </summary>
            internal new Telremex.Data.MySql.Tables.MySqlDeleteTable Table
            {
                get
                {
                    return this._Table;
                }
                set
                {
                    // Switching from one table to another clears the existing sort columns.
                    // Binding a table when none was set keeps the items.
                    if ((this._Table != value))
                    {
                        if ((this._Table != null))
                        {
                            this.Clear();
                        }
                        this._Table = value;
                        this.Changed = true;
                    }
                }
            }
            
            internal ColumnCollection(Telremex.Data.MySql.Tables.MySqlDeleteTable table, ISqlContainer parent) : 
                    base(parent)
            {
                this._Table = table;
            }
            
            /// <summary>
            /// 将列添加到集合中
            /// </summary>
            public override void Add(Telremex.Data.Column column, SortOrder order)
            {
                // A column already present makes Add throw, as does a column missing from the
                // table's schema.
                if (this.items.Contains(column))
                {
                    ExceptionHelper.ThrowArgumentNull("column");
                }
                // This dereferences _Table, so the collection must be bound to a table before
                // columns are added.
                if ((this._Table.Columns.ContainsSchema(column) == false))
                {
                    ExceptionHelper.ThrowInvalidColumn("column", column.Name);
                }
                // The new instance is not kept here; this collection's AddComponent is what puts
                // it into items, keyed by its schema.
                new MySqlDeleteFromOrderBy.ColumnComponent(column, this._Table, order, this);
            }
            
            /// <summary>
            /// 将一组列添加到集合中
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public override void AddRange(Telremex.Data.Column[] columns)
            {
                // Unlike Add, AddRange silently skips duplicates and gives each new column
                // Ascending order. An invalid column throws partway through and leaves earlier
                // columns added. For example, with [a, a, x] where x is not in the table, a is
                // added once and then x throws.
                foreach (Telremex.Data.Column column in columns)
                {
                    if ((this.items.Contains(column) == false))
                    {
                        if ((this._Table.Columns.ContainsSchema(column) == false))
                        {
                            ExceptionHelper.ThrowInvalidColumn("column", column.Name);
                        }
                        new MySqlDeleteFromOrderBy.ColumnComponent(column, this._Table, this);
                    }
                }
            }
            
            protected override void AddComponent(ISqlComponent component)
            {
                Telremex.Data.Column columnSchema = null;
                ContainerItem containerItem = null;
                // Only this nested ColumnComponent is accepted; any other component throws before
                // a schema is read.
                if ((component is MySqlDeleteFromOrderBy.ColumnComponent))
                {
                    MySqlDeleteFromOrderBy.ColumnComponent columnComponent = (component as MySqlDeleteFromOrderBy.ColumnComponent);
                    columnSchema = columnComponent.ColumnSchema;
                    containerItem = new ContainerItem();
                    containerItem.SqlComponent = component;
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponent("component", component);
                }
                if ((columnSchema != null))
                {
                    if ((this.items.Contains(columnSchema) == false))
                    {
                        // The item is stored before the site is created and the reference key is
                        // registered. The component is therefore already in items when it gets its
                        // site.
                        this.items.Add(columnSchema, containerItem);
                        component.Site = CreateSqlSite(component);
                        this.items.AddRefKey(columnSchema, component);
                        // 修改状态
                        this.Changed = true;
                    }
                    else
                    {
                        // A second component for the same column schema is refused, so each column
                        // can appear only once in the clause.
                        ExceptionHelper.ThrowColumnExists("ColumnSchema");
                    }
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponent("ColumnSchema", component);
                }
            }
        }
    }
}

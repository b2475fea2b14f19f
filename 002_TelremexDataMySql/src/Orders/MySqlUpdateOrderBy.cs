/*
 * Builds the ORDER BY part of a MySQL UPDATE statement. MySqlUpdateOrderBy takes its update table
 * from the first InitInstance value and hands it to a single ColumnCollection. The collection
 * checks each column against that table's schema and wraps it in a ColumnComponent, which writes
 * "`name` ASC" or "`name` DESC" into its container when it has changed. Attaching a site with a
 * provider version older than MySql4_0 is rejected before the site is stored.
 */
namespace Telremex.Data.MySql.Orders
{
    using System;
    using System.ComponentModel;
    using System.Data.SqlTypes;
    using Telremex.Collections.Generic;
    using Telremex.Data.Common;

    /// <summary>
    /// MySQL 语句的更新排序条件。
    /// </summary>
    public sealed class MySqlUpdateOrderBy : MySqlOrderBy
    {
        /// <summary>
        /// Filled only by InitInstance when the first value is a MySqlUpdateTable; otherwise it
        /// stays null, and CreateColumnCollection passes that null to the collection.
        /// </summary>
        private Tables.MySqlUpdateTable updateTable = null;

        /// <summary>
        /// 获取 UpdateOrderBy 的列集合。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new ColumnCollection Columns
        {
            get
            {
                // The as cast yields null if the base column collection is not this nested
                // ColumnCollection type.
                return base.GetColumns() as ColumnCollection;
            }
        }

        /// <summary>
        /// 使用指定的更新表和包含容器初始化 MySqlUpdateOrderBy 类的新实例。
        /// </summary>
        /// <param name="table">要添加到更新排序条件的更新表。</param>
        /// <param name="container">要添加到更新排序条件的包含容器。</param>
        public MySqlUpdateOrderBy(Tables.MySqlUpdateTable table, ISqlContainer container)
            : base(container, table)
        {
        }

        /// <summary>
        /// 为当前 SQL 组件设置宿主网站。
        /// </summary>
        /// <param name="site">与当前 SQL 组件关联的 SQL 宿主网站。也可以为 null。</param>
        protected override void SetSqlSite(ISqlSite site)
        {
            // Reassigning the same site does nothing, so the version check runs only when the site
            // actually changes.
            if (!object.ReferenceEquals(this.GetSqlSite(), site))
            {
                // A null site detaches the component without any version check.
                if (site != null)
                {
                    // 取宿主网站上设置的提供者版本
                    this.CheckMySqlVersion(site);
                }

                // The base call comes after the check, so a too-old version throws before the site
                // is stored.
                base.SetSqlSite(site);
            }
        }

        /// <summary>
        /// 向当前 SQL 组件添加一个子组件。
        /// </summary>
        /// <param name="component">要添加到当前 SQL 组件的组件。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only a ColumnCollection is accepted as a child; any other component throws.
            if (component is ColumnCollection)
            {
                // Adding the collection that is already held is a no-op.
                if (!object.ReferenceEquals(this.cols, component))
                {
                    // A different collection while one is already held throws, so each order-by
                    // owns at most one collection.
                    if (this.cols != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    this.cols = component as ColumnCollection;

                    // 设置为非 SqlWizard 的组件
                    component.Site = this.CreateSqlSite(component);
                    // Marking the order-by changed makes the next SQL build include the new
                    // collection.
                    base.Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        /// <summary>
        /// 使用指定的数组初始化 SQL 组件的新实例。
        /// </summary>
        /// <param name="values">初始化参数数组。第一个元素为更新表参考，必须为 MySqlUpdateTable 类型。</param>
        protected override void InitInstance(object[] values)
        {
            // The base runs first so its own initialization from the same array is done before the
            // table is picked out.
            base.InitInstance(values);
            
            // A null array, an empty array or a first element of another type leaves updateTable
            // unchanged.
            if (values != null && values.Length > 0
                && values[0] is Tables.MySqlUpdateTable)
            {
                this.updateTable = values[0]
                    as Tables.MySqlUpdateTable;
            }
        }

        /// <summary>
        /// 当子类重写时，创建列名元素集合。
        /// </summary>
        protected override void CreateColumnCollection()
        {
            // The new collection is not stored by this line; within this class, cols is assigned
            // only in AddComponent.
            new ColumnCollection(this.updateTable, this);
        }

        private void CheckMySqlVersion()
        {
            this.CheckMySqlVersion(this.GetSqlSite());
        }

        private void CheckMySqlVersion(ISqlSite site)
        {

            // The check is skipped if the site, its mapper or the provider version is missing.
            if (site != null && site.Mapper != null && site.Mapper.ProviderVersion != null)
            {
                // checkFlag records whether the version could be read, so the default below never
                // triggers the check by itself.
                bool checkFlag = false;
                MySqlVersion mySqlVersion = MySqlVersion.MySql5_6;

                try
                {
                    // If ProviderVersion cannot be unboxed to MySqlVersion, the empty catch
                    // swallows the error and checkFlag stays false, so the version passes
                    // unchecked.
                    mySqlVersion = (MySqlVersion)site.Mapper.ProviderVersion;
                    checkFlag = true;
                }
                catch
                {
                }

                // This relies on the enum's ordering: only values that compare below MySql4_0
                // throw, so MySql5_6, for example, passes.
                if (checkFlag && mySqlVersion < MySqlVersion.MySql4_0)
                {
                    ExceptionHelper.ThrowVersionNotSupported(this, MySqlVersion.MySql4_0);
                }
            }
        }

        /// <summary>
        /// 更新排序条件的列名组件。
        /// </summary>
        public sealed class ColumnComponent : Telremex.Data.Common.ColumnComponent
        {
            /// <summary>
            /// Columns default to ascending order.
            /// </summary>
            private SortOrder order = SortOrder.Ascending;

            /// <summary>
            /// 获取或设置当前列的排序方式。
            /// </summary>
            public SortOrder SortOrder
            {
                get
                {
                    return this.order;
                }
                set
                {
                    // Only a real change sets Changed, so assigning the current order does not
                    // force a rebuild.
                    if (this.order != value)
                    {
                        this.order = value;
                        base.Changed = true;
                    }
                }
            }

            internal string OrderColName
            {
                get
                {
                    // The name is wrapped in MySQL backticks as it stands, for example Name "age"
                    // gives "`age`".
                    return string.Format("`{0}`", base.Name);
                }
            }

            /// <summary>
            /// 使用指定的列组件、更新表和包含容器初始化 ColumnComponent 类的新实例。
            /// </summary>
            /// <param name="column">要添加到列名组件的列组件。</param>
            /// <param name="table">要添加到列名组件的更新表。</param>
            /// <param name="container">要添加到列名组件的包含容器。</param>
            internal ColumnComponent(Column column, Tables.MySqlUpdateTable table,
                ISqlContainer container)
                : this(column, table, SortOrder.Ascending, container)
            {
            }

            /// <summary>
            /// 使用指定的列组件、更新表、排序方式和包含容器初始化 ColumnComponent 类的新实例。
            /// </summary>
            /// <param name="column">要添加到列名组件的列组件。</param>
            /// <param name="table">要添加到列名组件的更新表。</param>
            /// <param name="order">要添加到列名组件的排序方式。</param>
            /// <param name="container">要添加到列名组件的包含容器。</param>
            internal ColumnComponent(Column column, Tables.MySqlUpdateTable table,
                SortOrder order, ISqlContainer container)
                : base(column, table, container)
            {
                // This goes through the property, so Descending marks the component changed, while
                // Ascending matches the field default and leaves Changed as the base constructor
                // set it.
                this.SortOrder = order;
            }

            /// <summary>
            /// 使用指定的更新列和包含容器初始化 ColumnComponent 类的新实例。
            /// </summary>
            /// <param name="column">要添加到列名组件的更新列。</param>
            /// <param name="container">要添加到列名组件的包含容器。</param>
            internal ColumnComponent(Columns.MySqlUpdateColumn column,
                ISqlContainer container)
                : this(column, SortOrder.Ascending, container)
            {
            }

            /// <summary>
            /// 使用指定的更新列、排序方式和包含容器初始化 ColumnComponent 类的新实例。
            /// </summary>
            /// <param name="column">要添加到列名组件的更新列。</param>
            /// <param name="order">要添加到列名组件的排序方式。</param>
            /// <param name="container">要添加到列名组件的包含容器。</param>
            internal ColumnComponent(Columns.MySqlUpdateColumn column,
                SortOrder order, ISqlContainer container)
                : base(column, container)
            {
                // Same rule as the other constructor: only a non-ascending order sets Changed
                // here.
                this.SortOrder = order;
            }

            #region 组件 SQL 方法

            /// <summary>
            /// 由 SQL 构造器调用，用于添加组件的 SQL 语句。
            /// </summary>
            /// <returns>如果添加完成 true，如果未添加完成 false。</returns>
            protected override bool ComponentSqlBuilder()
            {
                // The method returns true on both paths; Changed only decides whether the SQL is
                // registered again.
                bool addFlag = false;

                if (base.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();

                    if (container != null)
                    {
                        // For column "age" with Descending, this registers "`age` DESC".
                        container.RegisterSql(this,
                            string.Format("{0} {1}", this.OrderColName, this.Order));
                    }

                    addFlag = true;
                    // Changed is cleared even when there is no container, so nothing is registered
                    // for this change on a later build.
                    base.Changed = false;
                }
                else
                {
                    // An unchanged component needs nothing new registered and still reports
                    // completion.
                    addFlag = true;
                }

                return addFlag;
            }

            private string Order
            {
                get
                {
                    // Only Ascending gives ASC; every other value, including Unspecified, renders
                    // DESC.
                    if (this.order == SortOrder.Ascending)
                    {
                        return "ASC";
                    }
                    else
                    {
                        return "DESC";
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// 更新排序条件的列名集合。
        /// </summary>
        public sealed class ColumnCollection : MySqlOrderBy.ColumnCollection
        {
            /// <summary>
            /// The table whose column schema every added column must belong to.
            /// </summary>
            private Tables.MySqlUpdateTable updateTable = null;

            /// <summary>
            /// 获取指定列名的列名组件参考。
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public new ColumnComponent this[Column column]
            {
                get
                {
                    // Returns null when the stored component is not an update-order
                    // ColumnComponent.
                    return base.GetColumnComponent(column) as ColumnComponent;
                }
            }

            /// <summary>
            /// 使用指定的更新表和包含容器初始化 ColumnCollection 类的新实例。
            /// </summary>
            /// <param name="table">要添加到列名集合的更新表。</param>
            /// <param name="container">要添加到列名集合的包含容器。</param>
            internal ColumnCollection(Tables.MySqlUpdateTable table,
                ISqlContainer container)
                : base(container)
            {
                this.updateTable = table;
            }

            /// <summary>
            /// 将指定列对象添加到集合。
            /// </summary>
            /// <param name="column">要添加到集合的表字段引用。</param>
            /// <param name="order">要添加到集合的排序方式。</param>
            public override void Add(Column column, SortOrder order)
            {
                // Unlike AddRange, Add throws on a column that is already present.
                if (this.items.Contains(column))
                {
                    ExceptionHelper.ThrowColumnExists("column");
                }

                // The column must be in the update table's schema, otherwise it throws with the
                // column's name.
                if (!this.updateTable.Columns.ContainsSchema(column))
                {
                    ExceptionHelper.ThrowInvalidColumn("column", column.Name);
                }

                // The component is built with this collection as its container and is not kept
                // here; it enters items through AddComponent.
                new ColumnComponent(column, this.updateTable, order,
                    this);
            }

            /// <summary>
            /// 将指定的一组列对象添加到集合结尾。
            /// </summary>
            /// <param name="columns">列集合数组。</param>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public override void AddRange(Column[] columns)
            {
                // Duplicates are skipped silently, and columns are checked one at a time, so an
                // invalid column partway through throws after the earlier ones have been added.
                foreach (Column item in columns)
                {
                    if (!this.items.Contains(item))
                    {
                        if (!this.updateTable.Columns.ContainsSchema(item))
                        {
                            ExceptionHelper.ThrowInvalidColumn("column", item.Name);
                        }

                        new ColumnComponent(item, this.updateTable,
                            this);
                    }
                }
            }

            /// <summary>
            /// 向当前 SQL 组件添加一个子组件。
            /// </summary>
            /// <param name="component">要添加到当前 SQL 组件的组件。</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Both stay null unless the component is a ColumnComponent.
                Column columnSchema = null;
                ContainerItem containerItem = null;

                // Only ColumnComponent instances are accepted; any other type throws.
                if (component is ColumnComponent)
                {
                    ColumnComponent columnComponent =
                        component as ColumnComponent;

                    // The column schema is the key under which the component is stored in items.
                    columnSchema = columnComponent.ColumnSchema;
                    containerItem = new ContainerItem();
                    containerItem.SqlComponent = component;
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponent(
                        "component", component);
                }

                // A ColumnComponent whose ColumnSchema is null throws as an invalid component.
                if (columnSchema != null)
                {
                    // On a new key, the entry is added, the component gets its own site, a
                    // reference key links the schema to the component, and Changed is set; an
                    // existing key throws.
                    if (!this.items.Contains(columnSchema))
                    {
                        // 将元素添加到集合
                        this.items.Add(columnSchema, containerItem);

                        // 设置为非 SqlWizard 的组件
                        component.Site = this.CreateSqlSite(component);

                        // 添加关联
                        this.items.AddRefKey(columnSchema, component);

                        // 设置改变标记
                        base.Changed = true;
                    }
                    else
                    {
                        ExceptionHelper.ThrowColumnExists("column");
                    }
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponent(
                        "ColumnSchema", component);
                }
            }
        }
    }
}

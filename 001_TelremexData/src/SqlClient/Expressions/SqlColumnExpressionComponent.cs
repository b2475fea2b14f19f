/*
 * Builds the SQL Server text for a column reference in bracketed form, optionally qualified by a
 * table name. Setting a column creates a nested ColumnComponent with this expression as its
 * container. When it attaches, that component looks up the column in the expression's table source
 * and takes its name from there. AddComponent accepts only that nested type and holds at most one
 * of them. When Changed is set, the nested component registers its bracketed text with the
 * container.
 */
using System;
using System.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Expressions
{
    /// <summary>
    /// 表示数据访问 SQL 语句中表列定义表达式片段的组件。
    /// <remarks>
    /// 此类通过对特定数据库选择实体类的委托构建 SQL 语句，适用于对 SQL 语句安全性较高的要求。
    /// </remarks>
    /// </summary>
    public sealed class SqlColumnExpressionComponent : ColumnExpressionComponent
    {
        #region Instance Fields ...

        /// <summary>
        /// The nested column component currently attached. AddComponent replaces it, and any
        /// successful RemoveComponent sets it back to null.
        /// </summary>
        IColumnComponent _columnComponent;

        #endregion

        #region Properties ...

        /// <summary>
        /// 获取列表达式的数据表结构定义结构。
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public new Column Column { get { return _column as Column; } }

        /// <summary>
        /// Null when no column is set or the nested component has been removed.
        /// </summary>
        internal IColumnComponent CurrentColumnComponent { get { return _columnComponent; } }

        #endregion

        #region Constructions and Destructor ...

        /// <summary>
        /// 使用指定的数据表组件和列结构定义初始化
        /// <see cref="SqlColumnExpressionComponent"/> 类的新实例。
        /// </summary>
        /// <param name="tableSource">数据表组件。</param>
        /// <param name="column">列结构定义。</param>
        /// <param name="container">SQL 容器。</param>
        public SqlColumnExpressionComponent(TableComponent tableSource, Column column, ISqlContainer container)
            : base(tableSource, column, container)
        {
        }

        /// <summary>
        /// 使用指定的子查询语句和列结构定义初始化
        /// <see cref="SqlColumnExpressionComponent"/> 类的新实例。
        /// </summary>
        /// <param name="subquery">子查询语句。</param>
        /// <param name="column">列结构定义。</param>
        /// <param name="container">SQL 容器。</param>
        public SqlColumnExpressionComponent(SelectExpression subquery, Column column, ISqlContainer container)
            : base(subquery, column, container)
        {
        }

        #endregion

        #region Template Methods ...

        /// <summary>
        /// 获取数据提供程序类型的数据工厂方法。
        /// </summary>
        /// <remarks>
        /// 此方法提供的数据工厂用于生成与数据提供程序相关的数据访问类。
        /// </remarks>
        protected override DataFactory GetDataFactory()
        {
            // Ties this expression to the SQL Server data factory singleton.
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// 设置列结构信息。
        /// </summary>
        /// <param name="column">列结构信息。</param>
        protected override void SetColumn(object column)
        {
            // The comparison is by reference, so assigning the same object again changes nothing
            // and does not set Changed.
            if (_column != column)
            {
                // _column must be assigned before the nested component is created, because that
                // component reads ContainerComponent._column while it attaches.
                _column = column;
                if (column == null)
                {
                    // A null column drops the attached component. RemoveComponent also clears
                    // _columnComponent and sets Changed.
                    if (_columnComponent != null)
                    {
                        RemoveComponent(_columnComponent);
                    }
                }
                else
                {
                    // The result is not kept here. The constructor passes this instance as its
                    // container, and _columnComponent is assigned only in AddComponent.
                    new ColumnComponent(this);
                }
                Changed = true;
            }
        }

        /// <summary>
        /// 设置关联的数据表结构信息。
        /// </summary>
        /// <param name="source">关联的数据表结构信息。</param>
        protected override void SetTableSource(object source)
        {
            // This does not recreate the nested component, so an attached column keeps the
            // qualifier it resolved when it was created.
            if (_tableSource != source)
            {
                _tableSource = source;
                Changed = true;
            }
        }

        /// <summary>
        /// 添加组件。
        /// </summary>
        /// <param name="component">SQL 组件。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only the nested ColumnComponent type is accepted. Any other component is rejected
            // through ExceptionHelper.ThrowInvalidComponent.
            ColumnComponent columnComponent = component as ColumnComponent;
            if (columnComponent != null)
            {
                // Adding the component that is already held does nothing. A different one first
                // removes the old one, so this method keeps at most one.
                if (_columnComponent != component)
                {
                    if (_columnComponent != null)
                    {
                        RemoveComponent(_columnComponent);
                    }
                    _columnComponent = component as IColumnComponent;
                    AppendProtectedSqlComponent(component);
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        /// <summary>
        /// 移除组件。
        /// </summary>
        /// <param name="component">组件。</param>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            // A successful removal clears Site, sets _columnComponent to null and marks the
            // expression for rebuilding. A component that is not in the list returns false and
            // changes nothing.
            bool isRemoved = components.Remove(component);
            if (isRemoved)
            {
                component.Site = null;
                _columnComponent = null;
                Changed = true;
            }
            return isRemoved;
        }

        #endregion

        #region Sub Classes ...

        /// <summary>
        /// Nested component that resolves its column against the container's table source and emits
        /// a bracketed reference.
        /// </summary>
        internal sealed class ColumnComponent : Telremex.Data.Common.ColumnComponent
        {
            #region Properties ...

            /// <summary>
            /// Null when the container is not a SqlColumnExpressionComponent; SetSqlContainer then
            /// resolves nothing.
            /// </summary>
            internal SqlColumnExpressionComponent ContainerComponent { get { return GetSqlContainer() as SqlColumnExpressionComponent; } }

            internal string ColumnString
            {
                get
                {
                    // For example, with _tableString "t" and Name "Id" the result is [t].[Id];
                    // with an empty qualifier it is just [Id].
                    if (String.IsNullOrEmpty(_tableString))
                    {
                        return String.Format("[{0}]", Name);
                    }
                    else
                    {
                        return String.Format("[{0}].[{1}]", _tableString, Name);
                    }
                }
            }

            #endregion

            #region Instance Fields ...

            /// <summary>
            /// The qualifier used by ColumnString. It is taken from SqlSelectTable.Schema and
            /// emptied for other table components.
            /// </summary>
            string _tableString = String.Empty;

            #endregion

            #region Constructions and Destructor ...

            internal ColumnComponent(ISqlContainer container)
            {
                // Attaching in the constructor means the name is resolved as soon as the component
                // is created.
                SetSqlContainer(container);
            }

            #endregion

            #region Overridden Methods ...

            protected override void SetSqlContainer(ISqlContainer container)
            {
                base.SetSqlContainer(container);
                if (ContainerComponent != null)
                {
                    SetColumnSchema(ContainerComponent._column as Column);
                    IColumnComponent column;
                    // A SqlSelectTable is checked first, so its Schema becomes the qualifier. Any
                    // other ITableComponent gives an unqualified name.
                    if (ContainerComponent._tableSource is SqlSelectTable)
                    {
                        var tableComponent = ContainerComponent._tableSource as SqlSelectTable;
                        // Columns is indexed by the column schema. A missing entry throws through
                        // ThrowColumnNotFound with the schema's name.
                        column = tableComponent.Columns[ColumnSchema];
                        if (column == null)
                        {
                            ExceptionHelper.ThrowColumnNotFound(ColumnSchema.Name);
                        }
                        _tableString = tableComponent.Schema;
                        // The emitted name comes from the table's matching column, not from the
                        // schema object.
                        SetName(column.Name);
                    }
                    else if (ContainerComponent._tableSource is ITableComponent)
                    {
                        // A table source that is neither type leaves the name and qualifier
                        // unchanged.
                        var tableComponent = ContainerComponent._tableSource as ITableComponent;
                        column = tableComponent.Columns[ColumnSchema];
                        if (column == null)
                        {
                            ExceptionHelper.ThrowColumnNotFound(ColumnSchema.Name);
                        }
                        _tableString = String.Empty;
                        SetName(column.Name);
                    }
                }
            }

            protected override bool ComponentSqlBuilder()
            {
                var result = false;
                // Returns true in both branches. Only when Changed is set does it register
                // ColumnString and clear the flag, so an unchanged component is not registered
                // again.
                if (Changed)
                {
                    var container = GetSqlContainer();
                    // With no container the flag is still cleared, so the text is not registered
                    // later unless Changed is set again.
                    if (container != null)
                    {
                        container.RegisterSql(this, ColumnString);
                    }
                    result = true;
                    Changed = false;
                }
                else
                {
                    result = true;
                }
                return result;
            }

            #endregion
        }

        #endregion
    }
}

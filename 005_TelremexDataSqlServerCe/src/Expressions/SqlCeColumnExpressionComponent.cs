/*
 * Turns a schema column bound to a plain table or a subquery into bracketed SQL column text. The
 * outer component holds the column, the table source and at most one child ColumnComponentEx in
 * _expression. Setting a non-null column builds that child with the outer component as its
 * container. When the child gets that container, it looks the column up in the source's Columns
 * and records its name, plus the subquery's reference as a qualifier for subquery sources.
 * Building SQL registers that text with the container only while Changed is set.
 */
using System.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;

namespace Telremex.Data.SqlServerCe.Expressions
{
    public sealed class SqlCeColumnExpressionComponent
        : ColumnExpressionComponent
    {
        internal sealed class ColumnComponentEx
            : ColumnComponent
        {
            internal SqlCeColumnExpressionComponent ColumnExpression
            {
                get
                {
                    // Null when there is no container or it is of another type, which makes
                    // SetSqlContainer skip column resolution.
                    return (GetSqlContainer() as SqlCeColumnExpressionComponent);
                }
            }
            internal string SqlText
            {
                get
                {
                    // Plain table columns have an empty _tableName and stay unqualified; for a
                    // subquery with reference t1 and column Id the text is [t1].[Id].
                    if (string.IsNullOrEmpty(_tableName))
                    {
                        return string.Format("[{0}]", Name);
                    }
                    else
                    {
                        return string.Format("[{0}].[{1}]", _tableName, Name);
                    }
                }
            }

            internal ColumnComponentEx(ISqlContainer container)
            {
                SetSqlContainer(container);
            }
            protected override void SetSqlContainer(ISqlContainer container)
            {
                // The base call must come first so that ColumnExpression, read through
                // GetSqlContainer, already sees the new container.
                base.SetSqlContainer(container);
                if (ColumnExpression != null)
                {
                    SetColumnSchema(ColumnExpression.Column);
                    // The subquery case is tested before the general table case, and only it
                    // qualifies the name, using the subquery's ReferenceSql.
                    if (ColumnExpression._tableSource is Tables.SqlCeSelectTable)
                    {
                        Tables.SqlCeSelectTable subquery = (ColumnExpression._tableSource
                            as Tables.SqlCeSelectTable);
                        IColumnComponent cColumn = subquery.Columns[ColumnSchema];
                        if (cColumn == null)
                        {
                            // A column missing from the source's column list throws here instead
                            // of yielding SQL for an unknown name.
                            ExceptionHelper.ThrowColumnNotFound(ColumnSchema.Name);
                        }
                        _tableName = subquery.ReferenceSql;
                        SetName(cColumn.Name);
                    }
                    else if (ColumnExpression._tableSource is ITableComponent)
                    {
                        ITableComponent cTable = (ColumnExpression._tableSource
                            as ITableComponent);
                        IColumnComponent cColumn = cTable.Columns[ColumnSchema];
                        if (cColumn == null)
                        {
                            ExceptionHelper.ThrowColumnNotFound(ColumnSchema.Name);
                        }
                        _tableName = string.Empty;
                        SetName(cColumn.Name);
                    }
                }
            }

            protected override bool ComponentSqlBuilder()
            {
                bool result = false;
                // Text is registered only after a change, and Changed is cleared even when there
                // is no container; both branches return true.
                if (Changed)
                {
                    ISqlContainer container = GetSqlContainer();
                    if (container != null)
                    {
                        container.RegisterSql(this, SqlText);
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

            private string _tableName = string.Empty;
        }

        /// <summary>
        /// The single child column component, assigned in AddComponent and reset to null in
        /// RemoveComponent.
        /// </summary>
        private IColumnComponent _expression;

        /// <summary>
        /// Gets the schema data of the current column.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Column Column
        {
            // Null if the stored column is not a Column.
            get { return _column as Column; }
        }
        internal IColumnComponent Expression
        {
            get { return _expression; }
        }

        public SqlCeColumnExpressionComponent(TableComponent tableSource, Column column, ISqlContainer container)
            : base(tableSource, column, container)
        {
            //Do nothing;
        }

        public SqlCeColumnExpressionComponent(SelectExpression subquery, Column column, ISqlContainer container)
            : base(subquery, column, container)
        {
            //Do nothing;
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlCeDataFactory.Instance;
        }
        protected override void SetColumn(object column)
        {
            // The same reference is ignored, so Changed is not raised needlessly.
            if (_column != column)
            {
                _column = column;
                if (column == null)
                {
                    if (_expression != null)
                    {
                        // RemoveComponent also sets _expression back to null.
                        RemoveComponent(_expression);
                    }
                }
                else
                {
                    // _column is assigned above first because the child reads Column and resolves
                    // its name while it is being constructed.
                    ColumnComponentEx expression = new ColumnComponentEx(this);
                }
                Changed = true;
            }
        }
        protected override void SetTableSource(object source)
        {
            if (_tableSource != source)
            {
                // A different source marks the component changed; the same reference leaves it as
                // is.
                _tableSource = source;
                Changed = true;
            }
        }
        protected override void AddComponent(ISqlComponent component)
        {
            // Only ColumnComponentEx children are accepted, and any other component throws. Adding
            // the current child again does nothing, while a new one first removes the old, so at
            // most one is held.
            if (component is ColumnComponentEx)
            {
                if (_expression != component)
                {
                    if (_expression != null)
                    {
                        RemoveComponent(_expression);
                    }
                    _expression = (component as IColumnComponent);
                    base.AddComponent(component);
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }
        protected override bool RemoveComponent(ISqlComponent component)
        {
            // The child's site and this component's state are cleared only when the base actually
            // removed it; a component that was not held leaves everything unchanged.
            bool result = base.RemoveComponent(component);
            if (result)
            {
                component.Site = null;
                _expression = null;
                Changed = true;
            }

            return result;
        }
    }
}

using System;
using System.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Expressions {
    /// <summary>
    /// Represents a component that creates the expression from a <see cref="Column"/> object.
    /// </summary>
    public sealed class MySqlColumnExpressionComponent : ColumnExpressionComponent {
        /// <summary>
        /// Child component that writes the backtick-quoted column reference for its parent
        /// expression.
        /// </summary>
        internal sealed class MySqlColumnComponent : ColumnComponent {
            internal MySqlColumnExpressionComponent ExpressionContainer {
                get {
                    return this.GetSqlContainer() as MySqlColumnExpressionComponent;
                }
            }

            /// <summary>
            /// Gives `name` with no table alias, or `alias`.`name` with one; for example alias "t1"
            /// and name "Id" give `t1`.`Id`.
            /// </summary>
            internal string ColumnCompleteName {
                get {
                    if (string.IsNullOrEmpty(this.tableAliasCache)) {
                        return string.Format("`{0}`", this.Name);
                    } else {
                        return string.Format("`{0}`.`{1}`", this.tableAliasCache, this.Name);
                    }
                }
            }

            private string tableAliasCache = string.Empty;

            internal MySqlColumnComponent(ISqlContainer container) {
                SetSqlContainer(container);
            }

            /// <summary>
            /// Resolves the column against the table source while attaching to the parent, so a
            /// column missing from that source fails here, before any SQL is built.
            /// </summary>
            protected override void SetSqlContainer(ISqlContainer container) {
                base.SetSqlContainer(container);
                if (ExpressionContainer != null) {
                    SetColumnSchema(ExpressionContainer._column as Column);
                    // MySqlSelectTable is tested before ITableComponent so that a subquery source
                    // keeps its alias in the column reference.
                    if (ExpressionContainer._tableSource is MySqlSelectTable) {
                        MySqlSelectTable sourceSelect = ExpressionContainer._tableSource as MySqlSelectTable;
                        // The name is taken from the source's own column component, not from the
                        // schema, so the written SQL uses the name that source exposes.
                        IColumnComponent column = sourceSelect.Columns[base.ColumnSchema];
                        if (column == null) {
                            // Thrown when the source has no column for this schema; the message
                            // carries the schema column's name.
                            throw new ArgumentOutOfRangeException("column", ((FieldBase)ColumnSchema).Name);
                        }
                        tableAliasCache = sourceSelect.Alias;
                        SetName(column.Name);
                    } else if (ExpressionContainer._tableSource is ITableComponent) {
                        ITableComponent tableSource = ExpressionContainer._tableSource as ITableComponent;
                        IColumnComponent column = tableSource.Columns[base.ColumnSchema];
                        if (column == null) {
                            throw new ArgumentOutOfRangeException("column", ((FieldBase)ColumnSchema).Name);
                        }
                        // A plain table source writes the bare quoted column name, and any alias
                        // left from an earlier source is cleared.
                        tableAliasCache = string.Empty;
                        SetName(column.Name);
                    }
                }
            }

            protected override bool ComponentSqlBuilder() {
                bool result = false;
                if (this.Changed) {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null) {
                        container.RegisterSql(this, this.ColumnCompleteName);
                    }
                    result = true;
                    this.Changed = false;
                } else {
                    result = true;
                }
                return result;
            }
        }

        private IColumnComponent column;
        /// <summary>
        /// Gets a <see cref="Column"/> object that the component is linked to.
        /// </summary>
        /// <value>A <see cref="Column"/> object that the component is linked to.</value>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Column Column {
            get {
                return this._column as Column;
            }
        }

        internal IColumnComponent Item {
            get {
                return this.column;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MySqlColumnExpressionComponent"/> class.
        /// </summary>
        /// <param name="tableSource">The data source contains the column component.</param>
        /// <param name="column">A <see cref="Column"/> object that the component is linked to.</param>
        /// <param name="container">The <see cref="ISqlContainer"/> that contains the component.</param>
        public MySqlColumnExpressionComponent(TableComponent tableSource, Column column, ISqlContainer container)
            : base(tableSource, column, container) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MySqlColumnExpressionComponent"/> class.
        /// </summary>
        /// <param name="subquery">A select expression acts as the data source contains the column component.</param>
        /// <param name="column">A <see cref="Column"/> object that the component is linked to.</param>
        /// <param name="container">The <see cref="ISqlContainer"/> that contains the component.</param>
        public MySqlColumnExpressionComponent(SelectExpression subquery, Column column, ISqlContainer container)
            : base(subquery, column, container) {
        }

        /// <summary>
        /// Gets a <see cref="DataFactory"/> object that handles the actions specific to a certain implementations.
        /// </summary>
        /// <returns>The <see cref="DataFactory"/> object that handles the actions specific to a certain implementations.</returns>
        protected override DataFactory GetDataFactory() {
            return MySqlDataFactory.Instance;
        }

        /// <summary>
        /// Determines a <see cref="Column"/> object that the component is linked to.
        /// </summary>
        /// <param name="column">A <see cref="Column"/> object that the component is linked to.</param>
        protected override void SetColumn(object column) {
            // A reference comparison: assigning the same column object again does nothing and does
            // not mark the component as changed.
            if (this._column != column) {
                this._column = column;
                if (column == null) {
                    if (this.column != null) {
                        // Clearing the column detaches the current child component, and
                        // RemoveComponent also resets the cached item.
                        RemoveComponent(this.column);
                    }
                } else {
                    // The constructor result is not stored because the new child registers itself
                    // with this parent through SetSqlContainer, and AddComponent then records it.
                    new MySqlColumnComponent(this);
                }
                this.Changed = true;
            }
        }

        /// <summary>
        /// Determines the data source that the component belongs to.
        /// </summary>
        /// <param name="source">A <see cref="TableComponent"/> object or a <see cref="SelectExpression"/> object.</param>
        protected override void SetTableSource(object source) {
            if (this._tableSource != source) {
                this._tableSource = source;
                this.Changed = true;
            }
        }

        /// <summary>
        /// Adds a subcomponent to the component.
        /// </summary>
        /// <param name="component">A <see cref="ISqlComponent"/> object that contains the SQL statement.</param>
        protected override void AddComponent(ISqlComponent component) {
            // Only MySqlColumnComponent children are accepted; any other component type throws.
            if (component is MySqlColumnComponent) {
                if (this.column != component) {
                    // A parent holds at most one column child, so the earlier child is removed
                    // before the new one is stored.
                    if (this.column != null) {
                        RemoveComponent(this.column);
                    }
                    this.column = component as IColumnComponent;
                    base.AddComponent(component);
                    // Adding the child that is already stored returns without doing anything.
                    return;
                }
            } else {
                throw new ArgumentOutOfRangeException("component", component, null);
            }
        }

        /// <summary>
        /// Removes a subcomponent of the component.
        /// </summary>
        /// <param name="component">A <see cref="ISqlComponent"/> object that contains the SQL statement.</param>
        /// <returns><strong>true</strong> if the subcomponent is removed successfully; otherwise, <strong>false</strong>.</returns>
        protected override bool RemoveComponent(ISqlComponent component) {
            // The cached item is cleared whenever a removal succeeds, even when the removed
            // component is not the cached child.
            bool result = this.components.Remove(component);
            if (result) {
                // Clearing Site detaches the removed component from this parent.
                component.Site = null;
                this.column = null;
                this.Changed = true;
            }
            return result;
        }
    }
}

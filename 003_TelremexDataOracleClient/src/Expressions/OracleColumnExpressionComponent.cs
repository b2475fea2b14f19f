/*
 * Represents one column, taken from a table source or a subquery, as a quoted Oracle identifier
 * inside a larger SQL expression. Setting a column creates a nested InternalColumnComponent with
 * this object as its container. Binding that container makes the nested component look the column
 * up in the table source and choose a qualified or bare name. AddComponent keeps at most one such
 * nested component in _Internal and RemoveComponent clears it. Changing the column or the table
 * source sets Changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient;
using Telremex.Data.OracleClient.Common;

namespace Telremex.Data.OracleClient.Expressions {
    public sealed class OracleColumnExpressionComponent : ColumnExpressionComponent {
        /// <summary>
        /// The single nested column component currently held. It is assigned only in AddComponent
        /// and reset to null in RemoveComponent.
        /// </summary>
        IColumnComponent _Internal;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new Column Column {
            // Yields null when the stored column is not a Column.
            get { return _column as Column; }
        }

        internal IColumnComponent Internal => _Internal;

        public OracleColumnExpressionComponent(TableComponent tableSource, Column column, ISqlContainer container)
            : base(tableSource, column, container) {
        }

        public OracleColumnExpressionComponent(SelectExpression subquery, Column column, ISqlContainer container)
            : base(subquery, column, container) {
        }

        internal sealed class InternalColumnComponent : ColumnComponent, ISqlIdentifier {
            internal OracleColumnExpressionComponent _Container =>
                GetSqlContainer() as OracleColumnExpressionComponent;

            internal string SqlName {
                get {
                    // With alias t1 and name COL this gives "t1"."COL"; with an empty schema name
                    // it gives "COL".
                    if (string.IsNullOrEmpty(_SchemaName))
                        return string.Format("\"{0}\"", Name);
                    else
                        return string.Format("\"{0}\".\"{1}\"", _SchemaName, Name);
                }
            }

            /// <summary>
            /// Stays empty, and so gives an unqualified name, unless SetSqlContainer resolves
            /// against an OracleSelectTable.
            /// </summary>
            String _SchemaName = String.Empty;

            internal InternalColumnComponent(
            ISqlContainer container) {
                SetSqlContainer(container);
            }

            protected override void SetSqlContainer(ISqlContainer container) {
                // The base call must run first, because _Container reads GetSqlContainer().
                base.SetSqlContainer(container);

                if (_Container != null) {
                    SetColumnSchema(_Container.Column as Column);

                    // OracleSelectTable is tested first, so its alias becomes the qualifier; any
                    // other ITableComponent gives a bare name. A source of neither kind leaves the
                    // name unset.
                    if (_Container._tableSource is Tables.OracleSelectTable) {
                        Tables.OracleSelectTable source = _Container._tableSource as Tables.OracleSelectTable;
                        IColumnComponent columnComponent = source.Columns[ColumnSchema];

                        // Reports the column by its schema name when the source has no matching
                        // column component.
                        if (columnComponent == null) {
                            ExceptionHelper.ThrowColumnNotFound(ColumnSchema.Name);
                        }

                        _SchemaName = source.AliasName;
                        SetName(columnComponent.Name);
                    } else if (_Container._tableSource is ITableComponent) {
                        ITableComponent source = _Container._tableSource as ITableComponent;
                        IColumnComponent columnComponent = source.Columns[ColumnSchema];

                        if (columnComponent == null) {
                            ExceptionHelper.ThrowColumnNotFound(ColumnSchema.Name);
                        }

                        _SchemaName = string.Empty;
                        SetName(columnComponent.Name);
                    }
                }
            }

            /// <summary>
            /// Registers SqlName with the container only when Changed is set, then clears the flag.
            /// It returns true in both branches.
            /// </summary>
            protected override bool ComponentSqlBuilder() {
                bool result = false;


                if (Changed) {
                    ISqlContainer container = GetSqlContainer();


                    if (container != null) {
                        container.RegisterSql(this, SqlName);
                    }

                    result = true;
                    Changed = false;
                } else {
                    result = true;
                }

                return result;
            }

            /// <summary>
            /// The alias members return empty strings, since a column reference here never carries
            /// an alias.
            /// </summary>
            string ISqlIdentifier.Name {
                get {
                    return GetName();
                }
            }

            string ISqlIdentifier.AliasName {
                get {
                    return string.Empty;
                }
            }

            /// <summary>
            /// Gives the quoted and possibly alias-qualified form, unlike Name, which is unquoted.
            /// </summary>
            string ISqlIdentifier.SqllName {
                get {
                    return SqlName;
                }
            }

            string ISqlIdentifier.SqlAliasName {
                get {
                    return string.Empty;
                }
            }
        }

        protected override DataFactory GetDataFactory() {
            return OracleDataFactory.Instance;
        }

        protected override void SetColumn(object column) {
            // Assigning the same reference again does nothing. A null column drops the nested
            // component, and a non-null one builds a fresh nested component bound to this
            // container.
            if (_column != column) {
                _column = column;

                if (column == null) {
                    if (_Internal != null) {
                        RemoveComponent(_Internal);
                    }
                } else {
                    new InternalColumnComponent(this);
                }


                Changed = true;
            }
        }

        /// <summary>
        /// Only marks the expression as changed. The nested component's resolved name is not
        /// recomputed here.
        /// </summary>
        protected override void SetTableSource(object source) {
            if (_tableSource != source) {
                _tableSource = source;
                Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component) {
            // Any other component type is rejected. Adding the instance already held does nothing,
            // and adding a different one removes the old one first.
            if (component is InternalColumnComponent) {
                if (_Internal != component) {
                    if (_Internal != null) {
                        RemoveComponent(_Internal);
                    }

                    _Internal = component as IColumnComponent;
                    base.AddComponent(component);
                }
            } else {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        protected override bool RemoveComponent(ISqlComponent component) {
            // A component not in the list leaves all state as it is and returns false. On success
            // _Internal is cleared, whichever component was removed.
            bool result = components.Remove(component);

            if (result) {
                component.Site = null;

                _Internal = null;
                Changed = true;
            }


            return result;
        }
    }
}

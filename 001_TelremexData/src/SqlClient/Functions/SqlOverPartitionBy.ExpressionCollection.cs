/*
 * Holds the expressions of a PARTITION BY list, each keyed by its column schema or literal value
 * and also by the SQL component made for it. Add turns a raw expression into a column or value
 * component. AddComponent stores that component with a ContainerItem, which receives the
 * component's text and parameters through RegisterSql and RegisterParameter. ComponentSqlBuilder
 * first builds every child, which fills those items, then joins their text in a builder created
 * with "," and gathers their parameters, handing both to the enclosing container. A Changed flag,
 * set by adds, removes, clears and table changes, decides whether a build does any work.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Tables;
using Telremex.Data.SqlClient.Common;

namespace Telremex.Data.SqlClient.Functions
{
    public sealed partial class SqlOverPartitionBy : PartitionBy
    {
        public sealed class ExpressionCollection : PartitionByExpressionCollection
        {
            /// <summary>
            /// Each entry can be reached by its expression key and by a reference key, its
            /// component. The reference key lets RegisterSql, RegisterParameter and
            /// ContainsComponent find an entry from the component alone.
            /// </summary>
            private MultiKeyValuePairCollection<object, ContainerItem> _expressions;
            private SqlSelectTableCollection _tableCollection;
            private SqlTextBuilder _exprBuilder;
            private ParameterCollection _parameters;

            [EditorBrowsable(EditorBrowsableState.Never)]
            public int Count
            {
                get { return _expressions.Count; }
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public object[] Expressions
            {
                get
                {
                    // Returns a fresh array of the keys, so callers can't change the collection
                    // through it. For column entries, the keys are the ColumnSchema values set in
                    // AddComponent.
                    object[] exprs = new object[_expressions.Count];
                    _expressions.Keys.CopyTo(exprs, 0);
                    return exprs;
                }
            }

            public ExpressionCollection(ISqlContainer container)
                : this(null, container)
            {
            }

            /// <summary>
            /// The table collection may be null; it is only needed when a Column is added, because
            /// CreateSqlComponent resolves columns through it.
            /// </summary>
            public ExpressionCollection(SqlSelectTableCollection tableCollection, ISqlContainer container)
            {
                _expressions = new MultiKeyValuePairCollection<object, ContainerItem>();
                _exprBuilder = new SqlTextBuilder(",");
                _parameters = new ParameterCollection();
                SetTableCollection(tableCollection);
                SetSqlContainer(container);
            }

            public override void Add(object expr)
            {
                // The component is created with this collection as its container. Entries are
                // stored in AddComponent, and the returned reference is not kept here.
                CreateSqlComponent(expr, this);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override void Clear()
            {
                // Clears the entries and marks the collection as changed; components' sites are not touched.
                _expressions.Clear();
                Changed = true;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool Remove(object expr)
            {
                // The component is looked up before removal because the entry, and with it the
                // component, is gone once Remove succeeds. Its site is then cleared so it is
                // detached from this collection.
                ISqlComponent component = null;
                foreach (KeyValuePair<object, ContainerItem> kv in _expressions)
                {
                    if (object.Equals(kv.Key, expr))
                    {
                        component = kv.Value.SqlComponent;
                        break;
                    }
                }
                bool retVal = _expressions.Remove(expr);
                if (retVal)
                {
                    if (component != null && component.Site != null)
                    {
                        component.Site = null;
                    }
                    Changed = true;
                }
                return retVal;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override IEnumerator GetEnumerator()
            {
                return _expressions.Keys.GetEnumerator();
            }

            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// Lists the components in entry order, one per expression.
            /// </summary>
            protected override SqlComponentCollection GetSqlComponentCollection()
            {
                List<ISqlComponent> components = new List<ISqlComponent>();
                foreach (KeyValuePair<object, ContainerItem> kv in _expressions)
                {
                    components.Add(kv.Value.SqlComponent);
                }
                return new SqlComponentCollection(components.ToArray());
            }

            private void SetTableCollection(SqlSelectTableCollection tableCollection)
            {
                // Reference comparison: passing the same table collection again leaves Changed
                // untouched and causes no rebuild.
                if (_tableCollection != tableCollection)
                {
                    _tableCollection = tableCollection;
                    Changed = true;
                }
            }

            protected override void AddComponent(ISqlComponent component)
            {
                // Only partition column components and value components are accepted. A column is
                // keyed by its ColumnSchema and a value by the value itself, and each is also
                // keyed by the component.
                ContainerItem item = null;
                if (component is SqlOverPartitionBy.ColumnComponent)
                {
                    SqlOverPartitionBy.ColumnComponent column =
                        component as SqlOverPartitionBy.ColumnComponent;
                    item = new ContainerItem();
                    item.SqlComponent = component;
                    _expressions.Add(column.ColumnSchema, item);
                    _expressions.AddRefKey(column.ColumnSchema, component);
                }
                else if (component is SqlValueComponent)
                {
                    SqlValueComponent value = component as SqlValueComponent;
                    item = new ContainerItem();
                    item.SqlComponent = component;
                    _expressions.Add(value.Value, item);
                    _expressions.AddRefKey(value.Value, component);
                }
                else
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlSelectColumn), typeof(SqlValueComponent) });
                // The site is created after the entry is stored, and Changed makes the next build
                // include the new expression.
                component.Site = CreateSqlSite(component);
                Changed = true;
            }

            protected override bool ContainsComponent(ISqlComponent component)
            {
                return _expressions.ContainsRefKey(component);
            }

            protected override bool RemoveComponent(ISqlComponent component)
            {
                // Removes by the component's reference key, unlike Remove, which matches the
                // expression key.
                bool retVal = _expressions.RemoveWithKey(component);
                if (retVal)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    Changed = true;
                }
                return retVal;
            }

            protected override bool RegisterSql(ISqlComponent component, string sql)
            {
                // Called back by a child while it builds. The text is stored in the child's own
                // item, where ComponentSqlBuilder reads it afterwards; a component not held here
                // is ignored and false is returned.
                bool retVal = _expressions.ContainsRefKey(component);
                if (retVal)
                {
                    ContainerItem item = _expressions.Key[component].Value;
                    item.CommandData.SqlText = sql;
                }
                return retVal;
            }

            protected override bool RegisterParameter(ISqlComponent component,
                IDataParameter[] parameters)
            {
                bool retVal = _expressions.ContainsRefKey(component);
                if (retVal)
                {
                    ContainerItem item = _expressions.Key[component].Value;
                    // Replaces rather than appends, so rebuilding a child does not duplicate its
                    // parameters.
                    item.CommandData.Parameters.Clear();
                    item.CommandData.Parameters.AddRange(parameters);
                }
                return retVal;
            }

            protected override bool ComponentSqlBuilder()
            {
                bool retVal = true;
                if (Changed)
                {
                    ISqlContainer container = GetSqlContainer();

                    // Both buffers are cleared up front, so a failed build leaves them empty until
                    // a later build succeeds.
                    _exprBuilder.Clear();
                    _parameters.Clear();
                    // Every child builds first, filling its item through RegisterSql and
                    // RegisterParameter. The first failure stops the loop, and Changed stays true,
                    // so the whole list is rebuilt on the next call.
                    foreach (KeyValuePair<object, ContainerItem> kv in _expressions)
                    {
                        retVal = kv.Value.SqlComponent.SqlBuilder();
                        if (!retVal)
                        {
                            break;
                        }
                    }
                    if (retVal)
                    {
                        foreach (KeyValuePair<object, ContainerItem> kv in _expressions)
                        {
                            // Children with empty text add no text, but their parameters are still
                            // gathered.
                            if (!string.IsNullOrEmpty(kv.Value.CommandData.SqlText))
                            {
                                _exprBuilder.Add(kv.Value.CommandData.SqlText);
                            }
                            if (kv.Value.CommandData.Parameters != null)
                            {
                                _parameters.AddRange(kv.Value.CommandData.Parameters);
                            }
                        }
                        // With no container, the text is built but not published, and Changed is
                        // still cleared.
                        if (container != null)
                        {
                            container.RegisterSql(this, _exprBuilder.ToString());
                            container.RegisterParameter(this, _parameters.ToArray());
                        }
                        Changed = false;
                    }
                }
                else
                {
                    retVal = true;
                }
                return retVal;
            }

            private ISqlComponent CreateSqlComponent(object expr, ISqlContainer container)
            {
                ISqlComponent component = null;
                // Null is rejected before any type test.
                if (expr == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (expr is Column)
                {
                    Column column = expr as Column;
                    SqlSelectColumn selectColumn = null;
                    try
                    {
                        // Any failure here is turned into a column-not-found error carrying the
                        // column's name. That covers no table collection, no table for the
                        // column's schema, or a null column.
                        selectColumn = _tableCollection[column.DataSchema].Columns[column];
                        if (selectColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    component = new SqlOverPartitionBy.ColumnComponent(selectColumn, container);
                }
                else
                {
                    // Any other object becomes a literal value whose SqlDbType is the mapper's
                    // default for expr.GetType(); for example, a string is mapped from
                    // typeof(string).
                    SqlDbType dbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(expr.GetType());
                    component = new SqlValueComponent(dbType, expr, container);
                }
                return component;
            }
        }
    }
}

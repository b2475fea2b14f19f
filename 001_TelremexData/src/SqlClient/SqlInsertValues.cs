/*
 * Generates the VALUES (...) clause of an INSERT statement from a collection of insert columns and
 * registers its SQL text and parameters with the container. The clause is rebuilt only when this
 * component or its column collection is marked changed; otherwise the last registered output
 * stands. The container's SqlComponentChanged event sets the changed flag, and the constructor
 * subscribes to it through SetSqlContainer after InitInstance has created the working buffers.
 */
using System;
using System.Collections.Generic;
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient {
    public class SqlInsertValues : InsertValuesComponent {
        private Dictionary<ISqlComponent, CommandData> _children;
        private SqlInsertColumnCollection _columns;
        private ParameterCollection _parameters;
        private SqlTextBuilder _sql;

        public SqlInsertColumnCollection Columns {
            get {
                return GetSelectedColumns() as SqlInsertColumnCollection;
            }
        }

        public SqlInsertValues(SqlInsertColumnCollection columns, ISqlContainer container) {
            // The buffers must exist first, since ComponentSqlBuilder clears them on every
            // rebuild.
            InitInstance();
            SetInsertColumns(columns);
            SetSqlContainer(container);
        }

        protected override bool ComponentSqlBuilder() {
            bool result = false;
            // Returns false only when a rebuild is due but there are no columns; nothing is
            // registered then, yet Changed is still cleared. A null column collection fails here.
            if(Changed || _columns.Changed) {
                _children.Clear();
                _sql.Clear();
                _parameters.Clear();
                if(((IColumnCollection)_columns).Count > 0) {
                    SqlTextBuilder builder = new SqlTextBuilder(",");
                    CommandData command = null;
                    foreach(SqlInsertColumn column in _columns.InnerList) {
                        command = CreateCommandData(column, column.InsertValue);
                        // Each column is a dictionary key, so the same column listed twice makes
                        // Add throw.
                        _children.Add(column, command);
                    }
                    foreach(KeyValuePair<ISqlComponent, CommandData> item in _children) {
                        // Columns whose value produced no SQL text are left out of the list,
                        // though their parameters are still collected.
                        if(!String.IsNullOrEmpty(item.Value.SqlText)) {
                            builder.Add(item.Value.SqlText);
                        }
                        if(item.Value.Parameters != null) {
                            _parameters.AddRange(item.Value.Parameters);
                        }
                    }

                    _sql.Add("VALUES");
                    _sql.Add("(");
                    _sql.Add(builder.ToString());
                    _sql.Add(")");

                    // Without a container the SQL is built but registered nowhere, and the result
                    // is still true.
                    if(GetSqlContainer() != null) {
                        GetSqlContainer().RegisterSql(this, _sql.ToString());
                        GetSqlContainer().RegisterParameter(this, _parameters.ToArray());
                    }
                    result = true;
                }
                Changed = false;
            } else {
                result = true;
            }
            return result;
        }

        protected override Telremex.Data.Common.DataFactory GetDataFactory() {
            return SqlDataFactory.Instance;
        }

        protected override InsertColumnCollection GetSelectedColumns() {
            return _columns;
        }

        protected virtual void SetInsertColumns(SqlInsertColumnCollection columns) {
            // Assigning the same collection again does not force a rebuild.
            if(_columns != columns) {
                _columns = columns;
                Changed = true;
            }
        }

        protected override void SetSqlContainer(ISqlContainer container) {
            base.SetSqlContainer(container);
            ISqlSite d = GetSqlSite();
            // Subscribes only when the site's container can broadcast changes; otherwise only the
            // collection's own Changed flag triggers rebuilds.
            if(d != null && d.Container is IBroadcastSqlContainerChanged) {
                ((IBroadcastSqlContainerChanged)d.Container).SqlComponentChanged
                    += new SqlComponentChangedEventHandler(ColumnsComponentChanged);
            }
        }

        protected virtual void ColumnsComponentChanged(ISqlContainer sender,
            SqlComponentChangedEventArgs e) {
            // Any changed SqlInsertColumnCollection, not only this one's, marks the clause for
            // rebuilding on the next build.
            if(e != null && e.SqlComponent is SqlInsertColumnCollection) {
                Changed = true;
            }
        }

        protected virtual void InitInstance() {
            _children = new Dictionary<ISqlComponent, CommandData>();
            _sql = new SqlTextBuilder();
            _parameters = new ParameterCollection();
        }
    }
}

/*
 * Produces the PARTITION BY clause of an OVER expression from an ExpressionCollection of columns
 * and values. By forwards each expression to that collection. ComponentSqlBuilder asks the
 * collection to build, receives its text and parameters back into a CommandData through
 * RegisterSql and RegisterParameter, then prefixes the keyword and passes the result to its own
 * container. The collection is the only child type accepted; it can be replaced but not removed.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Data;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Tables;
using Telremex.Data.SqlClient.Common;

namespace Telremex.Data.SqlClient.Functions
{
    public sealed partial class SqlOverPartitionBy : PartitionBy
    {
        private ExpressionCollection _expressions;
        /// <summary>
        /// Filled by the expression collection during its build and read right after it, so the
        /// collection must build before this clause is assembled.
        /// </summary>
        private CommandData _partitionByCommandData;
        private SqlSelectTableCollection _tableCollection;
        private ParameterCollection _parameters;
        private SqlTextBuilder _sqlBuilder;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlOverPartitionBy.ExpressionCollection Expressions
        {
            get { return _expressions; }
        }
        /// <summary>
        /// False when nothing has been added, in which case the clause renders as empty text.
        /// </summary>
        internal bool HasExpression { get { return _expressions.Count > 0; } }

        public SqlOverPartitionBy(ISqlContainer container)
            : this(null, container)
        {
        }

        public SqlOverPartitionBy(SqlSelectTableCollection tableCollection, ISqlContainer container)
        {
            // The buffers are created first. The table collection is stored before the expression
            // collection is created, so the new collection receives it.
            InitializeComponent();

            CopyParentTableCollection(tableCollection);
            NewExpressionCollection();
            SetSqlContainer(container);
        }

        public void By(object expr)
        {
            ByExpression(expr);
        }

        /// <summary>
        /// Column overload; it takes the same path as the object overload.
        /// </summary>
        public void By(Column column)
        {
            ByExpression(column);
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        protected override object[] GetExpressions()
        {
            return _expressions.Expressions;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            return new SqlComponentCollection(new ISqlComponent[] { _expressions });
        }

        private void CopyParentTableCollection(SqlSelectTableCollection tableCollection)
        {
            if (_tableCollection != tableCollection)
            {
                _tableCollection = tableCollection;
                Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            if (component is SqlOverPartitionBy.ExpressionCollection)
            {
                // Replacing the collection first clears the old one's site, so only the current
                // collection is bound to this clause.
                if (_expressions != component)
                {
                    if (_expressions != null)
                    {
                        ((ISqlComponent)_expressions).Site = null;
                    }
                    _expressions = component as SqlOverPartitionBy.ExpressionCollection;
                }
            }
            else
                ExceptionHelper.ThrowTypeMismatch("component", component);
            component.Site = CreateSqlSite(component);
            Changed = true;
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return component != null && _expressions == component;
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool retVal = false;
            // The expression collection can't be removed, and no other component is held here, so
            // this either throws or returns false.
            if (component != null && _expressions == component)
                ExceptionHelper.ThrowComponentNotRemovable("component", component, this);

            if (retVal)
            {
                if (component.Site != null)
                    component.Site = null;
                Changed = true;
            }
            return retVal;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool retVal = false;
            if (component is SqlOverPartitionBy.ExpressionCollection &&
                _expressions == component)
            {
                // Only the current collection's text is accepted; text from any other component is
                // ignored and false is returned.
                _partitionByCommandData.SqlText = sql;
                retVal = true;
            }
            return retVal;
        }

        protected override bool RegisterParameter(ISqlComponent component,
            IDataParameter[] parameters)
        {
            bool retVal = false;
            if (component is SqlOverPartitionBy.ExpressionCollection &&
                _expressions == component)
            {
                // Replaces the previous parameters so a rebuild does not repeat them.
                _partitionByCommandData.Parameters.Clear();
                _partitionByCommandData.Parameters.AddRange(parameters);
                retVal = true;
            }
            return retVal;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool retVal = false;
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                _sqlBuilder.Clear();
                _parameters.Clear();
                // With no expressions, the build succeeds with empty text. Otherwise the
                // collection is built first, which fills _partitionByCommandData; with two
                // columns, for example, the clause is "PARTITION BY" followed by the collection's
                // list.
                if (HasExpression)
                {
                    retVal = ((ISqlComponent)_expressions).SqlBuilder();
                    if (retVal)
                    {
                        _sqlBuilder.Add("PARTITION BY");
                        _sqlBuilder.Add(_partitionByCommandData.SqlText);
                        _parameters.AddRange(_partitionByCommandData.Parameters);
                    }
                }
                else
                {
                    retVal = true;
                }
                // Text and parameters are registered only on success, so nothing is registered
                // after a failed build.
                if (retVal && container != null)
                {
                    container.RegisterSql(this, _sqlBuilder.ToString());
                    container.RegisterParameter(this, _parameters.ToArray());
                }
                // Cleared only when the build succeeded, so a failed build is retried on the next
                // call.
                Changed = !retVal;
            }
            else
            {
                retVal = true;
            }
            return retVal;
        }

        protected override void ByExpression(object expr)
        {
            // Goes through ExpressionCollection.Add, which creates the column or value component.
            _expressions.Add(expr);
        }

        private void NewExpressionCollection()
        {
            // The new collection gets this clause as its container and the stored table
            // collection. _expressions is assigned only in AddComponent, not here.
            new SqlOverPartitionBy.ExpressionCollection(_tableCollection, this);
        }

        private void InitializeComponent()
        {
            _sqlBuilder = new SqlTextBuilder();
            _parameters = new ParameterCollection();
            _partitionByCommandData = new CommandData();
        }
    }
}

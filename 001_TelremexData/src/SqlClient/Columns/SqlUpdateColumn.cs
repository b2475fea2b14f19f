/*
 * Turns one changed column into an UPDATE assignment fragment and registers it, with its
 * parameters, in the owning SQL container. Every constructor calls InitInstance, which gives the
 * instance its own builder and parameter name. ComponentSqlBuilder then uses the Changed flag, so
 * the column is rebuilt only after it changes again.
 */
using System.ComponentModel;

using Telremex.Data.Common;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Columns
{
    public class SqlUpdateColumn : ColumnComponent 
    {
        private SqlTextBuilder sqlBuilder;

        private string paramName = string.Empty;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlUpdateTable Table
        {
            // The as cast yields null when the stored table is not a SqlUpdateTable.
            get { return base.GetTable() as SqlUpdateTable; }
            internal set { SetTable(value); }
        }

        internal string SqlParameterName
        {
            get { return this.paramName; }
        }

        internal string Expression
        {
            // A column named Price gives [Price].
            get { return string.Format("[{0}]", Name); }
        }

        internal SqlUpdateColumnCollection ColumnCollections
        {
            get { return base.GetSqlContainer() as SqlUpdateColumnCollection; }
        }

        #region 构造函数
        protected internal SqlUpdateColumn(SqlUpdateColumn sourceColumn, ISqlContainer sqlContainer)
            : base(sourceColumn, sqlContainer)
        {
            InitInstance();
        }

        protected internal SqlUpdateColumn(SqlUpdateColumn sourceColumn, ISqlContainer sqlContainer,
            bool createByTable)
            : base(sourceColumn, sqlContainer, createByTable)
        {
            InitInstance();
        }

        protected internal SqlUpdateColumn(Column sourceColumn, SqlUpdateTable table, ISqlContainer sqlContainer) 
            : base(sourceColumn, table, sqlContainer)
        {
            InitInstance();
        }

        protected internal SqlUpdateColumn(Column sourceColumn, SqlUpdateTable table, ISqlContainer sqlContainer,
            bool createByTable)
            : base(sourceColumn, table, sqlContainer, createByTable)
        {
            InitInstance();
        }
        #endregion

        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            // Unchanged columns skip all work but still return true, so callers treat them as
            // built.
            if (Changed)
            {
                ISqlContainer sqlContainer = GetSqlContainer();
                CommandData sqlValue = null;

                #region 更新列
                // Clearing lets the same builder be reused on each rebuild without appending to
                // the previous text.
                sqlBuilder.Clear();
                sqlBuilder.Add(Expression);             // 表达式
                if (ColumnCollections != null)
                {
                    // The collection produces the value text and its parameters, keyed by this
                    // column's own parameter name.
                    sqlValue = ColumnCollections.SqlValue(this, this.paramName);
                    sqlBuilder.Add("=");
                    sqlBuilder.Add(sqlValue.SqlText);
                }
                #endregion

                #region 组件 SQL 语句
                if (sqlContainer != null)
                {
                    sqlContainer.RegisterSql(this, sqlBuilder.ToString());
                    if (sqlValue != null)
                    {
                        sqlContainer.RegisterParameter(this, sqlValue.Parameters.ToArray());
                    }
                    else 
                    {
                        // With no update column collection, only the bracketed name is registered
                        // and the parameter list is passed as null.
                        sqlContainer.RegisterParameter(this, null);
                    }
                }
                #endregion

                result = true;
                // Reset even when there is no container, so nothing is rebuilt until the column
                // changes again.
                Changed = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        protected virtual void InitInstance()
        {
            sqlBuilder = new SqlTextBuilder();
            // Each instance, including one copied from another column, draws the next name rather
            // than sharing the source column's.
            paramName = UniqueNames.Parameter.Next();
        }
    }
}

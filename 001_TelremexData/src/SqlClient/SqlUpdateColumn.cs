/*
 * Represents one column in the SET list of a SQL Server update and builds its assignment text.
 * Every constructor calls InitInstance, which gives the column its own buffer and a parameter name
 * from DataFactories. When the column is Changed, ComponentSqlBuilder writes the bracketed name.
 * If the container is a SqlUpdateColumnCollection, it then appends an equals sign and the command
 * text that collection builds for the parameter name, and registers both the SQL and the
 * parameters.
 */
namespace Telremex.Data.SqlClient {
    using System.Data.SqlClient;

    using Telremex.Data;
    using Telremex.Data.Common;
    using Telremex.Data.Sql;

    public class SqlUpdateColumn : ColumnComponent
    {
        private StringBuffer buffer;

        public SqlUpdateTable Table {
            get {
                return GetTable() as SqlUpdateTable;
            }
            internal set {
                SetTable(value);
            }
        }

        internal string ParameterName { get { return paramName; } }

        internal string ColumnSql { get { return GetColumnSql(); } }

        internal SqlUpdateColumnCollection SqlContainer { get { return GetSqlContainer() as SqlUpdateColumnCollection; } }

        /// <summary>
        /// Overwritten by InitInstance in every constructor.
        /// </summary>
        private string paramName = string.Empty;

        protected internal SqlUpdateColumn(SqlUpdateColumn original, ISqlContainer sqlContainer) :
            base(original, sqlContainer)
        {
            InitInstance();
        }
        protected internal SqlUpdateColumn(SqlUpdateColumn original, ISqlContainer sqlContainer, bool deep) :
            base(original, sqlContainer, deep)
        {
            InitInstance();
        }
        protected internal SqlUpdateColumn(Column schema, SqlUpdateTable table, ISqlContainer sqlContainer) :
            base(schema, table, sqlContainer)
        {
            InitInstance();
        }
        protected internal SqlUpdateColumn(Column schema, SqlUpdateTable table, ISqlContainer sqlContainer, bool cloned) :
            base(schema, table, sqlContainer, cloned)
        {
            InitInstance();
        }

        internal virtual string GetColumnSql()
        {
            if (this.Table != null)
            {
                // A column named Price yields "[Price]"; with no SqlUpdateTable owner the result
                // is empty.
                return string.Format("[{0}]", Name);
            }
            return string.Empty;
        }

        protected override bool ComponentSqlBuilder() {
            bool result = false;
            if (Changed) {
                ISqlContainer container = GetSqlContainer();
                CommandData commandData = null;
                // The buffer is reused across builds, so it is cleared before each new text is
                // assembled.
                buffer.Clear();
                buffer.Add(ColumnSql);
                // Without a SqlUpdateColumnCollection container only the bare bracketed name is
                // registered, along with null parameters.
                if (this.SqlContainer != null) {
                    commandData = this.SqlContainer.BuildCommandData(this, paramName);
                    buffer.Add("=");
                    buffer.Add(commandData.SqlText);
                }
                if (container != null) {
                    container.RegisterSql(this, buffer.ToString());
                    if (commandData != null) {
                        container.RegisterParameter(this, commandData.Parameters.ToArray());
                    } else {
                        container.RegisterParameter(this, null);
                    }
                }
                result = true;
                // Always returns true; the flag is cleared even when no container received the
                // SQL.
                Changed = false;
            } else {
                result = true;
            }
            return result;
        }

        protected virtual void InitInstance()
        {
            buffer = new StringBuffer();
            paramName = DataFactories.CreateParameterName();
        }
    }
}

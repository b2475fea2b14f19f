using System.ComponentModel;

namespace Telremex.Data.SqlClient.Tables
{
    /// <summary>
    /// Represents the insert query to an Microsoft Sql Server table or view.
    /// </summary>
    public class SqlInsertTable : Telremex.Data.Common.TableComponent
    {
        /// <summary>
        /// Gets the column schema of this table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Telremex.Data.SqlClient.Columns.SqlInsertColumnSchema Columns
        {
            // The as cast gives null rather than throwing when the schema is not a
            // SqlInsertColumnSchema.
            get { return GetColumnSchema() as Telremex.Data.SqlClient.Columns.SqlInsertColumnSchema; }
        }
        internal string InsertSql
        {
            // The name is wrapped in square brackets, so a Name of Orders gives [Orders].
            get { return string.Format("[{0}]", Name); }
        }
        /// <summary>
        /// Initializes a new instance of the Telremex.Data.SqlClient.Tables.SqlInsertTable class
        /// with the specified container and table name.
        /// </summary>
        /// <param name="name">The table name.</param>
        /// <param name="container">An ISqlContainer that represents the database of the table.</param>
        protected internal SqlInsertTable(object name, Telremex.Data.ISqlContainer container)
            : base(name, container)
        { }
        /// <summary>
        /// Gets the default SqlDataFactory for Microsoft Sql Server.
        /// </summary>
        protected override Telremex.Data.Common.DataFactory GetDataFactory()
        {
            return Telremex.Data.SqlClient.Common.SqlDataFactory.Instance;
        }
        /// <summary>
        ///  When overridden in a derived class, sets the SQL statement of this table by ISqlContainer.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool build = false;
            if (Changed)
            {
                Telremex.Data.ISqlContainer container = GetSqlContainer();
                if (container != null)
                {
                    container.RegisterSql(this, this.InsertSql);
                }
                build = true;
                // Changed is cleared even when there is no container, so the name is not
                // registered until the table is marked changed again.
                Changed = false;
            }
            else
            {
                // The method returns true whether or not the table changed; only a changed table
                // registers its SQL.
                build = true;
            }
            return build;
        }
        /// <summary>
        /// When overridden in a derived class, gets a instance of Telremex.Data.SqlClient.Columns.SqlInsertColumnSchema
        /// for this table. This member overrides Telremex.Data.Common.TableComponent.CreateColumnSchema()
        /// </summary>
        /// <param name="schema">An array that represents the columns schema.</param>
        /// <param name="table">An Telremex.Data.Common.TableComponent for the schema.</param>
        /// <returns>A new Telremex.Data.SqlClient.Columns.SqlInsertColumnSchema.</returns>
        protected override Telremex.Data.Common.ColumnSchema CreateColumnSchema(Column[] schema, Telremex.Data.Common.TableComponent table)
        {
            // The table argument becomes null here when it is not a SqlInsertTable.
            return new Telremex.Data.SqlClient.Columns.SqlInsertColumnSchema(schema, table as SqlInsertTable);
        }
    }
}

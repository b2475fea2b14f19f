/*
 * Builds the SQL text for an Oracle update-table component and registers it with the SQL container
 * when the component has changed. By default the SQL is the table name, and derived classes can
 * override it through BuildSql. Columns are exposed through a column schema that this class
 * creates.
 */
using Telremex.Data;
using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
	/// <summary>
	/// Summary description for OracleUpdateTable.
	/// </summary>
	public class OracleUpdateTable : TableComponent {
		// Constructor(s):
		protected internal OracleUpdateTable(object sqlClient, ISqlContainer sqlContainer) : base(sqlClient, sqlContainer) { }



		// Sql Enhancement Methods:
		protected override bool ComponentSqlBuilder() {
			bool retVal = false;

			// Both branches return true. Only a changed component registers its SQL, and Changed
			// is then cleared so later calls skip registration. It is cleared even when there is
			// no container.
			if (Changed) {
				ISqlContainer sqlContainer = GetSqlContainer();
				if (sqlContainer != null) {
					sqlContainer.RegisterSql(this, SQL);
				}

				retVal = true;
				Changed = false;
			}
			else {
				retVal = true;
			}

			return retVal;
		}

		protected OracleDataFactory GetDataFactory() { return OracleDataFactory.Instance; }

		// Schema:
		new public OracleUpdateColumnSchema Columns { get {
			// The "as" cast returns null if the schema is not an OracleUpdateColumnSchema.
			return GetColumnSchema() as OracleUpdateColumnSchema;
		} }

		internal string SQL { get { return BuildSql(); } }

		/// <summary>
		/// SQL re-evaluates this method on each read, so an override takes effect immediately.
		/// </summary>
		internal virtual string BuildSql() { return Name; }

		protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table) {
			return new OracleUpdateColumnSchema(schema, table as OracleUpdateTable);
		}
	} // class OracleUpdateTable
}

/*
 * Specializes the common column schema for insert statements. The overridden factory makes each
 * column component a SqlInsertColumn tied to a SqlInsertTable. The new members re-expose the base
 * indexer, table, containment check and copy with those concrete types, forwarding to the base
 * class.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
namespace Telremex.Data.SqlClient.Columns
{
	public class SqlInsertColumnSchema : Telremex.Data.Common.ColumnSchema
	{
		#region Indexers

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public new SqlInsertColumn this[Column column]
		{
			// Looks the component up in the base schema and casts with as, so a component of
			// another type yields null rather than throwing.
			get { return this.GetColumnComponent(column) as SqlInsertColumn; }
		}

		#endregion

		#region Constructors and Destructors

		protected internal SqlInsertColumnSchema(Telremex.Data.Common.ColumnSchema schema, Telremex.Data.SqlClient.Tables.SqlInsertTable table)
			:
			base(schema, table) {
		}

		protected internal SqlInsertColumnSchema(Column[] columns, Telremex.Data.SqlClient.Tables.SqlInsertTable table)
			:
			base(columns, table) {
		}

		#endregion

		#region Properties

		[EditorBrowsable(EditorBrowsableState.Never)]
		public new Telremex.Data.SqlClient.Tables.SqlInsertTable Table
		{
			// Same as-cast pattern: this returns null when the base table is not a SqlInsertTable.
			get { return this.GetTable() as Telremex.Data.SqlClient.Tables.SqlInsertTable; }
		}

		#endregion

		#region Methods

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public new bool ContainsComponent(SqlInsertColumn column) { return base.ContainsComponent(column); }

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public new void CopyTo(SqlInsertColumn[] array, int arrayIndex) { base.CopyTo(array, arrayIndex); }

		protected override Telremex.Data.Common.ColumnComponent CreateColumnComponent(Column schema,
		                                                                             Telremex.Data.Common.TableComponent table) {
			// A table of another type is passed on as null by the cast, and the third constructor
			// argument is always null here.
			return new SqlInsertColumn(schema, table as Telremex.Data.SqlClient.Tables.SqlInsertTable, null);
		}

		#endregion
	}
}

/*
 * Narrows the generic column schema to update-table types. Each accessor calls a base method and
 * casts the result with as, so a stored object of another type comes back as null rather than
 * throwing. The base builds its components through the CreateColumnComponent override, which is
 * why they can be read back as SqlUpdateColumn.
 */
using System;
using System.ComponentModel;

using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Columns
{
	public class SqlUpdateColumnSchema : ColumnSchema
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlUpdateTable Table
		{
			get
			
{ return GetTable() as SqlUpdateTable;
}

		}
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public SqlUpdateColumn this[Column column]
		
{ get{ return GetColumnComponent(column) as SqlUpdateColumn;}
}

		protected internal SqlUpdateColumnSchema(Column[] schema, SqlUpdateTable table):base(schema, table)
		
{}

		protected internal SqlUpdateColumnSchema(ColumnSchema schema, SqlUpdateTable table):base(schema, table)
		
{}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool ContainsComponent(SqlUpdateColumn column)
		
{ return	base.ContainsComponent(column);}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void CopyTo(SqlUpdateColumn[] array, int arrayIndex)
		
{ base.CopyTo(array, arrayIndex);}

		

		/// <summary>
		/// Passes null as the third constructor argument. The cast table as SqlUpdateTable gives
		/// null when the owner is some other TableComponent.
		/// </summary>
		protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
		
{ return new SqlUpdateColumn(schema, table as SqlUpdateTable, null);}

	}
}

/*
 * Gives typed access to the columns of an update table. The indexer, Table and the extra
 * ContainsComponent and CopyTo overloads cast to or accept update types and defer to the base
 * schema. CreateColumnComponent is where the base makes each component, so the ones it makes are
 * SqlUpdateColumn objects built with a null third argument.
 */
using System;
using System.ComponentModel;
using Telremex.Data.Common;
namespace Telremex.Data.SqlClient
{
	public class SqlUpdateColumnSchema : ColumnSchema
	{
		public SqlUpdateColumn this[Column column]
		{
			get
			{
				// This yields null when the component found is not a SqlUpdateColumn.
				return this.GetColumnComponent(column) as SqlUpdateColumn;
			}
		}
		public SqlUpdateTable Table
		{
			get
			{
				return base.GetTable() as SqlUpdateTable;
			}
		}
		protected internal SqlUpdateColumnSchema(ColumnSchema schema, SqlUpdateTable table) : base(schema, table)
		{
		}
		protected internal SqlUpdateColumnSchema(Column[] schema, SqlUpdateTable table) : base(schema, table)
		{
		}
		/// <summary>
		/// Hidden from the editor so callers see the typed overload below, while the behaviour
		/// stays that of the base.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ContainsComponent(ColumnComponent column)
		{
			return base.ContainsComponent(column);
		}
		public bool ContainsComponent(SqlUpdateColumn column)
		{
			return base.ContainsComponent(column);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void CopyTo(ColumnComponent[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}
		public void CopyTo(SqlUpdateColumn[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}
		protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
		{
			return new SqlUpdateColumn(schema, table as SqlUpdateTable, null);
		}
	}
}

/*
 * Gives typed access to the columns of an insert table. The indexer, Table and the extra
 * ContainsComponent and CopyTo overloads cast to or accept insert types and defer to the base
 * schema. CreateColumnComponent is where the base makes each component, so the ones it makes are
 * SqlInsertColumn objects built with a null third argument.
 */
using System;
using System.ComponentModel;
using Telremex.Data.Common;
namespace Telremex.Data.SqlClient
{
	public class SqlInsertColumnSchema : ColumnSchema
	{
		public SqlInsertColumn this[Column column]
		{
			get
			{
				// This yields null when the component found is not a SqlInsertColumn.
				return this.GetColumnComponent(column) as SqlInsertColumn;
			}
		}
		public SqlInsertTable Table
		{
			get
			{
				return base.GetTable() as SqlInsertTable;
			}
		}
		protected internal SqlInsertColumnSchema(ColumnSchema schema, SqlInsertTable table) : base(schema, table)
		{
		}
		protected internal SqlInsertColumnSchema(Column[] schema, SqlInsertTable table) : base(schema, table)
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
		public bool ContainsComponent(SqlInsertColumn column)
		{
			return base.ContainsComponent(column);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void CopyTo(ColumnComponent[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}
		public void CopyTo(SqlInsertColumn[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}
		protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
		{
			return new SqlInsertColumn(schema, table as SqlInsertTable, null);
		}
	}
}

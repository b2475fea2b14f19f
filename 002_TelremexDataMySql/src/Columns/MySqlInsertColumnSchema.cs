/*
 * Wraps the base ColumnSchema for a MySQL insert table, narrowing its column indexer, table
 * accessor, containment check and copy to MySqlInsertColumn and MySqlInsertTable types, and
 * overriding the factory that builds column components.
 */
using System;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.MySql.Columns;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Columns
{
	public class MySqlInsertColumnSchema : ColumnSchema
	{
		#region Properties

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public MySqlInsertColumn this[Column column]
		{
			// The as cast yields null when the base lookup gives null or a component that is not a
			// MySqlInsertColumn.
			get { return GetColumnComponent(column) as MySqlInsertColumn; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public MySqlInsertTable Table
		{
			// Likewise null when the owning table is not a MySqlInsertTable.
			get { return GetTable() as MySqlInsertTable; }
		}

		#endregion

		#region Constructors

		protected internal MySqlInsertColumnSchema(ColumnSchema columnSchema, MySqlInsertTable parent)
			: base(columnSchema, parent) { }

		protected internal MySqlInsertColumnSchema(Column[] columns, MySqlInsertTable parent)
			: base(columns, parent) { }

		#endregion

		#region Methods

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool ContainsComponent(MySqlInsertColumn column)
		{
			return base.ContainsComponent(column);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void CopyTo(MySqlInsertColumn[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}

		protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
		{
			ISqlContainer container = null;
			// The table passes through as, so a table of another type reaches the column as null;
			// the container argument is always null here.
			return new MySqlInsertColumn(schema, table as MySqlInsertTable, container);
		}

		#endregion
	}
}

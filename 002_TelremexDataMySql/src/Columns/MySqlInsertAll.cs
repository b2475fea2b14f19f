/*
 * Stands for all columns of a MySQL insert under the name "*". On construction, it refills its
 * container with every column in the table schema, and it registers no SQL of its own.
 */
using System.Collections.Generic;

using Telremex.Data.Common;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Columns
{
	public sealed class MySqlInsertAll : MySqlInsertColumn
	{
		private MySqlInsertColumnCollection columnCollections;
		
		protected MySqlInsertColumnCollection ColumnCollections
		{
			get
			{
				return columnCollections;
			}
		}

		internal MySqlInsertAll(MySqlInsertTable table, ISqlContainer container) : base(new Column(), table, container)
		{
			
			InitName();
			InitColumns();
		}
		
		protected override void SetSqlContainer(ISqlContainer container)
		{
			base.SetSqlContainer(container);
			
			// This is null when the container is not a MySqlInsertColumnCollection, and then
			// InitColumns does nothing.
			columnCollections = GetSqlContainer() as MySqlInsertColumnCollection;
		}
		
		protected override bool ComponentSqlBuilder()
		{
			// It always reports success without registering anything.
			return true;
		}
		
		private void InitName()
		{
			
			SetName("*");
		}
		
		private void InitColumns()
		{
			
			if(ColumnCollections != null)
			{
				// Clearing first keeps schema columns from being added a second time to a
				// collection that already holds entries.
				ColumnCollections.Clear();
				ColumnCollections.AddRange(Table.Columns.Schema);
			}
		}
	}
}

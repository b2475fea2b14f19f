/*
 * Represents a star select item named "*" that registers SelectAllSql and expands into column
 * entries in the owning select collection. With no table, it refills that collection from every
 * table's schema columns. With a table, it removes its own ColumnSchema entry and adds that
 * table's columns.
 */
using System.Collections.Generic;

namespace Telremex.Data.SqlClient
{
	public sealed class SqlSelectAll : SqlSelectColumn
	{
		private SqlSelectFromColumnCollection columns;

		//Properties
		protected SqlSelectFromColumnCollection ColumnCollections
		{
			get
			{
				return this.columns;
			}
		}

		//--------Constructors--------
		internal SqlSelectAll(SqlSelectTable table, ISqlContainer container)
			: base(Column.GetEmpty(), table, container)
		{
			UpdateAllColumns();
		}

		//--------Abstract Collection Methods-------
		protected override bool ComponentSqlBuilder()
		{
			bool isBuilded = false;

			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();

				if (container != null)
				{
					container.RegisterSql(this, SelectAllSql);
				}
				isBuilded = true;
				this.Changed = false;
			}
			else
			{
				isBuilded = true;
			}
			return isBuilded;
		}
		protected override void InitInstance()
		{
			base.InitInstance();
			// This is null when the container isn't a SqlSelectFromColumnCollection, and
			// UpdateAllColumns then does nothing.
			this.columns		 = this.GetSqlContainer() as SqlSelectFromColumnCollection;
			SetName("*");	
		}

		//--------Process Methods-------
		private void UpdateAllColumns()
		{
			if (ColumnCollections != null)
			{
				if (this.Table == null)
				{
					// The collection is cleared before it is refilled so no column appears twice.
					ColumnCollections.Clear();
					foreach (SqlSelectTable t in ColumnCollections.Tables)
					{
						ColumnCollections.AddRange(t.Columns.Schema);
					}
				}
				else
				{
					ColumnCollections.Remove(ColumnSchema);
					ColumnCollections.AddRange(Table.Columns.Schema);
				}
			}
		}
	}
}

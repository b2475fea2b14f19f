/*
 * Adds an ASC or DESC direction to a select column for ORDER BY. Changing SortOrder sets the
 * Changed flag. ComponentSqlBuilder rebuilds the column name and direction only while that flag is
 * set. It registers the text with the container when there is one, then clears the flag.
 */
using Telremex.Data.OleDb.Columns;
using Telremex.Data.OleDb.Tables;
namespace Telremex.Data.OleDb
{
	public sealed class OleDbOrderByColumn : OleDbSelectColumn
	{
		private SortOrder sortOrder;

		public SortOrder SortOrder
		{
			get
			{
				return sortOrder;
			}
			set
			{
				// Checking first means assigning the same order does not force a rebuild.
				if (sortOrder != value)
				{
					sortOrder = value;
					this.Changed = true;
				}
			}
		}

		protected internal OleDbOrderByColumn(Column column, OleDbSelectTable table, ISqlContainer container)
			: this(column, table, SortOrder.Ascending, container) { }

		protected internal OleDbOrderByColumn(Column column, OleDbSelectTable table, SortOrder sortOrder, ISqlContainer container)
			: base(column, table, container)
		{
			SortOrder = sortOrder;
		}

		protected override bool ComponentSqlBuilder()
		{
			bool retValue = false;
			if (this.Changed)
			{
				ISqlContainer container = GetSqlContainer();
				// Clearing first keeps the fragment to just the name and direction.
				sqlBuilder.Clear();
				sqlBuilder.Add(ColumnName);
				sqlBuilder.Add(GetSortOrder());
				if (container != null)
				{
					container.RegisterSql(this, sqlBuilder.ToString());
				}
				retValue = true;
				this.Changed = false;
			}
			else
			{
				// An unchanged column still reports success and keeps the SQL built earlier.
				retValue = true;
			}
			return retValue;
		}

		private string GetSortOrder()
		{
			// Any value other than Ascending becomes DESC.
			if (sortOrder == SortOrder.Ascending)
			{
				return "ASC";
			}
			else
			{
				return "DESC";
			}
		}
	}
}

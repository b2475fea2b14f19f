/*
 * Builds the "*" column of a select query. On creation it fills the shared select column
 * collection with the schema columns of its own table or, when it has no table, of every table
 * that collection lists. InitInstance takes that collection from the SQL container, and
 * ComponentSqlBuilder registers the column text with the container once per change.
 */
using Telremex.Data.Common;
using Telremex.Reflection;
using Telremex.Runtime.CompilerServices;
namespace Telremex.Data.OleDb
{
	public sealed class OleDbSelectAll : OleDbSelectColumn
	{
		private OleDbSelectFromColumnCollection columnCollection;
		private OleDbSelectFromColumnCollection ColumnCollection
		{
			get
			{
				return this.columnCollection;
			}
		}
		internal OleDbSelectAll(OleDbSelectTable table, ISqlContainer container) : base(Column.GetAllColumn(), table, container)
		{
			this.FillColumns();
		}
		protected override bool ComponentSqlBuilder()
		{
			bool result = false;
			if (this.Changed)
			{
				ISqlContainer sqlContainer = base.GetSqlContainer();
				if (sqlContainer != null)
				{
					sqlContainer.RegisterSql(this, this.ColumnSql);
				}
				result = true;
				this.Changed = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		protected override void InitInstance()
		{
			base.InitInstance();
			// This stays null when the container is of another type, and then FillColumns adds
			// nothing.
			this.columnCollection = (base.GetSqlContainer() as OleDbSelectFromColumnCollection);
			this.SetName("*");
		}
		private void FillColumns()
		{
			if (this.ColumnCollection != null)
			{
				if (this.Table == null)
				{
					// With no table, the collection is rebuilt from scratch, so earlier entries
					// are not added twice.
					this.ColumnCollection.Clear();
					foreach (OleDbSelectTable current in this.ColumnCollection.Tables)
					{
						this.ColumnCollection.AddRange(current.Columns.Schema);
					}
				}
				else
				{
					this.ColumnCollection.Remove(this.ColumnSchema);
					this.ColumnCollection.AddRange(this.Table.Columns.Schema);
				}
			}
		}
	}
}

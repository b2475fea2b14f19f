/*
 * Stands for every column of an update table and is named "*". On creation it replaces the
 * contents of the update column collection, taken from the container in InitInstance, with the
 * table's schema columns. It registers no SQL of its own.
 */
namespace Telremex.Data.OleDb
{
	public sealed class OleDbUpdateAll : OleDbUpdateColumn
	{
		private OleDbUpdateColumnCollection columnCollection;
		private OleDbUpdateColumnCollection ColumnCollection
		{
			get
			{
				return this.columnCollection;
			}
		}
		internal OleDbUpdateAll(OleDbUpdateTable table, ISqlContainer container) : base(Column.GetAllColumn(), table, container)
		{
			this.FillColumns();
		}
		protected override bool ComponentSqlBuilder()
		{
			return true;
		}
		protected override void InitInstance()
		{
			base.InitInstance();
			this.columnCollection = (base.GetSqlContainer() as OleDbUpdateColumnCollection);
			this.SetName("*");
		}
		private void FillColumns()
		{
			if (this.ColumnCollection != null)
			{
				this.ColumnCollection.Clear();
				this.ColumnCollection.AddRange(this.Table.Columns.Schema);
			}
		}
	}
}

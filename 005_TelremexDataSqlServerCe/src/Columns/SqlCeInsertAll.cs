/*
 * Models an insert of every column: a column named "*" that, when constructed, replaces its
 * container's column list with the insert table's schema columns. It registers no SQL text of its
 * own.
 */
using System.Collections.Generic;
using System.Data.Common;
using Telremex.Data.Common;

namespace Telremex.Data.SqlServerCe.Columns
{
	/// <summary>
	/// This class defines insert columns of SQL COMPACT MODE.
	/// </summary>
	public sealed class SqlCeInsertAll : SqlCeInsertColumn
	{
		private SqlCeInsertColumnCollection m_ColumnCollections;

		protected SqlCeInsertColumnCollection ColumnCollections
		{
			get
			{
				return m_ColumnCollections;
			}
		}

		internal SqlCeInsertAll(SqlCeInsertTable table, ISqlContainer container) : base(new Column("*", System.Data.DbType.Object), table, container)
		{
			SetName();
			SelectAllColumns();
		}

		protected override void SetSqlContainer(ISqlContainer container)
		{
			base.SetSqlContainer(container);
			// The as-cast leaves the field null when the container is not a
			// SqlCeInsertColumnCollection, and then SelectAllColumns does nothing.
			m_ColumnCollections = GetSqlContainer() as SqlCeInsertColumnCollection;
		}

		protected override bool ComponentSqlBuilder()
		{
			// Reports success without registering anything, so no text is added for "*".
			return true;
		}

		private void SetName()
		{
			SetName("*");
		}

		private void SelectAllColumns()
		{
			if(m_ColumnCollections != null)
			{
				m_ColumnCollections.Clear();
				m_ColumnCollections.AddRange(Table.Columns.Schema);
			}
		}
	}
}

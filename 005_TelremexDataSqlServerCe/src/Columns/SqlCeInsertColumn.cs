/*
 * Models one column of an SQL Server Compact insert. It exposes the column's bracketed name and
 * ties the column to its insert table. When the column is rebuilt after a change, it registers
 * that bracketed name with its SQL container. Each instance takes a unique parameter name when it
 * is constructed.
 */
using System.ComponentModel;
using Telremex.Data.Common;

namespace Telremex.Data.SqlServerCe.Columns
{
	/// <summary>
	/// This class defines a insert columns of SQL COMPACT MODE.
	/// </summary>
	public class SqlCeInsertColumn : ColumnComponent
	{
		private string m_ConstantString = string.Empty;

		internal string ConstantString
		{
			get
			{
				return m_ConstantString;
			}
		}

		/// <summary>
		/// The column name enclosed in brackets.
		/// Format: [Column]
		/// </summary>
		internal string FormattedName
		{
			get
			{
				// For example, a column named Price yields [Price].
				return string.Format("[{0}]", base.Name);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlCeInsertTable Table
		{
			get
			{
				return base.GetTable() as SqlCeInsertTable;
			}

                        internal set
                        {
                                base.SetTable(value);
                        }
                }

                protected internal SqlCeInsertColumn(Column column, SqlCeInsertTable table, ISqlContainer container) : base(column, table, container)
                {
                        InitInstance();
                }

                protected internal SqlCeInsertColumn(Column column, SqlCeInsertTable table, ISqlContainer container, bool userValid) : base(column, table, container, userValid)
                {
                        InitInstance();
                }

                protected internal SqlCeInsertColumn(SqlCeInsertColumn column, ISqlContainer container) : base(column, container)
                {
                        InitInstance();
                }

                protected internal SqlCeInsertColumn(SqlCeInsertColumn column, ISqlContainer container, bool userValid) : base(column, container, userValid)
                {
                        InitInstance();
                }

                protected override bool ComponentSqlBuilder()
		{
			bool builded = false;

			// Only a changed column registers its text. Clearing Changed afterwards stops it from
			// registering again on the next build unless it changes again. Both branches report
			// success, even when there is no container.
			if(base.Changed)
			{
                                ISqlContainer container = GetSqlContainer();

                                if (container != null)
                                {
                                        container.RegisterSql(this, FormattedName);
                                }

				builded = true;
				base.Changed = false;
			}
			else
			{
				builded = true;
			}

			return builded;
		}

                protected virtual void InitInstance()
                {
                        // Every constructor calls this, so each instance stores the next name from
                        // UniqueNames.Parameter as ConstantString.
                        m_ConstantString = UniqueNames.Parameter.Next();
                }
        }
}

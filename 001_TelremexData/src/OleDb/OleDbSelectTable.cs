/*
 * Represents a table in a select query and renders its SQL as its name followed by its alias.
 * ComponentSqlBuilder rebuilds that text only while Changed is set and hands it to the container.
 * InitInstance sets up both the text builder and the default alias, so it must run before any
 * build. CreateColumnSchema wraps the columns in an OleDbSelectColumnSchema, which is what Columns
 * casts to.
 */
using Telremex.Data.Common;
using Telremex.Reflection;
using Telremex.Runtime.CompilerServices;
namespace Telremex.Data.OleDb
{
	public class OleDbSelectTable : TableComponent
	{
		internal SqlTextBuilder sqlBuilder;
		public OleDbSelectColumnSchema Columns
		{
			get
			{
				return this.GetColumnSchema() as OleDbSelectColumnSchema;
			}
		}
		internal string Alias
		{
			get
			{
				return this.alias;
			}
			set
			{
				this.alias = value;
			}
		}
		internal string NameSql
		{
			get
			{
				return this.GetNameSql();
			}
		}
		internal string AliasSql
		{
			get
			{
				return this.GetAliasSql();
			}
		}
		private string alias = string.Empty;
		protected internal OleDbSelectTable(object table, ISqlContainer container) : base(table, container)
		{
		}
		protected override bool ComponentSqlBuilder()
		{
			bool result = false;
			if (this.Changed)
			{
				ISqlContainer sqlContainer = base.GetSqlContainer();
				// The builder is reused across rebuilds, so it is cleared first to drop the
				// previous name and alias.
				this.sqlBuilder.Clear();
				this.sqlBuilder.Add(this.NameSql);
				this.sqlBuilder.Add(this.AliasSql);
				if (sqlContainer != null)
				{
					sqlContainer.RegisterSql(this, this.sqlBuilder.ToString());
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
		protected OleDbDataFactory GetDataFactory()
		{
			return OleDbDataFactory.Instance;
		}
		protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
		{
			return new OleDbSelectColumnSchema(schema, table as OleDbSelectTable);
		}
		protected override void InitInstance()
		{
			base.InitInstance();
			this.alias = SqlSyntax.Default.GetDefaultAlias();
			this.sqlBuilder = new SqlTextBuilder();
		}
		/// <summary>
		/// These are virtual so a derived table can change how its name and alias are written.
		/// </summary>
		internal virtual string GetNameSql()
		{
			return this.Name;
		}
		internal virtual string GetAliasSql()
		{
			return this.Alias;
		}
	}
}

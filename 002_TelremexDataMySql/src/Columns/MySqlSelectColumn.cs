/*
 * Builds the select-list fragment for one column of a MySQL SELECT: the backtick-quoted host name,
 * then AS, then a quoted alias. The Table, HostName, CommandText and AliasName properties feed
 * ComponentSqlBuilder. That method rebuilds the text only while Changed is set, then hands it to
 * the owning ISqlContainer through RegisterSql. A change to the schema's AliasName property sets
 * Changed, so the next build picks up the new alias.
 */
#region Using directives

using System;
using System.ComponentModel;

using Telremex;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Relations;
using Telremex.Data.MySql.Tables;

#endregion

namespace Telremex.Data.MySql.Columns
{
	public class MySqlSelectColumn : ColumnComponent
	{
		/// <summary>
		/// Hides the base Table and returns the table cast with as, so a base table that is not a
		/// MySqlSelectTable reads as null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new MySqlSelectTable Table
		{
			get
			{
				return this.GetTable() as MySqlSelectTable;
			}
			internal set
			{
				this.SetTable(value);
			}
		}

		internal string HostName
		{
			get
			{
				return this.GetHostName();
			}
		}

		internal string CommandText
		{
			get
			{
				return this.GetCommandText();
			}
		}

		internal string AliasName
		{
			get
			{
				return this.GetAliasName();
			}
		}

		#region Constructors

		protected internal MySqlSelectColumn(MySqlSelectColumn column, ISqlContainer container)
			: base(column, container)
		{
			this.InitInstance();
		}

		protected internal MySqlSelectColumn(MySqlSelectColumn column, ISqlContainer container, bool keepContainer)
			: base(column, container, keepContainer)
		{
			this.InitInstance();
		}

		protected internal MySqlSelectColumn(Column column, MySqlSelectTable table, ISqlContainer container)
			: base(column, table, container)
		{
			this.InitInstance();
		}

		protected internal MySqlSelectColumn(Column column, MySqlSelectTable table, ISqlContainer container, bool keepContainer)
			: base(column, table, container, keepContainer)
		{
			this.InitInstance();
		}

		#endregion

		#region Override methods

		/// <summary>
		/// An alias change only marks the column for rebuilding; every other property change is
		/// handled by the base class.
		/// </summary>
		protected override void ColumnSchemaPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "AliasName")
			{
				this.Changed = true;
			}
			else
			{
				base.ColumnSchemaPropertyChanged(sender, e);
			}
		}

		/// <summary>
		/// With table alias t, column id and no schema, the pieces added in order are `t`.`id`, AS
		/// and `t.id`. The result is true whether or not a rebuild happened.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			Boolean builderResult = false;
			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				// Cleared first so a repeated rebuild does not add its tokens after the previous
				// ones.
				this.selectStatement.Clear();
				this.selectStatement.Add(this.HostName);
				this.selectStatement.Add("AS");
				this.selectStatement.Add(this.CommandText);
				// Without a container the text is still built and Changed still cleared, so it is
				// not rebuilt later when a container appears.
				if (container != null)
				{
					container.RegisterSql(this, this.selectStatement.ToString());
				}
				builderResult = true;
				this.Changed = false;
			}
			else
			{
				builderResult = true;
			}
			return builderResult;
		}

		#endregion

		#region Protect methods

		/// <summary>
		/// Every constructor calls this, and selectStatement must exist before ComponentSqlBuilder
		/// runs.
		/// </summary>
		protected virtual void InitInstance()
		{
			this.selectStatement = new SqlTextBuilder();
		}

		#endregion

		#region Virtual methods

		internal virtual String GetHostName()
		{
			if (this.Table != null)
			{
				return String.Format("`{0}`.`{1}`",
					this.Table.Alias,
					base.Name);
			}
			else
			{
				return String.Format("`{0}`",
					base.Name);
			}
		}

		/// <summary>
		/// An explicit schema alias wins. Otherwise the alias is host.name.UniqueID, or
		/// name.UniqueID without a table, so two selections of one column get distinct aliases.
		/// Without a schema the UniqueID part is left out.
		/// </summary>
		internal virtual String GetAliasName()
		{
			if (base.ColumnSchema != null &&
				!String.IsNullOrEmpty(base.ColumnSchema.AliasName))
			{
				return base.ColumnSchema.AliasName;
			}
			else
			{
				if (base.ColumnSchema == null)
				{
					if (this.Table != null)
					{
						return String.Format("{0}.{1}",
							this.Table.Alias,
							base.Name);
					}
					return String.Format("{0}",
						base.Name);
				}
				if (this.Table != null)
				{
					return String.Format("{0}.{1}.{2}",
						this.Table.Alias,
						base.Name,
						base.ColumnSchema.UniqueID);
				}
				else
				{
					return String.Format("{0}.{1}",
						base.Name,
						base.ColumnSchema.UniqueID);
				}
			}
		}
		/// <summary>
		/// Backticks around the whole alias keep a dotted alias such as t.id.3 a single identifier.
		/// </summary>
		internal virtual String GetCommandText()
		{
			return String.Format("`{0}`",
				this.AliasName);
		}

		#endregion

		#region Field members

		/// <summary>
		/// Reused buffer for this column's fragment, filled by ComponentSqlBuilder.
		/// </summary>
		internal SqlTextBuilder selectStatement;

		#endregion
	}
}

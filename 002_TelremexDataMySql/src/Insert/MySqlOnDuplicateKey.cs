/*
 * Builds the MySQL "ON DUPLICATE KEY UPDATE" clause of an insert from a list of column
 * assignments. Each Update call creates a nested assignment that pairs an insert column with
 * either a parameter value or a reference to another inserted column. The outer class keeps one
 * CommandData slot per assignment. During building, each assignment renders "column=value" and
 * registers that text and its parameters into its slot. The outer class then joins the slots with
 * commas, puts the keyword in front, and registers the result with its own container. Work is
 * redone only while Changed is set, and a failed build leaves it set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.MySql;
using Telremex.Data.MySql.Columns;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Tables;
using MySql.Data.MySqlClient;

namespace Telremex.Data.MySql.Insert
{
	#region "MySqlOnDuplicateKey - 主实现类"

	public sealed class MySqlOnDuplicateKey : SqlComponentContainerBase
	{
		#region "Constructors"

		public MySqlOnDuplicateKey(MySqlInsertTable table, ISqlContainer container)
		{
			this.table = table;

			this.SetSqlContainer(container);
		}

		#endregion

		#region "Variants"

		/// <summary>
		/// Keys are the assignment containers and values hold what each one registers back while
		/// building; the clause lists assignments in this dictionary's enumeration order.
		/// </summary>
		private Dictionary<ISqlComponent, CommandData> commands = new Dictionary<ISqlComponent, CommandData>();
		private SqlTextBuilder sqlStrings = new SqlTextBuilder();
		private ParameterCollection parameters = new ParameterCollection();
		private MySqlInsertTable table;

		#endregion

		#region "Methods"

		/// <summary>
		/// Returns this so calls chain, e.g. Update(a, 1).Update(b, b). The new assignment is not
		/// stored here; it reaches commands only through AddComponent.
		/// </summary>
		public MySqlOnDuplicateKey Update(Column column, object value)
		{
			new MySqlOnDuplicateKeyContainer(this.table, column, value, this);

			return this;
		}

		#endregion

		protected override DataFactory GetDataFactory()
		{
			return MySqlDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			ISqlComponent[] components = new ISqlComponent[this.commands.Count];

			this.commands.Keys.CopyTo(components, 0);

			return new SqlComponentCollection(components);
		}

		/// <summary>
		/// Only nested assignments are accepted and anything else throws; adding the same one twice
		/// makes Dictionary.Add throw. Setting Changed forces the next build to regenerate the
		/// clause.
		/// </summary>
		protected override void AddComponent(ISqlComponent component)
		{
			if (component is MySqlOnDuplicateKeyContainer)
			{
				component.Site = null;
				this.commands.Add(component, new CommandData());
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;
			}
			else
			{
				throw new ArgumentException(MySqlMessages.ArgumentIncorrect, "component");
			}
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return this.commands.ContainsKey(component);
		}

		/// <summary>
		/// Detaches the removed assignment from this site and marks the clause dirty; an unknown
		/// component returns false and changes nothing.
		/// </summary>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			if (this.commands.Remove(component))
			{
				component.Site = null;
				this.Changed = true;

				return true;
			}

			return false;
		}

		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			if (this.commands.ContainsKey(component))
			{
				this.commands[component].SqlText = sql;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Clearing before AddRange makes a rebuilt assignment replace its earlier parameters
		/// instead of adding to them.
		/// </summary>
		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			if (this.commands.ContainsKey(component))
			{
				this.commands[component].Parameters.Clear();
				this.commands[component].Parameters.AddRange(parameters);

				return true;
			}

			return false;
		}

		/// <summary>
		/// With no assignments the first loop never runs, so result stays false. Nothing is
		/// registered, false is returned, and a bare keyword is never emitted.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool result = false;

			if (this.Changed)
			{
				// 重设默认语句

				this.sqlStrings.Clear();
				this.parameters.Clear();

				foreach (KeyValuePair<ISqlComponent, CommandData> command in this.commands)
				{
					// Every assignment builds, and so refreshes its slot, before any text is
					// joined; the first failure stops the loop and skips registration.
					result = command.Key.SqlBuilder();
					if (!result)
					{
						break;
					}
				}

				if (result)
				{
					foreach (KeyValuePair<ISqlComponent, CommandData> command in this.commands)
					{
						// The first slot is added as is and later ones get a leading comma, e.g.
						// "`a`=x" then ",`b`=VALUES(`b`)".
						if (this.sqlStrings.Count > 0)
						{
							this.sqlStrings.Add("," + command.Value.SqlText);
						}
						else
						{
							this.sqlStrings.Add(command.Value.SqlText);
						}
						this.parameters.AddRange(command.Value.Parameters);
					}

					// The keyword goes in front only after joining, so the comma test above sees
					// assignments alone.
					this.sqlStrings.Insert(0, "ON DUPLICATE KEY UPDATE");

					ISqlContainer container = this.GetSqlContainer();
					if (container != null)
					{
						container.RegisterSql(this, this.sqlStrings.ToString());
						container.RegisterParameter(this, this.parameters.ToArray());
					}
				}

				// Stays dirty on failure so the next call retries the whole clause.
				this.Changed = !result;
			}
			else
			{
				result = true;
			}

			return result;
		}

		#region "嵌套类 - MySqlOnDuplicateKeyContainer"

		/// <summary>
		/// One "column=value" assignment: an insert column on the left and, on the right, either a
		/// parameter value or a VALUES() column reference.
		/// </summary>
		internal sealed class MySqlOnDuplicateKeyContainer : SqlComponentContainerBase
		{
			#region "Methods"

			internal MySqlOnDuplicateKeyContainer(MySqlInsertTable table, Column column, object value, ISqlContainer container)
			{
				this.sqlStrings = new SqlTextBuilder();
				this.parameters = new ParameterCollection();
				this.columnCommand = new CommandData();
				this.valueCommand = new CommandData();

				this.table = table;
				this.SetColumn(column);
				this.SetValue(value);

				this.SetSqlContainer(container);
			}

			#endregion

			#region "Variants"

			private SqlTextBuilder sqlStrings;
			private ParameterCollection parameters;
			private MySqlInsertTable table;
			private Column column;
			private object value;
			private MySqlInsertColumn insertColumn;
			private ISqlComponent valueComponent;
			private CommandData columnCommand;
			private CommandData valueCommand;

			#endregion

			protected override DataFactory GetDataFactory()
			{
				return MySqlDataFactory.Instance;
			}

			protected override SqlComponentCollection GetSqlComponentCollection()
			{
				ISqlComponent[] components = new ISqlComponent[2];

				components[0] = this.insertColumn;
				components[1] = this.valueComponent;

				return new SqlComponentCollection(components);
			}

			/// <summary>
			/// Null or read-only columns throw, and any exception from the table's column lookup
			/// becomes ColumnNotFound. The wrapper built below is not kept here; it reaches
			/// insertColumn only through AddComponent.
			/// </summary>
			private void SetColumn(Column value)
			{
				if (this.column != value)
				{
					if (value == null)
					{
						throw new ArgumentNullException("column");
					}

					if (value.ReadOnly)
					{
						throw new InvalidOperationException(string.Format(MySqlMessages.ColumnReadOnly, value.Name));
					}

					MySqlInsertColumn column;

					try
					{
						column = this.table.Columns[value];
					}
					catch
					{
						throw new InvalidOperationException(string.Format(MySqlMessages.ColumnNotFound, value.Name));
					}

					new MySqlInsertColumn(column, this, true);
				}
			}

			private void SetValue(object value)
			{
				if (this.value != value)
				{
					this.value = value;

					this.CreateSqlComponent(value);
				}
			}

			/// <summary>
			/// Holds at most one column and one value: a newer component replaces the older one and
			/// detaches it. Components of other types are ignored without an error.
			/// </summary>
			protected override void AddComponent(ISqlComponent component)
			{
				if (component is MySqlInsertColumn)
				{
					if (this.insertColumn != component)
					{
						if (this.insertColumn != null)
						{
							((ISqlComponent)this.insertColumn).Site = null;
						}

						this.insertColumn = component as MySqlInsertColumn;
						component.Site = this.CreateSqlSite(component);
					}
				}
				else
				{
					if (component is MySqlValueComponent || component is MySqlOnDuplicateKeyColumn)
					{
						if (this.valueComponent != component)
						{
							if (this.valueComponent != null)
							{
								this.valueComponent.Site = null;
							}

							this.valueComponent = component;
							component.Site = this.CreateSqlSite(component);
						}
					}
				}
			}

			protected override bool ContainsComponent(ISqlComponent component)
			{
				// A null argument is never contained, even while either slot is still empty.
				return component != null && (component == this.insertColumn || component == this.valueComponent);
			}

			protected override bool RemoveComponent(ISqlComponent component)
			{
				if (component == this.insertColumn)
				{
					this.insertColumn = null;
					component.Site = null;

					return true;
				}
				else
				{
					if (component == this.valueComponent)
					{
						this.valueComponent = null;
						component.Site = null;

						return true;
					}
				}

				return false;
			}

			protected override bool RegisterSql(ISqlComponent component, string sql)
			{
				if (component == this.insertColumn)
				{
					this.columnCommand.SqlText = sql;

					return true;
				}
				else
				{
					if (component == this.valueComponent)
					{
						this.valueCommand.SqlText = sql;

						return true;
					}
				}

				return false;
			}

			protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
			{
				if (component == this.insertColumn)
				{
					this.columnCommand.Parameters.Clear();
					this.columnCommand.Parameters.AddRange(parameters);

					return true;
				}
				else
				{
					if (component == this.valueComponent)
					{
						this.valueCommand.Parameters.Clear();
						this.valueCommand.Parameters.AddRange(parameters);

						return true;
					}
				}

				return false;
			}

			protected override bool ComponentSqlBuilder()
			{
				bool result = false;

				if (this.Changed)
				{
					// 重设默认语句

					this.sqlStrings.Clear();
					this.parameters.Clear();

					// The column is built first and the value only if that succeeded, so both
					// slots are fresh before they are joined.
					result = ((ISqlComponent)this.insertColumn).SqlBuilder();
					if (result)
					{
						result = this.valueComponent.SqlBuilder();
					}
					if (result)
					{
						// For example, the pieces "`price`", "=" and "VALUES(`price`)", with
						// column parameters placed before value parameters.
						this.sqlStrings.Add(this.columnCommand.SqlText);
						this.sqlStrings.Add("=");
						this.sqlStrings.Add(this.valueCommand.SqlText);
						this.parameters.AddRange(this.columnCommand.Parameters);
						this.parameters.AddRange(this.valueCommand.Parameters);

						ISqlContainer container = this.GetSqlContainer();
						if (container != null)
						{
							container.RegisterSql(this, this.sqlStrings.ToString());
							container.RegisterParameter(this, this.parameters.ToArray());
						}
					}

					this.Changed = !result;
				}
				else
				{
					result = true;
				}

				return result;
			}

			/// <summary>
			/// A Column value must be in the insert table's schema, or this throws
			/// ColumnValueIncorrect. For a Column the component registers itself through its
			/// constructor and null is returned. SetValue ignores the return value either way.
			/// </summary>
			private ISqlComponent CreateSqlComponent(object value)
			{
				if (value is Column)
				{
					Column column = value as Column;

					if (this.table.Columns.ContainsSchema(column))
					{
						new MySqlOnDuplicateKeyColumn(column, this);
					}
					else
					{
						throw new InvalidOperationException(string.Format(MySqlMessages.ColumnValueIncorrect, column.Name));
					}
				}
				else
				{
					// A null value has no runtime type to map, so it gets Blob; any other value
					// takes the mapper's default MySqlDbType for its runtime type.
					MySqlDbType type = value == null ? MySqlDbType.Blob : MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());

					return new MySqlValueComponent(type, value, this);
				}

				return null;
			}
		}

		#endregion

		#region "嵌套类 - MySqlOnDuplicateKeyColumn"

		/// <summary>
		/// Renders MySQL's VALUES(`name`), which stands for the value that the insert row itself
		/// supplied for that column.
		/// </summary>
		internal sealed class MySqlOnDuplicateKeyColumn : SqlComponentBase
		{
			private Column reference;

			internal string ReferenceText
			{
				get
				{
					// Backticks quote the column name as a MySQL identifier; the name itself is
					// not escaped.
					return string.Format("`{0}`", this.reference.Name);
				}
			}

			#region "Constructors"

			internal MySqlOnDuplicateKeyColumn(Column reference, ISqlContainer container)
			{
				this.SetReference(reference);
				this.SetSqlContainer(container);
			}

			#endregion

			#region "Methods"

			private void SetReference(Column value)
			{
				if (this.reference != value)
				{
					this.reference = value;
					this.Changed = true;
				}
			}

			#endregion

			/// <summary>
			/// Registers only SQL and no parameters, since a column reference has none. It returns
			/// true even with no container and then clears Changed, so later builds reuse the
			/// earlier registration.
			/// </summary>
			protected override bool ComponentSqlBuilder()
			{
				bool result = false;

				if (this.Changed)
				{
					ISqlContainer container = this.GetSqlContainer();
					if (container != null)
					{
						container.RegisterSql(this, string.Format("{0}({1})", "VALUES", this.ReferenceText));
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
		}

		#endregion
	}

	#endregion
}

/*
 * Builds one aggregate call of a SQL Server Compact select list from two child parts: an argument
 * component and a result-column component. Each child is created with this function as its
 * container and is kept only through AddComponent. The children report their SQL text and
 * parameters back through RegisterSql and RegisterParameter, which store them in parameterCommand
 * and resultCommand. ComponentSqlBuilder then joins them as NAME(argument) AS result and hands the
 * whole to the enclosing container. The Changed flag decides whether that work is redone, and a
 * column argument gets its component only once the SELECT's tables are set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Columns;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Data.SqlServerCe.Expressions;
using Telremex.Data.SqlServerCe.Tables;

namespace Telremex.Data.SqlServerCe.Functions.Aggregate
{
	/// <summary>
	/// The base of the SQL Server Compact aggregates (AVG, COUNT, MAX, MIN, SUM): "NAME(argument) AS
	/// [result]", where the argument is a column of the SELECT's tables or a value passed as a
	/// parameter. SQL Server Compact has no OVER clause, so none is built.
	/// </summary>
	public abstract class SqlCeAggregateFunction : AggregateFunction
	{
		/// <summary>
		/// The argument is either a Column read from the tables or any other value sent as a
		/// parameter; HasAggregateColumn, the argument component and the result column all depend
		/// on which.
		/// </summary>
		private object param;
		/// <summary>
		/// Holds the text and parameters reported by the argument component; RegisterSql and
		/// RegisterParameter from that component overwrite it.
		/// </summary>
		private CommandData parameterCommand;
		private ISqlComponent parameterComponent;
		/// <summary>
		/// The result Column built by InitReturn; CreateReturnComponent makes the result component
		/// from it.
		/// </summary>
		private object returnOutput;
		private ColumnComponent returnComponent;
		/// <summary>
		/// Holds the text and parameters reported by the result component.
		/// </summary>
		private CommandData resultCommand;
		private SqlCeSelectTableCollection tables;
		/// <summary>
		/// Scratch buffers for one build, cleared at the start of each rebuild.
		/// </summary>
		private SqlTextBuilder sqlText;
		private ParameterCollection parameters;
		private string name = string.Empty;

		/// <summary>
		/// The order matters: the command holders must exist before any child reports to them, and
		/// the argument must be stored before its component and result column are derived from it.
		/// InitReturn must also run before CreateReturnComponent reads returnOutput.
		/// </summary>
		protected SqlCeAggregateFunction(string name, object param, ISqlContainer container)
		{
			InitInstance();
			SetName(name);
			SetParameters(param);
			CreateParameterComponents();
			InitReturn();
			CreateReturnComponent();
			SetSqlContainer(container);
		}

		/// <summary>
		/// Same steps for a column argument; with null tables no argument component is made until
		/// the Tables setter supplies them.
		/// </summary>
		protected SqlCeAggregateFunction(string name, Column param, SqlCeSelectTableCollection tables, ISqlContainer container)
		{
			InitInstance();
			SetName(name);
			SetParameters(param, tables);
			CreateParameterComponents();
			InitReturn();
			CreateReturnComponent();
			SetSqlContainer(container);
		}

		internal object Parameter
		{
			get { return param; }
		}

		/// <summary>
		/// True when the argument is a column, so the other columns of the SELECT must be grouped.
		/// </summary>
		internal bool HasAggregateColumn
		{
			get { return param is Column; }
		}

		internal SqlCeSelectTableCollection Tables
		{
			get { return tables; }
			// Setting a different collection rebuilds a column argument's component against it,
			// and AddComponent then drops the old one. Setting the same instance again does
			// nothing.
			set
			{
				if (tables != value)
				{
					tables = value;
					if (param is Column)
					{
						CreateParameterComponents();
					}
				}
			}
		}

		protected override DataFactory GetDataFactory()
		{
			return SqlCeDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			List<ISqlComponent> list = new List<ISqlComponent>();
			// Either child may be missing here, such as the argument of a column aggregate before
			// tables are known.
			if (parameterComponent != null)
			{
				list.Add(parameterComponent);
			}
			if (returnComponent != null)
			{
				list.Add(returnComponent);
			}
			return new SqlComponentCollection(list.ToArray());
		}

		protected override string GetName()
		{
			return name;
		}

		protected override object[] GetParameters()
		{
			return new object[] { param };
		}

		protected override ISqlComponent[] GetParameterComponents()
		{
			return new ISqlComponent[] { parameterComponent };
		}

		protected override object GetReturn()
		{
			return returnOutput;
		}

		protected override ColumnComponent GetReturnComponent()
		{
			return returnComponent;
		}

		protected virtual void SetName(string name)
		{
			if (this.name != name)
			{
				this.name = name;
				Changed = true;
			}
		}

		protected virtual void SetParameters(object param)
		{
			if (this.param != param)
			{
				this.param = param;
				Changed = true;
			}
		}

		protected virtual void SetParameters(Column param, SqlCeSelectTableCollection tables)
		{
			// Tables are stored only together with a new argument; passing the same Column again
			// keeps the tables already held.
			if (this.param != (object)param)
			{
				this.param = param;
				this.tables = tables;
				Changed = true;
			}
		}

		protected override void AddComponent(ISqlComponent component)
		{
			if (component is SqlCeColumnExpressionComponent || component is SqlCeValueComponent)
			{
				if (component != parameterComponent)
				{
					// A new argument replaces the old one.
					if (parameterComponent != null)
					{
						// The old argument's site is cleared so it no longer reports to this
						// function.
						parameterComponent.Site = null;
					}
					parameterComponent = component;
					component.Site = CreateSqlSite(component);
					Changed = true;
				}
			}
			else if (component is ReturnColumnComponent)
			{
				// Re-adding the same result component is ignored, while a second, different one
				// throws.
				if (component != returnComponent)
				{
					if (returnComponent != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					returnComponent = component as ReturnColumnComponent;
					component.Site = CreateSqlSite(component);
					Changed = true;
				}
			}
			else
			{
				ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(SqlCeColumnExpressionComponent), typeof(SqlCeValueComponent), typeof(ReturnColumnComponent));
			}
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return component != null && (component == parameterComponent || component == returnComponent);
		}

		/// <summary>
		/// The argument and the result are required parts and cannot be removed.
		/// </summary>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			if (ContainsComponent(component))
			{
				ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
			}
			// Components that are not this function's own parts are simply not found.
			return false;
		}

		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool result = false;
			if (component != null)
			{
				// Each child's text lands in its own holder; text from any other component is
				// refused with false.
				if (component == parameterComponent)
				{
					parameterCommand.SqlText = sql;
					result = true;
				}
				else if (component == returnComponent)
				{
					resultCommand.SqlText = sql;
					result = true;
				}
			}
			return result;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool result = false;
			if (component != null)
			{
				if (component == parameterComponent)
				{
					// Parameters are replaced, not appended, so a rebuilt child leaves none of its
					// earlier values behind.
					parameterCommand.Parameters.Clear();
					parameterCommand.Parameters.AddRange(parameters);
					result = true;
				}
				else if (component == returnComponent)
				{
					resultCommand.Parameters.Clear();
					resultCommand.Parameters.AddRange(parameters);
					result = true;
				}
			}
			return result;
		}

		protected override bool ComponentSqlBuilder()
		{
			bool result = false;
			// Without a change the text registered last time stands and the build counts as
			// successful.
			if (Changed)
			{
				ISqlContainer container = GetSqlContainer();
				sqlText.Clear();
				parameters.Clear();
				// A missing argument component fails the build without building the result.
				result = parameterComponent != null && parameterComponent.SqlBuilder();
				if (result)
				{
					result = ((ISqlComponent)returnComponent).SqlBuilder();
				}
				if (result)
				{
					// With name SUM the pieces are SUM(<argument text>), AS and the result text,
					// with argument parameters placed before result parameters.
					sqlText.Add(name + "(" + parameterCommand.SqlText + ")");
					sqlText.Add("AS");
					sqlText.Add(resultCommand.SqlText);
					parameters.AddRange(parameterCommand.Parameters);
					parameters.AddRange(resultCommand.Parameters);
					if (container != null)
					{
						container.RegisterSql(this, sqlText.ToString());
						container.RegisterParameter(this, parameters.ToArray());
					}
				}
				// A failed build leaves Changed set, so the next call tries again.
				Changed = !result;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// A column argument is read from its table in the SELECT's tables (created once the tables
		/// are known); any other argument is passed as a parameter.
		/// </summary>
		protected virtual void CreateParameterComponents()
		{
			if (param is Column)
			{
				Column column = param as Column;
				if (tables == null)
				{
					return;
				}
				// The table is looked up by the column's DataSchema; if none matches, this throws.
				TableComponent table = tables[column.DataSchema];
				if (table == null)
				{
					ExceptionHelper.ThrowColumnNotFound(column.Name);
				}
				// The new component is not kept here: parameterComponent is set only in
				// AddComponent, reached through the container passed to it.
				new SqlCeColumnExpressionComponent(table, column, this);
			}
			else
			{
				// The SQL type comes from the value's .NET type through the default mapping.
				SqlDbType dbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(param.GetType());
				new SqlCeValueComponent(dbType, param, this);
			}
		}

		protected virtual void CreateReturnComponent()
		{
			// The result component has no table, since its text is named after the function rather
			// than read from a table.
			new ReturnColumnComponent(returnOutput as Column, null, this);
		}

		protected virtual void InitInstance()
		{
			parameterCommand = new CommandData();
			resultCommand = new CommandData();
			sqlText = new SqlTextBuilder();
			parameters = new ParameterCollection();
		}

		/// <summary>
		/// The result column is a copy of the argument column, or a VarNumeric column named RETURN
		/// for a value argument.
		/// </summary>
		protected virtual void InitReturn()
		{
			if (param is Column)
			{
				returnOutput = ((Column)param).Duplicate();
			}
			else
			{
				returnOutput = new Column("RETURN", DbType.VarNumeric);
			}
		}

		/// <summary>
		/// The result column of the aggregate, named after the function: [SUM.Total.7].
		/// </summary>
		protected class ReturnColumnComponent : SqlCeSelectColumn
		{
			public ReturnColumnComponent(Column schema, SqlCeSelectTable table, ISqlContainer container)
				: base(schema, table, container)
			{
			}

			internal override string ConvertToSql()
			{
				// An alias on the result column wins over the generated name.
				if (ColumnSchema != null && !string.IsNullOrEmpty(ColumnSchema.AliasName))
				{
					return ColumnSchema.AliasName;
				}
				SqlCeAggregateFunction function = GetSqlContainer() as SqlCeAggregateFunction;
				if (function != null && !string.IsNullOrEmpty(function.GetName()))
				{
					// For SUM over a column named Total with UniqueID 7 this gives SUM.Total.7.
					return string.Format("{0}.{1}.{2}", function.GetName(), Name, ColumnSchema.UniqueID);
				}
				// Without a function name the prefix is dropped, giving Total.7.
				return string.Format("{0}.{1}", Name, ColumnSchema.UniqueID);
			}

			protected override bool ComponentSqlBuilder()
			{
				if (Changed)
				{
					ISqlContainer container = GetSqlContainer();
					if (container != null)
					{
						// SqlParameterName is what gets registered, and the aggregate stores it as
						// its result text.
						container.RegisterSql(this, SqlParameterName);
					}
					Changed = false;
				}
				// This part never fails its build.
				return true;
			}
		}
	}
}

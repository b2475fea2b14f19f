/*
 * Builds the Oracle SQL text and bind parameters for a RANK call. The call takes either an OVER
 * clause or a WITHIN GROUP clause, and adding one removes the other. ComponentSqlBuilder validates
 * the setup and rebuilds each child. Each child reports its text and parameters back through
 * RegisterSql and RegisterParameter, which cache them. The method then joins the function name,
 * the clause text and the alias, and registers the result with its own container. The nested
 * ParameterCollectionComponent turns plain values into a parenthesised list of bound parameters
 * and requires a provider version of at least Oracle11 once it is sited.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Oracle.DataAccess.Client;

using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Sql;
using Telremex.Data.OracleClient.Tables;
using Telremex.Data.OracleClient.Functions;
using Telremex.Data.OracleClient.Functions.Analytic;

namespace Telremex.Data.OracleClient.Functions.Analytic
{
	public sealed class OracleRankFunction : OracleAnalyticFunction
	{
		#region field

		/// <summary>
		/// The current WITHIN GROUP child; AddComponent clears the base class's OVER component
		/// whenever this one is set, and the reverse.
		/// </summary>
		private OracleWithinGroup _group;
		/// <summary>
		/// Holds the SQL and parameters that the WITHIN GROUP child registers back. It is created
		/// in InitInstance and cleared whenever an OVER is added.
		/// </summary>
		private CommandData _parameterData;

		#endregion

		#region property

		public OracleWithinGroup WithinGroup
		{
			get {	return GetGroupComponent();	}
		}

		#endregion

		#region constructor

		public OracleRankFunction(OracleSelectTableCollection tables, ISqlContainer container)
			: base("RANK", tables, container) {	}
		public OracleRankFunction(OracleSelectTableCollection tables, ISqlContainer container, params object[] values)
			: base("RANK", values, tables, container) { }

		#endregion

		#region Sql

		#region get component

		protected OracleWithinGroup GetGroupComponent()
		{
			if (_group == null)
			{
				new OracleWithinGroup(_tables, this);
			}

			return _group;
		}

		#endregion

		#region add component

		/// <summary>
		/// Routes each child by type. Values and columns go to the base class, and a parameter
		/// collection takes the parameter slot. OVER and WITHIN GROUP replace each other.
		/// </summary>
		protected override void AddComponent(ISqlComponent component)
		{
			if (component is OracleValueComponent ||
				component is OracleSelectColumn)
			{
				base.AddComponent(component);
			}
			else if (component is ParameterCollectionComponent)
			{
				// The value list of the WITHIN GROUP form takes the parameter place.
				_parameter = component;
				component.Site = CreateSqlSite(component);
				Changed = true;
			}
			else if (component is OracleOver)
			{
				// Adding OVER removes any WITHIN GROUP and drops its cached SQL and parameters, so
				// ComponentSqlBuilder cannot append clause text that is out of date.
				RemoveComponent(_group);

				_parameterData.Clear();

				base.AddComponent(component);
			}
			else if (component is OracleWithinGroup)
			{
				// Adding WITHIN GROUP removes any OVER first, for the same reason, with the SQL and
				// parameters cached from it.
				RemoveComponent(_overComponent);
				_overCommand.Clear();

				// Re-adding the current group only re-sites it when its site is missing or belongs
				// to another container, and Changed stays untouched.
				if (component != _group)
				{
					if (_group != null)
					{
						component.Site = null;
					}
					_group = component as OracleWithinGroup;

					component.Site = CreateSqlSite(component);

					Changed = true;
				}
				else if (component.Site == null ||
					component.Site.Container != this)
				{
					component.Site = CreateSqlSite(component);
				}
			}
			else
			{
				// Any other type throws, and the message lists the four accepted kinds.
				ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[]
				{
					typeof(OracleValueComponent),
					typeof(OracleOver),
					typeof(OracleWithinGroup),
					typeof(OracleSelectColumn)
				});
			}
		}

		#endregion

		#region contain component

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return component != null &&
				(_parameter == component ||
				_overComponent == component ||
				_group == component ||
				_returnComponent == component);
		}

		#endregion

		#region remove component

		/// <summary>
		/// Throws for the parameter and alias components. Clears the field and the site of OVER or
		/// WITHIN GROUP and marks Changed. Returns false with no change for null or for a component
		/// this function does not hold.
		/// </summary>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool success = false;

			if (component != null)
			{
				if (_parameter == component ||
					_returnComponent == component)
				{
					ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
				}
				else if (_overComponent == component)
				{
					_overComponent = null;

					success = true;
				}
				else if (_group == component)
				{
					_group = null;

					success = true;
				}

				if (success)
				{
					//移除事件
					if (component.Site != null)
					{
						component.Site = null;
					}

					Changed = true;
				}
			}

			return success;
		}

		#endregion

		#region register sql

		/// <summary>
		/// Children call this while they build; text from the WITHIN GROUP child goes into the
		/// local cache and all other text goes to the base class.
		/// </summary>
		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool success = false;

			if (component != null)
			{
				if (_group == component)
				{
					_parameterData.SqlText = sql;

					success = true;
				}
				else
				{
					success = base.RegisterSql(component, sql);
				}
			}

			return success;
		}

		#endregion

		#region register parameter

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool success = false;

			if (component != null)
			{
				if (_group == component)
				{
					// Replaces the cached parameters instead of appending them, so repeated
					// rebuilds do not duplicate them.
					_parameterData.Parameters.Clear();
					_parameterData.Parameters.AddRange(parameters);

					success = true;
				}
				else
				{
					success = base.RegisterParameter(component, parameters);
				}
			}

			return success;
		}

		#endregion

		#region sql safe

		/// <summary>
		/// Does nothing unless Changed is set. The steps run in order: the parameter list, then
		/// OVER or WITHIN GROUP, then the alias. Each step needs the previous one to have
		/// succeeded, because each child fills the caches read below.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool success = false;

			if (Changed)
			{
				//验证
				ISqlContainer container = GetSqlContainer();

				Validation();

				// Both output lists are rebuilt from scratch on every pass.
				_valueList.Clear();
				_parameters.Clear();

				//组分值
				if (_parameter != null)
				{
					success = _parameter.SqlBuilder();
				}
				else
				{
					success = true;
				}

				//组Over
				if (success)
				{
					// OVER is built in preference to WITHIN GROUP; AddComponent keeps only one of
					// them set.
					if (_overComponent != null)
					{
						success = ((ISqlComponent)_overComponent).SqlBuilder();
					}
					else if (_group != null)
					{
						success = ((ISqlComponent)_group).SqlBuilder();
					}
				}

				//组别名
				if (success)
				{
					success = ((ISqlComponent)_returnComponent).SqlBuilder();
				}

				//添加当前组件Sql
				if (success)
				{
					//添加Rank函数
					if (string.IsNullOrEmpty(_orderComponent.SqlText))
					{
						// With no order text the call is written as plain "RANK()".
						_valueList.Add(_name +
							SqlKeyword.OPEN_PARENTHESIS +
							SqlKeyword.CLOSE_PARENTHESIS);
					}
					else
					{
						_valueList.Add(_name +
							SqlKeyword.OPEN_PARENTHESIS +
							_orderComponent.SqlText +
							SqlKeyword.CLOSE_PARENTHESIS);
					}

					//添加工作组Sql
					_valueList.Add(_overCommand.SqlText);
					// Only the form in use has cached text here; the cache of the other form was
					// cleared or never filled.
					_valueList.Add(_parameterData.SqlText);

					//添加别名Sql
					_valueList.Add(SqlKeyword.AS);
					_valueList.Add(_returnCommand.SqlText);

					//添加参数
					_parameters.AddRange(_orderComponent.Parameters);
					_parameters.AddRange(_overCommand.Parameters);
					_parameters.AddRange(_parameterData.Parameters);
					_parameters.AddRange(_returnCommand.Parameters);

					//添加到容器
					if (container != null)
					{
						// Reports the assembled text and parameters upward in the same way the
						// children report to this function.
						container.RegisterSql(this, _valueList.ToString());
						container.RegisterParameter(this, _parameters.ToArray());
					}
				}

				if (success)
				{
					// Changed is reset only on success, so a failed build runs again on the next
					// call.
					Changed = false;
				}
			}
			else
			{
				success = true;
			}

			return success;
		}

		#endregion

		#region create parameter components

		/// <summary>
		/// Wraps the constructor values in a parameter collection whose container is this function.
		/// </summary>
		protected override void CreateParameterComponents()
		{
			if (_param != null)
			{
				new ParameterCollectionComponent(this, (object[])_param);
			}
		}

		#endregion

		#region initialize instance

		protected override void InitInstance()
		{
			base.InitInstance();

			_parameterData = new CommandData();
		}

		#endregion

		#region validation

		/// <summary>
		/// OVER must report CanBuild. WITHIN GROUP needs a parameter collection, a group that
		/// reports HasParameter, and as many ORDER BY columns as values; for example, two values
		/// need two ordering columns.
		/// </summary>
		protected override void Validation()
		{
			if (_overComponent != null)
			{
				if (!Over.CanBuild)
				{
					ExceptionHelper.ThrowInvalidComponent("Over", this);
				}
			}
			else if (_group != null)
			{
				if (!(_parameter is ParameterCollectionComponent) ||
					!_group.HasParameter ||
					((IColumnCollection)_group.Order.Columns).Count != ((ParameterCollectionComponent)_parameter).ParameterCount)
				{
					ExceptionHelper.ThrowInvalidComponent("WithinGroup", this);
				}
			}
		}

		#endregion

		#endregion

		#region ParameterCollectionComponent

		/// <summary>
		/// Turns an array of values into a comma-separated, parenthesised list of bound Oracle
		/// parameters.
		/// </summary>
		public sealed class ParameterCollectionComponent : SqlComponentBase
		{
			#region field

			private ParameterCollection _sqlDataParameter;
			private SqlTextBuilder _sqlData;
			private List<string> _compideValues;
			private object[] _valueCollection;

			#endregion

			#region property

			/// <summary>
			/// Returns 0 when no values are held.
			/// </summary>
			internal int ParameterCount
			{
				get
				{
					if (_valueCollection != null)
					{
						return _valueCollection.Length;
					}

					return 0;
				}
			}

			#endregion

			#region constructor

			internal ParameterCollectionComponent(ISqlContainer container, params object[] values)
			{
				// Must run before AddValues, because AdjustCapacity reads the name list it
				// creates.
				CreateInnerData();

				AddValues(values);

				SetSqlContainer(container);
			}

			#endregion

			#region Sql

			#region set sql site

			/// <summary>
			/// The provider version is checked only when the component is attached to a different,
			/// non-null site.
			/// </summary>
			protected override void SetSqlSite(ISqlSite site)
			{
				if (GetSqlSite() != site)
				{
					if (site != null)
					{
						//调整数据检验结构
						CheckProviderVersion();
					}

					base.SetSqlSite(site);
				}
			}

			#endregion

			#region add values

			private void AddValues(params object[] values)
			{
				if (values == null)
				{
					ExceptionHelper.ThrowArgumentNull("values");
				}
				// Stores the caller's array itself, not a copy.
				_valueCollection = values;

				AdjustCapacity();
				Changed = true;
			}

			#endregion

			#region create inner data

			private void CreateInnerData()
			{
				_sqlData = new SqlTextBuilder(SqlKeyword.COMMA);
				_sqlDataParameter = new ParameterCollection();
				_compideValues = new System.Collections.Generic.List<string>();
			}

			#endregion

			#region adjust capacity

			/// <summary>
			/// Generates a unique name key for each value position so that each position keeps the
			/// same parameter name across rebuilds. The list only grows.
			/// </summary>
			private void AdjustCapacity()
			{
				if (_compideValues.Count < _valueCollection.Length)
				{
					for (int i = _compideValues.Count; i <= _valueCollection.Length; i++)
					{
						_compideValues.Add(UniqueNames.Parameter.Next());
					}
				}
			}

			#endregion

			#region check provider version

			private void CheckProviderVersion()
			{
				ISqlSite site = GetSqlSite();

				if (site != null && site.Mapper != null && site.Mapper.ProviderVersion != null)
				{
					bool isVerison = false;

					// If ProviderVersion cannot be cast to OracleVersion, the exception is
					// swallowed and no check is made; versions below Oracle11 throw.
					OracleVersion version = OracleVersion.Oracle9;

					try
					{
						version = (OracleVersion)site.Mapper.ProviderVersion;
						isVerison = true;
					}
					catch{}

					if (isVerison && version < OracleVersion.Oracle11)
					{
						ExceptionHelper.ThrowVersionNotSupported(this, OracleVersion.Oracle11);
					}
				}
			}

			#endregion

			#region sql safe

			protected override bool ComponentSqlBuilder()
			{
				bool success = false;

				if (Changed)
				{
					//初始化数据组
					_sqlData.Clear();
					_sqlDataParameter.Clear();

					//添加表达式
					for (int i = 0; i < _valueCollection.Length; i++)
					{
						object value = _valueCollection[i];

						// Column.DEFAULT writes the DEFAULT keyword instead of a bind marker and
						// adds no parameter. Later positions still take the name key at their own
						// index.
						if (value == Column.DEFAULT)
						{
							_sqlData.Add(SqlKeyword.DEFAULT);
						}
						else
						{
							string key = _compideValues[i];

							string name = OracleDataFactory.Instance.GetParameterMarker(key);
							string parameterName = OracleDataFactory.Instance.GetParameterName(key);

							OracleParameter parameter = new OracleParameter(parameterName, value);
							parameter.DbType = DbType.Object;
							parameter.Direction = ParameterDirection.Input;
							// Null values are bound as DBNull.Value.
							parameter.Value = value == null ? DBNull.Value : value;

							_sqlData.Add(name);
							_sqlDataParameter.Add(parameter);
						}
					}

					//添加工作组SQL和参数
					ISqlContainer container = GetSqlContainer();

					if (container != null)
					{
						// For example, three values with Column.DEFAULT in the middle give
						// "(m0,DEFAULT,m2)", where m0 and m2 are the generated markers.
						container.RegisterSql(this, string.Format("({0})", _sqlData.ToString()));
						container.RegisterParameter(this, _sqlDataParameter.ToArray());
					}

					success = true;
					Changed = false;
				}
				else
				{
					success = true;
				}

				return success;
			}

			#endregion

			#endregion
		}

		#endregion
	}
}

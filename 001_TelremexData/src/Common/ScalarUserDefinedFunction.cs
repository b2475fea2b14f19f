/*
 * Wraps a schema object that describes a scalar user-defined function and exposes its name,
 * parameters and return value through several function interfaces. The constructor runs a fixed
 * sequence of steps. It first creates the parameter collection, then stores and validates the
 * schema, which also copies connection settings from its FunctionAttribute. Next, FunctionFactory
 * supplies the name, the Parameter field values and exactly one Return field value from the
 * schema, and finally the SQL container is attached. Every interface member forwards to a
 * protected virtual getter, so an override in a subclass affects every view of the object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Telremex.Data.Common
{
	/// <summary>
	/// 标量用户自定义函数访问器。
	/// </summary>
	public abstract class ScalarUserDefinedFunction : SqlComponentContainerBase, IScalarUserDefinedFunction
	{
		/// <summary>
		/// 自定义函数名称。
		/// </summary>
		internal string name;

		/// <summary>
		/// 数据结构对象。
		/// </summary>
		internal object dataSchema;

		/// <summary>
		/// 形参集。
		/// </summary>
		private Collection<Parameter> parameters;

		/// <summary>
		/// 返回值。
		/// </summary>
		private Return returnValue;

		/// <summary>
		/// 数据结构。
		/// </summary>
		public object DataSchema
		{
			get { return this.GetDataSchema(); }
		}

		/// <summary>
		/// 连接名称。
		/// </summary>
		internal string ConnectionName
		{
			get { return this.connectionName; }
		}

		/// <summary>
		/// 连接字符串。
		/// </summary>
		internal string ConnectionString
		{
			get
			{
				// An explicit connection string takes precedence. Otherwise the string is looked
				// up once through DataFactories by connection name and cached. For example, with
				// connStr empty and connectionName "Main", the first read resolves "Main" and
				// later reads reuse the cached result. If both are empty, an empty string is
				// returned.
				if (string.IsNullOrEmpty(this.connStr))
				{
					if (string.IsNullOrEmpty(this.resolvedConnStr) && !string.IsNullOrEmpty(this.connectionName))
					{
						this.resolvedConnStr = DataFactories.GetConnectionString(this.connectionName);
					}
					return this.resolvedConnStr;
				}
				return this.connStr;
			}
			set
			{
				// Setting null or an empty string makes the getter fall back to resolving by
				// connection name.
				this.connStr = value;
			}
		}

		/// <summary>
		/// 连接名称。
		/// </summary>
		private string connectionName = string.Empty;

		/// <summary>
		/// 连接字符串。
		/// </summary>
		private string connStr = string.Empty;

		/// <summary>
		/// 由连接名称解析的连接字符串。
		/// </summary>
		private string resolvedConnStr = string.Empty;

		/// <summary>
		/// 构造标量用户自定义函数访问器。
		/// </summary>
		/// <param name="dataSchema">数据结构。</param>
		/// <param name="container">容器。</param>
		protected ScalarUserDefinedFunction(object dataSchema, ISqlContainer container)
		{
			// The order of these steps matters. InitParameters adds to the collection that
			// InitInstance creates, and the name, parameter and return steps all read the schema
			// that SetDataSchema stores.
			this.InitInstance();
			this.SetDataSchema(dataSchema);
			this.InitDataEntityName();
			this.InitParameters();
			this.InitReturn();
			this.SetSqlContainer(container);
		}

		#region IScalarUserDefinedFunction Members

		#region OriginalBehavior

		/// <summary>
		/// 获取数据结构。
		/// </summary>
		/// <returns>数据结构。</returns>
		protected virtual object GetDataSchema()
		{
			return this.dataSchema;
		}

		/// <summary>
		/// 设置数据结构。
		/// </summary>
		/// <param name="dataSchema">数据结构。</param>
		protected virtual void SetDataSchema(object dataSchema)
		{
			// The check compares references, so passing the same instance again skips validation
			// and leaves Changed untouched.
			if (this.dataSchema != dataSchema)
			{
				this.dataSchema = dataSchema;
				
				// Validation runs after the assignment because it reads this.dataSchema, so a
				// rejected schema is already stored when the exception is thrown.
				this.ValidationDataSchema();
				
				this.Changed = true;
			}
		}

		/// <summary>
		/// 获取自定义函数名称。
		/// </summary>
		/// <returns>自定义函数名称。</returns>
		protected virtual string GetName()
		{
			return this.name;
		}

		/// <summary>
		/// 获取形参集。
		/// </summary>
		/// <returns>形参集。</returns>
		protected virtual Parameter[] GetParameters()
		{
			// A new array is returned on each call, so callers can change the array without
			// altering the internal collection, although the Parameter objects themselves are
			// shared.
			Parameter[] parameters = new Parameter[this.parameters.Count];
			this.parameters.CopyTo(parameters, 0);
			return parameters;
		}

		/// <summary>
		/// 获取形参组件集。
		/// </summary>
		/// <returns>形参组件集。</returns>
		protected abstract IParameterComponent[] GetParameterComponents();

		/// <summary>
		/// 获取返回值。
		/// </summary>
		/// <returns>返回值。</returns>
		protected virtual Return GetReturn()
		{
			return this.returnValue;
		}

		/// <summary>
		/// 获取返回组件。
		/// </summary>
		/// <returns>返回组件。</returns>
		protected abstract ISqlComponent GetReturnComponent();

		#endregion

		#region ExtendedBehavior

		/// <summary>
		/// 初始化访问器实例。
		/// </summary>
		protected virtual void InitInstance()
		{
			this.parameters = new Collection<Parameter>();
		}

		/// <summary>
		/// 初始化实体名称。
		/// </summary>
		protected virtual void InitDataEntityName()
		{
			this.name = GetDataFactory().FunctionFactory.GetDataEntityName(this.dataSchema);
		}

		/// <summary>
		/// 初始化形参集。
		/// </summary>
		protected virtual void InitParameters()
		{
			Parameter parameter = null;
			Dictionary<string, ParameterFieldInfo> parameterFields = GetDataFactory().FunctionFactory.GetParameterFieldInfos(this.dataSchema);
			foreach (ParameterFieldInfo parameterField in parameterFields.Values)
			{
				// Fields whose value is null or is not a Parameter are skipped without error, and
				// the order follows the dictionary's enumeration.
				parameter = parameterField.FieldInfo.GetValue(this.dataSchema) as Parameter;
				if (null != parameter)
				{
					this.parameters.Add(parameter);
				}
			}
		}

		/// <summary>
		/// 初始化返回值。
		/// </summary>
		protected virtual void InitReturn()
		{
			Return returnValue = null;
			object dataSchema = this.GetDataSchema();
			Dictionary<string, ReturnScalarFieldInfo> returnScalarFields = GetDataFactory().FunctionFactory.GetReturnScalarFieldInfos(dataSchema);
			foreach (ReturnScalarFieldInfo returnScalarField in returnScalarFields.Values)
			{
				returnValue = returnScalarField.FieldInfo.GetValue(dataSchema) as Return;
				// Only one non-null Return is allowed. For example, with fields A=null, B=r1 and
				// C=r2, A leaves the stored value null, B stores r1, and C throws because a value
				// is already held.
				if (null == this.returnValue)
				{
					this.returnValue = returnValue;
				}
				else if (null != returnValue)
				{
					ExceptionHelper.ThrowInvalidReturn();
				}
			}
			// Having no return fields, or only null ones, is also rejected.
			if (null == this.returnValue)
			{
				ExceptionHelper.ThrowInvalidReturn();
			}
		}

		/// <summary>
		/// 验证数据结构。
		/// </summary>
		protected virtual void ValidationDataSchema()
		{
			FunctionAttribute functionAttribute = null;
			// The connection settings are copied whenever the attribute is found, even if the type
			// check then fails and throws below.
			bool result = GetDataFactory().FunctionFactory.IsValidType(this.dataSchema, FunctionType.Scalar, out functionAttribute);
			if (null != functionAttribute)
			{
				this.connectionName = functionAttribute.ConnectionName;
				this.connStr = functionAttribute.ConnectionString;
			}
			if (!result)
			{
				ExceptionHelper.ThrowTypeMismatch("DataSchema", this.dataSchema);
			}
		}

		#endregion

		#endregion

		#region IDataEntity Members

		object IDataEntity.DataSchema
		{
			get { return this.GetDataSchema(); }
		}

		#endregion

		#region IScalarFunction Members

		object IScalarFunction.Return
		{
			get { return this.GetReturn(); }
		}

		ISqlComponent IScalarFunction.ReturnComponent
		{
			get { return this.GetReturnComponent(); }
		}

		#endregion

		#region IStoredFunction Members

		string IStoredFunction.Name
		{
			get { return this.GetName(); }
		}

		object[] IStoredFunction.Parameters
		{
			// The Parameter[] is returned as object[] through array covariance.
			get { return GetParameters(); }
		}

		ISqlComponent[] IStoredFunction.ParameterComponents
		{
			get { return this.GetParameterComponents(); }
		}

		#endregion

		#region IScalarUserDefinedFunction Members

		Parameter[] IScalarUserDefinedFunction.Parameters
		{
			get { return this.GetParameters(); }
		}

		IParameterComponent[] IScalarUserDefinedFunction.ParameterComponents
		{
			get { return this.GetParameterComponents(); }
		}

		Return IScalarUserDefinedFunction.Return
		{
			get { return this.GetReturn(); }
		}

		#endregion
	}
}

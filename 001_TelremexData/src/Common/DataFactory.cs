using System;
using System.Data.Common;
using System.Collections.Generic;


namespace Telremex.Data.Common
{
	/// <summary>
	/// 数据库结构工厂。该类是一个可继承的单例模式实现，提供创建数据库相关类型对象的方法。
	/// </summary>
	public class DataFactory
	{
		#region 字段
		/// <summary>
		/// 获取该<see cref="DataFactory"/>类型的单例对象。
		/// </summary>
		public static readonly DataFactory Instance = new DataFactory();

		/// <summary>
		/// 数据表格工厂对象。
		/// </summary>
		TableFactory m_TableFactory;
		/// <summary>
		/// 函数工厂对象。
		/// </summary>
		FunctionFactory m_FunctionFactory;
		/// <summary>
		/// 存储过程工厂对象。
		/// </summary>
		ProcedureFactory m_ProcedureFactory;
		#endregion

		#region 属性
		/// <summary>
		/// 获取或设置当前<see cref="DataFactory"/>实例中使用的函数工厂对象。
		/// </summary>
		public FunctionFactory FunctionFactory
		{
			// This goes through the virtual getter, so an override of GetFunctionFactory changes
			// what the dispatch methods below use.
			get { return GetFunctionFactory(); }
			set { SetFunctionFactory(value); }
		}

		/// <summary>
		/// 获取或设置当前<see cref="DataFactory"/>实例中使用的存储过程工厂对象。
		/// </summary>
		public ProcedureFactory ProcedureFactory
		{
			get { return GetProcedureFactory(); }
			set { SetProcedureFactory(value); }
		}

		/// <summary>
		/// 获取或设置当前<see cref="DataFactory"/>实例中使用的数据表格工厂对象。
		/// </summary>
		public TableFactory TableFactory
		{
			get { return GetTableFactory(); }
			set { SetTableFactory(value); }
		}
		#endregion

		#region 构造函数
		/// <summary>
		/// 初始化<see cref="DataFactory"/>类型的新实例。
		/// </summary>
		protected DataFactory()
		{
			// These virtual calls run before any derived constructor body, so an override sees its
			// own class's fields still unset. The order is table, then function, then procedure
			// factory.
			OnCreateTableFactory();
			OnCreateFunctionFactory();
			OnCreateProcedureFactory();
		}
		#endregion

		#region 虚方法
		/// <summary>
		/// 在派生类中重写时，创建并返回一个 SQL 组件异常。
		/// </summary>
		/// <param name="message">异常的内容描述。</param>
		/// <param name="innerException">引发该异常的底层异常。</param>
		/// <returns>创建的 SQL 组件对象。</returns>
		public virtual SqlObjectException CreateSqlObjectException(string message, Exception innerException)
		{
			return new SqlObjectException(message, innerException);
		}

		/// <summary>
		/// 在派生类中重写时，创建项目组件的裁剪器对象。
		/// </summary>
		/// <param name="component">要进行剪裁的项目组件对象。</param>
		/// <param name="container">项目容器。</param>
		/// <param name="mapper">数据字段和属性的映射对象。</param>
		/// <returns>创建的项目裁剪器。</returns>
		public virtual ISqlSite CreateSqlSite(ISqlComponent component, ISqlContainer container, ISqlMapper mapper)
		{
			return new SqlSite(component, container, mapper);
		}

		/// <summary>
		/// 在派生类中重写时，根据指定的数据，确定并返回数据表格结构对象。如果成功则返回
		/// 相应的数据对象，否则返回 null 。
		/// </summary>
		/// <typeparam name="T">返回的数据表格结构对象数据类型。通常为<see cref="Column"/>, <see cref="Parameter"/>
		/// ,<see cref="Return"/>, <see cref="Table"/> 类型。</typeparam>
		/// <param name="columns">数据表格字段的集合。</param>
		/// <param name="parameters">函数、存储过程的参数的集合。</param>
		/// <param name="returns">函数、存储过程的返回值集合。</param>
		/// <param name="tables">数据表格的集合。</param>
		/// <param name="throwErrorOnNotFound">在未指定表格范围时是否引发错误，而不是返回 NULL 。</param>
		/// <returns>如果成功则返回指定类型的数据对象，否则返回 null 。</returns>
		public virtual T CreateDataSchema<T>(IEnumerable<Column> columns, IEnumerable<Parameter> parameters
			, IEnumerable<Return> returns, IEnumerable<object> tables, bool throwErrorOnNotFound) where T : class
		{
			// This forwards with no provider and an empty proxy name. Only the table factory would
			// see them anyway.
			return CreateDataSchema<T>(columns, parameters, returns, tables, default(ProviderName?), string.Empty, throwErrorOnNotFound);
		}

		/// <summary>
		/// 根据指定的数据，确定并返回数据表格结构对象。如果成功则返回
		/// 相应的数据对象，否则返回 null 。
		/// </summary>
		/// <typeparam name="T">返回的数据表格结构对象数据类型。通常为<see cref="Column"/>, <see cref="Parameter"/>
		/// ,<see cref="Return"/>, <see cref="Table"/> 类型。</typeparam>
		/// <param name="columns">数据表格字段的集合。</param>
		/// <param name="parameters">函数、存储过程的参数的集合。</param>
		/// <param name="returns">函数、存储过程的返回值集合。</param>
		/// <param name="tables">数据表格的集合。</param>
		/// <param name="provider">供系统使用的数据库连接（译注：即ADO.NET Data Provider)。</param>
		/// <param name="proxyName">数据源的代理名称。某些数据库以代理名称指定子系统名称。</param>
		/// <param name="throwErrorOnNotFound">在未指定表格范围时是否引发错误，而不是返回 NULL 。</param>
		/// <returns>如果成功则返回指定类型的数据对象，否则返回 null 。</returns>
		internal virtual T CreateDataSchema<T>(IEnumerable<Column> columns, IEnumerable<Parameter> parameters
			, IEnumerable<Return> returns, IEnumerable<object> tables, ProviderName? provider, string proxyName
			, bool throwErrorOnNotFound) where T : class
		{
			T results;
			Type type;

			results = null;
			type = typeof(T);
			// Table is tested first, then function, then procedure. A type that several factories
			// accept always goes to the first one that accepts it.
			if (this.TableFactory.IsValidType(type))
			{
				results = TableFactory.CreateDataSchema<T>(columns, parameters, returns, tables, provider, proxyName, throwErrorOnNotFound);
			}
			else if (this.FunctionFactory.IsValidType(type))
			{
				// Function and procedure factories get no provider or proxy name. Those values
				// only reach the table factory.
				results = FunctionFactory.CreateDataSchema<T>(columns, parameters, returns, tables, throwErrorOnNotFound);
			}
			else if (this.ProcedureFactory.IsValidType(type))
			{
				results = ProcedureFactory.CreateDataSchema<T>(columns, parameters, returns, tables, throwErrorOnNotFound);
			}
			else
			{
				// A type that no factory accepts throws here instead of giving null. Null is only
				// returned when the chosen factory itself returns it.
				throw new NotSupportedException();
			}
			return results;
		}
		#endregion

		#region 公共方法
		/// <summary>
		/// 在派生类中重写时， 返回一个数据类型映射对象。该对象用于获取指定数据源类型相关的数据类型。
		/// </summary>
		/// <returns>数据类型映射对象。</returns>
		public virtual DbTypeMapper GetDbTypeMapper()
		{
			// Returns the shared mapper. A derived factory for another data source can override
			// this to supply its own type mapping.
			return DbTypeMapper.Instance;
		}
		#endregion

		#region 保护的属性
		/// <summary>
		/// 确定并获取当前<see cref="DataFactory"/>实例中使用的函数工厂对象。
		/// </summary>
		/// <returns>函数工厂对象。</returns>
		protected virtual FunctionFactory GetFunctionFactory()
		{
			return m_FunctionFactory;
		}

		/// <summary>
		/// 确定并返回当前<see cref="DataFactory"/>实例中使用的存储过程工厂对象。
		/// </summary>
		/// <returns>存储过程工厂对象。</returns>
		protected virtual ProcedureFactory GetProcedureFactory()
		{
			return m_ProcedureFactory;
		}

		/// <summary>
		/// 确定并设置或获取当前<see cref="DataFactory"/>实例中使用的函数工厂对象。
		/// </summary>
		/// <param name="factory">要使用的函数工厂对象。</param>
		protected virtual void SetFunctionFactory(FunctionFactory factory)
		{
			// Assigning the instance already held does nothing. Null is rejected only when it
			// differs from the current value, so null passes silently while the field is still
			// null.
			if (m_FunctionFactory != factory)
			{
				if (factory == null)
				{
					throw new ArgumentNullException("factory");
				}
				m_FunctionFactory = factory;
			}
		}

		/// <summary>
		/// 确定并设置或获取当前<see cref="DataFactory"/>实例中使用的存储过程工厂对象。
		/// </summary>
		/// <param name="factory">要使用的存储过程工厂对象。</param>
		protected virtual void SetProcedureFactory(ProcedureFactory factory)
		{
			// Same rule as the function setter: an equal reference is a no-op, and a differing
			// null throws.
			if (m_ProcedureFactory != factory)
			{
				if (factory == null)
				{
					throw new ArgumentNullException("factory");
				}
				m_ProcedureFactory = factory;
			}
		}

		/// <summary>
		/// 当函数工厂对象被创建时响应。
		/// </summary>
		protected virtual void OnCreateFunctionFactory()
		{
			// An override may create a derived factory instead. It runs from the constructor, so
			// it must not rely on state set in the derived constructor.
			m_FunctionFactory = new FunctionFactory();
		}

		/// <summary>
		/// 当存储过程工厂对象被创建时响应。
		/// </summary>
		protected virtual void OnCreateProcedureFactory()
		{
			// Runs from the constructor after the function factory is created. An override has the
			// same constructor-time limits.
			m_ProcedureFactory = new ProcedureFactory();
		}

		/// <summary>
		/// 确定并返回当前<see cref="DataFactory"/>实例中使用的数据表格工厂对象。
		/// </summary>
		/// <returns>数据表格工厂对象。</returns>
		protected virtual TableFactory GetTableFactory()
		{
			return m_TableFactory;
		}

		/// <summary>
		/// 确定并设置当前<see cref="DataFactory"/>实例中使用的数据表格工厂对象。
		/// </summary>
		/// <param name="factory">要使用的数据表格工厂对象。</param>
		protected virtual void SetTableFactory(TableFactory factory)
		{
			// Same rule as the other setters: an equal reference is a no-op, and a differing null
			// throws.
			if (m_TableFactory != factory)
			{
				if (factory == null)
				{
					throw new ArgumentNullException("factory");
				}
				m_TableFactory = factory;
			}
		}

		/// <summary>
		/// 当数据表格工厂对象被创建时响应。
		/// </summary>
		protected virtual void OnCreateTableFactory()
		{
			// Runs first of the three factory hooks. An override cannot rely on the function or
			// procedure factory existing yet.
			m_TableFactory = new TableFactory();
		}
		#endregion

		#region 保护的方法
		/// <summary>
		/// 确定并创建基于指定的数据库对象结构的对象。如果成功则返回相应的数据对象，否则返回 null 。
		/// </summary>
		/// <param name="dataSchema">数据结构定义。可使用的数据对象包括数据表格、函数和存储过程等。</param>
		/// <param name="columns">数据表格字段的集合。</param>
		/// <param name="parameters">函数、存储过程的参数的集合。</param>
		/// <param name="returns">函数、存储过程的返回值集合。</param>
		/// <param name="tables">数据表格的集合。</param>
		/// <param name="provider">供系统使用的数据库连接。</param>
		/// <param name="proxyName">数据源的代理名称。</param>
		/// <param name="throwErrorOnNotFound">在未指定表格范围时是否引发错误，而不是返回 NULL 。</param>
		/// <returns>数据库对象。</returns>
		internal virtual object CreateSchemaObject(object dataSchema, IEnumerable<Column> columns, IEnumerable<Parameter> parameters
			, IEnumerable<Return> returns, IEnumerable<object> tables, ProviderName? provider, string proxyName
			, bool throwErrorOnNotFound)
		{
			object entry;

			entry = null;
			// A null schema gives null without throwing, even when throwErrorOnNotFound is true.
			if (dataSchema == null)
			{
				return entry;
			}
			// The runtime type is used, so a derived schema instance is routed by its actual
			// class, not the declared one.
			entry = CreateSchemaObject(dataSchema.GetType(), columns, parameters, returns, tables, provider, proxyName, throwErrorOnNotFound);
			return entry;
		}

		/// <summary>
		/// 确定并创建基于指定的数据库对象类型的对象。如果成功则返回相应的数据对象，否则返回 null 。
		/// </summary>
		/// <param name="schemaType">数据结构的类型。</param>
		/// <param name="columns">数据表格字段的集合。</param>
		/// <param name="parameters">函数、存储过程的参数的集合。</param>
		/// <param name="returns">函数、存储过程的返回值集合。</param>
		/// <param name="tables">数据表格的集合。</param>
		/// <param name="provider">供系统使用的数据库连接。</param>
		/// <param name="proxyName">数据源的代理名称。</param>
		/// <param name="throwErrorOnNotFound">在未指定表格范围时是否引发错误，而不是返回 NULL 。</param>
		/// <returns>数据库对象。</returns>
		internal virtual object CreateSchemaObject(Type schemaType, IEnumerable<Column> columns, IEnumerable<Parameter> parameters
			, IEnumerable<Return> returns, IEnumerable<object> tables, ProviderName? provider, string proxyName
			, bool throwErrorOnNotFound)
		{
			object entry;

			entry = null;
			// A null type also gives null quietly. Only a non-null type that no factory accepts
			// throws.
			if (schemaType != null)
			{
				if (this.TableFactory.IsValidType(schemaType))
				{
					entry = TableFactory.CreateDataSchema(schemaType, columns, parameters, returns, tables, provider, proxyName, throwErrorOnNotFound);
				}
				else if (this.FunctionFactory.IsValidType(schemaType))
				{
					// The provider and proxy name from the caller are dropped here on purpose to
					// match the generic overload; only the table branch forwards them.
					entry = FunctionFactory.CreateDataSchema(schemaType, columns, parameters, returns, tables, default(ProviderName?), string.Empty, throwErrorOnNotFound);
				}
				else if (this.ProcedureFactory.IsValidType(schemaType))
				{
					entry = ProcedureFactory.CreateDataSchema(schemaType, columns, parameters, returns, tables, default(ProviderName?), string.Empty, throwErrorOnNotFound);
				}
				else
				{
					throw new NotSupportedException();
				}
			}
			return entry;
		}
		#endregion

		#region 提供者方法
		/// <summary>
		/// 在派生类中重写时，创建指定数据对象的 SELECT 语句。
		/// </summary>
		/// <param name="dataSchema">数据对象。</param>
		/// <returns>SELECT 语句对象。</returns>
		public virtual SelectFrom CreateSelectFrom(object dataSchema)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// 在派生类中重写时，创建指定数据对象的 INSERT 语句。
		/// </summary>
		/// <param name="dataSchema">数据对象。</param>
		/// <returns>INSERT 语句对象。</returns>
		public virtual InsertInto CreateInsertInto(object dataSchema)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// 在派生类中重写时，创建指定数据对象的 UPDATE 语句。
		/// </summary>
		/// <param name="dataSchema">数据对象。</param>
		/// <returns>UPDATE 语句对象。</returns>
		public virtual Update CreateUpdate(object dataSchema)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// 在派生类中重写时，创建指定数据对象的 DELETE 语句。
		/// </summary>
		/// <param name="dataSchema">数据对象。</param>
		/// <returns>DELETE 语句对象。</returns>
		public virtual DeleteFrom CreateDeleteFrom(object dataSchema)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// 在派生类中重写时，创建指定数据对象（表格或表值函数）的表格组件。
		/// </summary>
		/// <param name="dataSchema">数据对象。</param>
		/// <param name="container">组件容器。</param>
		/// <returns>表格组件。</returns>
		public virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// 在派生类中重写时，创建一个值组件。
		/// </summary>
		/// <param name="dbType">值的数据类型。</param>
		/// <param name="value">值。</param>
		/// <param name="container">组件容器。</param>
		/// <returns>值组件。</returns>
		public virtual ValueComponent CreateValueComponent(System.Data.DbType dbType, object value, ISqlContainer container)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// 在派生类中重写时，创建一个参数组件。
		/// </summary>
		/// <param name="param">参数。</param>
		/// <param name="container">组件容器。</param>
		/// <returns>参数组件。</returns>
		public virtual ParameterComponent CreateParameterComponent(Parameter param, ISqlContainer container)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// 在派生类中重写时，返回写在 SQL 文本中的参数标记，例如 "@name"、"?" 或 ":name"。
		/// </summary>
		/// <param name="name">参数名称（不含前缀）。</param>
		/// <returns>参数标记。</returns>
		internal virtual string GetParameterMarker(string name)
		{
			return "@" + name;
		}

		/// <summary>
		/// 在派生类中重写时，返回参数对象（DbParameter.ParameterName）使用的名称。
		/// </summary>
		/// <param name="name">参数名称（不含前缀）。</param>
		/// <returns>参数对象的名称。</returns>
		internal virtual string GetParameterName(string name)
		{
			return "@" + name;
		}

		/// <summary>
		/// 在派生类中重写时，返回数据源的 ADO.NET 提供者工厂。
		/// </summary>
		/// <returns>提供者工厂；基类不对应任何数据源，返回 null。</returns>
		internal virtual DbProviderFactory GetDbProviderFactory()
		{
			return null;
		}

		/// <summary>
		/// 用提供者工厂创建一个命令对象。
		/// </summary>
		/// <returns>命令对象。</returns>
		public virtual DbCommand CreateCommand()
		{
			return GetDbProviderFactory().CreateCommand();
		}

		/// <summary>
		/// 用提供者工厂创建一个连接对象。
		/// </summary>
		/// <returns>连接对象。</returns>
		public virtual DbConnection CreateConnection()
		{
			return GetDbProviderFactory().CreateConnection();
		}

		/// <summary>
		/// 用提供者工厂创建一个数据适配器。
		/// </summary>
		/// <returns>数据适配器。</returns>
		public virtual DbDataAdapter CreateDataAdapter()
		{
			return GetDbProviderFactory().CreateDataAdapter();
		}

		/// <summary>
		/// 用提供者工厂创建一个参数对象。
		/// </summary>
		/// <returns>参数对象。</returns>
		public virtual DbParameter CreateParameter()
		{
			return GetDbProviderFactory().CreateParameter();
		}
		#endregion
	}
}

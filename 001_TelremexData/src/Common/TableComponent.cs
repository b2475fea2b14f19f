using System;
using System.ComponentModel;
using System.Reflection;

namespace Telremex.Data.Common
{
	/// <summary>
	/// Table 组件。
	/// </summary>
	public abstract class TableComponent : SqlComponentBase, ITableComponent
	{
		#region Fields

		#region 字段数据

			// Table 数据架构
		internal object _dataSchema = null;
			// Table 架构
		internal ColumnSchema _columnSchema = null;

			// Table 名称。
		internal string _name = string.Empty;

		#endregion

		#region 访问器

		/// <summary>
		/// 获取 Table 映射的连接名称。
		/// </summary>
		internal string MappedConnectionName
		{
			get { return _connectionName; }
		}

		/// <summary>
		/// 获取 Table 映射的连接字符串。
		/// </summary>
		internal string MappedConnectionString
		{
			// An explicit connection string always wins; otherwise the string is resolved from the
			// connection name on first read and cached. An empty name leaves the result empty.
			get
			{
				if ( string.IsNullOrEmpty(_connectionString) )
				{
					// The cache is only filled once, so a later change to the connection name is
					// not picked up after the first resolution.
					if ( string.IsNullOrEmpty(_resolvedConnectionString) && !string.IsNullOrEmpty(_connectionName) )
						_resolvedConnectionString = DataFactories.GetConnectionString(_connectionName);

					return _resolvedConnectionString;
				}

				return _connectionString;
			}
		}

		#endregion

		#region 字段数据

			// 连接名称。
		private string _connectionName = string.Empty;
			// 连接字符串。
		private string _connectionString = string.Empty;
			// 由连接名称解析得到的连接字符串。
		private string _resolvedConnectionString = string.Empty;

		#endregion

		#endregion

		#region 构造函数

		/// <summary>
		/// 使用指定的数据架构和容器对象初始化 <seealso cref="TableComponent"/> 类的新实例。
		/// </summary>
		/// <param name="dataSchema">Table 数据架构。</param>
		/// <param name="container">数据库容器。</param>
		protected TableComponent(object dataSchema, ISqlContainer container)
		{
			InitInstance();

			// The schema must be set before the name and columns are built, because both read it.
			// Setting it also validates the class and captures the connection settings.
			SetDataSchema(dataSchema);
			// The container is set before InitDataEntityName and InitColumnSchema, which reach the
			// table factory through GetDataFactory.
			SetSqlContainer(container);

			InitDataEntityName();
			InitColumnSchema();
		}

		/// <summary>
		/// 初始化 <seealso cref="TableComponent"/> 类的新实例。
		/// </summary>
		internal TableComponent() { }

		#endregion

		#region 方法

		#region 受保护的方法

		/// <summary>
		/// 引发 <seealso cref="Common.SqlComponentBase.DataFactory"/> 属性的 Get 方法。
		/// </summary>
		/// <returns>返回相应当前数据提供程序的数据工厂。</returns>
		protected abstract DataFactory GetDataFactory();

		/// <summary>
		/// 引发 Columns 属性的 Get 方法。
		/// </summary>
		/// <returns>返回 Table 架构。</returns>
		protected virtual ColumnSchema GetColumnSchema()
		{
			return _columnSchema;
		}

		/// <summary>
		/// 引发 DataSchema 属性的 Get 方法。
		/// </summary>
		/// <returns>返回 Table 数据架构。</returns>
		protected virtual object GetDataSchema()
		{
			return _dataSchema;
		}

		/// <summary>
		/// 引发 Name 属性的 Get 方法。
		/// </summary>
		/// <returns>返回 Table 名称。</returns>
		protected virtual string GetName()
		{
			return _name;
		}

		/// <summary>
		/// 设置 Columns 属性的值。
		/// </summary>
		/// <param name="columnSchema">字段架构。</param>
		protected virtual void SetColumnSchema(ColumnSchema columnSchema)
		{
			// Only a different instance marks the component as changed; reassigning the same
			// schema is a no-op.
			if ( !ReferenceEquals(_columnSchema, columnSchema))
			{
				_columnSchema = columnSchema;
				Changed = true;
			}
		}

		/// <summary>
		/// 设置 DataSchema 属性的值。
		/// </summary>
		/// <param name="dataSchema">数据架构。</param>
		protected virtual void SetDataSchema(object dataSchema)
		{
			// Passing the already-held instance returns early, so it is neither revalidated nor
			// flagged as changed.
			if ( !ReferenceEquals(_dataSchema, dataSchema))
			{
				// Null is rejected only when it differs from the current value, so a first call
				// with null throws.
				if ( dataSchema == null )
					throw new ArgumentNullException("dataSchema");

				_dataSchema = dataSchema;

				ValidationDataSchema();
				Changed = true;
			}
		}

		/// <summary>
		/// 设置 Name 属性的值。
		/// </summary>
		/// <param name="name">Table 名称。</param>
		protected virtual void SetName(string name)
		{
			if ( _name != name )
			{
				_name = name;
				Changed = true;
			}
		}

		#endregion

		#region 虚拟方法

		protected virtual void InitInstance()
		{
		}

		protected virtual void InitDataEntityName()
		{
			if ( _dataSchema == null )
			{
				_name = string.Empty;
				return;
			}

			_name = GetDataFactory().TableFactory.GetDataEntityName(_dataSchema);
		}

		protected virtual void InitColumnSchema()
		{
			Column column = null;
			_columnSchema = CreateColumnSchema(null, this);
			// Every field the factory reports as a column must hold a Column instance; a null or
			// other-typed value goes to InvalidColumnField instead of being skipped.
			var info = GetDataFactory().TableFactory.GetColumnFieldInfos(DataSchema);

			foreach ( var table in info.Values )
			{
				column = table.FieldInfo.GetValue(DataSchema) as Column;
				if (column != null)
				{
					_columnSchema.Add(column);
				}
				else
				{
					ExceptionHelper.ThrowInvalidColumn("DataSchema", table.FieldInfo.Name);
				}
			}
		}

		/// <summary>
		/// 创建 Columns 属性的字段架构。
		/// </summary>
		/// <param name="schema">字段数组。</param>
		/// <param name="table">Table 实例。</param>
		/// <returns>返回字段架构实例。</returns>
		protected abstract ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table);

		protected virtual void ValidationDataSchema()
		{
			TableAttribute tableAttribute = null;

			// The connection settings are copied from the attribute before the mismatch check, so
			// they are kept even when the schema is then reported as mismatched.
			bool isAccurateValue = GetDataFactory().TableFactory.IsValidType(DataSchema, out tableAttribute);

			if (tableAttribute != null)
			{
				_connectionName = tableAttribute.ConnectionName;
				_connectionString = tableAttribute.ConnectionString;
			}

			if ( !isAccurateValue )
				ExceptionHelper.ThrowTypeMismatch("DataSchema", DataSchema);
		}

		#endregion

		#endregion

		#region 显式实现接口的属性

		IColumnSchema ITableComponent.Columns
		{
			get { return GetColumnSchema(); }
		}

		object IDataEntity.DataSchema
		{
			get { return GetDataSchema(); }
		}

		#endregion

		#region 公共属性

		/// <summary>
		/// 获取 Table 名称。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string Name
		{
			get { return GetName(); }
		}

		/// <summary>
		/// 获取 Table 架构。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ColumnSchema Columns
		{
			get { return GetColumnSchema(); }
		}

		/// <summary>
		/// 获取 Table 数据架构。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object DataSchema
		{
			get { return GetDataSchema(); }
		}

		#endregion
	}
}

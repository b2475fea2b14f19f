using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

using Telremex.Data.Common;

namespace Telremex.Data.OleDb
{
    /// <summary>
    ///   提供用于创建 DAL 组件的工厂类
    /// </summary>
    public class OleDbDataFactory : DataFactory
    {
        #region  字段

        /// <summary>
        ///   返回一个共享的 <see cref = "OleDbDataFactory" /> 实例
        /// </summary>
        public static readonly OleDbDataFactory Instance;

        /// <summary>
        ///   数据提供程序名称
        /// </summary>
        private const string ProviderName = "System.Data.OleDb";

        #endregion

        #region  构造函数

        /// <summary>
        ///   初始化工厂类
        /// </summary>
        static OleDbDataFactory()
        {
            // The static constructor builds the single shared factory; the private constructor
            // below keeps it the only instance created outside this class.
            Instance = new OleDbDataFactory();
        }

        /// <summary>
        ///   隐藏默认构造函数
        /// </summary>
        private OleDbDataFactory()
        {
        }

        #endregion

        #region  属性
        /// <summary>
        ///   获取或设置 SQL 框架表的创建工厂
        /// </summary>
        public OleDbTableFactory TableFactory
        {
            // The cast yields null if a table factory of another type was assigned through the
            // base class, so callers such as CreateTableForm would then throw
            // NullReferenceException.
            get
            {
                return GetTableFactory() as OleDbTableFactory;
            }
            set
            {
                SetTableFactory(value);
            }
        }

        #endregion

        #region  方法

        /// <summary>
        ///   使用默认的值类型创建一个表示查询项值的实例
        /// </summary>
        /// <param name = "dbType">
        ///   <para>值的数据类型</para>
        ///   <para>The data type of the value.</para>
        /// </param>
        /// <param name = "value">
        ///   查询项的值
        /// </param>
        /// <param name = "container">
        ///   此查询项所属的查询容器的实例
        /// </param>
        /// <returns>
        ///   返回 <see cref = "ValueComponent" /> 所创建的实例，该实例表示查询项的值
        /// </returns>
        /// <exception cref = "System.ArgumentNullException">
        ///   为 <paramref name = "value" /> 指定的值不适于为指定的 <paramref name = "dbType" /> 创建相应的数据类型。
        /// </exception>
        public override ValueComponent CreateValueComponent(DbType dbType, object value, ISqlContainer container)
        {
            // A DbType with no registered OLE DB mapping falls back to OleDbType.Variant, so the
            // value is still created rather than rejected.
            return CreateValueComponent(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), value, container);
        }

        /// <summary>
        ///   使用指定的 <see cref = "OleDbType" /> 类型创建一个表示查询项值的实例
        /// </summary>
        /// <param name = "oleDbType">
        ///   值的 <see cref = "OleDbType" /> 类型
        /// </param>
        /// <param name = "value">
        ///   查询项的值
        /// </param>
        /// <param name = "container">
        ///   此查询项所属的查询容器的实例
        /// </param>
        /// <returns>
        ///   返回 <see cref = "ValueComponent" /> 所创建的实例，该实例表示查询项的值
        /// </returns>
        /// <exception cref = "System.ArgumentNullException">
        ///   为 <paramref name = "value" /> 指定的值不适于为指定的 <paramref name = "oleDbType" /> 创建值对象的实例。
        /// </exception>
        public virtual ValueComponent CreateValueComponent(OleDbType oleDbType, object value, ISqlContainer container)
        {
            return new OleDbValueComponent(oleDbType, value, container);
        }

        /// <summary>
        ///   创建 <see cref = "ISqlComponent" /> 的一个实例，用于查询指定的数据源
        /// </summary>
        /// <param name = "dataSchema">
        ///   要查询的数据源
        ///   <para />
        ///   用于指定表或视图的多种数据选项(string、DbSchema 或 DataTable)
        /// </param>
        /// <param name = "container">
        ///   SQL 容器的一个实例，用作此表对象所属的查询容器
        /// </param>
        /// <returns>
        ///   <see cref = "ISqlComponent" /> 的一个实例，用于执行一个查询
        /// </returns>
        /// <exception cref = "System.ArgumentNullException">
        ///   为 <paramref name = "dataSchema" /> 指定的实例类型在 <see cref = "TableFactory" /> 属性所引用的表创建器不受支持。
        /// </exception>
        /// <exception cref = "System.ArgumentException">
        ///   为 <paramref name = "dataSchema" /> 指定的实例类型在 <see cref = "TableFactory" /> 属性所引用的表创建器不受支持。
        /// </exception>
        public override ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
        {
            ISqlComponent table = null;

            // Only schema kinds accepted by the current table factory are wrapped; anything else
            // raises ArgumentException instead of producing a table that cannot render.
            if (TableFactory.IsValidType(dataSchema))
            {
                table = new OleDbSelectTable(dataSchema, container);
            }
            else
            {
                throw new ArgumentException(Resources.InvalidDataSchemaType);
            }
            return table;
        }

        /// <summary>
        ///   使用指定的异常信息和内部异常初始化一个新的 <see cref = "SqlObjectException" /> 类的实例
        /// </summary>
        /// <param name = "message">
        ///   描述错误的异常信息
        /// </param>
        /// <param name = "innerException">
        ///   导致当前异常的异常，如果 <paramref name = "innerException" /> 参数不为空引用，则为内部异常实例
        /// </param>
        /// <returns>
        ///   一个新创建的 <see cref = "SqlObjectException" /> 类的实例
        /// </returns>
        public override SqlObjectException CreateSqlObjectException(string message, Exception innerException)
        {
            return new OleDbSqlObjectException(message, innerException);
        }

        /// <summary>
        ///   返回一个新的 SQL 组件的呈现站点的实例
        /// </summary>
        /// <param name = "component">
        ///   包含站点的组件
        /// </param>
        /// <param name = "container">
        ///   <see cref = "ISqlContainer" /> 的一个实例
        /// </param>
        /// <param name = "mapper">
        ///   数据类型映射器
        /// </param>
        /// <returns>
        ///   SQL 组件的站点的一个实例
        /// </returns>
        public override ISqlSite CreateSqlSite(ISqlComponent component, ISqlContainer container, ISqlMapper mapper)
        {
            return new OleDbSite(component, container, mapper);
        }

        /// <summary>
        ///   使用创建一个新的 <see cref = "SelectFrom" /> 类的实例，用于查询指定的数据源
        /// </summary>
        /// <param name = "dataSchema">
        ///   要查询的数据源
        ///   <para />
        ///   用于指定表或视图的多种数据选项(string、DbSchema 或 DataTable)
        /// </param>
        /// <returns>
        ///   <see cref = "SelectFrom" /> 的一个实例
        /// </returns>
        /// <exception cref = "System.ArgumentNullException">
        ///   为 <paramref name = "dataSchema" /> 指定的实例类型在 <see cref = "TableFactory" /> 属性所引用的表创建器不受支持。
        /// </exception>
        /// <exception cref = "System.ArgumentException">
        ///   为 <paramref name = "dataSchema" /> 指定的实例类型在 <see cref = "TableFactory" /> 属性所引用的表创建器不受支持。
        /// </exception>
        public override SelectFrom CreateSelectFrom(object dataSchema)
        {
            // Unlike CreateTableForm, the schema is passed straight through here without checking
            // it against TableFactory.
            return new OleDbSelectFrom(dataSchema);
        }

        /// <summary>
        ///   使用指定的数据源创建 <see cref = "InsertInto" /> 类的一个新的实例
        /// </summary>
        /// <param name = "dataSchema">
        ///   要查询的数据源
        ///   <para />
        ///   用于指定表或视图的多种数据选项(string、DbSchema 或 DataTable)
        /// </param>
        /// <returns>
        ///   <see cref = "InsertInto" /> 类的一个新的实例
        /// </returns>
        public override InsertInto CreateInsertInto(object dataSchema)
        {
            return new OleDbInsertInto(dataSchema);
        }

        /// <summary>
        ///   使用指定的数据源创建 <see cref = "Update" /> 类的一个新的实例
        /// </summary>
        /// <param name = "dataSchema">
        ///   要查询的数据源
        ///   <para />
        ///   用于指定表或视图的多种数据选项(string、DbSchema 或 DataTable)
        /// </param>
        /// <returns>
        ///   <see cref = "Update" /> 类的一个新的实例
        /// </returns>
        public override Update CreateUpdate(object dataSchema)
        {
            return new OleDbUpdate(dataSchema);
        }
        /// <summary>
        ///   使用指定的数据源创建 <see cref = "DeleteFrom" /> 类的一个新的实例
        /// </summary>
        /// <param name = "dataSchema">
        ///   要查询的数据源
        ///   <para />
        ///   用于指定表或视图的多种数据选项(string、DbSchema 或 DataTable)
        /// </param>
        /// <returns>
        ///   <see cref = "DeleteFrom" /> 类的一个新的实例
        /// </returns>
        public override DeleteFrom CreateDeleteFrom(object dataSchema)
        {
            return new OleDbDeleteFrom(dataSchema);
        }

        /// <summary>
        ///   执行 <see cref = "TableFactory" /> 属性的获取器
        /// </summary>
        protected override void OnCreateTableFactory()
        {
            // Called when the table factory is first needed, so the OLE DB table factory is
            // installed lazily rather than in the constructor.
            SetTableFactory(new OleDbTableFactory());
        }

        /// <summary>
        ///   返回用于自定义命令和参数的参数标记
        /// </summary>
        /// <param name = "name">
        ///   参数的名称
        /// </param>
        /// <returns>
        ///   返回参数标记
        /// </returns>
        internal override string MakeParameterMarker(string name)
        {
            // OLE DB binds parameters by position, so every marker is "?" whatever the name; the
            // order in which parameters are added must match the order of markers in the command
            // text.
            return "?";
        }

        /// <summary>
        ///   返回用于自定义命令和参数的参数占位符
        /// </summary>
        /// <param name = "name">
        ///   参数的名称
        /// </param>
        /// <returns>
        ///   返回包含指定已命名参数的名称的参数占位符
        /// </returns>
        internal override string MakeParameterPlaceholder(string name)
        {
            // The placeholder keeps the name, e.g. "id" gives "@id", so parameters can still be
            // told apart even though the command text uses positional markers.
            return "@" + name;
        }

        /// <summary>
        ///   返回指定程序集的 <see cref = "DbProviderFactory" />
        /// </summary>
        /// <returns>
        ///   返回指定程序集的 <see cref = "DbProviderFactory" />
        /// </returns>
        internal override DbProviderFactory GetDbProviderFactory()
        {
            // Resolves the provider by its invariant name; this throws if the provider is not
            // registered in the machine or application configuration.
            return DbProviderFactories.GetFactory(ProviderName);
        }

        #endregion
    }
}

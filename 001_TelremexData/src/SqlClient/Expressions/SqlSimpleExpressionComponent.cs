using System;
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;

namespace Telremex.Data.SqlClient.Expressions
{
    /// <summary>
    /// 表示数据访问 SQL 语句中简单数据表达式片段的组件。
    /// <remarks>
    /// 此类通过对特定数据库选择实体类的委托构建 SQL 语句，适用于对 SQL 语句安全性较高的要求。
    /// </remarks>
    /// </summary>
    public class SqlSimpleExpressionComponent : SimpleExpressionComponent
    {
        #region Instance Fields ...

        /// <summary>
        /// Variant is the starting value; requesting Variant in the constructor leaves the base's
        /// DbType.Object placeholder in place.
        /// </summary>
        SqlDbType _sqlDbType = SqlDbType.Variant;

        #endregion

        #region Properties ...

        /// <summary>
        /// 获取数据参数的数据库类型。
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public SqlDbType SqlDbType { get { return GetSqlDbType(); } }

        #endregion

        #region Constructions and Destructor ...

        /// <summary>
        /// 使用指定的表达式值初始化 <see cref="SqlSimpleExpressionComponent"/> 类的新实例。
        /// </summary>
        /// <param name="value">表达式值。</param>
        /// <param name="container">SQL 容器。</param>
        public SqlSimpleExpressionComponent(object value, ISqlContainer container)
            : base(value, container)
        {
        }

        /// <summary>
        /// 使用指定的数据库类型和表达式值初始化 <see cref="SqlSimpleExpressionComponent"/> 类的新实例。
        /// </summary>
        /// <param name="sqlDbType">数据库类型。</param>
        /// <param name="value">表达式值。</param>
        /// <param name="container">SQL 容器。</param>
        public SqlSimpleExpressionComponent(SqlDbType sqlDbType, object value, ISqlContainer container)
            : base(DbType.Object, value, container)
        {
            // This replaces the DbType.Object placeholder passed to the base with the DbType
            // mapped back from sqlDbType.
            SetSqlDbType(sqlDbType);
        }

        #endregion

        #region Template Methods ...

        /// <summary>
        /// 获取数据提供程序类型的数据工厂方法。
        /// </summary>
        /// <remarks>
        /// 此方法提供的数据工厂用于生成与数据提供程序相关的数据访问类。
        /// </remarks>
        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// 设置数据库参数的数据库类型。
        /// </summary>
        /// <param name="dbType">数据库参数的数据库类型。</param>
        protected override void SetDbType(DbType dbType)
        {
            base.SetDbType(dbType);
            // Only the mapper's default SqlDbType is kept, so a specific SQL type set earlier is
            // replaced whenever SetDbType runs.
            _sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
        }

        /// <summary>
        /// 获取数据库参数的数据库类型。
        /// </summary>
        /// <returns>数据库参数的数据库类型。</returns>
        protected virtual SqlDbType GetSqlDbType()
        {
            return _sqlDbType;
        }

        /// <summary>
        /// 设置数据库参数的数据库类型。
        /// </summary>
        /// <param name="sqlDbType">数据库参数的数据库类型。</param>
        protected virtual void SetSqlDbType(SqlDbType sqlDbType)
        {
            if (!_sqlDbType.Equals(sqlDbType))
            {
                _sqlDbType = sqlDbType;
                // This calls base.SetDbType and not the override, so the remapping cannot
                // overwrite the SqlDbType just stored.
                base.SetDbType(SqlDbTypeMapper.Instance.GetDefaultDbType(sqlDbType));
            }
        }

        #endregion
    }
}

using System;
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;

namespace Telremex.Data.SqlClient.Expressions
{
    /// <summary>
    /// 表示数据访问 SQL 语句中二元表达式片段的组件。
    /// <remarks>
    /// 此类通过对特定数据库选择实体类的委托构建 SQL 语句，适用于对 SQL 语句安全性较高的要求。
    /// </remarks>
    /// </summary>
    public class SqlBinaryExpressionComponent : BinaryExpressionComponent
    {
        #region Instance Fields ...

        /// <summary>
        /// Variant is the starting value, so SetSqlDbType only pushes a DbType to the base when the
        /// requested type differs from Variant.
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
        /// 使用指定的第一表达式值、算术运算符和第二表达式值初始化
        /// <see cref="SqlBinaryExpressionComponent"/> 类的新实例。
        /// </summary>
        /// <param name="firstValue">第一表达式的值。</param>
        /// <param name="op">算术运算符。</param>
        /// <param name="secondValue">第二表达式的值。</param>
        /// <param name="container">SQL 容器。</param>
        public SqlBinaryExpressionComponent(object firstValue, ArithmeticOperator op, object secondValue,
            ISqlContainer container)
            : base(firstValue, op, secondValue, container)
        {
        }

        /// <summary>
        /// 使用指定的数据库类型、第一表达式值、算术运算符和第二表达式值初始化
        /// <see cref="SqlBinaryExpressionComponent"/> 类的新实例。
        /// </summary>
        /// <param name="sqlDbType">数据库类型。</param>
        /// <param name="firstValue">第一表达式的值。</param>
        /// <param name="op">算术运算符。</param>
        /// <param name="secondValue">第二表达式的值。</param>
        /// <param name="container">SQL 容器。</param>
        public SqlBinaryExpressionComponent(SqlDbType sqlDbType, object firstValue, ArithmeticOperator op,
            object secondValue, ISqlContainer container)
            : base(DbType.Object, firstValue, op, secondValue, container)
        {
            // The base received DbType.Object only as a placeholder; this call replaces it with
            // the SqlDbType and the DbType mapped back from it, unless the request is Variant.
            SetSqlDbType(sqlDbType);
        }

        /// <summary>
        /// 使用指定的第一表达式值、比较运算符和第二表达式值初始化
        /// <see cref="SqlBinaryExpressionComponent"/> 类的新实例。
        /// </summary>
        /// <param name="firstValue">第一表达式的值。</param>
        /// <param name="op">比较运算符。</param>
        /// <param name="secondValue">第二表达式的值。</param>
        /// <param name="container">SQL 容器。</param>
        public SqlBinaryExpressionComponent(object firstValue, ComparisonOperator op, object secondValue,
            ISqlContainer container)
            : base(firstValue, op, secondValue, container)
        {
        }

        /// <summary>
        /// 使用指定的数据库类型、第一表达式值、比较运算符和第二表达式值初始化
        /// <see cref="SqlBinaryExpressionComponent"/> 类的新实例。
        /// </summary>
        /// <param name="sqlDbType">数据库类型。</param>
        /// <param name="firstValue">第一表达式的值。</param>
        /// <param name="op">比较运算符。</param>
        /// <param name="secondValue">第二表达式的值。</param>
        /// <param name="container">SQL 容器。</param>
        public SqlBinaryExpressionComponent(SqlDbType sqlDbType, object firstValue, ComparisonOperator op,
            object secondValue, ISqlContainer container)
            : base(DbType.Object, firstValue, op, secondValue, container)
        {
            // Same as the arithmetic overload: the DbType.Object placeholder is replaced through
            // SetSqlDbType.
            SetSqlDbType(sqlDbType);
        }

        /// <summary>
        /// 使用指定的第一表达式值、逻辑运算符和第二表达式值初始化
        /// <see cref="SqlBinaryExpressionComponent"/> 类的新实例。
        /// </summary>
        /// <param name="firstValue">第一表达式的值。</param>
        /// <param name="op">逻辑运算符。</param>
        /// <param name="secondValue">第二表达式的值。</param>
        /// <param name="container">SQL 容器。</param>
        public SqlBinaryExpressionComponent(object firstValue, LogicalOperator op, object secondValue,
            ISqlContainer container)
            : base(firstValue, op, secondValue, container)
        {
        }

        /// <summary>
        /// 使用指定的数据库类型、第一表达式值、逻辑运算符和第二表达式值初始化
        /// <see cref="SqlBinaryExpressionComponent"/> 类的新实例。
        /// </summary>
        /// <param name="sqlDbType">数据库类型。</param>
        /// <param name="firstValue">第一表达式的值。</param>
        /// <param name="op">逻辑运算符。</param>
        /// <param name="secondValue">第二表达式的值。</param>
        /// <param name="container">SQL 容器。</param>
        public SqlBinaryExpressionComponent(SqlDbType sqlDbType, object firstValue, LogicalOperator op,
            object secondValue, ISqlContainer container)
            : base(DbType.Object, firstValue, op, secondValue, container)
        {
            // Same as the arithmetic overload: the DbType.Object placeholder is replaced through
            // SetSqlDbType.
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
            // The base stores the generic type first, then the SQL type is derived from it so the
            // two fields stay paired.
            base.SetDbType(dbType);
            // A DbType may map to several SqlDbTypes; only the mapper's default is kept, so a type
            // set through SetSqlDbType is lost when SetDbType is called later.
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
            // The equality check skips remapping when the type is unchanged, and it also means
            // asking for Variant while still on the initial Variant never reaches the base.
            if (!_sqlDbType.Equals(sqlDbType))
            {
                _sqlDbType = sqlDbType;
                // This calls base.SetDbType and not the override; the override would map back to a
                // default SqlDbType and overwrite the type just stored.
                base.SetDbType(SqlDbTypeMapper.Instance.GetDefaultDbType(sqlDbType));
            }
        }

        #endregion
    }
}

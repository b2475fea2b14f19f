/*
 * Represents one bound SQL parameter with an Oracle-specific type, backed by a single
 * OracleParameter. InitInstance fixes a parameter name and a SQL marker from OracleDataFactory.
 * Changing the type, the value or the parameter raises Changed. When Changed is set,
 * ComponentSqlBuilder creates a new OracleParameter, registers the marker text and the parameter
 * with the container, then clears the flag. The general DbType and the OracleDbType are kept in
 * step through OracleTypeMapper in both directions.
 */
using System;
using System.Data;
using Telremex.Data.Common;
using Oracle.DataAccess.Client;

namespace Telremex.Data.OracleClient.Common
{
    /// <summary>
    /// Oracle数据库的数值组件类。
    /// </summary>
    public class OracleValueComponent : ValueComponent
    {
        #region 域
        /// <summary>
        /// SetOracleDbType assigns and raises Changed only when the new type differs from this one,
        /// so passing the current type changes nothing.
        /// </summary>
        private OracleDbType oracleDbType = OracleDbType.Object;
        private OracleParameter oracleParameter = null;
        /// <summary>
        /// When true, the built parameter carries OracleDbType and Size even for a null value; when
        /// false, a null value leaves both to the provider.
        /// </summary>
        private bool nullAsNull = false;
        /// <summary>
        /// Filled by InitInstance: the identity yields both the OracleParameter name and the marker
        /// text registered as this component's SQL, so the two refer to the same parameter.
        /// </summary>
        private string parameterIdentity = string.Empty;
        private string baseParameterName = string.Empty;
        private string parameterSql = string.Empty;
        #endregion

        #region 属性
        /// <summary>
        /// 获取Oracle数据库的专用数据类型的标识符。
        /// </summary>
        /// <value>Oracle数据库的专用数据类型的标识符。</value>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public OracleDbType OracleDbType
        {
            get { return this.GetOracleDbType(); }
        }

        /// <summary>
        /// 获取参数的名称。
        /// </summary>
        /// <value>参数的名称。</value>
        new internal string BaseParameterName
        {
            // Hides the base member with the Oracle name made in InitInstance and stays empty
            // until InitInstance runs.
            get { return this.baseParameterName; }
        }

        /// <summary>
        /// 获取所属的数据工厂。
        /// </summary>
        /// <value>数据工厂。</value>
        internal OracleDataFactory CurrentFactory
        {
            // InitInstance dereferences this, so it depends on GetDataFactory returning an
            // OracleDataFactory.
            get { return this.GetDataFactory() as OracleDataFactory; }
        }
        #endregion

        #region 公用方法
        /// <summary>
        /// 构造一个新的OracleValueComponent的实例。
        /// </summary>
        /// <param name="oracleDbType">Oracle数据库的专用数据类型的标识符。</param>
        /// <param name="value">参数值。</param>
        /// <param name="container">SQL语句的容器。</param>
        public OracleValueComponent(OracleDbType oracleDbType,
            object value, ISqlContainer container)
            : this(oracleDbType, ParameterDirection.Input, value, container)
        {
        }

        /// <summary>
        /// 构造一个新的OracleValueComponent的实例。
        /// </summary>
        /// <param name="oracleDbType">Oracle数据库的专用数据类型的标识符。</param>
        /// <param name="direction">参数的方向。</param>
        /// <param name="value">参数值。</param>
        /// <param name="container">SQL语句的容器。</param>
        public OracleValueComponent(OracleDbType oracleDbType,
            ParameterDirection direction, object value, ISqlContainer container)
            : base(DbType.Object, direction, value, container)
        {
            // The base is given DbType.Object; this call then sets the base DbType to the one
            // OracleTypeMapper maps the Oracle type to, but only when the type differs from the
            // current one.
            this.SetOracleDbType(oracleDbType);
        }

        /// <summary>
        /// 构造一个新的OracleValueComponent的实例。
        /// </summary>
        /// <param name="oracleDbType">Oracle数据库的专用数据类型的标识符。</param>
        /// <param name="size">参数的最大长度值。</param>
        /// <param name="direction">参数的方向。</param>
        /// <param name="value">参数值。</param>
        /// <param name="container">SQL语句的容器。</param>
        public OracleValueComponent(OracleDbType oracleDbType,
            int size, ParameterDirection direction, object value, ISqlContainer container)
            : base(DbType.Object, size, direction, value, container)
        {
            this.SetOracleDbType(oracleDbType);
        }

        /// <summary>
        /// 构造一个新的OracleValueComponent的实例。
        /// </summary>
        /// <param name="oracleDbType">Oracle数据库的专用数据类型的标识符。</param>
        /// <param name="size">参数的最大长度值。</param>
        /// <param name="direction">参数的方向。</param>
        /// <param name="nullAsNull">是否对空值也指定数据类型和长度。</param>
        /// <param name="value">参数值。</param>
        /// <param name="container">SQL语句的容器。</param>
        internal OracleValueComponent(OracleDbType oracleDbType,
            int size, ParameterDirection direction, bool nullAsNull, object value, ISqlContainer container)
            : base(DbType.Object, size, direction, value, container)
        {
            this.SetOracleDbType(oracleDbType);
            // Only this internal constructor can set nullAsNull, so public constructors leave it
            // false.
            this.nullAsNull = nullAsNull;
        }
        #endregion

        #region 保护方法
        /// <summary>
        /// 获取所属的数据工厂。
        /// </summary>
        /// <returns>数据工厂。</returns>
        protected override DataFactory GetDataFactory()
        {
            // Fixed to the shared factory instance that CurrentFactory and InitInstance use.
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// 获取对应于Value的Oracle数据库的专用数据类型的标识符。
        /// </summary>
        /// <returns>Oracle数据库的专用数据类型的标识符。</returns>
        protected virtual OracleDbType GetOracleDbType()
        {
            return this.oracleDbType;
        }

        /// <summary>
        /// 获取OracleParameter。
        /// </summary>
        /// <returns>OracleParameter。</returns>
        protected virtual OracleParameter GetOracleParameter()
        {
            return this.oracleParameter;
        }

        /// <summary>
        /// 设置参数的数据类型标识。
        /// </summary>
        /// <param name="dbType">数据类型标识。</param>
        protected override void SetDbType(DbType dbType)
        {
            // Base first, then the Oracle type is re-derived from it, so setting a general DbType
            // replaces any Oracle type chosen earlier with that DbType's default.
            base.SetDbType(dbType);
            this.oracleDbType =
                OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType);
        }

        /// <summary>
        /// 设置参数的Oracle数据库的专用数据类型的标识符。
        /// </summary>
        /// <param name="oracleDbType">Oracle数据库的专用数据类型的标识符。</param>
        protected virtual void SetOracleDbType(OracleDbType oracleDbType)
        {
            if (!this.oracleDbType.Equals(oracleDbType))
            {
                this.oracleDbType = oracleDbType;
                // Calls base.SetDbType rather than the override, which would map the DbType back
                // and overwrite the Oracle type just assigned.
                base.SetDbType(
                    OracleTypeMapper.Instance.GetDefaultDbType(oracleDbType));
                base.Changed = true;
            }
        }

        /// <summary>
        /// 设置参数值，如果参数值为另一个ValueComponent，
        /// 则指定OracleParameter的值。
        /// </summary>
        /// <param name="value">参数值。</param>
        protected override void SetValue(object value)
        {
            // Copying from another ValueComponent writes straight into an existing
            // OracleParameter and does not set Changed, so the statement is reused; before
            // ComponentSqlBuilder has made one, Changed is set so that it is built.
            if (value is ValueComponent)
            {
                this._value = ((ValueComponent)value).Value;
                if (this.oracleParameter != null)
                {
                    // A C# null is written as DBNull.Value, the ADO.NET marker for a database
                    // NULL.
                    this.oracleParameter.Value
                        = base.Value == null ? DBNull.Value : base.Value;
                }
                else
                {
                    base.Changed = true;
                }
            }
            else if (this._value != value)
            {
                // The test above compares references: two separate boxed 5s count as different and
                // raise Changed, while passing the same object again does nothing.
                this._value = value;
                base.Changed = true;
            }
        }

        /// <summary>
        /// 设置OracleParameter。
        /// </summary>
        /// <param name="param">OracleParameter。</param>
        protected virtual void SetOracleParameter(OracleParameter param)
        {
            // Reference comparison; only a different parameter object raises Changed.
            if (this.oracleParameter != param)
            {
                this.oracleParameter = param;
                base.Changed = true;
            }
        }

        /// <summary>
        /// 构建参数。
        /// </summary>
        /// <returns>构建是否成功。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool componentSqlBuilt = false;

            // With no change since the last build, the existing parameter and its registration are
            // kept and success is still reported; no path returns false.
            if (base.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                // A fresh OracleParameter is made on each build, replacing any earlier one. The
                // field is assigned directly, so SetOracleParameter's Changed logic is bypassed.
                this.oracleParameter = new OracleParameter(
                    this.baseParameterName, null);
                this.oracleParameter.Direction = base.Direction;

                // Example: with Value null and nullAsNull false, the parameter gets only its name,
                // direction and DBNull.Value. With nullAsNull true, the same null value also gets
                // OracleDbType and Size.
                if (this.nullAsNull)
                {
                    this.oracleParameter.OracleDbType = this.OracleDbType;
                    this.oracleParameter.Size = base.Size;
                    this.oracleParameter.Value
                        = base.Value == null ? DBNull.Value : base.Value;
                }
                else if (base.Value == null)
                {
                    this.oracleParameter.Value = DBNull.Value;
                }
                else
                {
                    this.oracleParameter.OracleDbType = this.OracleDbType;
                    this.oracleParameter.Size = base.Size;
                    this.oracleParameter.Value = base.Value;
                }

                // Without a container the parameter is built but registered nowhere. Changed is
                // still cleared, so it is not rebuilt until something else changes.
                if (container != null)
                {
                    container.RegisterSql(
                        this, this.parameterSql);
                    container.RegisterParameter(
                        this, new IDataParameter[] { this.oracleParameter });
                }

                componentSqlBuilt = true;
                base.Changed = false;
            }
            else
            {
                componentSqlBuilt = true;
            }

            return componentSqlBuilt;
        }

        /// <summary>
        /// 初始化实例。
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();
            // base.InitInstance runs first, then this instance draws its own identity from
            // UniqueNames.Parameter.
            this.parameterIdentity
                = UniqueNames.Parameter.Next();
            this.baseParameterName
                = this.CurrentFactory.GetParameterName(this.parameterIdentity);
            this.parameterSql
                = this.CurrentFactory.GetParameterMarker(this.parameterIdentity);
        }
        #endregion
    }
}

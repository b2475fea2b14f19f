using System;
using System.Data;
using System.Data.OracleClient;
using Telremex.Data;
using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// Represents a value in Oracle.
    /// </summary>
    public class OracleValueComponent : ValueComponent
    {
        private string parameterKey = string.Empty;
        private string parameterName = string.Empty;
        private string parameterSql = string.Empty;
        /// <summary>
        /// Starts as VarChar, so if a constructor passes VarChar, SetOracleType sees no difference
        /// and leaves DbType and Changed untouched.
        /// </summary>
        private OracleType oracleType = OracleType.VarChar;
        private OracleParameter oracleParam = null;

        /// <summary>
        /// Gets the OracleType.
        /// </summary>
        public OracleType OracleType
        {
            get
            {
                return GetOracleType();
            }
        }

        #region "Internal Property"
        internal string ParameterName
        {
            get
            {
                return parameterName;
            }
        }

        internal OracleDataFactory OracleFactory
        {
            get
            {
                return GetDataFactory() as OracleDataFactory;
            }
        }
        #endregion

        /// <summary>
        /// Create a new instance of OracleValueComponent.
        /// </summary>
        /// <param name="oracleType">The OracleType of the value.</param>
        /// <param name="value">The value object.</param>
        /// <param name="container">The container object.</param>
        public OracleValueComponent(OracleType oracleType, object value,
            ISqlContainer container)
            : this(oracleType, ParameterDirection.Input, value, container)
        {
        }

        /// <summary>
        ///  Create a new instance of OracleValueComponent.
        /// </summary>
        /// <param name="oracleType">The OracleType of the value.</param>
        /// <param name="direction">The ParameterDirection of the value.</param>
        /// <param name="value">The value object.</param>
        /// <param name="container">The container object.</param>
        public OracleValueComponent(OracleType oracleType, ParameterDirection direction,
            object value, ISqlContainer container)
            : base(DbType.Object, direction, value, container)
        {
            SetOracleType(oracleType);
        }

        /// <summary>
        /// Returns true whether or not anything was rebuilt, so callers get success either way. A
        /// new parameter is built and registered only after a change, and the flag is cleared
        /// afterwards so repeated builds do not register it again.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool res = false;
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();
                // A fresh parameter is created on every rebuild rather than reused, so the
                // container receives a new object each time the value changes.
                oracleParam = new OracleParameter(parameterName, null);
                oracleParam.OracleType = OracleType;
                oracleParam.Direction = Direction;
                // A null value is sent as DBNull.Value, because the provider does not treat a
                // plain null as a database null.
                oracleParam.Value = Value == null ? DBNull.Value : Value;
                // Without a container the parameter is still built and stored, but neither the SQL
                // placeholder nor the parameter is registered anywhere.
                if (container != null)
                {
                    container.RegisterSql(this, parameterSql);
                    container.RegisterParameter(this, oracleParam);
                }
                res = true;
                Changed = false;
            }
            else
            {
                res = true;
            }
            return res;
        }

        protected override Common.DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        protected virtual OracleType GetOracleType()
        {
            return oracleType;
        }

        /// <summary>
        /// Gets the OracleParameter.
        /// </summary>
        /// <returns>The OracleParameter.</returns>
        protected virtual OracleParameter GetOracleParameter()
        {
            return oracleParam;
        }

        /// <summary>
        /// Sets the OracleParameter.
        /// </summary>
        /// <param name="param">The OracleParameter to use.</param>
        protected virtual void SetOracleParameter(OracleParameter param)
        {
            if (oracleParam != param)
            {
                oracleParam = param;
                Changed = true;
            }
        }

        /// <summary>
        /// Sets the new OracleType of the component.
        /// </summary>
        /// <param name="oracleType">The new OracleType.</param>
        protected virtual void SetOracleType(OracleType oracleType)
        {
            if(!this.oracleType.Equals(oracleType))
            {
                this.oracleType = oracleType;
                // Keeps the base DbType consistent with the Oracle type, since the base
                // constructor was given DbType.Object.
                SetDbType(OracleTypeMapper.Instance.GetDefaultDbType(oracleType));
                Changed = true;
            }
        }

        /// <summary>
        /// Each instance gets its own key, so two values in one statement never share a parameter
        /// name or placeholder. The name and SQL text both come from that same key.
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();
            parameterKey = UniqueKeyGenerator.Instance.NewKey();
            parameterName = OracleFactory.GetParameterName(parameterKey);
            parameterSql = OracleFactory.GetParameterSql(parameterKey);
        }
    }
}

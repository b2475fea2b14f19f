using System;
using System.ComponentModel;
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Oracle.DataAccess.Client;

namespace Telremex.Data.OracleClient.Expressions
{
    /// <summary>
    /// The OracleSimpleExpressionComponent class specifies a component of
    /// Oracle expression condition.
    /// </summary>
    public class OracleSimpleExpressionComponent : SimpleExpressionComponent
    {
        /// <summary>
        /// Object is the Oracle type used until a DbType or Oracle type is set.
        /// </summary>
        private OracleDbType oracleDbType = OracleDbType.Object;

        /// <summary>
        /// Gets the type of the oracle data.
        /// </summary>
        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleDbType OracleDbType
        {
            get
            {
                return GetOracleDbType();
            }
        }

        /// <summary>
        /// Constructs the OracleSimpleExpressionComponent object.
        /// </summary>
        /// <param name="value">The value of this component.</param>
        /// <param name="container">The owner of this component.</param>
        public OracleSimpleExpressionComponent(object value, ISqlContainer container)
            : base(value, container) { }

        /// <summary>
        /// Constructs the OracleSimpleExpressionComponent object.
        /// </summary>
        /// <param name="oracleDbType">The type of the oracle data.</param>
        /// <param name="value">The value of this component.</param>
        /// <param name="container">The owner of this component.</param>
        public OracleSimpleExpressionComponent(OracleDbType oracleDbType, object value, ISqlContainer container)
            : base(DbType.Object, value, container)
        {
            SetOracleDbType(oracleDbType);
        }

        /// <summary>
        /// Gets a data factory provider for the SqlComponent object.
        /// </summary>
        /// <returns>The data factory object that provides the correct functionality.</returns>
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// Sets the DbType as well as company the oracle data type.
        /// </summary>
        /// <param name="dbType">The DbType to set.</param>
        protected override void SetDbType(DbType dbType)
        {
            // Setting a DbType also resets the Oracle type to the mapper's default for that
            // DbType, so the two types stay in step.
            base.SetDbType(dbType);

            oracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType);
        }

        /// <summary>
        /// Gets the type of the oracle data.
        /// </summary>
        protected virtual OracleDbType GetOracleDbType()
        {
            return oracleDbType;
        }

        /// <summary>
        /// Sets the type of the oracle data as well as company the DbType.
        /// </summary>
        /// <param name="oracleDbType">The type of the oracle data to set.</param>
        protected virtual void SetOracleDbType(OracleDbType oracleDbType)
        {
            // An unchanged Oracle type is skipped, so the DbType is not reset to the mapper
            // default.
            if (!oracleDbType.Equals(this.oracleDbType))
            {
                this.oracleDbType = oracleDbType;
                // This calls the base SetDbType directly; the override would map the DbType back
                // and could replace the Oracle type just set.
                base.SetDbType(OracleTypeMapper.Instance.GetDefaultDbType(oracleDbType));
            }
        }
    }
}

/*
 * Keeps an Oracle-specific type alongside the provider-neutral DbType of a binary expression, and
 * uses OracleTypeMapper to keep the two in step. Setting a DbType derives the default Oracle type
 * for it, and setting an Oracle type derives the default DbType.
 */
using System;
using System.ComponentModel;
using System.Data;
using Oracle.DataAccess.Client;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;

namespace Telremex.Data.OracleClient.Expressions
{
    public class OracleBinaryExpressionComponent : BinaryExpressionComponent
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleDbType OracleDbType { get { return GetOracleDbType(); } }

        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// The base is updated first and the Oracle type is then overwritten with the mapper's
        /// default for the new DbType, so any Oracle type chosen earlier is lost.
        /// </summary>
        protected override void SetDbType(DbType dbType)
        {
            base.SetDbType(dbType);

            oracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType);
        }

        protected virtual OracleDbType GetOracleDbType() { return oracleDbType; }
        /// <summary>
        /// Calls base.SetDbType rather than the override, so the mapped DbType does not feed back
        /// and replace the chosen Oracle type with a default. A type equal to the stored one
        /// changes nothing, including the base DbType.
        /// </summary>
        protected virtual void SetOracleDbType(OracleDbType oracleDbType)
        {
            if (!this.oracleDbType.Equals(oracleDbType))
            {
                this.oracleDbType = oracleDbType;
                base.SetDbType(OracleTypeMapper.Instance.GetDefaultDbType(oracleDbType));
            }
        }

        public OracleBinaryExpressionComponent(object firstValue, ArithmeticOperator op, object secondValue, ISqlContainer container) : base(firstValue, op, secondValue, container) { }
        /// <summary>
        /// The base receives DbType.Object as a placeholder. SetOracleDbType then replaces it with
        /// the DbType mapped from the given Oracle type, unless that Oracle type is already the
        /// stored one.
        /// </summary>
        public OracleBinaryExpressionComponent(OracleDbType oracleDbType, object firstValue, ArithmeticOperator op, object secondValue, ISqlContainer container) : base(DbType.Object, firstValue, op, secondValue, container) { SetOracleDbType(oracleDbType); }
        public OracleBinaryExpressionComponent(object firstValue, ComparisonOperator op, object secondValue, ISqlContainer container) : base(firstValue, op, secondValue, container) { }
        public OracleBinaryExpressionComponent(OracleDbType oracleDbType, object firstValue, ComparisonOperator op, object secondValue, ISqlContainer container) : base(DbType.Object, firstValue, op, secondValue, container) { SetOracleDbType(oracleDbType); }
        public OracleBinaryExpressionComponent(object firstValue, LogicalOperator op, object secondValue, ISqlContainer container) : base(firstValue, op, secondValue, container) { }
        public OracleBinaryExpressionComponent(OracleDbType oracleDbType, object firstValue, LogicalOperator op, object secondValue, ISqlContainer container) : base(DbType.Object, firstValue, op, secondValue, container) { SetOracleDbType(oracleDbType); }
        private OracleDbType oracleDbType = OracleDbType.Object;
    }
}

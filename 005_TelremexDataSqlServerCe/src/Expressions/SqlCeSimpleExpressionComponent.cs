/*
 * Keeps a SQL Server CE SqlDbType in step with the general DbType of a literal expression. Setting
 * either type converts it to the default of the other through SqlDbTypeMapper. The SqlDbType
 * constructor starts from DbType.Object and then applies the given SqlDbType.
 */
using System;
using System.ComponentModel;
using System.Data;

using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;

namespace Telremex.Data.SqlServerCe.Expressions
{
    public class SqlCeSimpleExpressionComponent : SimpleExpressionComponent
    {
        /// <summary>
        /// Gets the SQL db type of the value of current expression.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlDbType SqlDbType
        {
            get { return GetSqlDbType(); }
        }

        private SqlDbType _sqlDbType = SqlDbType.Variant;

        public SqlCeSimpleExpressionComponent(object value, ISqlContainer container)
            : base(value, container)
        { }
        public SqlCeSimpleExpressionComponent(SqlDbType sqlDbType, object value, ISqlContainer container) :
            base(DbType.Object, value, container)
        {
            SetSqlDbType(sqlDbType);
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlCeDataFactory.Instance;
        }
        protected override void SetDbType(DbType dbType)
        {
            base.SetDbType(dbType);
            // Overwrites any earlier SqlDbType with the mapped default.
            _sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
        }
        protected virtual SqlDbType GetSqlDbType()
        {
            return _sqlDbType;
        }
        protected virtual void SetSqlDbType(SqlDbType sqlDbType)
        {
            if (!_sqlDbType.Equals(sqlDbType))
            {
                _sqlDbType = sqlDbType;
                // Calls the base setter directly so this class's SetDbType override does not map
                // back and replace the SqlDbType just chosen.
                base.SetDbType(SqlDbTypeMapper.Instance.GetDefaultDbType(sqlDbType));
            }
        }
    }
}

using System;
using System.Data;
using MySql.Data.MySqlClient;

using Telremex.Data.Common;
using Telremex.Data.MySql.Common;

namespace Telremex.Data.MySql.Expressions {
    /// <summary>
    /// Represents an expression component that action on two binary operands.
    /// </summary>
    public class MySqlBinaryExpressionComponent : BinaryExpressionComponent {
        /// <summary>
        /// Blob is the type reported when no MySQL type is given and SetDbType has not set another
        /// one.
        /// </summary>
        private MySqlDbType mySqlDbType = MySqlDbType.Blob;

        /// <summary>
        /// Gets the MySQL-specific type of the data.
        /// </summary>
        /// <value>The MySQL-specific type of the data.</value>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public MySqlDbType MySqlDbType {
            get {
                return GetMySqlDbType();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MySqlBinaryExpressionComponent"/> class.
        /// </summary>
        /// <param name="firstValue">The left operand of the expression.</param>
        /// <param name="op">The arithmetic operator to compare the values.</param>
        /// <param name="secondValue">The right operand of the expression.</param>
        /// <param name="container">The <see cref="ISqlContainer"/> that contains the component.</param>
        public MySqlBinaryExpressionComponent(object firstValue, ArithmeticOperator op, object secondValue, ISqlContainer container)
            : base(firstValue, op, secondValue, container) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MySqlBinaryExpressionComponent"/> class.
        /// </summary>
        /// <param name="mySqlDbType">The MySQL-specific type of the data.</param>
        /// <param name="firstValue">The left operand of the expression.</param>
        /// <param name="op">The arithmetic operator to compare the values.</param>
        /// <param name="secondValue">The right operand of the expression.</param>
        /// <param name="container">The <see cref="ISqlContainer"/> that contains the component.</param>
        public MySqlBinaryExpressionComponent(MySqlDbType mySqlDbType, object firstValue, ArithmeticOperator op, object secondValue, ISqlContainer container)
            : base(DbType.Object, firstValue, op, secondValue, container) {
            SetMySqlDbType(mySqlDbType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MySqlBinaryExpressionComponent"/> class.
        /// </summary>
        /// <param name="firstValue">The left operand of the expression.</param>
        /// <param name="op">The comparison operator to compare the values.</param>
        /// <param name="secondValue">The right operand of the expression.</param>
        /// <param name="container">The <see cref="ISqlContainer"/> that contains the component.</param>
        public MySqlBinaryExpressionComponent(object firstValue, ComparisonOperator op, object secondValue, ISqlContainer container)
            : base(firstValue, op, secondValue, container) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MySqlBinaryExpressionComponent"/> class.
        /// </summary>
        /// <param name="mySqlDbType">The MySQL-specific type of the data.</param>
        /// <param name="firstValue">The left operand of the expression.</param>
        /// <param name="op">The comparison operator to compare the values.</param>
        /// <param name="secondValue">The right operand of the expression.</param>
        /// <param name="container">The <see cref="ISqlContainer"/> that contains the component.</param>
        public MySqlBinaryExpressionComponent(MySqlDbType mySqlDbType, object firstValue, ComparisonOperator op, object secondValue, ISqlContainer container)
            : base(DbType.Object, firstValue, op, secondValue, container) {
            SetMySqlDbType(mySqlDbType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MySqlBinaryExpressionComponent"/> class.
        /// </summary>
        /// <param name="firstValue">The left operand of the expression.</param>
        /// <param name="op">The logical operator to compare the values.</param>
        /// <param name="secondValue">The right operand of the expression.</param>
        /// <param name="container">The <see cref="ISqlContainer"/> that contains the component.</param>
        public MySqlBinaryExpressionComponent(object firstValue, LogicalOperator op, object secondValue, ISqlContainer container)
            : base(firstValue, op, secondValue, container) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MySqlBinaryExpressionComponent"/> class.
        /// </summary>
        /// <param name="mySqlDbType">The MySQL-specific type of the data.</param>
        /// <param name="firstValue">The left operand of the expression.</param>
        /// <param name="op">The logical operator to compare the values.</param>
        /// <param name="secondValue">The right operand of the expression.</param>
        /// <param name="container">The <see cref="ISqlContainer"/> that contains the component.</param>
        public MySqlBinaryExpressionComponent(MySqlDbType mySqlDbType, object firstValue, LogicalOperator op, object secondValue, ISqlContainer container)
            : base(DbType.Object, firstValue, op, secondValue, container) {
            SetMySqlDbType(mySqlDbType);
        }

        /// <summary>
        /// Gets a <see cref="DataFactory"/> object that handles the actions specific to a certain implementations.
        /// </summary>
        /// <returns>The <see cref="DataFactory"/> object that handles the actions specific to a certain implementations.</returns>
        protected override DataFactory GetDataFactory() {
            return MySqlDataFactory.Instance;
        }

        /// <summary>
        /// Determines the type of the data.
        /// </summary>
        /// <param name="dbType">One of the System.Data.DbType values.</param>
        protected override void SetDbType(DbType dbType) {
            // Keeps the two type fields paired: every generic DbType set here also resets the
            // MySQL type to the mapper's default for it.
            base.SetDbType(dbType);
            mySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType);
        }

        /// <summary>
        /// Gets the MySQL-specific type of the data.
        /// </summary>
        /// <returns>The MySQL-specific type of the data.</returns>
        protected virtual MySqlDbType GetMySqlDbType() {
            return mySqlDbType;
        }

        /// <summary>
        /// Determines the MySQL-specific type of the data.
        /// </summary>
        /// <param name="mySqlDbType">One of the <see cref="MySqlDbType"/> values.</param>
        protected virtual void SetMySqlDbType(MySqlDbType mySqlDbType) {
            // Returns early when the type is unchanged, so passing Blob leaves the generic type as
            // the base constructor set it.
            if(!this.mySqlDbType.Equals(mySqlDbType)) {
                this.mySqlDbType = mySqlDbType;
                // Calls base.SetDbType directly, because the override would map the DbType back
                // and overwrite the MySQL type just stored.
                base.SetDbType(MySqlDbTypeMapper.Instance.GetDefaultDbType(mySqlDbType));
            }
        }
    }
}

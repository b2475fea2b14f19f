/*
 * Turns one arithmetic operator into its SQL symbol and hands that text to the owning container.
 * Setting the operator clears the cached text and raises Changed, which the base class broadcasts
 * to the container. A later ComponentSqlBuilder call rebuilds the symbol and registers it. The
 * order needed is: set the operator, then call the builder before reading the container's SQL.
 */
namespace Telremex.Data.Common {
    using System;

    /// <summary>
    /// The operator and its cached SQL text go stale together and are rebuilt together.
    /// </summary>
    public class ArithmeticOperatorComponent : SqlComponentBase {
        private ArithmeticOperator _operator;
        private string _sb = string.Empty;

        public ArithmeticOperator Operator {
            get {
                return GetArithmeticOperator();
            }
            set {
                SetArithmeticOperator(value);
            }
        }

        #region Constructor

        /// <summary>
        /// The component first asks the container to add it, then sets the operator, so the Changed
        /// broadcast can reach that container.
        /// </summary>
        public ArithmeticOperatorComponent(ArithmeticOperator value, ISqlContainer container) {
            SetSqlContainer(container);
            SetArithmeticOperator(value);
        }

        #endregion

        #region Get Methods

        protected virtual ArithmeticOperator GetArithmeticOperator() {
            return this._operator;
        }

        #endregion

        #region Set Methods

        protected virtual void SetArithmeticOperator(ArithmeticOperator value) {
            // An equal value returns early, so nothing is cleared or broadcast.
            if (!this._operator.Equals(value)) {
                this._operator = value;
                _sb = string.Empty;
                
                Changed = true;
            }
        }

        #endregion

        /// <summary>
        /// It rebuilds and registers only while Changed is set, and it returns true in both
        /// branches. Clearing Changed does not broadcast, because the base only notifies on true.
        /// </summary>
        protected override bool ComponentSqlBuilder() {
            bool result = false;

            if (Changed) {
                ISqlContainer container = GetSqlContainer();
                _sb = GetArithmeticOperatorSql(this._operator);
                if (container != null) {
                    container.RegisterSql(this, _sb);
                }
                Changed = false;
                result = true;
            } else {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Maps each operator to one character, for example Modulo to "%". Any undefined enum value
        /// throws ArgumentOutOfRangeException naming "Operator".
        /// </summary>
        internal static string GetArithmeticOperatorSql(ArithmeticOperator value) {
            switch (value) {
                case ArithmeticOperator.Add:
                    return "+";
                case ArithmeticOperator.Subtract:
                    return "-";
                case ArithmeticOperator.Multiply:
                    return "*";
                case ArithmeticOperator.Divide:
                    return "/";
                case ArithmeticOperator.Modulo:
                    return "%";
                default:
                    throw new ArgumentOutOfRangeException("Operator");
            }
        }
    }
}

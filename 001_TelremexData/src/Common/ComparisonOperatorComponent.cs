/*
 * Turns a ComparisonOperator value into its SQL symbol and registers that text with the owning
 * container. Setting a different operator clears the cached text and marks the component Changed.
 * The next ComponentSqlBuilder call then rebuilds the symbol, registers it with a null parameter
 * and clears the flag.
 */
namespace Telremex.Data.Common
{
    public class ComparisonOperatorComponent : SqlComponentBase
    {
        public ComparisonOperator Operator
        {
            get
            {
                return GetCompareOperator();
            }
            set
            {
                SetCompareOperator( value );
            }
        }

        /// <summary>
        /// Starts as Equal, so passing Equal to the constructor does not set Changed here. Whether
        /// the first build registers anything then depends on the Changed value the base class
        /// starts with.
        /// </summary>
        private ComparisonOperator _Operator = ComparisonOperator.Equal;
        private string _Buffer = string.Empty;

        /// <param name="value"></param>
        /// <param name="container"></param>
        public ComparisonOperatorComponent( ComparisonOperator value, ISqlContainer container )
        {
            SetSqlContainer( container );
            SetCompareOperator( value );
        }

        /// <returns></returns>
        protected virtual ComparisonOperator GetCompareOperator()
        {
            return _Operator;
        }

        /// <param name="value"></param>
        protected virtual void SetCompareOperator( ComparisonOperator value )
        {
            // Assigning the operator it already holds is a no-op, so the cached text and the
            // Changed flag move only on a real change.
            if( ! _Operator.Equals( value ) )
            {
                _Operator = value;
                _Buffer = string.Empty;
                Changed = true;
            }
        }

        /// <returns></returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            // When nothing changed, the earlier registration stands and the method still reports
            // success. It returns true on both paths and fails only by throwing for an unknown
            // operator.
            if( Changed == true )
            {
                ISqlContainer container = GetSqlContainer();
                // Example: NotEqual maps to "<>" and LessOrEqual maps to "<=".
                _Buffer = SelectCompareOperator( _Operator );
                if( container != null )
                {
                    container.RegisterSql( this, _Buffer );
                    // An operator carries no values, so a null parameter is registered next to its
                    // SQL.
                    container.RegisterParameter( this, null );
                }
                // The flag is cleared even when there was no container to register with, so a
                // container attached later gets nothing until the operator changes again.
                Changed = false;
                result = true;
            }
            else
            {
                result = true;
            }
            return result;
        }

        internal static string SelectCompareOperator( ComparisonOperator cmpOperator )
        {
            switch( cmpOperator )
            {
            case ComparisonOperator.Greater:
                return ">";
            case ComparisonOperator.GreaterOrEqual:
                return ">=";
            case ComparisonOperator.Less:
                return "<";
            case ComparisonOperator.LessOrEqual:
                return "<=";
            case ComparisonOperator.NotEqual:
                return "<>";
            case ComparisonOperator.Equal:
                return "=";
            default:
                // Any value outside the six listed members, such as an integer cast to the enum,
                // throws ArgumentOutOfRangeException naming "Operator".
                throw new System.ArgumentOutOfRangeException( "Operator" );
            }
        }
    }
}

/*
 * Emits an opening or closing round bracket into the container's SQL. Changing the bracket clears
 * the cached text and sets Changed. ComponentSqlBuilder then picks "(" or ")", registers it and
 * clears the flag. Unlike the comparison and DISTINCT components, it registers no parameter.
 */
namespace Telremex.Data.Common
{
    public class CurveBracketComponent : SqlComponentBase
    {
        public CurveBracket Bracket
        {
            get
            {
                return GetCurveBracket();
            }
            set
            {
                SetCurveBracket( value );
            }
        }

        /// <summary>
        /// Has no initializer, so it starts at the enum's zero value. Passing that same value to
        /// the constructor leaves Changed as the base class set it.
        /// </summary>
        private CurveBracket _Bracket;
        private string _Buffer = string.Empty;

        /// <param name="value"></param>
        /// <param name="container"></param>
        public CurveBracketComponent( CurveBracket value, ISqlContainer container )
        {
            SetCurveBracket( value );
            SetSqlContainer( container );
        }

        /// <returns></returns>
        protected virtual CurveBracket GetCurveBracket()
        {
            return _Bracket;
        }
        /// <param name="value"></param>
        protected virtual void SetCurveBracket( CurveBracket value )
        {
            if( ! _Bracket.Equals( value ) )
            {
                _Bracket = value;
                _Buffer = string.Empty;
                Changed = true;
            }
        }

        /// <returns></returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if( Changed == true )
            {
                ISqlContainer container = GetSqlContainer();
                switch( _Bracket )
                {
                case CurveBracket.Close:
                    _Buffer = ")";
                    break;
                case CurveBracket.Open:
                    _Buffer = "(";
                    break;
                default:
                    // A value other than Open or Close throws before Changed is cleared, so the
                    // next build tries again and throws again until a valid bracket is set.
                    throw new System.ArgumentOutOfRangeException( "Bracket" );
                }
                if( container != null )
                {
                    container.RegisterSql( this, _Buffer );
                }
                Changed = false;
                result = true;
            }
            else
            {
                result = true;
            }
            return result;
        }
    }
}

/*
 * Emits the DISTINCT keyword. It has no setter of its own, so it registers only if the base class
 * has Changed set when ComponentSqlBuilder runs. After that the flag is cleared, and later builds
 * return true without registering again.
 */
namespace Telremex.Data.Common
{
    public sealed class DistinctComponent : SqlComponentBase
    {
        /// <param name="container"></param>
        public DistinctComponent( ISqlContainer container )
        {
            SetSqlContainer( container );
        }

        /// <returns></returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if( Changed == true )
            {
                ISqlContainer container = GetSqlContainer();
                if( container != null )
                {
                    container.RegisterSql( this, "DISTINCT" );
                    // The keyword carries no values, so a null parameter is registered alongside
                    // it.
                    container.RegisterParameter( this, null );
                }
                result = true;
                Changed = false;
            }
            else
            {
                result = true;
            }
            return result;
        }
    }
}

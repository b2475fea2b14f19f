/*
 * Holds one Parameter on behalf of its container and reports it through both a public and an
 * explicit interface property. Assigning a value that differs under != replaces it and sets
 * Changed so the container rebuilds. Subclasses supply the DataFactory.
 */
namespace Telremex.Data.Common
{
    public abstract class ParameterComponent : SqlComponentBase, IParameterComponent
    {
        /// <summary>
        /// Hidden from editor member lists entirely. Callers can still reach the same value through
        /// IParameterComponent.Parameter.
        /// </summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
        public Parameter Parameter
        {
            get
            {
                return GetParameter();
            }
        }
        /// <summary>
        /// Tests the held parameter's Value against Column.DEFAULT, not against null. A parameter
        /// holding that marker counts as null here.
        /// </summary>
        internal bool IsNull
        {
            get
            {
                return _Parameter.Value == Column.DEFAULT;
            }
        }

        private Parameter _Parameter;

        /// <param name="param"></param>
        /// <param name="container"></param>
        public ParameterComponent( Parameter param, ISqlContainer container )
        {
            SetParameter( param );
            SetSqlContainer( container );
        }

        /// <returns></returns>
        protected virtual Parameter GetParameter()
        {
            return _Parameter;
        }
        /// <param name="value"></param>
        protected virtual void SetParameter( Parameter value )
        {
            // Assigning the parameter already held leaves Changed untouched, so no rebuild is
            // triggered.
            if( _Parameter != value )
            {
                _Parameter = value;
                Changed = true;
            }
        }
        Parameter IParameterComponent.Parameter
        {
            get
            {
                return GetParameter();
            }
        }

        /// <returns></returns>
        protected abstract DataFactory GetDataFactory();
    }
}

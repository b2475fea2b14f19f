/*
 * Builds parameter components for SQL Server. CreateExpressionComponent wraps each non-null
 * Parameter in a SqlParameterComponent and passes it the collection's current FixedName value, and
 * both types use SqlDataFactory.Instance as their factory. Changing FixedName later marks the
 * collection Changed, but components already created keep the bool they were given.
 */
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient.Common{
    public class SqlParameterCollectionComponent:ParameterCollectionComponent{
        private bool fixedName = false;
        
        public bool FixedName{
            get{
                return fixedName;
            }
            set{
                // Only a real change sets Changed, so assigning the same value leaves Changed
                // untouched.
                if(fixedName != value){
                    fixedName = value;
                    this.Changed = true;
                }
            }
        }
        internal SqlDataFactory SqlDataFactory{
            get{
                return GetDataFactory() as SqlDataFactory;
            }
        }
        #region Constructors
        public SqlParameterCollectionComponent(ISqlContainer container):base(false,container){
        }
        public SqlParameterCollectionComponent(bool usingCurveBracket,ISqlContainer container):base(usingCurveBracket,container){
        }
        #endregion
        protected override DataFactory GetDataFactory(){
            return SqlDataFactory.Instance;
        }
        protected override ISqlComponent CreateExpressionComponent(ISqlContainer container,Parameter param){
            ISqlComponent ret = null;

            // A null param gives a null component instead of throwing.
            if(param != null){
                ret = new SqlParameterComponent(param,this.FixedName,container);            
            }

            return ret;
        }
    }
}

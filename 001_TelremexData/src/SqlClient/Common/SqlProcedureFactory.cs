/*
 * Finds the ProcedureAttribute on a type. GetAttribute accepts either a Type or any object, and
 * for an object it checks the object's runtime type. Inherited attributes are not searched, only
 * the first match is returned, and null comes back when none is present.
 */
using System;

using Telremex.Data.Common;

namespace Telremex.Data.SqlClient.Common{
    public class SqlProcedureFactory:ProcedureFactory{
        internal ProcedureAttribute GetAttribute(object dataSchema){
            if(dataSchema == null) throw new ArgumentNullException("dataSchema");
            
            Type runTimeType = null;

            if(dataSchema is System.Type){
                runTimeType = dataSchema as System.Type;
            }
            else{
                runTimeType = dataSchema.GetType();
            }

            object[] attrs = runTimeType.GetCustomAttributes(typeof(ProcedureAttribute),false);
            if(attrs != null && attrs.Length>0){
                return attrs[0] as ProcedureAttribute;
            }

            return null;
        }
    }
}

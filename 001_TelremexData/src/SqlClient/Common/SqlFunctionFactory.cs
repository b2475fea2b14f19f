using System;
using System.Data.SqlClient;
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient.Common
{
    /// <summary>
    /// SqlClient 函数工厂
    /// </summary>
    public class SqlFunctionFactory : FunctionFactory
    {
        /// <summary>
        /// 获取函数配置信息
        /// </summary>
        /// <param name="函数对象">函数对象</param>
        /// <returns></returns>
        internal FunctionAttribute GetFunctionAttribute ( object 函数对象 )
        {
            // A null argument throws ArgumentNullException before any type lookup is tried.
            if ( 函数对象 == null )
                throw new ArgumentNullException ( "dataSchema" );

            Type modelType = null;
            // A Type argument is read as the type itself, so callers can look up the attribute
            // without an instance; any other object is examined through its runtime type.
            if ( 函数对象 is Type )
                modelType = 函数对象 as Type;
            else
                modelType = 函数对象.GetType ();

            // With inherit set to false, only FunctionAttribute declared directly on this type
            // counts, not one on a base class.
            object[] attributes = modelType.GetCustomAttributes ( typeof ( FunctionAttribute ), false );
            // A type without the attribute yields null instead of an exception; when several are
            // returned, only the first is used.
            if ( attributes != null && attributes.Length > 0 )
                return attributes[0] as FunctionAttribute;
            else
                return null;
        }
    }
}

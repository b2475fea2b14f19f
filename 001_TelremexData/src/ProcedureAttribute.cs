/*
 * Attribute that marks a class or struct as a stored procedure, identified only by the inherited
 * Name.
 */
using System;

namespace Telremex.Data
{
    /// <summary>
    /// 数据存储过程特性基类。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
    public class ProcedureAttribute : DataEntityAttribute
    {
        #region Constructions and Destructor ...

        /// <summary>
        /// 构造一个新的数据存储过程特性实例。
        /// </summary>
        /// <param name="procedureName">声明的数据存储过程名称。</param>
        public ProcedureAttribute(string procedureName)
        {
            // Name has a protected setter, so a derived attribute sets it through this
            // constructor.
            Name = procedureName;
        }

        #endregion
    }
}

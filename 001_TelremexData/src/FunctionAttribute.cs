using System;

namespace Telremex.Data
{
    /// <summary>
    /// 数据存储函数特性基类。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
    public class FunctionAttribute : DataEntityAttribute
    {
        #region Properties ...

        /// <summary>
        /// 获取存储函数的类型。
        /// </summary>
        public FunctionType FunctionType { get; } = FunctionType.Table;

        #endregion

        #region Constructions and Destructor ...

        /// <summary>
        /// 构造一个新的数据存储函数特性实例。
        /// </summary>
        /// <param name="functionName">声明的数据存储函数名称。</param>
        /// <param name="type">声明的数据存储函数类型。</param>
        public FunctionAttribute(string functionName, FunctionType type)
        {
            Name = functionName;
            // FunctionType is get-only, so this constructor is the only place where the Table
            // default can be replaced.
            FunctionType = type;
        }

        #endregion
    }
}

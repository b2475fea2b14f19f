using System;

namespace Telremex.Data
{
    /// <summary>
    /// 表示返回值表特性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ReturnTableAttribute : Attribute
    {
        /// <summary>
        /// At most one ReturnTableAttribute may sit on a field.
        /// </summary>
        private string _name = string.Empty; //名称。
        private Type _returnType = null; //返回类型。

        /// <summary>
        /// 获取参数的名称。
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// 获取参数的返回类型。
        /// </summary>
        public Type ReturnType
        {
            get { return _returnType; }
        }

        /// <summary>
        /// 初始化 ReturnTableAttribute 类的新实例。
        /// </summary>
        /// <param name="name">指定的名称。</param>
        /// <param name="returnType">指定的返回类型。</param>
        public ReturnTableAttribute(string name, Type returnType)
        {
            // Both values are stored unchecked; a null return type passes through to ReturnType.
            _name = name;
            _returnType = returnType;
        }
    }
}

using System;
using System.Data;

namespace Telremex.Data
{
    /// <summary>
    /// 表示返回值特性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ReturnScalarAttribute : Attribute
    {
        /// <summary>
        /// At most one ReturnScalarAttribute may sit on a field.
        /// </summary>
        private string _name = string.Empty; //名称。
        private string _aliasName = string.Empty; //别名。
        /// <summary>
        /// The constructor always overwrites this Object default.
        /// </summary>
        private DbType _dbType = DbType.Object; //数据类型。
        private int _size = 0; //大小。

        /// <summary>
        /// 获取参数的名称。
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// 获取或设置参数的别名。
        /// </summary>
        public string AliasName
        {
            get { return _aliasName; }
            set { _aliasName = value; }
        }

        /// <summary>
        /// 获取参数的数据类型。
        /// </summary>
        public DbType DbType
        {
            get { return _dbType; }
        }

        /// <summary>
        /// 获取或设置一个值，该值指示与参数关联的列的最大大小（以字节为单位）。
        /// </summary>
        public int Size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>
        /// 初始化 ReturnScalarAttribute 类的新实例。
        /// </summary>
        /// <param name="name">指定的名称。</param>
        /// <param name="dbType">指定的数据类型。</param>
        public ReturnScalarAttribute(string name, DbType dbType)
        {
            // Name and data type are fixed here. AliasName and Size can only be given as named
            // arguments where the attribute is applied; otherwise they stay empty and 0.
            _name = name;
            _dbType = dbType;
        }
    }
}

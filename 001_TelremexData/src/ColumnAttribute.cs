using System;
using System.Data;
using System.Reflection;
namespace Telremex.Data
{
    /// <summary>
    /// 列属性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class ColumnAttribute : Attribute
    {
        /// <summary>
        /// 列的别名。
        /// </summary>
        private string _aliasName = string.Empty;
        /// <summary>
        /// 数据类型。
        /// </summary>
        private DbType _dbType = DbType.Object;
        /// <summary>
        /// 主键。
        /// </summary>
        private bool _primaryKey = false;
        /// <summary>
        /// 唯一。
        /// </summary>
        private bool _uniqueKey = false;
        /// <summary>
        /// 只读。
        /// </summary>
        private bool _readOnly = false;
        /// <summary>
        /// 列名。
        /// </summary>
        private string _name = string.Empty;
        /// <summary>
        /// 大小。
        /// </summary>
        private int _size = 0;

        /// <summary>
        /// 初始化类的实例。
        /// </summary>
        /// <param name="columnName">
        /// 列名。
        /// </param>
        /// <param name="dbType">
        /// 数据类型。
        /// </param>
        public ColumnAttribute(string columnName, DbType dbType)
            : this(columnName, dbType, false)
        {
        }

        /// <summary>
        /// 从给定的参数初始化类的实例。
        /// </summary>
        /// <param name="columnName">
        /// 列名。
        /// </param>
        /// <param name="dbType">
        /// 数据类型。
        /// </param>
        /// <param name="readOnly">
        /// 是否只读。
        /// </param>
        public ColumnAttribute(string columnName, DbType dbType, bool readOnly)
        {
            // PrimaryKey, UniqueKey, AliasName and Size are not constructor parameters; they can
            // only be set as named arguments on the attribute.
            _dbType = dbType;
            _readOnly = readOnly;
            // The column name is stored as given, without a null or empty check.
            _name = columnName;
        }

        /// <summary>
        /// 获取或设置主键。
        /// </summary>
        public bool PrimaryKey
        {
            get { return _primaryKey; }
            set { _primaryKey = value; }
        }

        /// <summary>
        /// 获取或设置唯一。
        /// </summary>
        public bool UniqueKey
        {
            get { return _uniqueKey; }
            set { _uniqueKey = value; }
        }

        /// <summary>
        /// 获取只读。
        /// </summary>
        public bool ReadOnly
        {
            get { return _readOnly; }
        }

        /// <summary>
        /// 获取列名。
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// 列名的别名。
        /// </summary>
        public string AliasName
        {
            get { return _aliasName; }
            set { _aliasName = value; }
        }

        /// <summary>
        /// 获取或设置数据类型。
        /// </summary>
        public DbType DbType
        {
            get { return _dbType; }
            set { _dbType = value; }
        }

        /// <summary>
        /// 获取或设置大小。
        /// </summary>
        public int Size
        {
            get { return _size; }
            set { _size = value; }
        }
    }

    /// <summary>
    /// 表示列字段信息。
    /// </summary>
    public sealed class ColumnFieldInfo
    {
        /// <summary>
        /// 列属性。
        /// </summary>
        private ColumnAttribute _columnAttribute = null;
        /// <summary>
        /// 字段信息。
        /// </summary>
        private FieldInfo _fieldInfo = null;

        /// <summary>
        /// 获取主键。
        /// </summary>
        public bool PrimaryKey
        {
            // A field without the attribute reads as not a primary key, and UniqueKey and ReadOnly
            // below behave the same way.
            get { return (ColumnAttribute != null && ColumnAttribute.PrimaryKey); }
        }

        /// <summary>
        /// 获取唯一。
        /// </summary>
        public bool UniqueKey
        {
            get { return (ColumnAttribute != null && ColumnAttribute.UniqueKey); }
        }

        /// <summary>
        /// 获取只读。
        /// </summary>
        public bool ReadOnly
        {
            get { return (ColumnAttribute != null && ColumnAttribute.ReadOnly); }
        }

        /// <summary>
        /// 获取列名。
        /// </summary>
        public string Name
        {
            get
            {
                if (ColumnAttribute != null)
                {
                    return ColumnAttribute.Name;
                }
                // Without an attribute the name is empty, not the field's own name.
                return string.Empty;
            }
        }

        /// <summary>
        /// 数据类型。
        /// </summary>
        public DbType DbType
        {
            get
            {
                if (this.ColumnAttribute != null)
                {
                    return this.ColumnAttribute.DbType;
                }
                // The fallback here is DbType.String, whereas an attribute left without a type
                // reports DbType.Object.
                return DbType.String;
            }
        }

        /// <summary>
        /// 列长度。
        /// </summary>
        public int Size
        {
            get
            {
                if (this.ColumnAttribute != null)
                {
                    return this.ColumnAttribute.Size;
                }
                // A size of 0 is returned both when no attribute is present and when the
                // attribute's Size was never set.
                return 0;
            }
        }

        /// <summary>
        /// 获取列属性。
        /// </summary>
        public ColumnAttribute ColumnAttribute
        {
            get { return _columnAttribute; }
        }

        /// <summary>
        /// 获取或设置字段信息。
        /// </summary>
        public FieldInfo FieldInfo
        {
            get { return _fieldInfo; }
            internal set { _fieldInfo = value; }
        }

        /// <summary>
        /// 获取容器类型。
        /// </summary>
        public Type ContainerType
        {
            get
            {
                if (this.FieldInfo != null)
                {
                    return this.FieldInfo.DeclaringType;
                }
                // ContainerType is null only when FieldInfo is null; fields inherited from a base
                // class report their declaring base type.
                return null;
            }
        }

        /// <summary>
        /// 禁止初始化类的实例。
        /// </summary>
        private ColumnFieldInfo()
        {
        }

        /// <summary>
        /// 从给定的字段信息初始化类的实例。
        /// </summary>
        /// <param name="fieldInfo">
        /// 字段信息。
        /// </param>
        public ColumnFieldInfo(FieldInfo fieldInfo)
        {
            _fieldInfo = fieldInfo;
            _columnAttribute = null;
            // inherit is false, so an attribute declared on an overridden member in a base type is
            // not picked up through this field. fieldInfo must not be null here.
            object[] attributes = this._fieldInfo.GetCustomAttributes(typeof(ColumnAttribute), false);
            if (attributes.Length > 0)
            {
                // AllowMultiple is false on ColumnAttribute, so at most one entry is expected and
                // the first one is taken.
                _columnAttribute = attributes[0] as ColumnAttribute;
            }
        }

        /// <summary>
        /// 从给定的参数初始化类的实例。
        /// </summary>
        /// <param name="fieldInfo">
        /// 字段信息。
        /// </param>
        /// <param name="attribute">
        /// 列属性。
        /// </param>
        public ColumnFieldInfo(FieldInfo fieldInfo, ColumnAttribute attribute)
        {
            _fieldInfo = fieldInfo;
            // The attribute is taken as given and is not checked against the field; passing null
            // makes every derived property return its default.
            _columnAttribute = attribute;
        }
    }
}

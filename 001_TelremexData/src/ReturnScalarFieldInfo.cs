/*
 * Links a reflected field to its ReturnScalarAttribute and exposes that attribute's name, DbType
 * and size. When no attribute exists it uses an empty name, DbType.String and size 0 instead. The
 * one-argument constructor finds the attribute on the field itself, while the two-argument
 * constructor stores the given one without any lookup. ContainerType is taken from the field's
 * declaring type.
 */
using System;
using System.Reflection;
using System.Data;

namespace Telremex.Data
{
    /// <summary>
    /// 表示返回值字段信息。
    /// </summary>
    public sealed class ReturnScalarFieldInfo
    {
        /// <summary>
        /// Null when the field has no ReturnScalarAttribute or null was passed; each getter checks
        /// it first.
        /// </summary>
        private ReturnScalarAttribute _attribute = null; //返回值特性。
        private FieldInfo _fieldInfo = null; //字段信息。

        /// <summary>
        /// 获取参数的名称。
        /// </summary>
        public string Name
        {
            get
            {
                if (this.ReturnScalarAttribute != null)
                {
                    return this.ReturnScalarAttribute.Name;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 获取参数的数据类型。
        /// </summary>
        public DbType DbType
        {
            get
            {
                if (this.ReturnScalarAttribute != null)
                {
                    return this.ReturnScalarAttribute.DbType;
                }

                // A field with no attribute reports DbType.String.
                return DbType.String;
            }
        }

        /// <summary>
        /// 获取与参数关联的列的最大大小（以字节为单位）。
        /// </summary>
        public int Size
        {
            get
            {
                if (this.ReturnScalarAttribute != null)
                {
                    return this.ReturnScalarAttribute.Size;
                }

                return 0;
            }
        }

        /// <summary>
        /// 获取返回值特性。
        /// </summary>
        public ReturnScalarAttribute ReturnScalarAttribute
        {
            get { return _attribute; }
        }

        /// <summary>
        /// 获取字段信息。
        /// </summary>
        public FieldInfo FieldInfo
        {
            get { return _fieldInfo; }
            // Swapping the field keeps the attribute found earlier, so ContainerType may then
            // describe a different field than Name, DbType and Size do.
            internal set { _fieldInfo = value; }
        }

        /// <summary>
        /// 获取字段所在类型。
        /// </summary>
        public Type ContainerType
        {
            get
            {
                if (_fieldInfo != null)
                {
                    return _fieldInfo.DeclaringType;
                }

                return null;
            }
        }

        /// <summary>
        /// 初始化 ReturnScalarFieldInfo 类的新实例。
        /// </summary>
        private ReturnScalarFieldInfo()
        {

        }

        /// <summary>
        /// 初始化 ReturnScalarFieldInfo 类的新实例。
        /// </summary>
        /// <param name="fieldInfo">指定的字段信息。</param>
        public ReturnScalarFieldInfo(FieldInfo fieldInfo)
        {
            _fieldInfo = fieldInfo;
            _attribute = null;
            // Searches only attributes declared on this field; a null fieldInfo makes this call
            // throw.
            object[] atts = _fieldInfo.GetCustomAttributes(typeof(ReturnScalarAttribute), false);

            if (atts.Length > 0)
            {
                // Only the first ReturnScalarAttribute is used.
                _attribute = atts[0] as ReturnScalarAttribute;
            }
        }

        /// <summary>
        /// 初始化 ReturnScalarFieldInfo 类的新实例。
        /// </summary>
        /// <param name="fieldInfo">指定的字段信息。</param>
        /// <param name="attribute">指定的返回值特性。</param>
        public ReturnScalarFieldInfo(FieldInfo fieldInfo, ReturnScalarAttribute attribute)
        {
            _fieldInfo = fieldInfo;
            // A null attribute stays null here, so the getters return their defaults even if the
            // field is annotated.
            _attribute = attribute;
        }
    }
}

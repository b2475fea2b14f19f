/*
 * Pairs one reflected field with the ParameterAttribute placed on it and exposes that attribute's
 * name, DbType, size and direction, with fixed defaults when no attribute is present. The
 * one-argument constructor reads the attribute from the field itself. The two-argument constructor
 * stores the given attribute as is and never looks it up. ContainerType comes from the field, not
 * from the attribute, so the two can differ once the field is replaced.
 */
using System;
using System.Reflection;
using System.Data;

namespace Telremex.Data
{
    /// <summary>
    /// 表示参数字段信息。
    /// </summary>
	public sealed class ParameterFieldInfo
	{
        /// <summary>
        /// Null when the field carries no ParameterAttribute or when null was passed explicitly;
        /// each getter below checks it before reading.
        /// </summary>
        private ParameterAttribute _attribute = null; //参数特性。
        private FieldInfo _fieldInfo = null; //字段信息。

        /// <summary>
        /// 获取表参数的名称。
        /// </summary>
		public string Name
		{
            get
            {
                // Without an attribute the name is an empty string, never null.
                if (this.ParameterAttribute != null)
                {
                    return this.ParameterAttribute.Name;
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
                if (this.ParameterAttribute != null)
                {
                    return this.ParameterAttribute.DbType;
                }

                // With no attribute the type is DbType.String.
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
                if (this.ParameterAttribute != null)
                {
                    return this.ParameterAttribute.Size;
                }

                return 0;
            }
		}

        /// <summary>
        /// 获取区分参数是输入参数、输出参数还是输入/输出参数或返回值参数的值。
        /// </summary>
		public ParameterDirection ParameterDirection
		{
            get
            {
                if (this.ParameterAttribute != null)
                {
                    return this.ParameterAttribute.ParameterDirection;
                }

                // With no attribute the parameter counts as an input parameter.
                return ParameterDirection.Input;
            }
		}

        /// <summary>
        /// 获取参数特性。
        /// </summary>
        public ParameterAttribute ParameterAttribute
        {
            get { return _attribute; }
        }

        /// <summary>
        /// 获取字段信息。
        /// </summary>
        public FieldInfo FieldInfo
        {
            get { return _fieldInfo; }
            // The internal setter replaces only the field and leaves the attribute read at
            // construction in place. After a swap, ContainerType follows the new field while Name,
            // DbType, Size and direction still come from the old attribute.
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
        /// 初始化 ParameterFieldInfo 类的新实例。
        /// </summary>
        private ParameterFieldInfo()
        {

        }

        /// <summary>
        /// 初始化 ParameterFieldInfo 类的新实例。
        /// </summary>
        /// <param name="fieldInfo">指定的字段信息。</param>
        public ParameterFieldInfo(FieldInfo fieldInfo)
        {
            _fieldInfo = fieldInfo;
            _attribute = null;

            // Searches only attributes declared on this field. fieldInfo must be non-null here or
            // the call throws a NullReferenceException.
            object[] atts = _fieldInfo.GetCustomAttributes(typeof(ParameterAttribute), false);

            if (atts.Length > 0)
            {
                // Only the first ParameterAttribute found is kept.
                _attribute = atts[0] as ParameterAttribute;
            }
        }

        /// <summary>
        /// 初始化 ParameterFieldInfo 类的新实例。
        /// </summary>
        /// <param name="fieldInfo">指定的字段信息。</param>
        /// <param name="attribute">指定的参数特性。</param>
        public ParameterFieldInfo(FieldInfo fieldInfo, ParameterAttribute attribute)
        {
            _fieldInfo = fieldInfo;
            // No lookup happens here, so passing null leaves every getter on its defaults even if
            // the field is annotated.
            _attribute = attribute;
        }
    }
}

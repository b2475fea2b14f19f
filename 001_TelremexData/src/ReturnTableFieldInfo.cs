/*
 * Links a reflected field to its ReturnTableAttribute, exposing the attribute's name and the
 * return type it names. When the attribute is absent it gives an empty name and a null type. The
 * single-argument constructor reads the attribute from the field, while the two-argument one keeps
 * its argument and does no lookup. ContainerType comes from the field's declaring type.
 */
using System;
using System.Reflection;

namespace Telremex.Data
{
    /// <summary>
    /// 表示返回值表字段信息。
    /// </summary>
    public sealed class ReturnTableFieldInfo
    {
        private ReturnTableAttribute _attribute = null; //返回值表特性。
        private FieldInfo _fieldInfo = null; //字段信息。

        /// <summary>
        /// 获取参数的名称。
        /// </summary>
        public string Name
        {
            get
            {
                if (this.ReturnTableAttribute != null)
                {
                    return this.ReturnTableAttribute.Name;
                }

                // Without an attribute the name is an empty string, never null.
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取参数的返回类型。
        /// </summary>
        public Type ReturnType
        {
            get
            {
                if (this.ReturnTableAttribute != null)
                {
                    return this.ReturnTableAttribute.ReturnType;
                }

                // Null here means no ReturnTableAttribute is known for the field, unless the
                // attribute itself was given a null type.
                return null;
            }
        }

        /// <summary>
        /// 获取返回值表特性。
        /// </summary>
        public ReturnTableAttribute ReturnTableAttribute
        {
            get { return _attribute; }
        }

        /// <summary>
        /// 获取字段信息。
        /// </summary>
        public FieldInfo FieldInfo
        {
            get { return _fieldInfo; }
            // Replacing the field does not reload the attribute, so Name and ReturnType still
            // describe the earlier one.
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
        /// 初始化 ReturnTableFieldInfo 类的新实例。
        /// </summary>
        private ReturnTableFieldInfo()
        {

        }

        /// <summary>
        /// 初始化 ReturnTableFieldInfo 类的新实例。
        /// </summary>
        /// <param name="fieldInfo">指定的字段信息。</param>
        public ReturnTableFieldInfo(FieldInfo fieldInfo)
        {
            _fieldInfo = fieldInfo;
            _attribute = null;
            // Only attributes declared directly on the field are searched, and fieldInfo must be
            // non-null.
            object[] atts = _fieldInfo.GetCustomAttributes(typeof(ReturnTableAttribute), false);

            if (atts.Length > 0)
            {
                // Only the first ReturnTableAttribute found is kept.
                _attribute = atts[0] as ReturnTableAttribute;
            }
        }

        /// <summary>
        /// 初始化 ReturnTableFieldInfo 类的新实例。
        /// </summary>
        /// <param name="fieldInfo">指定的字段信息。</param>
        /// <param name="attribute">指定的返回值表特性。</param>
        public ReturnTableFieldInfo(FieldInfo fieldInfo, ReturnTableAttribute attribute)
        {
            _fieldInfo = fieldInfo;
            // Null stays null; there is no fallback lookup on the field.
            _attribute = attribute;
        }
    }
}

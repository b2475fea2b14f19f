/*
 * Binds a reflected field to the RelationAttribute describing it and re-exposes the attribute's
 * key types, key columns and table status. Each of these returns null when no attribute is
 * available. Both public constructors end in the two-argument one, which uses a passed attribute
 * if given and otherwise reads the attribute from the field. Unlike the parameter and return-value
 * field infos, passing a null attribute here still triggers the lookup.
 */
using System;
using System.Reflection;

namespace Telremex.Data
{
    /// <summary>
    /// 表示关系字段信息。
    /// </summary>
    public sealed class RelationFieldInfo
    {
        private RelationAttribute _attribute = null; //关系特性。
        private FieldInfo _fieldInfo = null; //字段信息。

        /// <summary>
        /// 获取关系特性。
        /// </summary>
        public RelationAttribute RelationAttribute
        {
            get { return _attribute; }
        }

        /// <summary>
        /// 获取字段信息。
        /// </summary>
        public FieldInfo FieldInfo
        {
            get { return _fieldInfo; }
            // Replacing the field later does not re-read the attribute, so the relation data stays
            // what was found for the first field.
            internal set { _fieldInfo = value; }
        }

        /// <summary>
        /// 获取主键或唯一键数据结构类型。
        /// </summary>
        public Type PrimaryOrUniqueKeyDataSchemaType
        {
            get
            {
                if (this.RelationAttribute != null)
                {
                    return this.RelationAttribute.PrimaryOrUniqueKeyDataSchemaType;
                }

                return null;
            }
        }

        /// <summary>
        /// 获取主键或唯一键列。
        /// </summary>
        public string[] PrimaryOrUniqueKeyColumns
        {
            get
            {
                if (this.RelationAttribute != null)
                {
                    // Hands back the attribute's own array, not a copy.
                    return this.RelationAttribute.PrimaryOrUniqueKeyColumns;
                }

                return null;
            }
        }

        /// <summary>
        /// 获取外键数据结构类型。
        /// </summary>
        public Type ForeignKeyDataSchemaType
        {
            get
            {
                if (this.RelationAttribute != null)
                {
                    // Null from these getters can mean either that no attribute exists or that the
                    // attribute itself holds null.
                    return this.RelationAttribute.ForeignKeyDataSchemaType;
                }

                return null;
            }
        }

        /// <summary>
        /// 获取外键列。
        /// </summary>
        public string[] ForeignKeyColumns
        {
            get
            {
                if (this.RelationAttribute != null)
                {
                    return this.RelationAttribute.ForeignKeyColumns;
                }

                return null;
            }
        }

        /// <summary>
        /// 获取表状态。
        /// </summary>
        public TableStatus? TableStatus
        {
            // Nullable so that a field without a RelationAttribute yields null instead of a
            // default TableStatus value, which a caller could not tell apart from a real one.
            get
            {
                if (this.RelationAttribute != null)
                {
                    return this.RelationAttribute.TableStatus;
                }

                return null;
            }
        }

        /// <summary>
        /// 初始化 RelationFieldInfo 类的新实例。
        /// </summary>
        private RelationFieldInfo()
            : this(null, null)
        {

        }

        /// <summary>
        /// 初始化 RelationFieldInfo 类的新实例。
        /// </summary>
        /// <param name="fieldInfo">指定的字段信息。</param>
        public RelationFieldInfo(FieldInfo fieldInfo)
            : this(fieldInfo, null)
        {

        }

        /// <summary>
        /// 初始化 RelationFieldInfo 类的新实例。
        /// </summary>
        /// <param name="fieldInfo">指定的字段信息。</param>
        /// <param name="attribute">指定的关系特性。</param>
        public RelationFieldInfo(FieldInfo fieldInfo, RelationAttribute attribute)
        {
            _fieldInfo = fieldInfo;
            _attribute = attribute;

            // An explicitly passed attribute takes precedence. The field's own attributes are read
            // only when none was given, and that read needs fieldInfo to be non-null.
            if (_attribute == null)
            {
                object[] atts = _fieldInfo.GetCustomAttributes(typeof(RelationAttribute), false);

                if (atts.Length > 0)
                {
                    // Only the first RelationAttribute found is kept.
                    _attribute = atts[0] as RelationAttribute;
                }
            }
        }
    }
}

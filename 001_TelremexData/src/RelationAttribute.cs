/*
 * Declares, at most once per field and inheritable, a relation between two data schema types. One
 * side is the type and columns of a primary or unique key, the other the type and columns of a
 * foreign key, plus a table status. A provider name is set only through the seven-argument
 * constructor, and a connection string can be supplied as a named property where the attribute is
 * applied. Every other value is fixed at construction, and RelationFieldInfo reads these values
 * back through its own pass-through properties.
 */
using System;

namespace Telremex.Data
{
    /// <summary>
    /// 表示关系特性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class RelationAttribute : Attribute
    {
        private string _name = string.Empty; //名称。
        private Type _primaryOrUniqueKeyDataSchemaType = null; //主键或唯一键数据结构类型。
        private string[] _primaryOrUniqueKeyColumns = null; //主键或唯一键列。
        private Type _foreignKeyDataSchemaType = null; //外键数据结构类型。
        private string[] _foreignKeyColumns = null; //外键列。
        /// <summary>
        /// Both constructors overwrite this, so a constructed attribute never reports the
        /// ForeignTable initializer unless it was passed in.
        /// </summary>
        private TableStatus _tableStatus = TableStatus.ForeignTable; //表状态。
        /// <summary>
        /// Nullable so that an attribute built with the six-argument constructor reports null,
        /// telling "no provider given" apart from any real ProviderName value.
        /// </summary>
        private ProviderName? _providerName = null; //提供程序名。

        /// <summary>
        /// 获取关系的名称。
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// 获取主键或唯一键数据结构类型。
        /// </summary>
        public Type PrimaryOrUniqueKeyDataSchemaType
        {
            get { return _primaryOrUniqueKeyDataSchemaType; }
        }

        /// <summary>
        /// 获取主键或唯一键列。
        /// </summary>
        public string[] PrimaryOrUniqueKeyColumns
        {
            // Returns the same array handed to the constructor, so changes to its elements are
            // seen by every later reader of this attribute.
            get { return _primaryOrUniqueKeyColumns; }
        }

        /// <summary>
        /// 获取外键数据结构类型。
        /// </summary>
        public Type ForeignKeyDataSchemaType
        {
            get { return _foreignKeyDataSchemaType; }
        }

        /// <summary>
        /// 获取外键列。
        /// </summary>
        public string[] ForeignKeyColumns
        {
            // Returns the constructor's array directly, like the key columns above.
            get { return _foreignKeyColumns; }
        }

        /// <summary>
        /// 获取表状态。
        /// </summary>
        public TableStatus TableStatus
        {
            get { return _tableStatus; }
        }

        /// <summary>
        /// 获取或设置受管理连接字符串。
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// 获取提供程序名。
        /// </summary>
        public ProviderName? ProviderName
        {
            get { return _providerName; }
        }

        /// <summary>
        /// 初始化 RelationAttribute 类的新实例。
        /// </summary>
        /// <param name="name">指定的名称。</param>
        /// <param name="primaryOrUniqueKeyDataSchemaType">指定的主键或唯一键数据结构类型。</param>
        /// <param name="foreignKeyDataSchemaType">指定的外键数据结构类型。</param>
        /// <param name="primaryOrUniqueKeyColumns">指定的主键或唯一键列。</param>
        /// <param name="foreignKeyColumns">指定的外键列。</param>
        /// <param name="tableStatus">指定的表状态。</param>
        public RelationAttribute(string name, Type primaryOrUniqueKeyDataSchemaType, Type foreignKeyDataSchemaType, string[] primaryOrUniqueKeyColumns, string[] foreignKeyColumns, TableStatus tableStatus)
        {
            // Values are stored without checks; null types, null column arrays or arrays of
            // different lengths are all accepted as given.
            _name = name;
            _primaryOrUniqueKeyDataSchemaType = primaryOrUniqueKeyDataSchemaType;
            _primaryOrUniqueKeyColumns = primaryOrUniqueKeyColumns;
            _foreignKeyDataSchemaType = foreignKeyDataSchemaType;
            _foreignKeyColumns = foreignKeyColumns;
            _tableStatus = tableStatus;
        }

        /// <summary>
        /// 初始化 RelationAttribute 类的新实例。
        /// </summary>
        /// <param name="name">指定的名称。</param>
        /// <param name="primaryOrUniqueKeyDataSchemaType">指定的主键或唯一键数据结构类型。</param>
        /// <param name="foreignKeyDataSchemaType">指定的外键数据结构类型。</param>
        /// <param name="primaryOrUniqueKeyColumns">指定的主键或唯一键列。</param>
        /// <param name="foreignKeyColumns">指定的外键列。</param>
        /// <param name="tableStatus">指定的表状态。</param>
        /// <param name="providerName">指定的提供程序名。</param>
        public RelationAttribute(string name, Type primaryOrUniqueKeyDataSchemaType, Type foreignKeyDataSchemaType, string[] primaryOrUniqueKeyColumns, string[] foreignKeyColumns, TableStatus tableStatus, ProviderName providerName)
        {
            _name = name;
            _primaryOrUniqueKeyDataSchemaType = primaryOrUniqueKeyDataSchemaType;
            _primaryOrUniqueKeyColumns = primaryOrUniqueKeyColumns;
            _foreignKeyDataSchemaType = foreignKeyDataSchemaType;
            _foreignKeyColumns = foreignKeyColumns;
            _tableStatus = tableStatus;
            // The only place where the provider name becomes non-null.
            _providerName = providerName;
        }
    }
}

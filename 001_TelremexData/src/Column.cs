using Telremex.Data;
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Threading;
namespace Telremex.Data
{
	/// <summary>
	/// 列类。
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	public class Column : FieldBase, ICloneable
	{
        /// <summary>
        /// 默认主键列的列名。
        /// </summary>
        private const string GUID = "DUMMY_COLUMN";

        /// <summary>
        /// 缺省值。
        /// </summary>
        public static readonly object DEFAULT = new Guid("7872BFEA-FDB1-45C9-B295-DE090E0AE2F9");

        /// <summary>
        /// 别名。
        /// </summary>
        private string _aliasName = string.Empty;
        /// <summary>
        /// 源列。
        /// </summary>
        internal Column SourceColumn { get; set; }
        /// <summary>
        /// HashCode。
        /// </summary>
        private int _hashCode;
        /// <summary>
        /// 只读。
        /// </summary>
        private bool _readOnly = false;

        #region 属性
        /// <summary>
        /// 列的别名。
        /// </summary>
        public string AliasName
        {
            get { return GetAliasName(); }
            set { SetAliasName(value); }
        }

        /// <summary>
        /// 只读。
        /// </summary>
        public bool ReadOnly
        {
            get { return GetReadOnly(); }
        }

        /// <summary>
        /// 唯一标识。
        /// </summary>
        public int UniqueID
        {
            get { return GetUniqueID(); }
        }

        /// <summary>
        /// 指示当前值是否为缺省值。
        /// </summary>
        public bool IsDefaultValue
        {
            get
            {
                return ((Value != null) && Value.Equals(DEFAULT));
            }
        }
        #endregion

        /// <summary>
        /// 初始化类的实例。
        /// </summary>
        /// <param name="dataSchema">
        /// 所处的数据架构。
        /// </param>
        public Column(object dataSchema)
            : this(string.Empty, DbType.String, dataSchema)
        {
        }

        /// <summary>
        /// 序列标识。
        /// </summary>
        private static int _uniqueID = -1;

        /// <summary>
        /// 从给定的参数初始化类的实例。
        /// </summary>
        /// <param name="name">
        /// 名称。
        /// </param>
        /// <param name="dbType">
        /// 数据类型。
        /// </param>
        /// <param name="dataSchema">
        /// 所处的数据架构。
        /// </param>
        public Column(string name, DbType dbType, object dataSchema)
        {
            // Initialize runs before the setters so that the unique number and SourceColumn are in
            // place before any property change is raised.
            Initialize();
            SetName(name);
            SetDbType(dbType);
            SetDataSchema(dataSchema);
        }

        /// <summary>
        /// 初始化类的实例。
        /// </summary>
        internal Column()
        {
            // This constructor leaves DataSchema unset; only the public constructors and
            // CreateDefaultPK assign one.
            Initialize();
            SetName(string.Empty);
            SetDbType(DbType.String);
        }

        /// <summary>
        /// 从给定的参数初始化类的实例。
        /// </summary>
        /// <param name="name">
        /// 名称。
        /// </param>
        /// <param name="dbType">
        /// 数据类型。
        /// </param>
        internal Column(string name, DbType dbType)
        {
            Initialize();
            SetName(name);
            SetDbType(dbType);
        }

        /// <summary>
        /// 复制当前列。
        /// </summary>
        /// <returns>
        /// 复制的列。
        /// </returns>
        public Column Duplicate()
        {
            // A duplicate gets a fresh unique number from its constructor, so it is not Equal to
            // this column, but it keeps the same SourceColumn and so still matches through
            // EqualsInDataSchema.
            Column column = new Column(DataSchema);
            column.SetDbType(DbType);
            column.SetName(Name);
            column.SetValue(Value);
            column.SourceColumn = SourceColumn;
            return column;
        }

        /// <summary>
        /// 指示指定的列是否与当前列具有相同的源列。
        /// </summary>
        /// <param name="column">
        /// 要比较的列。
        /// </param>
        /// <returns>
        /// 如果具有相同的源列，则为 true，否则为 false。
        /// </returns>
        public bool EqualsInDataSchema(Column column)
        {
            // A new column is its own source, so two columns match here only when one was
            // duplicated or cloned from the other, or both from a common column. The argument and
            // this.SourceColumn must not be null.
            return this.SourceColumn.Equals(column.SourceColumn);
        }

        /// <summary>
        /// 获取 HashCode。
        /// </summary>
        /// <returns>
        /// HashCode。
        /// </returns>
        public override int GetHashCode()
        {
            // The hash is the unique number, so Equals and GetHashCode stay consistent: equal
            // columns always share a hash.
            return UniqueID;
        }

        /// <summary>
        /// 比较两个列是否具有相同的唯一标识。
        /// </summary>
        /// <param name="obj">
        /// 要比较的对象。
        /// </param>
        /// <returns>
        /// 如果 obj 等于当前对象，则为 true，否则为 false。
        /// </returns>
        public override bool Equals(object obj)
        {
            Column column = obj as Column;
            if (column != null)
            {
                // Columns are equal by unique number alone. Name, type and value are not compared,
                // so a clone with a different value is still equal.
                return GetHashCode().Equals(column.GetHashCode());
            }
            // A non-Column argument, including null, falls through to reference equality, which is
            // false for anything but this instance.
            return base.Equals(obj);
        }

        /// <summary>
        /// 将当前实例转换为字符串。
        /// </summary>
        /// <returns>
        /// 当前实例的字符串。
        /// </returns>
        public override string ToString()
        {
            if (this.Value != null)
            {
                return this.Value.ToString();
            }
            return base.ToString();
        }

        #region Protected Methods
        /// <summary>
        /// The alias starts as an empty string and is independent of Name.
        /// </summary>
        protected virtual string GetAliasName()
        {
            return (_aliasName);

        }

        protected virtual int GetUniqueID()
        {
            return _hashCode;
        }

        protected virtual bool GetReadOnly()
        {
            return _readOnly;
        }

        protected internal virtual void SetAliasName(string value)
        {
            if (_aliasName != value)
            {
                _aliasName = value;
                // The change notification is raised only when the alias actually changes;
                // assigning the same string again is silent.
                this.OnNotifyPropertyChanged("AliasName");
            }
        }

        protected internal virtual void SetReadOnly(bool value)
        {
            if (_readOnly != value)
            {
                _readOnly = value;
                this.OnNotifyPropertyChanged("ReadOnly");
            }
            // Reassigning here has no further effect, because the branch above has already stored
            // the value when it differed.
            _readOnly = value;
        }
        #endregion

        /// <summary>
        /// 设置唯一标识。
        /// </summary>
        /// <param name="hashCode">
        /// 唯一标识。
        /// </param>
        internal void SetHashCode(int hashCode)
        {
            // Overwriting the unique number changes Equals and GetHashCode for this column, so it
            // must not be called while the column is a key in a hash-based collection.
            _hashCode = hashCode;
        }

        /// <summary>
        /// 创建默认主键列。
        /// </summary>
        /// <returns>
        /// 默认主键列。
        /// </returns>
        internal static Column CreateDefaultPK()
        {
            // Each call builds a new column with its own unique number, so two default PK columns
            // are never Equal to each other.
            return new Column(GUID, DbType.String, null);
        }

        /// <summary>
        /// 分配唯一标识并将源列设为当前列。
        /// </summary>
        private void Initialize()
        {
            _hashCode = InitUniqueID();
            SourceColumn = this;
        }

        /// <summary>
        /// 获取下一个序列标识。
        /// </summary>
        /// <returns>
        /// 序列标识。
        /// </returns>
        private static int InitUniqueID()
        {
            // The counter starts at -1, so the first column gets 0. Interlocked keeps numbers
            // distinct across threads. Past int.MaxValue it wraps to negative values.
            return Interlocked.Increment(ref _uniqueID);
        }

        /// <summary>
        /// Unlike Duplicate, a clone copies the unique number, so it is Equal to this column and
        /// has the same hash code.
        /// </summary>
        object ICloneable.Clone()
        {
            Column column = new Column(DataSchema);
            column.SetDbType(DbType);
            column.SetName(Name);
            column.SetValue(Value);
            column.SetHashCode(UniqueID);
            column.SourceColumn = SourceColumn;
            return column;
        }
    }
}

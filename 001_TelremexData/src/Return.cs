/*
 * Represents a returned value bound to a data schema object, which can be linked to a Column and
 * given an alias that is kept in step with that column. Each instance records an Original: a new
 * instance points at itself, and clones carry the source's Original forward. This lets
 * EqualsInDataSchema recognise copies of the same return value. The alias and the column are read
 * and written through virtual methods, so derived types can change where they are kept.
 */
using System;
using System.Runtime.InteropServices;

namespace Telremex.Data
{
    /// <summary>
    /// 表示基类。
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public class Return : FieldBase, ICloneable
    {
        private string _aliasName = string.Empty; //别名。
        /// <summary>
        /// Holds the SourceColumn of whatever Column was assigned, not the assigned Column itself.
        /// </summary>
        private Column _column = null; //列。

        /// <summary>
        /// 获取或设置别名。
        /// </summary>
        public string AliasName
        {
            get { return GetAliasName(); }
            set { SetAliasName(value); }
        }

        /// <summary>
        /// 获取或设置列。
        /// </summary>
        public Column Column
        {
            get { return GetMasterColumn(); }
            // Assignment goes through SetMasterColumn, so assigning null is ignored and the
            // previous column remains.
            protected internal set { SetMasterColumn(value); }
        }

        /// <summary>
        /// 获取或设置原始返回值实例。
        /// </summary>
        internal Return Original { get; set; }

        /// <summary>
        /// 初始化 Return 类的新实例。
        /// </summary>
        /// <param name="dataSchema">指定的数据结构实例。</param>
		public Return(object dataSchema)
        {
            // InitInstance runs before SetDataSchema. Because it is virtual and called from the
            // constructor, an override runs before the derived class's constructor body.
            InitInstance();
            SetDataSchema(dataSchema);
        }

        /// <summary>
        /// 检测是否已存在指定的列。
        /// </summary>
        /// <param name="ret">检测的列。</param>
        /// <returns>true 表示已存在。</returns>
        public bool EqualsInDataSchema(Return ret)
        {
            // Compares the Original instances, not the objects themselves, so a clone and its
            // source compare as the same return value. ret must be non-null.
            return this.Original.Equals(ret.Original);
        }

        /// <summary>
        /// 初始化默认关联列（Column）。
        /// </summary>
        public virtual void InitDefaultColumn()
        {
            // Assigning goes through SetMasterColumn, so the setters below act on what the Column
            // getter returns, the stored SourceColumn, and a non-empty alias is applied to it
            // first.
            this.Column = new Column(this.DataSchema);
            this.Column.SetName(this.Name);
            this.Column.SetDbType(this.DbType);
            this.Column.SetSize(this.Size);
            this.Column.SetValue(this.Value);
        }

        /// <summary>
        /// 以字符串形式返回对象。
        /// </summary>
        /// <returns>字符串。</returns>
        public override string ToString()
        {
            if (this.Value != null)
            {
                return this.Value.ToString();
            }

            // With a null Value the text comes from the base class instead.
            return base.ToString();
        }

        /// <summary>
        /// 获取别名。
        /// </summary>
        /// <returns>别名。</returns>
        protected virtual string GetAliasName()
        {
            return _aliasName;
        }

        /// <summary>
        /// 获取列。
        /// </summary>
        /// <returns>列。</returns>
        protected virtual Column GetMasterColumn()
        {
            return _column;
        }

        /// <summary>
        /// 设置别名。
        /// </summary>
        /// <param name="value">别名。</param>
        protected internal virtual void SetAliasName(string value)
        {
            _aliasName = value;

            // The alias reaches the linked column only if one exists; SetMasterColumn reapplies it
            // when a column is linked later.
            if (this.Column != null)
            {
                this.Column.AliasName = _aliasName;
            }
        }

        /// <summary>
        /// 设置列。
        /// </summary>
        /// <param name="column">列。</param>
        protected internal virtual void SetMasterColumn(Column column)
        {
            if (column != null)
            {
                _column = column.SourceColumn;
                // An empty alias leaves the column's current alias untouched instead of clearing
                // it.
                if (!string.IsNullOrEmpty(this.AliasName))
                {
                    _column.AliasName = this.AliasName;
                }
            }
        }

        /// <summary>
        /// 初始化实例。
        /// </summary>
        protected virtual void InitInstance()
        {
            this.Original = this;
        }

        #region 接口成员有关

        #region ICloneable 成员

        object ICloneable.Clone()
        {
            Return ret = new Return(this.DataSchema);
            ret.SetDbType(this.DbType);
            ret.SetName(this.Name);
            ret.SetSize(this.Size);
            ret.SetValue(this.Value);
            // Passing this.Column through SetMasterColumn takes its SourceColumn again. The
            // clone's alias is still empty, so the column's alias is not changed, and AliasName
            // itself is not copied.
            ret.Column = this.Column;
            // Overwrites the self-reference the constructor set through InitInstance, so
            // EqualsInDataSchema matches the clone with its source.
            ret.Original = this.Original;

            return ret;
        }

        #endregion

        #endregion
    }
}

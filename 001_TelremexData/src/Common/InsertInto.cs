/*
 * Serves as the abstract base for an insert-record component whose provider name, provider
 * version, column set, target table, SQL building and execution are all supplied by subclasses.
 * The base class forwards its public properties and its explicit IInsertInto and ISqlMapper
 * members to those abstract methods, so every view of the object reads the same subclass data. It
 * also holds a connection string that is stored when set, or copied from the table component's
 * mapped connection string the first time it is read while still empty.
 */
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.ComponentModel;

namespace Telremex.Data.Common
{
	/// <summary>
    /// <b xml:lang="zh-cn">插入记录对象</b>
    /// </summary>
	public abstract class InsertInto: 
		SqlComponentContainerBase, 
		IInsertInto,
		ISqlMapper
	{
        /// <summary>
        /// <b xml:lang="zh-cn">当前数据库提供者。</b>
        /// </summary>
        /// <returns></returns>
        protected abstract ProviderName GetProviderName();
        /// <summary>
        /// <b xml:lang="zh-cn">这个版本与数据源的版本号一致。</b>
        /// </summary>
        protected abstract object GetProviderVersion();
        /// <summary>
        /// <b xml:lang="zh-cn">当前数据对象的字段集合。</b>
        /// </summary>
        protected abstract InsertColumnCollection GetColumns();
        /// <summary>
        /// <b xml:lang="zh-cn">当前数据对象的数据表。</b>
        /// </summary>
        protected abstract TableComponent GetTableComponent();
        /// <summary>
        /// <b xml:lang="zh-cn">如果当前数据对象支持自动构建SQL,设置数据库版本号后自动调用</b>
        /// </summary>
        /// <param name="value"></param>
        protected abstract void SetProviderVersion(object value);
        /// <summary>
        /// <b xml:lang="zh-cn">如果数据对象支持自动构建SQL,自动执行本函数所构建的SQL</b>
        /// </summary>
        /// <returns>
        /// true - 成功; false - 失败。
        /// </returns>
        protected abstract bool MapperSqlBuilder();

        /// <summary>
        /// <b xml:lang="zh-cn">执行本SQL构件。</b>
        /// </summary>
        /// <returns></returns>
        public abstract int Execute();

        /// <summary>
        /// <b xml:lang="zh-cn">直接获取或设置数据库连接字符串</b>
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string ConnectionString
        {
            // Goes through the virtual accessors, so a subclass override also changes this
            // property and the ISqlMapper view.
            get { return GetConnectionString(); }
            set { SetConnectionString(value); }
        }
        /// <summary>
        /// <b xml:lang="zh-cn">当前数据对象的字段集合。</b>
        /// </summary>
        public InsertColumnCollection Columns
        {
            get { return GetColumns(); }
        }
        /// <summary>
        /// <b xml:lang="zh-cn">当前数据对象的数据表。</b>
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TableComponent Table
        {
            get { return GetTableComponent(); }
        }
        /// <summary>
        /// Starts empty so the first read tries the table component's mapped connection string.
        /// </summary>
        private string _ConnectionString = string.Empty;
        public InsertInto()
        {
        }
        /// <summary>
        /// <b xml:lang="en">Get ConnectionString</b>
        /// </summary>
        /// <returns></returns>
        protected virtual string GetConnectionString()
        {
            // Null and empty count alike, so setting either re-enables the fallback to the table
            // component on the next read.
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                TableComponent tc = GetTableComponent();
                // A missing table, or one with no mapped string, leaves the field unchanged, and
                // the method returns the empty string.
                if (tc != null && !string.IsNullOrEmpty(tc.MappedConnectionString))
                {
                    // Cached here, so later changes to the table's mapped string go unseen until
                    // the field is set to null or empty again.
                    _ConnectionString = tc.MappedConnectionString;
                }
            }
            return _ConnectionString;
        }
        /// <summary>
        /// <b xml:lang="zh-cn">Set ConnectionString.</b>
        /// </summary>
        /// <param name="value"></param>
        protected virtual void SetConnectionString(string value)
        {
            // Stored as given with no validation; a non-empty value takes priority over the table
            // mapping.
            _ConnectionString = value;
        }
        #region IInsertInto 成员

        /// <summary>
        /// Returns the same collection as the public Columns property, typed through the interface.
        /// </summary>
        IColumnCollection IInsertInto.Columns
        {
            get { return GetColumns(); }
        }

        ITableComponent IInsertInto.Table
        {
            get { return GetTableComponent(); }
        }

        #endregion
        #region ISqlMapper 成员

        ProviderName ISqlMapper.ProviderName
        {
            get { return this.GetProviderName(); }
        }

        /// <summary>
        /// Both accessors go to the subclass, so whether a set version is kept, and what happens
        /// next, depends entirely on the subclass.
        /// </summary>
        object ISqlMapper.ProviderVersion
        {
            get { return this.GetProviderVersion(); }
            set { this.SetProviderVersion(value); }
        }

        /// <summary>
        /// Shares the same field and virtual methods as the public ConnectionString, so both views
        /// stay in step.
        /// </summary>
        string ISqlMapper.ConnectionString
        {
            get { return GetConnectionString(); }
            set { SetConnectionString(value); }
        }

        #endregion
    }
}

/*
 * Base for SELECT statement components that keeps a connection string and forwards column,
 * provider and version access to abstract methods a derived class implements. The public Columns
 * and ConnectionString properties and the explicit ISelect and ISqlMapper members all route
 * through the same protected methods. Overriding one of those methods therefore changes what both
 * the public and the interface views return. Running the query is left entirely to the derived
 * Execute.
 */
namespace Telremex.Data.Common {
    using System;
    using System.Data;
    using System.ComponentModel;

    /// <summary>
    /// 表示SELECT语句组件的基类。
    /// </summary>
    public abstract class Select : SqlComponentContainerBase, ISelect {
        /// <summary>
        /// Starts empty rather than null, so a reader that never set it gets String.Empty from the
        /// default GetConnectionString.
        /// </summary>
        private String connectionString = String.Empty;

        /// <summary>
        /// 获取结果集中组成行的列。
        /// </summary>
        protected abstract SelectColumnCollection GetColumns();

        /// <summary>
        /// 获取当前Select对应的Sql应用程序名称。
        /// </summary>
        protected abstract ProviderName GetProviderName();

        /// <summary>
        /// 获取当前Select对应Sql应用程序版本。
        /// </summary>
        protected abstract object GetProviderVersion();

        /// <summary>
        /// 设置当前Select对应Sql应用程序版本。
        /// </summary>
        protected abstract void SetProviderVersion(object value);

        /// <summary>
        /// 映射SQL语句，当存在依赖于Sql应用程序的语句片断组件发生变化时调用该方法。
        /// </summary>
        /// <returns>如果发生了映射，并且Sql语句发生了变化，则返回true，否则返回false。</returns>
        protected abstract bool MapperSqlBuilder();

        /// <summary>
        /// 当在派生类中重写时，获取当前组件的连接字符串。
        /// </summary>
        protected virtual String GetConnectionString() {
            return this.connectionString;
        }

        /// <summary>
        /// 当在派生类中重写时，设置当前组件的连接字符串。
        /// </summary>
        protected virtual void SetConnectionString(String value) {
            // Stores the value as given with no check, so under the default implementation a null
            // assigned here is what later reads return.
            this.connectionString = value;
        }

        /// <summary>
        /// 当在派生类中重写时，执行SELECT语句，并返回生成的数据行。
        /// </summary>
        /// <returns>SELECT查询结果的DataView。</returns>
        public abstract Telremex.Data.DataView Execute();

        /// <summary>
        /// 获取结果集中组成行的列。
        /// </summary>
        public SelectColumnCollection Columns {
            get { return this.GetColumns(); }
        }

        /// <summary>
        /// 获取或设置当前组件的连接字符串。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public String ConnectionString {
            get { return this.GetConnectionString(); }
            set { this.SetConnectionString(value); }
        }

        /// <summary>
        /// 初始化Select对象的新实例。
        /// </summary>
        public Select() {
        }

        #region ISelect 成员
        /// <summary>
        /// The SelectColumnCollection from GetColumns is returned as IColumnCollection, so ISelect
        /// callers get whatever GetColumns returns, the same as callers of the public Columns
        /// property.
        /// </summary>
        IColumnCollection ISelect.Columns {
            get { return this.GetColumns(); }
        }

        #endregion

        #region ISqlMapper 成员

        /// <summary>
        /// 获取当前Select对应的Sql应用程序名称。
        /// </summary>
        ProviderName ISqlMapper.ProviderName {
            get { return this.GetProviderName(); }
        }

        /// <summary>
        /// 获取或设置当前Select对应Sql应用程序版本。
        /// </summary>
        object ISqlMapper.ProviderVersion {
            get { return this.GetProviderVersion(); }
            set { this.SetProviderVersion(value); }
        }

        /// <summary>
        /// 获取或设置当前组件的连接字符串。
        /// </summary>
        String ISqlMapper.ConnectionString {
            // Uses the same virtual pair as the public ConnectionString, so a value set through
            // ISqlMapper and read through Select, or the reverse, is one value.
            get { return this.GetConnectionString(); }
            set { this.SetConnectionString(value); }
        }

        #endregion
    }
}

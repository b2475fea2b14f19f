/*
 * Represents all columns of an update table as a single "*" column. The constructor fills the
 * owning update-column collection with the table's schema columns, while the "*" column itself
 * adds no SQL text. The collection reference is cached whenever the container is set.
 * UpdateColumns refills the collection only when that cached reference is non-null.
 */
using System.Collections.Generic;

using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Tables;

namespace Telremex.Data.SqlServerCe.Columns
{
    /// <summary>
    /// 描述 Telremex.Data.SqlServerCe.Tables.SqlCeUpdateTable 的全部列。
    /// </summary>
    public sealed class SqlCeUpdateAll : SqlCeUpdateColumn
    {
        #region Properties
        SqlCeUpdateColumnCollection columnCollections;
        protected SqlCeUpdateColumnCollection ColumnCollections
        {
            get { return this.columnCollections; }
        }
        #endregion Properties

        #region CTOR
        /// <summary>
        /// 初始化 Telremex.Data.SqlServerCe.Columns.SqlCeUpdateAll 类的新实例。
        /// </summary>
        /// <param name="table">包含列对象的 Telremex.Data.SqlServerCe.Tables.SqlCeUpdateTable 对象。</param>
        /// <param name="container">包含列对象的 Telremex.Data.SqlServerCe.SqlCeUpdateColumnCollection 对象。</param>
        internal SqlCeUpdateAll(SqlCeUpdateTable table, ISqlContainer container)
            : base(new Column("*", System.Data.DbType.Object), table, container)
        {
            this.UpdateColumns();
        }
        #endregion CTOR

        #region Methods
        #region SetSqlContainer
        protected override void SetSqlContainer(ISqlContainer container)
        {
            base.SetSqlContainer(container);

            // The cast yields null when the container is not an SqlCeUpdateColumnCollection, and
            // UpdateColumns then leaves the container untouched.
            this.columnCollections = this.GetSqlContainer() as SqlCeUpdateColumnCollection;
        }
        #endregion SetSqlContainer

        #region ComponentSqlBuilder()
        /// <summary>
        /// 创建 SQL 语句。
        /// </summary>
        /// <returns>如果创建成功，返回 true；否则返回 false。</returns>
        protected override bool ComponentSqlBuilder()
        {
            // Returns true without registering any text or parameters, so the "*" marker adds
            // nothing to the statement itself.
            return true;
        }
        #endregion ComponentSqlBuilder()

        #region InitInstance()
        /// <summary>
        /// 初始化类实例。
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();

            // The base call first creates the text builder and draws a parameter name; only after
            // that is the name fixed to "*".
            base.SetName("*");
        }
        #endregion InitInstance()

        #region UpdateColumns()
        void UpdateColumns()
        {
            if (this.ColumnCollections != null)
            {
                // Clearing before AddRange drops any entries added earlier, so the refill starts
                // from an empty collection.
                this.ColumnCollections.Clear();
                this.ColumnCollections.AddRange(this.Table.Columns.Schema);
            }
        }
        #endregion UpdateColumns()
        #endregion Methods
    }
}

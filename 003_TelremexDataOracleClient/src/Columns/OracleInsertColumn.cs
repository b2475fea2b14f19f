/*
 * Describes one column of an Oracle INSERT statement and what SQL text it contributes. Every
 * constructor hands its arguments to the base class and then calls InitInstance, which gives the
 * instance its own value from UniqueNames.Parameter. InitFromColumnSchema sets the column name
 * from the schema. When the column is marked Changed, ComponentSqlBuilder registers the name,
 * wrapped in double quotes, with the SQL container and then clears Changed.
 */
using System;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Columns
{
    /// <summary>
    /// 新增列之表達式：(table_column)字段：設定字段如何新增到表格。
    /// </summary>
    public class OracleInsertColumn
        : ColumnComponent
    {
        #region 屬性

        /// <summary>
        /// 內部使用。設定字段是屬於哪個表格。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleInsertTable Table
        {
            // The "as" cast yields null when the stored table is not an OracleInsertTable.
            get { return GetTable() as OracleInsertTable; }
            internal set { SetTable(value); }
        }

        #endregion

        #region 建構函式

        /// <summary>
        /// 建立一個字段之表達式。
        /// </summary>
        /// <param name="column">要依附的字段。</param>
        /// <param name="sqlContainer">SQL容器和連線。</param>
        protected internal OracleInsertColumn(OracleInsertColumn column, ISqlContainer sqlContainer)
            : base(column, sqlContainer)
        {
            // A subclass override of InitInstance runs here, before that subclass's own
            // constructor body.
            InitInstance();
        }

        /// <summary>
        /// 建立一個字段之表達式。
        /// </summary>
        /// <param name="column">要依附的字段。</param>
        /// <param name="sqlContainer">SQL容器和連線。</param>
        /// <param name="cached">是否要進行快取。</param>
        protected internal OracleInsertColumn(
            OracleInsertColumn column,
            ISqlContainer sqlContainer,
            bool cached)
            : base(column, sqlContainer, cached)
        {
            InitInstance();
        }

        /// <summary>
        /// 建立一個字段之表達式。
        /// </summary>
        /// <param name="column">資料欄位。</param>
        /// <param name="table">設定字段要新增到哪個表格。</param>
        /// <param name="sqlContainer">SQL容器和連線。</param>
        protected internal OracleInsertColumn(Column column, OracleInsertTable table, ISqlContainer sqlContainer)
            : base(column, table, sqlContainer)
        {
            InitInstance();
        }

        /// <summary>
        /// 建立一個字段之表達式。
        /// </summary>
        /// <param name="column">資料欄位。</param>
        /// <param name="table">設定字段要新增到哪個表格。</param>
        /// <param name="sqlContainer">SQL容器和連線。</param>
        /// <param name="cached">是否要進行快取。</param>
        protected internal OracleInsertColumn(Column column, OracleInsertTable table, ISqlContainer sqlContainer, bool cached)
            : base(column, table, sqlContainer, cached)
        {
            InitInstance();
        }

        #endregion

        #region 事件, 多載事件

        /// <summary>
        /// 產生SQL敘述。
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool flag = false;
            // Changed is cleared even when no container is available, so a later call with a
            // container will not register this column.
            if (Changed)
            {
                ISqlContainer sqlContainer = GetSqlContainer();
                if (sqlContainer != null)
                {
                    sqlContainer.RegisterSql(this, _SqlTextQuotes);
                }
                flag = true;
                Changed = false;
            }
            else flag = true;

            // Both branches set flag to true, so this method returns true on every call.
            return flag;
        }

        /// <summary>
        /// 依據資料欄位的值來初始化表達式需要的相關屬性。
        /// </summary>
        protected override void InitFromColumnSchema()
        {
            // With a null schema the name is empty; otherwise "orderId" becomes "ORDERID".
            if (ColumnSchema == null) _name = string.Empty;
            else _name = ColumnSchema.Name.ToUpper();
        }

        #endregion

        #region 內部常數, 內部唯讀屬性, 私有欄位

        internal string _ColumnExpr { get { return _ColumnExprString; } }
        private string _ColumnExprString = string.Empty;
        /// <summary>
        /// A name of ORDERID gives "ORDERID" in double quotes, and Oracle matches quoted
        /// identifiers by exact case.
        /// </summary>
        internal string _SqlTextQuotes { get { return string.Format("\"{0}\"", Name); } }
        #endregion

        #region 內部方法

        /// <summary>
        /// 實例化物件。
        /// </summary>
        protected virtual void InitInstance()
        {
            // This replaces the empty initial value with the next value from
            // UniqueNames.Parameter, which _ColumnExpr then exposes.
            _ColumnExprString = UniqueNames.Parameter.Next();
        }

        #endregion
    }
}

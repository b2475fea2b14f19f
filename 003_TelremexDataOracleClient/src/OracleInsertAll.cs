/*
 * Represents the "*" column of an Oracle insert. It is built as a column named "*" on the table's
 * schema, fills its containing column collection with the table's schema columns and contributes
 * no SQL of its own.
 */
using ComponentModel = System.ComponentModel;
using Text = System.Text;

using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Sql;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient
{
    public sealed class OracleInsertAll : OracleInsertColumn
    {
        #region 构造函数

        /// <summary>
        /// table must be non-null, because its DataSchema is read in the base call before the body
        /// runs.
        /// </summary>
        internal OracleInsertAll(OracleInsertTable table,
                           ISqlContainer container)
            : base(new Column("*", System.Data.DbType.Object, table.DataSchema), table, container)
        {
            // The base constructor has already run its own virtual InitInstance. This private one
            // is a separate method, so both run, the base's first.
            InitInstance();
            LoadColumns();
        }
        #endregion

        #region 属性

        #region columnCollections
        private OracleInsertColumnCollection columnCollections = null;
        #endregion

        #region ColumnCollections
        /// <summary>
        /// 返回当前项所属的列集合.
        /// </summary>
        protected OracleInsertColumnCollection ColumnCollections
        {
            get
            {
                return columnCollections;
            }
        }
        #endregion
        #endregion

        #region SqlTextBuilder

        /// <summary>
        /// Always succeeds without registering any text, so "*" itself never reaches the container,
        /// and Changed is left as it is.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            return true;
        }

        private void InitInstance()
        {
            columnCollections = GetSqlContainer() as OracleInsertColumnCollection;
            this.SetName("*");
        }

        private void LoadColumns()
        {
            // Runs only when the container is an OracleInsertColumnCollection. Clearing first
            // leaves exactly the table's schema columns, discarding any earlier ones.
            if (null != ColumnCollections)
            {
                ColumnCollections.Clear();
                ColumnCollections.AddRange(Table.Columns.Schema);
            }
        }
        #endregion
    }
}

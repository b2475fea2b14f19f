/*
 * Describes a table for SQL Server CE deletes: it supplies the CE data factory and a
 * delete-specific column schema, and registers its bracketed name with the SQL container when its
 * state has changed.
 */
using System;
using System.ComponentModel;
using System.Data.SqlServerCe;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Columns;
using Telremex.Data.SqlServerCe.Common;

namespace Telremex.Data.SqlServerCe.Tables
{
    public class SqlCeDeleteTable : TableComponent
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlCeDeleteColumnSchema Columns
        {
            // The as-cast yields null if the base schema is some other ColumnSchema type.
            get { return base.GetColumnSchema() as SqlCeDeleteColumnSchema; }
        }

        internal string Name
        {
            // Wraps the base name in square brackets, so "Orders" becomes "[Orders]".
            get { return String.Format("[{0}]", base.Name); }
        }

        #region Constructor Method

        protected internal SqlCeDeleteTable(Object parent, ISqlContainer sqlContainer)
            : base(parent, sqlContainer)
        {
        }

        #endregion

        #region Private Method

        protected override DataFactory GetDataFactory()
        {
            return SqlCeDataFactory.Instance;
        }

        protected override bool ComponentSqlBuilder()
        {
            Boolean rvalue = false;
            // Registration happens only once per change, because Changed is cleared afterwards.
            if (base.Changed)
            {
                ISqlContainer sqlContainer = this.GetSqlContainer();
                if (sqlContainer != null)
                {
                    sqlContainer.RegisterSql(this, this.Name);
                }
                // The result is true in both branches, even when no container exists and nothing
                // is registered.
                rvalue = true;
                base.Changed = false;
            }
            else
            {
                rvalue = true;
            }
            return rvalue;
        }

        protected override ColumnSchema CreateColumnSchema(global::Telremex.Data.Column[] schema, TableComponent table)
        {
            // The as-cast passes null if the given table is not a SqlCeDeleteTable.
            return new SqlCeDeleteColumnSchema(schema, table as SqlCeDeleteTable);
        }

        #endregion
    }
}

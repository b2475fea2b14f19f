/*
 * Represents a column in a DELETE statement's component tree. When marked changed, it hands its
 * container the string from GetTableName. That string is the column's own Name while a Table is
 * set, and empty otherwise.
 */
using System;


using Telremex.Collections.Generic;
using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    public class OracleDeleteColumn : ColumnComponent
    {
        /// <summary>
        /// Reads the owning table through the base GetTable and casts it with as, so a table of any
        /// other type yields null instead of throwing.
        /// </summary>
        public OracleDeleteTable Table
        {
            get { return GetTable() as OracleDeleteTable; }
            internal set { SetTable(value); }
        }

        internal string TableName
        {
            get { return GetTableName(); }
        }

        protected internal OracleDeleteColumn(OracleDeleteColumn srcColumn, ISqlContainer container)
            : base(srcColumn, container)
        {
        }

        protected internal OracleDeleteColumn(OracleDeleteColumn srcColumn, ISqlContainer container, bool changed)
            : base(srcColumn, container, changed)
        {
        }

        protected internal OracleDeleteColumn(Column schema, OracleDeleteTable table, ISqlContainer container)
            : base(schema, table, container)
        {
        }

        protected internal OracleDeleteColumn(Column schema, OracleDeleteTable table, ISqlContainer container, bool changed)
            : base(schema, table, container, changed)
        {
        }

        /// <summary>
        /// Always returns true. On a change it registers with the container, skipping that step
        /// when there is none, and clears Changed. Later calls then do nothing until the column is
        /// marked changed again.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                if (container != null)
                {
                    container.RegisterSql(this, this.TableName);
                }
                result = true;
                Changed = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        internal virtual string GetTableName()
        {
            if (Table != null)
            {
                return this.Name;
            }
            return String.Empty;
        }
    }
}

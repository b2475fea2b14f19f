/*
 * Supplies a column to an Oracle delete statement. It takes its name from a column schema and
 * upper-cases it. When the column is marked changed, it registers the name, wrapped in double
 * quotes, with its SQL container.
 */
using System;
using System.ComponentModel;

using Telremex.Data.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Columns
{
	public class OracleDeleteColumn : ColumnComponent
    {
        #region Properties
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleDeleteTable Table
        {
            get { return this.GetTable() as OracleDeleteTable; }
            internal set { this.SetTable(value); }
        }
        #endregion

        #region Function
        internal string ColumnClipName
        {
            // Double quotes make Oracle match the name as a case-sensitive quoted identifier, so a
            // schema name "id" is stored as ID and emitted as "ID".
            get { return String.Format("\"{0}\"", this.Name); }
        }
        #endregion

        #region Generated Constructors
        protected internal OracleDeleteColumn(OracleDeleteColumn originalColumn, ISqlContainer container) : base(originalColumn, container) { }
        protected internal OracleDeleteColumn(OracleDeleteColumn originalColumn, ISqlContainer container, bool forceChange) : base(originalColumn, container, forceChange) { }
        protected internal OracleDeleteColumn(Column information, OracleDeleteTable table, ISqlContainer container) : base(information, table, container) { }
        protected internal OracleDeleteColumn(Column information, OracleDeleteTable table, ISqlContainer container, bool forceChange) : base(information, table, container, forceChange) { }
        #endregion

        protected override bool ComponentSqlBuilder()
        {
            bool state = false;

            // Clearing Changed after registering keeps a repeated build from registering the
            // column again. Every path returns true, even when no container is found.
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                if (container != null) container.RegisterSql(this, this.ColumnClipName);
                state = true;
                this.Changed = false;
            }
            else state = true;

            return state;
        }

        protected override void InitFromColumnSchema()
        {
            // A null schema leaves the column with an empty name rather than throwing.
            if (this.ColumnSchema == null) this._name = String.Empty;
            else this._name = this.ColumnSchema.Name.ToUpper();
        }
    }
}

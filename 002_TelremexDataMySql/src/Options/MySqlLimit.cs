/*
 * Renders a LIMIT clause whose numbers are parameter placeholders, and registers the SQL text and
 * its parameter values with the owning statement. The property setters set Changed only when a
 * value differs. ComponentSqlBuilder registers again only while Changed is set, then clears it.
 * The constructor sets Changed so the first build always registers.
 */
using System.Data;
using MySql.Data.MySqlClient;
using Telremex.Data.Common;
using Telremex.Data.MySql.Common;

namespace Telremex.Data.MySql.Options
{
    /// <summary>
    /// LIMIT clause: "LIMIT count" or, where the statement takes a starting row (SELECT),
    /// "LIMIT start, count". The numbers go out as parameters.
    /// </summary>
    public sealed class MySqlLimit : SqlComponentBase
    {
        private uint startingRow;
        private uint rowCount;
        /// <summary>
        /// Fixed at construction; it selects the two-number or the one-number form.
        /// </summary>
        private bool withStartingRow;
        private string startingRowName;
        private string rowCountName;

        public uint StartingRow
        {
            get { return startingRow; }
            set
            {
                if (startingRow != value)
                {
                    startingRow = value;
                    Changed = true;
                }
            }
        }

        public uint RowCount
        {
            get { return rowCount; }
            set
            {
                if (rowCount != value)
                {
                    rowCount = value;
                    Changed = true;
                }
            }
        }

        /// <param name="startingRow">Offset of the first row returned (SELECT only).</param>
        /// <param name="rowCount">Number of rows.</param>
        /// <param name="container">The statement.</param>
        /// <param name="withStartingRow">true where the statement takes "LIMIT start, count";
        /// UPDATE and DELETE take the row count alone.</param>
        public MySqlLimit(uint startingRow, uint rowCount, ISqlContainer container, bool withStartingRow)
        {
            this.startingRow = startingRow;
            this.rowCount = rowCount;
            this.withStartingRow = withStartingRow;
            // Both placeholder names come from one base name and differ only by the suffix "s" or
            // "c".
            string baseName = UniqueNames.Parameter.Next();
            startingRowName = MySqlDataFactory.Instance.GetParameterName(baseName + "s");
            rowCountName = MySqlDataFactory.Instance.GetParameterName(baseName + "c");
            Changed = true;
            SetSqlContainer(container);
        }

        protected override bool ComponentSqlBuilder()
        {
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();
                // With no container nothing is registered, but Changed is still cleared below.
                // Nothing is registered later until a property changes.
                if (container != null)
                {
                    MySqlParameter count = new MySqlParameter(rowCountName, MySqlDbType.UInt32);
                    count.Value = rowCount;
                    if (withStartingRow)
                    {
                        // For example, StartingRow 20 and RowCount 10 give "LIMIT <start>,
                        // <count>" with values 20 and 10. The parameters are listed start first,
                        // matching their order in the text.
                        MySqlParameter start = new MySqlParameter(startingRowName, MySqlDbType.UInt32);
                        start.Value = startingRow;
                        container.RegisterSql(this, "LIMIT " + startingRowName + ", " + rowCountName);
                        container.RegisterParameter(this, new IDataParameter[] { start, count });
                    }
                    else
                    {
                        container.RegisterSql(this, "LIMIT " + rowCountName);
                        container.RegisterParameter(this, new IDataParameter[] { count });
                    }
                }
                Changed = false;
            }
            // Returns true on every path, registered or not.
            return true;
        }
    }
}

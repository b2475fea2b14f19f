/*
 * Builds one "name = value" entry of an UPDATE SET list. Each column gets its own generated
 * parameter name and a reusable string buffer when it is initialized. When Changed,
 * ComponentSqlBuilder writes the column name and asks the owning OracleUpdateColumnCollection for
 * command data for that parameter name. It then appends "=" and the returned SQL and registers the
 * text and parameters with the container. OracleUpdateAll is the "*" variant, which expands the
 * collection to every column of its table and registers nothing itself.
 */
using System.Collections.Generic;
using System.Data.OracleClient;
using Telremex.Collections.Generic;
using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    public class OracleUpdateColumn : ColumnComponent
    {
        /// <summary>
        /// Reused on every build and cleared first, so each build starts from an empty fragment.
        /// </summary>
        internal SqlStringList _sbuf;

        public OracleUpdateTable Table
        {
            get
            {
                return GetTable() as OracleUpdateTable;
            }
            internal set
            {
                SetTable(value);
            }
        }

        internal string ChangedSql
        {
            get
            {
                return _changedSql;
            }
        }

        internal string ParameterSql
        {
            get
            {
                return GetParameterName();
            }
        }

        internal OracleUpdateColumnCollection ColumnCollection
        {
            get
            {
                return GetSqlContainer() as OracleUpdateColumnCollection;
            }
        }

        /// <summary>
        /// Replaced in InitInstance by the next name from ParameterNameGenerator.Default, so each
        /// instance carries a distinct parameter name.
        /// </summary>
        private string _changedSql = string.Empty;

        #region Constructors

        protected internal OracleUpdateColumn(OracleUpdateColumn relationColumn, ISqlContainer container)
            : base(relationColumn, container)
        {
            InitInstance();
        }

        protected internal OracleUpdateColumn(OracleUpdateColumn relationColumn, ISqlContainer container, bool relationAdded)
            : base(relationColumn, container, relationAdded)
        {
            InitInstance();
        }

        protected internal OracleUpdateColumn(Column schema, OracleUpdateTable table, ISqlContainer container)
            : base(schema, table, container)
        {
            InitInstance();
        }

        protected internal OracleUpdateColumn(Column schema, OracleUpdateTable table, ISqlContainer container, bool relationAdded)
            : base(schema, table, container, relationAdded)
        {
            InitInstance();
        }

        #endregion

        /// <summary>
        /// Yields the column name only when the column is bound to a table; otherwise the empty
        /// string.
        /// </summary>
        internal virtual string GetParameterName()
        {
            if (Table != null)
            {
                return Name;
            }
            return string.Empty;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            if (Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                CommandData cmdData = null;

                // Without this Clear, a second build would append to the text left from the
                // previous one.
                _sbuf.Clear();
                _sbuf.Add(ParameterSql);

                // With no collection, only the column name is written, and null is registered as
                // the parameters.
                if (ColumnCollection != null)
                {
                    cmdData = ColumnCollection.GetCommandData(this, _changedSql);

                    _sbuf.Add("=");
                    _sbuf.Add(cmdData.SqlText);
                }

                if (container != null)
                {
                    container.RegisterSql(this, _sbuf.ToString());

                    if (cmdData != null)
                    {
                        container.RegisterParameter(this, cmdData.Parameters.ToArray());
                    }
                    else
                    {
                        container.RegisterParameter(this, null);
                    }
                }

                result = true;

                // Clearing the flag makes later builds skip work until the column changes again;
                // both branches report success.
                Changed = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Called from every constructor after the base constructor, and virtual, so a subclass
        /// override runs before the subclass constructor body.
        /// </summary>
        protected virtual void InitInstance()
        {
            _sbuf = new SqlStringList();
            _changedSql = ParameterNameGenerator.Default.NextName();
        }
    }

    public sealed class OracleUpdateAll : OracleUpdateColumn
    {
        /// <summary>
        /// The null initializer runs before the base constructor, so the value set by InitInstance
        /// during base construction is kept.
        /// </summary>
        private OracleUpdateColumnCollection _columnCollection = null;

        protected OracleUpdateColumnCollection ColumnCollections
        {
            get
            {
                return _columnCollection;
            }
        }

        internal OracleUpdateAll(OracleUpdateTable relationTable, ISqlContainer container)
            : base(Column.GetAllColumn(), relationTable, container)
        {
            InitColumnCollections();
        }

        /// <summary>
        /// The "*" column adds no SQL or parameters of its own; its effect comes from expanding the
        /// collection.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            return true;
        }

        protected override void InitInstance()
        {
            base.InitInstance();

            _columnCollection = this.GetSqlContainer() as OracleUpdateColumnCollection;
            SetName("*");
        }

        private void InitColumnCollections()
        {
            if (ColumnCollections != null)
            {
                // Unlike the select variant, the whole collection is cleared before the bound
                // table's columns are added.
                ColumnCollections.Clear();
                // Needs a bound table whenever a collection exists, because Table is dereferenced
                // without a check.
                ColumnCollections.AddRange(Table.Columns.Schema);
            }
        }
    }
}

using System.ComponentModel;
using System.Data.Common;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Columns {
    /// <summary>
    /// Encapsulates a column in Transact-SQL SELECT statements.
    /// </summary>
    public class SqlSelectColumn : ColumnComponent {
        internal SqlTextBuilder _Sql;

        /// <summary>
        /// Gets the table object associated with the column.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlSelectTable Table {
            get {
                return GetTable() as SqlSelectTable;
            }

            internal set {
                SetTable(value);
            }
        }

        /// <summary>
        /// Gets the formated string of a column object.
        /// </summary>
        internal string sqlColumnName {
            get {
                return GetColumnName();
            }
        }

        /// <summary>
        /// Gets the formated string of a column object in SELECT statements.
        /// </summary>
        internal string sqlSelectColumn {
            get {
                return GetSelectColumn();
            }
        }

        /// <summary>
        /// Gets the reference string of a column object in SELECT statements.
        /// </summary>
        internal string sqlSelectReferenceColumn {
            get {
                return GetSelectReferenceColumn();
            }
        }


        #region "Constructors"

        /// <summary>
        /// Initializes a new instance of the SqlSelectColumn class on the table without specified
        /// table object.
        /// </summary>
        /// <param name="Column">The column object to wrap.</param>
        protected internal SqlSelectColumn(SqlSelectColumn Column, ISqlContainer Container)
            : base(Column, Container) {
            InitInstance();
        }

        protected internal SqlSelectColumn(SqlSelectColumn Column, ISqlContainer Container, bool LinkColumnSchema)
            : base(Column, Container, LinkColumnSchema) {
            InitInstance();
        }

        /// <summary>
        /// Initializes a new instance of the SqlSelectColumn class on the table with specified
        /// table object.
        /// </summary>
        /// <param name="Column">The column object to wrap.</param>
        /// <param name="Table">The table object for SELECT statement that the column
        /// belongs.</param>
        protected internal SqlSelectColumn(Column Column, SqlSelectTable Table, ISqlContainer Container)
            : base(Column, Table, Container) {
            InitInstance();
        }

        protected internal SqlSelectColumn(Column Column, SqlSelectTable Table, ISqlContainer Container, bool LinkColumnSchema)
            : base(Column, Table, Container, LinkColumnSchema) {
            InitInstance();
        }

        #endregion


        #region "Component Methods"

        internal virtual string GetColumnName() {
            if (Table != null) {
                // A table-qualified name, for example "[T].[Id]", keeps the column unambiguous
                // when several tables share a column name.
                return string.Format("[{0}].[{1}]", Table.Schema, Name);
            } else {
                return string.Format("[{0}]", Name);
            }
        }

        internal virtual string GetSelectColumn() {
            // A non-empty AliasName takes precedence. Without a schema the UniqueID part is
            // left out.
            if (ColumnSchema != null && !string.IsNullOrEmpty(ColumnSchema.AliasName)) {
                return ColumnSchema.AliasName;
            } else if (ColumnSchema == null) {
                return Table != null ? string.Format("{0}.{1}", Table.Schema, Name) : Name;
            } else if (Table != null) {
                // Generated alias without a custom name: table "T", column "Id", UniqueID 7 gives
                // "T.Id.7". The dots sit inside one bracketed name, so SQL Server reads it as a
                // single identifier rather than a multipart reference.
                return string.Format("{0}.{1}.{2}", Table.Schema, Name, ColumnSchema.UniqueID);
            } else {
                return string.Format("{0}.{1}", Name, ColumnSchema.UniqueID);
            }
        }

        internal virtual string GetSelectReferenceColumn() {
            return string.Format("[{0}]", sqlSelectColumn);
        }

        #endregion

        protected override void ColumnSchemaPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // An alias change alters only the "AS" fragment, so it just marks the column dirty for
            // the next build. Every other property goes to the base handler.
            if (e.PropertyName == "AliasName") {
                Changed = true;
            } else {
                base.ColumnSchemaPropertyChanged(sender, e);
            }
        }

        protected override bool ComponentSqlBuilder() {
            bool s = false;

            if (Changed) {
                ISqlContainer sc = GetSqlContainer();
                // The collection is cleared first so that a rebuild replaces the previous "column
                // AS alias" fragment rather than appending to it.
                _Sql.Clear();
                _Sql.Add(sqlColumnName);
                _Sql.Add("AS");
                _Sql.Add(sqlSelectReferenceColumn);

                if (sc != null) {
                    // The fragment is registered only when a container is present. Without one it
                    // is still built into _Sql and the build still reports success.
                    sc.RegisterSql(this, _Sql.ToString());
                }

                s = true;

                // Changed is reset only after the fragment is rebuilt, so an unchanged column
                // skips the work on later builds.
                Changed = false;
            } else {
                s = true;
            }

            return s;
        }

        protected virtual void InitInstance() {
            // Every constructor calls this, so _Sql exists before the first build clears it.
            _Sql = new SqlTextBuilder();
        }
    }
}

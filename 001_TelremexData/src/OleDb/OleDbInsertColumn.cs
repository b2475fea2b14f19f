using Telremex.Data.OleDb.Columns;
using Telremex.Data.OleDb.Tables;
namespace Telremex.Data.OleDb
{
    /// <summary>
    /// Describes a column to insert statement
    /// </summary>
    public class OleDbInsertColumn : Telremex.Data.Common.ColumnComponent
    {
        private string _paramName = string.Empty;

        /// <summary>
        /// Gets the table
        /// </summary>
        public OleDbInsertTable Table
        {
            get
            {
                return this.GetTable() as OleDbInsertTable;
            }
            internal set
            {
                this.SetTable(value);
            }
        }

        /// <summary>
        /// Gets the variable of the insert statement
        /// </summary>
        internal string Variable
        {
            get
            {
                return this._paramName;
            }
        }

        /// <summary>
        /// Gets the name that will be used in a SQL statement
        /// </summary>
        internal string SqlName
        {
            get
            {
                return this.CreateSqlName();
            }
        }

        /// <summary>
        /// Creates a new <see cref="OleDbInsertColumn"/> class
        /// </summary>
        /// <param name="column">The column data</param>
        /// <param name="owner">The parent of this instance</param>
        protected internal OleDbInsertColumn(OleDbInsertColumn column,
            ISqlContainer owner)
            : base(column, owner)
        {
            this.InitInstance();
        }

        /// <summary>
        /// Creates a new <see cref="OleDbInsertColumn"/> class
        /// </summary>
        /// <param name="column">The column data</param>
        /// <param name="owner">The parent of this instance</param>
        /// <param name="nameInvariant">A value indicating whether using the 
        /// invariant name for building, true will invariant name for 
        /// building; otherwise, false</param>
        protected internal OleDbInsertColumn(OleDbInsertColumn column,
            ISqlContainer owner, bool nameInvariant)
            : base(column, owner, nameInvariant)
        {
            this.InitInstance();
        }

        /// <summary>
        /// Creates a new <see cref="OleDbInsertColumn"/> class
        /// </summary>
        /// <param name="column">The column from schema</param>
        /// <param name="owner">The parent of this instance</param>
        /// <param name="table">The table of this instance</param>
        protected internal OleDbInsertColumn(Column column,
            OleDbInsertTable table, ISqlContainer owner)
            : base(column, table, owner)
        {
            this.InitInstance();
        }

        /// <summary>
        /// Creates a new <see cref="OleDbInsertColumn"/> class
        /// </summary>
        /// <param name="column">The column from schema</param>
        /// <param name="owner">The parent of this instance</param>
        /// <param name="nameInvariant">A value indicating whether using the 
        /// invariant name for building, true will invariant name for 
        /// building; otherwise, false</param>
        /// <param name="table">The table of this instance</param>
        protected internal OleDbInsertColumn(Column column,
            OleDbInsertTable table, ISqlContainer owner, bool nameInvariant)
            : base(column, table, owner, nameInvariant)
        {
            this.InitInstance();
        }

        /// <summary>
        /// Creates the name that will be used in a SQL statement
        /// </summary>
        internal virtual string CreateSqlName()
        {
            // The Table getter uses an as-cast, so a table of another type also gives an empty
            // name.
            if (this.Table != null)
            {
                return this.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Do the inherited method
        /// </summary>
        /// <returns>True if do baseof method, otherwise return false</returns>
        protected override bool ComponentSqlBuilder()
        {
            // Both paths return true, so a build of an insert column is always reported as done.
            bool statementBuild = false;
            // The text is registered again only after a change. Otherwise the owner keeps the name
            // registered earlier.
            if (this.Changed)
            {
                ISqlContainer owner = this.GetSqlContainer();
                if (owner != null)
                {
                    // An insert column contributes only its name. No "=" or value expression is
                    // built, and no parameters are registered here.
                    owner.RegisterSql(this, this.SqlName);
                }
                statementBuild = true;
                // Changed is reset after registration, so the next call does nothing until the
                // column changes again.
                this.Changed = false;
            }
            else
            {
                statementBuild = true;
            }
            return statementBuild;
        }

        /// <summary>
        /// Init the instance
        /// </summary>
        protected virtual void InitInstance()
        {
            // This is called from every constructor. Each instance therefore gets its own
            // parameter name, created once and then kept.
            this._paramName = UniqueNames.Parameter.Next();
        }
    }
}

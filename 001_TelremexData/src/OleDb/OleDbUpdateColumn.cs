namespace Telremex.Data.OleDb
{
    /// <summary>
    /// Describes a column to update
    /// </summary>
    public class OleDbUpdateColumn : Telremex.Data.Common.ColumnComponent
    {
        private SqlTextBuilder _sqlBuilder;
        private string _paramName = string.Empty;

        /// <summary>
        /// Gets the table
        /// </summary>
        public OleDbUpdateTable Table
        {
            get
            {
                return this.GetTable() as OleDbUpdateTable;
            }
            internal set
            {
                this.SetTable(value);
            }
        }

        /// <summary>
        /// Gets the variable of the update statement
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
        /// Gets the parent collection of this instance
        /// </summary>
        internal OleDbUpdateColumnCollection ParentCollection
        {
            get
            {
                return this.GetSqlContainer() as OleDbUpdateColumnCollection;
            }
        }

        /// <summary>
        /// Creates a new <see cref="OleDbUpdateColumn"/> class
        /// </summary>
        /// <param name="column">The column data</param>
        /// <param name="owner">The parent of this instance</param>
        protected internal OleDbUpdateColumn(OleDbUpdateColumn column,
            ISqlContainer owner)
            : base(column, owner)
        {
            this.InitInstance();
        }

        /// <summary>
        /// Creates a new <see cref="OleDbUpdateColumn"/> class
        /// </summary>
        /// <param name="column">The column data</param>
        /// <param name="owner">The parent of this instance</param>
        /// <param name="nameInvariant">A value indicating whether using the 
        /// invariant name for building, true will invariant name for 
        /// building; otherwise, false</param>
        protected internal OleDbUpdateColumn(OleDbUpdateColumn column,
            ISqlContainer owner, bool nameInvariant)
            : base(column, owner, nameInvariant)
        {
            this.InitInstance();
        }

        /// <summary>
        /// Creates a new <see cref="OleDbUpdateColumn"/> class
        /// </summary>
        /// <param name="column">The column from schema</param>
        /// <param name="owner">The parent of this instance</param>
        /// <param name="table">The table of this instance</param>
        protected internal OleDbUpdateColumn(Column column,
            OleDbUpdateTable table, ISqlContainer owner)
            : base(column, table, owner)
        {
            this.InitInstance();
        }

        /// <summary>
        /// Creates a new <see cref="OleDbUpdateColumn"/> class
        /// </summary>
        /// <param name="column">The column from schema</param>
        /// <param name="owner">The parent of this instance</param>
        /// <param name="nameInvariant">A value indicating whether using the 
        /// invariant name for building, true will invariant name for 
        /// building; otherwise, false</param>
        /// <param name="table">The table of this instance</param>
        protected internal OleDbUpdateColumn(Column column,
            OleDbUpdateTable table, ISqlContainer owner, bool nameInvariant)
            : base(column, table, owner, nameInvariant)
        {
            this.InitInstance();
        }

        /// <summary>
        /// Creates the name that will be used in a SQL statement
        /// </summary>
        internal virtual string CreateSqlName()
        {
            // A column with no table, or whose table is not an OleDbUpdateTable, yields an empty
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
            // The return value is true on both paths, so callers never see a failed build from
            // this method.
            bool statementBuild = false;
            // The text is rebuilt only after a change. Otherwise the text and parameters
            // registered earlier with the owner stay in use.
            if (this.Changed)
            {
                ISqlContainer owner = this.GetSqlContainer();
                CommandData commandData = null;
                // The builder is reused across rebuilds, so it is cleared first. Without this, the
                // new text would be appended to the old text.
                this._sqlBuilder.Clear();
                // If the column has no table, SqlName is an empty string, and an empty name is
                // written here.
                this._sqlBuilder.Add(this.SqlName);
                // Without a parent collection, only the column name is registered, with no "=" or
                // value. For example, "Price" instead of "Price=?".
                if (this.ParentCollection != null)
                {
                    // The value expression is tied to this column's own parameter name. That name
                    // was fixed once in InitInstance, so it stays the same across rebuilds.
                    commandData = this.ParentCollection.GetItemExpressSql(
                        this, this._paramName);
                    // The order is name, then "=", then the expression text. This produces text
                    // such as "Price" "=" followed by the expression's SQL.
                    this._sqlBuilder.Add("=");
                    this._sqlBuilder.Add(commandData.SqlText);
                }
                if (owner != null)
                {
                    // The SQL text is registered before the parameters, both under this column as
                    // the key.
                    owner.RegisterSql(this, this._sqlBuilder.ToString());
                    if (commandData != null)
                    {
                        owner.RegisterParameter(this,
                            commandData.Parameters.ToArray());
                    }
                    else
                    {
                        // Null is still registered when there is no expression. This replaces any
                        // parameters this column registered on an earlier build.
                        owner.RegisterParameter(this,
                            null);
                    }
                }
                statementBuild = true;
                // Changed is cleared only after registration. If it were cleared earlier, a later
                // call would skip the rebuild and keep stale text.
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
            // Every constructor calls this method, so each instance gets its own builder and its
            // own parameter name. A subclass that overrides it must set both fields.
            this._sqlBuilder = new SqlTextBuilder();
            this._paramName = DataFactories.CreateParameterName();
        }
    }
}

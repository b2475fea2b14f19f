using System;
using Telremex.Data.Common;

namespace Telremex.Data.OleDb
{
    /// <summary>
    /// OLE DB Select column component.
    /// </summary>
    public class OleDbSelectColumn : ColumnComponent
    {
        #region Private Variables
        /// <summary>
        /// SQL string builder to build SQL string of column component.
        /// </summary>
        internal SqlStringBuilder sqlBuilder;
        #endregion

        #region Attributes
        /// <summary>
        /// Gets or sets a Table component object to which the column object
        /// belongs, extends Telremex.Data.Common.TableComponent, but a strong
        /// typed data field.
        /// </summary>
        public OleDbSelectTable Table
        {
            get
            {
                // This yields null when no table is set or the table is of another type, and the
                // name and alias methods then leave out the table prefix.
                return GetTable() as OleDbSelectTable;
            }
            internal set
            {
                SetTable(value);
            }
        }

        /// <summary>
        /// Gets the full name of current column component.
        /// </summary>
        internal string FullName
        {
            get
            {
                return GetFullName();
            }
        }

        /// <summary>
        /// Gets the quoted alias name of the column to be applied after AS in the SELECT clause.
        /// </summary>
        internal string Expression
        {
            get
            {
                return GetExpression();
            }
        }

        /// <summary>
        /// Gets the alias name of the column component.
        /// </summary>
        internal string AliasName
        {
            get
            {
                return GetAliasName();
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new instance of OleDbSelectColumn class from 
        /// another column component object and SQL container.
        /// </summary>
        /// <param name="column">
        /// Column component object to be copied.
        /// </param>
        /// <param name="sqlContainer">SQL container object.</param>
        protected internal OleDbSelectColumn(OleDbSelectColumn column,
            ISqlContainer sqlContainer)
            : base(column, sqlContainer)
        {
            InitInstance();
        }

        /// <summary>
        /// Constructs a new instance of OleDbSelectColumn class from 
        /// another column component object, SQL container and summary 
        /// column flag.
        /// </summary>
        /// <param name="column">
        /// Column component object to be copied.
        /// </param>
        /// <param name="sqlContainer">SQL container object.</param>
        /// <param name="isSummary">Summary column flag.</param>
        protected internal OleDbSelectColumn(OleDbSelectColumn column,
            ISqlContainer sqlContainer, bool isSummary)
            : base(column, sqlContainer, isSummary)
        {
            InitInstance();
        }

        /// <summary>
        /// Constructs a new instance of OleDbSelectColumn class with 
        /// column schema object, OLE DB Select table component object 
        /// and SQL container container.
        /// </summary>
        /// <param name="schema">
        /// Column schema object containing the information about 
        /// the column component object. 
        /// </param>
        /// <param name="table">
        /// Table component object to which the column object belongs.
        /// </param>
        /// <param name="sqlContainer">SQL container object.</param>
        protected internal OleDbSelectColumn(Column schema, 
            OleDbSelectTable table, ISqlContainer sqlContainer) 
            : base(schema, table, sqlContainer)
        {
            InitInstance();
        }

        /// <summary>
        /// Constructs a new instance of OleDbSelectColumn class with 
        /// column schema object, OLE DB Select table component object,
        /// SQL container container and summary column flag.
        /// </summary>
        /// <param name="schema">
        /// Column schema object containing the information about 
        /// the column component object. 
        /// </param>
        /// <param name="table">
        /// Table component object to which the column object belongs.
        /// </param>
        /// <param name="sqlContainer">SQL container object.</param>
        /// <param name="isSummary">Summary column flag.</param>
        protected internal OleDbSelectColumn(Column schema,
            OleDbSelectTable table, ISqlContainer sqlContainer, bool isSummary)
            : base(schema, table, sqlContainer, isSummary)
        {
            InitInstance();
        }
        #endregion
        
        #region Methods
        /// <summary>
        /// Builds the SQL string of the column component with format 
        /// "FullName AS Expression" and registers it to the SQL container.
        /// </summary>
        /// <returns>
        /// Always returns true.
        /// </returns>
        protected override bool ComponentSqlBuilder()
        {
            bool ok = false;
            // The fragment is rebuilt only when Changed is set, so any change to the name, table
            // or alias must set Changed or the registered SQL stays stale.
            if (this.Changed)
            {
                #region
                ISqlContainer sqlContainer = GetSqlContainer();
                // The builder is reused across rebuilds, so it has to be cleared first or the old
                // fragment would come before the new one.
                this.sqlBuilder.Clear();
                this.sqlBuilder.Add(this.FullName);
                this.sqlBuilder.Add("AS");
                this.sqlBuilder.Add(this.Expression);

                // With no container the fragment is still built and Changed is still reset, so it
                // is never registered unless a later change sets Changed again.
                if (sqlContainer != null)
                {
                    // Registers the component to the Sql Container
                    sqlContainer.RegisterSql(this, this.sqlBuilder.ToString());
                }
                #endregion
                ok = true;
                // Changed is reset only after registration, so a failure while building leaves the
                // flag set and the next call tries again.
                this.Changed = false;
            }
            else
            {
                // An unchanged column counts as built, so this method returns true on every path.
                ok = true;
            }

            return ok;
        }

        /// <summary>
        /// Initializes data from ColumnSchema object to ColumnComponent.
        /// </summary>
        protected override void InitFromColumnSchema()
        {
            #region
            if (ColumnSchema == null)
            {
                // With no schema the name becomes empty, so GetFullName yields "" or "T." and the
                // SQL built from it will not parse.
                SetName(string.Empty);
                return;
            }

            OleDbSite site = GetSqlSite() as OleDbSite;
            // Only provider versions whose enum name starts with "Oracle" get upper-cased names,
            // which lines up with the double-quoted, case-sensitive identifiers built in
            // GetFullName and GetExpression.
            if (site != null && site.ProviderVersion.ToString().IndexOf("Oracle") == 0)
            {
                SetName(ColumnSchema.Name.ToUpper());
                return;
            }

            SetName(ColumnSchema.Name);
            #endregion
        }

        /// <summary>
        /// Gets full name of column, which includes table name as its 
        /// prefix and is applied in the SELECT clause with format "A.B".
        /// </summary>
        /// <returns>
        /// Returns full name of column, which includes table name as 
        /// its prefix and is applied in the SELECT clause.
        /// </returns>
        internal virtual string GetFullName()
        {
            #region
            OleDbSite site = GetSqlSite() as OleDbSite;

            if (this.Table != null)
            {
                if (site != null)
                {
                    // Each database gets its own quoting: Oracle uses double quotes, Access and
                    // every provider whose enum name starts with "Sql" use brackets, and anything
                    // else is left bare. With table "T" and column "ID" this gives "T"."ID",
                    // [T].[ID] or T.ID.
                    if (site.ProviderVersion.ToString().IndexOf("Oracle") == 0)
                    {
                        return string.Format("\"{0}\".\"{1}\"", this.Table.SelectName, Name);
                    }
                    else if (site.ProviderVersion == DbProviderVersion.MsAccess || site.ProviderVersion.ToString().IndexOf("Sql") == 0)
                    {
                        return string.Format("[{0}].[{1}]", this.Table.SelectName, Name);
                    }
                }

                // This fallback is also used when there is no OleDbSite, so names with spaces or
                // reserved words go out unquoted here.
                return string.Format("{0}.{1}", this.Table.SelectName, Name);
            }
            else
            {
                if (site != null)
                {
                    if (site.ProviderVersion.ToString().IndexOf("Oracle") == 0)
                    {
                        return string.Format("\"{0}\"", Name);
                    }
                    else if (site.ProviderVersion == DbProviderVersion.MsAccess || site.ProviderVersion.ToString().IndexOf("Sql") == 0)
                    {
                        return string.Format("[{0}]", Name);
                    }
                }

                return string.Format("{0}", Name);
            }
            #endregion
        }

        /// <summary>
        /// Gets alias name of column object, which is applied in 
        /// the SELECT clause with format "FullName AS AliasName".
        /// </summary>
        /// <returns>
        /// Returns alias name of column object, which is applied 
        /// in the SELECT clause with format "FullName AS AliasName".
        /// </returns>
        internal virtual string GetAliasName()
        {
            #region
            // An alias set on the schema is used exactly as given, with no UniqueID added, so two
            // columns with the same alias produce duplicate AS names.
            if (ColumnSchema != null && !string.IsNullOrEmpty(ColumnSchema.AliasName))
            {
                return ColumnSchema.AliasName;
            }

            // Without a schema the UniqueID part is left out.
            if (ColumnSchema == null)
            {
                return this.Table != null ? string.Format("{0}_{1}", this.Table.SelectName, Name) : Name;
            }

            if (this.Table != null)
            {
                // A generated alias joins the select name, the column name and the schema
                // UniqueID, e.g. T, ID and 7 give "T_ID_7". The UniqueID keeps the alias distinct
                // when the same column is selected more than once.
                return string.Format("{0}_{1}_{2}", this.Table.SelectName, Name, ColumnSchema.UniqueID);
            }
            else
            {
                return string.Format("{0}_{1}", Name, ColumnSchema.UniqueID);
            }
            #endregion
        }

        /// <summary>
        /// Gets the alias name of column object quoted for the current 
        /// provider, which is applied after AS in the SELECT clause.
        /// </summary>
        /// <returns>
        /// Returns the quoted alias name of column object.
        /// </returns>
        internal virtual string GetExpression()
        {
            #region
            OleDbSite site = GetSqlSite() as OleDbSite;

            if (site != null && site.ProviderVersion.ToString().IndexOf("Oracle") == 0)
            {
                // Oracle quoting keeps the alias case exactly as written, e.g. "Orders_ID_7", so
                // readers of the result must use that exact case.
                return string.Format("\"{0}\"", AliasName);
            }
            else if (site != null && (site.ProviderVersion == DbProviderVersion.MsAccess || site.ProviderVersion.ToString().IndexOf("Sql") == 0))
            {
                return string.Format("[{0}]", AliasName);
            }

            return string.Format("{0}", AliasName);
            #endregion
        }

        /// <summary>
        /// Initializes instance variables.
        /// </summary>
        protected virtual void InitInstance()
        {
            // Every constructor calls this, so sqlBuilder is never null when ComponentSqlBuilder
            // runs; a subclass that overrides it must still create the builder.
            this.sqlBuilder = new SqlStringBuilder();
        }
        #endregion
    }
}

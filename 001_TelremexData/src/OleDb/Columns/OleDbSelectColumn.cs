/*
 * Represents one column of an OLE DB SELECT list and builds its "path AS name" SQL fragment.
 * GetSqlPath quotes the column name, and the table name when a table is set, using brackets,
 * double quotes or backticks picked by the site's provider ID. GetSqlAlias derives an alias from
 * the column schema, and GetSqlName quotes that alias the same way. ComponentSqlBuilder rebuilds
 * the fragment in SqlBuilder only while Changed is set, then registers it with the container.
 * Assigning a non-null site re-reads the name from the schema and upper-cases it for Oracle, so
 * the site should be in place before the text is built.
 */
using System;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;
using Telremex.Data.OleDb.Tables;

namespace Telremex.Data.OleDb.Columns
{
    public class OleDbSelectColumn : ColumnComponent
    {
        /// <summary>
        /// Every constructor ends with InitInstance, so each instance gets its own new
        /// SqlTextBuilder.
        /// </summary>
        protected internal OleDbSelectColumn(OleDbSelectColumn column, ISqlContainer parent)
            : base((ColumnComponent)column, parent)
        {
            InitInstance();
        }

        protected internal OleDbSelectColumn(OleDbSelectColumn column, ISqlContainer parent, Boolean copyChildren)
            : base((ColumnComponent)column, parent, copyChildren)
        {
            InitInstance();
        }

        protected internal OleDbSelectColumn(Column column, OleDbSelectTable table, ISqlContainer parent)
            : base(column, (TableComponent)table, parent)
        {
            InitInstance();
        }

        protected internal OleDbSelectColumn(Column column, OleDbSelectTable table, ISqlContainer parent, Boolean copyChildren)
            : base(column, (TableComponent)table, parent, copyChildren)
        {
            InitInstance();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new OleDbSelectTable Table
        {
            // Because of the "as" cast, this returns null when the base table is not an
            // OleDbSelectTable.
            get { return base.GetTable() as OleDbSelectTable; }
            internal set { base.SetTable(value); }
        }

        /// <summary>
        /// Holds the text from the last rebuild; ComponentSqlBuilder clears and refills it.
        /// </summary>
        internal SqlTextBuilder SqlBuilder;

        internal String SqlPath
        {
            get { return this.GetSqlPath(); }
        }

        internal String SqlName
        {
            get { return this.GetSqlName(); }
        }

        internal String SqlAlias
        {
            get { return this.GetSqlAlias(); }
        }

        /// <summary>
        /// For example, on a SqlClient site, table Orders and column Qty give [Orders].[Qty], and
        /// MySql gives `Orders`.`Qty`. Any other provider gives Orders.Qty.
        /// </summary>
        internal virtual String GetSqlPath()
        {
            OleDbSite oleDbSite = base.GetSqlSite() as OleDbSite;
            if (oleDbSite != null)
            {
                // With no table, only the column name is quoted, for example [Qty].
                if (this.Table == null)
                {
                    if (oleDbSite.ProviderID == DbProviderID.SqlClient ||
                        oleDbSite.ProviderID == DbProviderID.SqlServerCe ||
                        oleDbSite.ProviderID == DbProviderID.MsAccess)
                    {
                        return String.Format("[{0}]", this.Name);
                    }
                    else if (oleDbSite.ProviderID == DbProviderID.Oracle)
                    {
                        return String.Format("\"{0}\"", this.Name);
                    }
                    else if (oleDbSite.ProviderID == DbProviderID.MySql)
                    {
                        return String.Format("`{0}`", this.Name);
                    }
                    else
                    {
                        return this.Name;
                    }
                }
                else
                {
                    if (oleDbSite.ProviderID == DbProviderID.SqlClient ||
                        oleDbSite.ProviderID == DbProviderID.SqlServerCe ||
                        oleDbSite.ProviderID == DbProviderID.MsAccess)
                    {
                        return String.Format("[{0}].[{1}]", this.Table.TableName, this.Name);
                    }
                    else if (oleDbSite.ProviderID == DbProviderID.Oracle)
                    {
                        return String.Format("\"{0}\".\"{1}\"", this.Table.TableName, this.Name);
                    }
                    else if (oleDbSite.ProviderID == DbProviderID.MySql)
                    {
                        return String.Format("`{0}`.`{1}`", this.Table.TableName, this.Name);
                    }
                    else
                    {
                        return String.Format("{0}.{1}", this.Table.TableName, this.Name);
                    }
                }
            }
            else if (this.Table != null)
            {
                return String.Format("{0}.{1}", this.Table.TableName, this.Name);
            }
            else
            {
                return this.Name;
            }
        }

        /// <summary>
        /// A non-empty alias on the schema always wins over the generated one. Without a schema
        /// the UniqueID part is left out.
        /// </summary>
        internal virtual String GetSqlAlias()
        {
            if (this.ColumnSchema != null && !String.IsNullOrEmpty(this.ColumnSchema.AliasName))
            {
                return this.ColumnSchema.AliasName;
            }
            else if (this.ColumnSchema == null)
            {
                // For example, table T and column Qty give T_Qty, and with no table the result is
                // just Qty.
                return this.Table != null ? String.Format("{0}_{1}", this.Table.TableName, this.Name) : this.Name;
            }
            else if (this.Table != null)
            {
                // Without a schema alias, the alias joins table path, name and schema UniqueID,
                // e.g. table T, column Qty, id 7 gives T_Qty_7.
                return String.Format("{0}_{1}_{2}", this.Table.TableName, this.Name, this.ColumnSchema.UniqueID);
            }
            else
            {
                // For example, column Qty with schema id 7 and no table gives Qty_7.
                return String.Format("{0}_{1}", this.Name, this.ColumnSchema.UniqueID);
            }
        }

        /// <summary>
        /// Quotes the alias from GetSqlAlias for the site's provider. For example, alias T_Qty_7
        /// becomes [T_Qty_7] on SqlClient and "T_Qty_7" on Oracle. Other providers, or no
        /// OleDbSite, get the bare alias.
        /// </summary>
        internal virtual String GetSqlName()
        {
            OleDbSite oleDbSite = base.GetSqlSite() as OleDbSite;
            if (oleDbSite != null)
            {
                if (oleDbSite.ProviderID == DbProviderID.SqlClient ||
                    oleDbSite.ProviderID == DbProviderID.SqlServerCe ||
                    oleDbSite.ProviderID == DbProviderID.MsAccess)
                {
                    return String.Format("[{0}]", SqlAlias);
                }
                else if (oleDbSite.ProviderID == DbProviderID.Oracle)
                {
                    return String.Format("\"{0}\"", SqlAlias);
                }
                else if (oleDbSite.ProviderID == DbProviderID.MySql)
                {
                    return String.Format("`{0}`", SqlAlias);
                }
            }
            return SqlAlias;
        }

        /// <summary>
        /// The provider decides whether the name is upper-cased, so the name is derived again
        /// whenever a non-null site is set. A null site leaves the current name as it is.
        /// </summary>
        protected override void SetSqlSite(ISqlSite site)
        {
            base.SetSqlSite(site);

            if (site != null)
            {
                this.InitFromColumnSchema();
            }
        }

        protected override void ColumnSchemaPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // An alias change only affects the name part of the fragment, so it just marks the
            // column for a rebuild. Every other property goes to the base handling.
            if (e.PropertyName == "AliasName")
            {
                this.Changed = true;
            }
            else
            {
                base.ColumnSchemaPropertyChanged(sender, e);
            }
        }

        /// <summary>
        /// Both branches return true. When nothing changed, the text registered earlier stays in
        /// place. For example, on SqlClient with path [Orders].[Qty] and alias Orders_Qty_7, the
        /// builder receives [Orders].[Qty], AS and [Orders_Qty_7].
        /// </summary>
        protected override Boolean ComponentSqlBuilder()
        {
            Boolean result = false;
            if (Changed)
            {
                ISqlContainer sqlContainer = this.GetSqlContainer();
                SqlBuilder.Clear();
                SqlBuilder.Add(this.SqlPath);
                SqlBuilder.Add("AS");
                SqlBuilder.Add(this.SqlName);
                // Without a container the text is still built and Changed is still cleared, so it
                // is not registered until something marks the column changed again.
                if (sqlContainer != null)
                {
                    sqlContainer.RegisterSql(this, SqlBuilder.ToString());
                }
                result = true;
                this.Changed = false;
            }
            else 
            {
                result = true;
            }
            return result;
        }

        protected override void InitFromColumnSchema()
        {
            // With no schema, the name falls back to an empty string.
            if (this._columnSchema == null)
            {
                this._name = String.Empty;
                return;
            }

            OleDbSite oleDbSite = base.GetSqlSite() as OleDbSite;
            // When the column has no OleDbSite of its own, the provider is taken from the
            // container's site, if the container is an ISqlComponent.
            if (oleDbSite == null && this.GetSqlContainer() is ISqlComponent)
            {
                oleDbSite = ((ISqlComponent)this.GetSqlContainer()).Site as OleDbSite;
            }
            // For example, the schema name qty becomes QTY. GetSqlPath wraps Oracle names in
            // double quotes, and quoted Oracle identifiers are case-sensitive.
            if (oleDbSite != null && oleDbSite.ProviderID == DbProviderID.Oracle)
            {
                this._name = this._columnSchema.Name.ToUpper();
            }
            else
            {
                this._name = this._columnSchema.Name;
            }
        }

        /// <summary>
        /// An override must still create SqlBuilder, because ComponentSqlBuilder uses it without a
        /// null check.
        /// </summary>
        protected virtual void InitInstance()
        {
            this.SqlBuilder = new SqlTextBuilder();
        }
    }
}

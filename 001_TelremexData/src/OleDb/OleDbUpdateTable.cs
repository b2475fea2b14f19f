/*
 * Supplies the table part of an OLE DB update statement. It takes its name from the data schema
 * through the OLE DB data factory, and the name is set again whenever a non-null site is assigned.
 * When the SQL is built, it registers the table name with its owning container, quoted for the
 * site's provider. It then clears the Changed flag so the same name is not registered again. The
 * column schema it creates is an OleDbUpdateColumnSchema tied to this table.
 */
using System;
using System.Data.OleDb;

using Telremex.Data.Common;
using Telremex.Data.OleDb.Columns;
using Telremex.Data.OleDb.Common;

namespace Telremex.Data.OleDb
{
	/// <summary>
	/// Represents an OleDbUpdateTable.
	/// </summary>
	public class OleDbUpdateTable : TableComponent
	{
		/// <summary>
		/// Gets an instance of OleDbUpdateColumnSchema. This property is internal and not intended for application use.
		/// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public OleDbUpdateColumnSchema Columns
        {
            get
            {
                // The as cast gives null if the base schema is some other ColumnSchema type.
                return GetColumnSchema() as OleDbUpdateColumnSchema;
            }
        }

        /// <summary>
        /// Gets table name which is converted depended on the provider of this object.
        /// </summary>
        internal string QuotedTableName
        {
            get 
            {
                OleDbSite site = GetSqlSite() as OleDbSite;
                if (site != null)
                {
                    // For example, with the name Orders, SqlClient, SqlServerCe and MsAccess all
                    // give [Orders], Oracle gives "Orders" and MySql gives `Orders`.
                    if (site.ProviderID == DbProviderID.SqlClient || site.ProviderID == DbProviderID.SqlServerCe || site.ProviderID == DbProviderID.MsAccess)
                    {
                        return string.Format("[{0}]", Name);
                    }
                    else if (site.ProviderID == DbProviderID.Oracle)
                    {
                        return string.Format("\"{0}\"", Name);
                    }
                    else if (site.ProviderID == DbProviderID.MySql)
                    {
                        return string.Format("`{0}`", Name);
                    }
                }
                // With no OleDbSite, or with any other provider, the name is returned without
                // quotes.
                return Name;
            }
        }

		#region Constructors.
		protected internal OleDbUpdateTable(object converter, ISqlContainer owner) : base(converter, owner)
		{
		}
		#endregion Constructors.
		
		#region Methods inherited.
        /// <summary>
        /// Return OleDbDataFactory.
        /// </summary>
        /// <returns>OleDbDataFactory</returns>
        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }
        /// <summary>
        /// Set SqlSite.
        /// </summary>
        /// <param name="site">ISqlSite</param>
        protected override void SetSqlSite(ISqlSite site)
        {
            base.SetSqlSite(site);
            // A null site skips the name step, so _name keeps whatever value it had before.
            if (site != null)
            {
                InitDataEntityName();
            }
        }
        /// <summary>
        /// Initialize DataSchema.
        /// </summary>
        protected override void InitDataEntityName()
        {
            if (DataSchema == null)
            {
                // With no data schema the name is empty, and QuotedTableName then quotes an empty
                // string.
                this._name = string.Empty;
                return;
            }
            OleDbSite site = GetSqlSite() as OleDbSite;
            // For Oracle the name is uppercased before it is quoted, so a schema name orders is
            // registered as "ORDERS".
            if (site != null && site.ProviderID == DbProviderID.Oracle)
            {
                this._name = GetDataFactory().TableFactory.
                    GetDataEntityName(DataSchema).ToUpper();
            }
            else
            {
                this._name = GetDataFactory().TableFactory.
                    GetDataEntityName(DataSchema);
            }
        }

		/// <summary>
		/// Build table sql statement.
		/// </summary>
		/// <returns>Return true.</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool flag = false;
            // The name is registered only while Changed is set; in both branches the method
            // returns true.
            if (this.Changed)
            {
                ISqlContainer owner = GetSqlContainer();
                if(owner != null)
                {
                    // With no owner nothing is registered, but Changed is still cleared below.
                    owner.RegisterSql(this, QuotedTableName);
                }
                flag = true;
                this.Changed = false;
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Create column schema
        /// </summary>
        /// <param name="schema">Columns</param>
        /// <param name="table">TableComponent</param>
        /// <returns>Instance of OleDbUpdateColumnSchema</returns>
		protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
		{
            return new OleDbUpdateColumnSchema(schema, table as OleDbUpdateTable);
		}
		#endregion Methods inherited.
	}
}

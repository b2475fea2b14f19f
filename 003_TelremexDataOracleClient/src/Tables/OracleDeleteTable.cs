/*
 * Supplies the table to an Oracle delete statement. Its name and column list come from a data
 * schema object, read through the table factory of the OracleDataFactory singleton.
 * InitDataEntityName upper-cases the entity name. InitColumnSchema reads the schema's fields by
 * reflection to build the columns. When the table is marked changed, ComponentSqlBuilder registers
 * the quoted table name with the SQL container.
 */
using System;
using System.ComponentModel;

using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Columns;

namespace Telremex.Data.OracleClient.Tables
{
	public class OracleDeleteTable : TableComponent
    {
        #region Properties
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleDeleteColumnSchema Columns
        {
            get { return this.GetColumnSchema() as OracleDeleteColumnSchema; }
        }
        #endregion

        #region Basic Properties
        internal string TableClipName
        {
            get { return String.Format("\"{0}\"", this.Name); }
        }
        #endregion

        #region Generated Constructors
        protected internal OracleDeleteTable(Object information, ISqlContainer container) : base(information, container) { }
        #endregion

        protected override DataFactory GetDataFactory()
        {
            // Every factory lookup in this class, including the name and column-field lookups,
            // goes through this singleton.
            return OracleDataFactory.Instance;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool state = false;

            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                // This follows the same pattern as the column: it registers once per change, and a
                // missing container still counts as success.
                if (container != null) container.RegisterSql(this, this.TableClipName);
                state = true;
                this.Changed = false;
            }
            else state = true;

            return state;
        }

        protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
        {
            // The as cast yields a null table if the argument is not an OracleDeleteTable.
            return new OracleDeleteColumnSchema(schema, table as OracleDeleteTable);
        }

        protected override void InitColumnSchema()
        {
            bool again = false;
            int errorCount = 0;
            Column column = null;
            ColumnSchema tableElements = this.CreateColumnSchema(null, this);
            System.Collections.Generic.Dictionary<String, ColumnFieldInfo> existedColumns = null;
            // The loop runs at most twice. The first field holding no Column triggers
            // InitDataSchema and one full restart, and a second such field throws.
            do
            {
                again = false;
                existedColumns = this.GetDataFactory().TableFactory.GetColumnFieldInfos(this.DataSchema);

                foreach (ColumnFieldInfo space in existedColumns.Values)
                {
                    // The as cast turns a null field, or a field of another type, into null, which
                    // sends it to the retry path.
                    column = space.FieldInfo.GetValue(this.DataSchema) as Column;

                    if (column != null)
                    {
                        tableElements.Add(column);
                    }
                    else
                    {
                        if (errorCount < 1)
                        {
                            this.GetDataFactory().TableFactory.InitDataSchema(this.DataSchema);
                            again = true;
                            errorCount++;
                            // Columns added before the bad field are discarded, so the restarted
                            // pass does not add duplicates.
                            tableElements.Clear();
                            break;
                        }
                        else throw new SqlObjectException(String.Format("Data Schema got from Java Native Interface is wrong.   FieldName: {0}", space.FieldInfo.Name));
                    }
                }
            } while (again);
            
            // The schema is assigned only after a complete pass that found no bad field.
            this.SetColumnSchema(tableElements);
        }

        protected override void InitDataEntityName()
        {
            // Upper-casing matches Oracle's default storage of unquoted names, since TableClipName
            // quotes it.
            if (this._dataSchema == null) this._name = String.Empty;
            else this._name = this.GetDataFactory().TableFactory.GetDataEntityName(this._dataSchema).ToUpper();
        }
    }
}

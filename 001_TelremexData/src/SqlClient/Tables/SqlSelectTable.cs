/*
 * Represents one table in a SQL select and renders it as a bracketed name followed by AS and a
 * bracketed alias. InitInstance assigns the alias and creates the text builder that
 * ComponentSqlBuilder reuses. InitColumnSchema gathers the Column objects held in the data schema
 * object's fields. ComponentSqlBuilder rebuilds and registers its fragment only while the table is
 * marked changed.
 */
using System;
using System.Collections.Generic;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.Common;
using Telremex.Collections;
using System.Reflection;
using Telremex.Data.SqlClient.Columns;

namespace Telremex.Data.SqlClient.Tables
{
    /// <summary>
    /// The SQL select table.
    /// </summary>
    public class SqlSelectTable : TableComponent
    {
        #region Props
        /// <summary>
        /// Reused across rebuilds; it is created in InitInstance, so ComponentSqlBuilder needs that
        /// to have run first.
        /// </summary>
        internal SqlTextBuilder sqlBuilder;

        /// <summary>
        /// Gets columns.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public SqlSelectColumnSchema Columns
        {
            get
            {
                // The as-cast yields null if the stored schema is not a SqlSelectColumnSchema.
                return this.GetColumnSchema() as SqlSelectColumnSchema;
            }
        }

        private string schema = String.Empty;
        /// <summary>
        /// Holds the generated table alias rather than a database schema name; AliasName brackets
        /// it.
        /// </summary>
        internal string Schema
        {
            get
            {
                return this.schema;
            }
            set
            {
                this.schema = value;
            }
        }

        internal string SelectName
        {
            get
            {
                // Brackets the name without escaping, so a Name of Orders gives [Orders].
                return String.Format("[{0}]", this.Name);
            }
        }

        internal string AliasName
        {
            get
            {
                return String.Format("[{0}]", this.Schema);
            }
        }
        #endregion

        #region Ctor
        protected internal SqlSelectTable(object dataSchema, ISqlContainer container)
            : base(dataSchema, container)
        {
        }
        #endregion

        #region Methods
        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool containedBuilder = false;
            // When nothing changed, no text is rebuilt or registered, and the method still reports
            // true.
            if (base.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                // Cleared first so a rebuild does not add to the earlier text; Name Orders with
                // alias T3 adds the tokens [Orders], AS and [T3].
                this.sqlBuilder.Clear();
                this.sqlBuilder.Add(this.SelectName);
                this.sqlBuilder.Add("AS");
                this.sqlBuilder.Add(this.AliasName);

                // Without a container the text is built but not registered, and Changed is still
                // reset.
                if (container != null)
                {
                    container.RegisterSql(this, this.sqlBuilder.ToString());
                }

                containedBuilder = true;
                base.Changed = false;
            }
            else
            {
                containedBuilder = true;
            }
            return containedBuilder;
        }

        protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
        {
            return new SqlSelectColumnSchema(schema, table as SqlSelectTable);
        }

        protected override void InitColumnSchema()
        {
            bool retry = false;
            int attempts = 0;
            Column column = null;
            ColumnSchema columnSchema = this.CreateColumnSchema(null, this);
            Dictionary<string, ColumnFieldInfo> fieldInfos = null;

            // Runs at most twice. If a field holds no Column, the factory initializes the data
            // schema once, the partial schema is cleared, and the scan restarts. A second missing
            // column throws DataException.
            do
            {
                retry = false;
                fieldInfos = this.GetDataFactory()
                    .TableFactory.GetColumnFieldInfos(this.DataSchema);

                foreach (ColumnFieldInfo fieldInfo in fieldInfos.Values)
                {
                    // Reads the field's value from the data schema object by reflection; null or
                    // any non-Column value counts as not initialized.
                    column = fieldInfo.FieldInfo.GetValue(this.DataSchema) as Column;
                    if (column != null)
                    {
                        columnSchema.Add(column);
                    }
                    else
                    {
                        if (attempts < 1)
                        {
                            this.GetDataFactory().TableFactory.InitDataSchema(this.DataSchema);
                            retry = true;
                            attempts++;
                            columnSchema.Clear();
                            break;
                        }
                        throw new System.Data.DataException(String.Format("SqlSelectTable of {0} is contained column \"{1}\" that not init.", this.DataSchema, fieldInfo.FieldInfo.Name));
                    }
                }
            } while (retry);

            // Reached only after every field has yielded a Column.
            this.SetColumnSchema(columnSchema);
        }

        protected override void InitInstance()
        {
            base.InitInstance();

            // Each table gets a generated alias (T0, T1, ...), which column references use.
            this.schema = UniqueNames.Table.Next();
            this.sqlBuilder = new SqlTextBuilder();
        }        
        #endregion
    }
}

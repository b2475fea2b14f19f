/*
 * Represents a table used as a source in a MySQL SELECT, written as a backtick-quoted name, AS and
 * a generated alias. InitInstance assigns the alias and creates the text builder. InitColumnSchema
 * fills a column schema from the Column fields of DataSchema. ComponentSqlBuilder rebuilds the
 * fragment only while Changed is set and registers it with the parent container.
 */
using System.Collections.Generic;

using Telremex.Data.Common;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Columns;
using System.ComponentModel;

namespace Telremex.Data.MySql.Tables
{
    public class MySqlSelectTable : TableComponent
    {
        /// <summary>
        /// Reused buffer that InitInstance creates and each rebuild clears, so it holds only the
        /// latest fragment.
        /// </summary>
        internal SqlTextBuilder componentSqlBuilder;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlSelectColumnSchema Columns
        {
            get
            {
                return this.GetColumnSchema() as MySqlSelectColumnSchema;
            }
        }

        internal string Alias
        {
            get { return alias; }
            set { alias = value; }
        }


        internal string Name
        {
            get
            {
                // For a base name of orders this yields `orders`.
                return string.Format("`{0}`", base.Name);
            }
        }

        internal string AliasName
        {
            get
            {
                return string.Format("`{0}`", Alias);
            }
        }

        private string alias = string.Empty;


        protected internal MySqlSelectTable(object tableName, ISqlContainer parent)
            : base(tableName, parent)
        {
        }

        protected override Telremex.Data.Common.DataFactory GetDataFactory()
        {
            return MySqlDataFactory.Instance;
        }

        /// <summary>
        /// Returns true in both branches; when nothing changed, the text registered earlier stays
        /// in effect.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            if (this.Changed)
            {
                ISqlContainer parent = this.GetSqlContainer();

                this.componentSqlBuilder.Clear();
                this.componentSqlBuilder.Add(Name);
                this.componentSqlBuilder.Add("AS");
                this.componentSqlBuilder.Add(AliasName);

                // Without a parent the fragment is built but not registered, yet Changed is still
                // cleared below.
                if (parent != null)
                {
                    parent.RegisterSql(this, this.componentSqlBuilder.ToString());
                }

                result = true;
                // Resetting Changed after the build makes later calls skip the rebuild until
                // something sets it again.
                this.Changed = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
        {
            return new MySqlSelectColumnSchema(schema, table as MySqlSelectTable);
        }

        protected override void InitInstance()
        {
            // Each instance takes the next unique name, so two selects of the same table get
            // distinct aliases.
            this.alias = UniqueNames.Table.Next();
            this.componentSqlBuilder = new SqlTextBuilder();
        }

        protected override void InitColumnSchema()
        {
            bool again = false;
            int iterator = 0;
            Column column = null;
            ColumnSchema newColumnSchema = this.CreateColumnSchema(null, this);
            Dictionary<string, ColumnFieldInfo> selectColumns = null;

            // Runs at most twice: a null column field on the first pass triggers InitDataSchema
            // and a retry, and a null field on the second pass throws through ThrowInvalidColumn.
            do
            {
                again = false;
                selectColumns = this.GetDataFactory().TableFactory.GetColumnFieldInfos(this.DataSchema);
                foreach (ColumnFieldInfo column_info in selectColumns.Values)
                {
                    column = column_info.FieldInfo.GetValue(this.DataSchema) as Column;
                    if (column != null)
                    {
                        newColumnSchema.Add(column);
                    }
                    else
                    {
                        if (iterator < 1)
                        {
                            this.GetDataFactory().TableFactory.InitDataSchema(this.DataSchema);
                            again = true;
                            iterator++;
                            // Discards the columns added before the null field, so the retry does
                            // not add them twice.
                            newColumnSchema.Clear();
                            break;
                        }
                        else
                        {
                            ExceptionHelper.ThrowInvalidColumn("DataSchema", column_info.FieldInfo.Name);
                        }
                    }
                }
            } while (again);

            // The new schema is installed only after a pass in which every field held a Column.
            this.SetColumnSchema(newColumnSchema);
        }
    }
}

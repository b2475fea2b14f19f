/*
 * Builds the FROM-clause fragment for an Oracle table used in a select: its quoted name followed
 * by its quoted alias, registered with the SQL container. InitInstance must run before
 * ComponentSqlBuilder, because it creates the text builder and assigns the alias. InitColumnSchema
 * fills the column schema from the Column values held in the data schema's fields.
 * ComponentSqlBuilder rebuilds and re-registers the text only while Changed is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using Telremex.Collections.Generic;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Common;

namespace Telremex.Data.OracleClient.Tables
{
    public class OracleSelectTable : TableComponent
    {
        #region 私有成员定义部分
        string aliasName = string.Empty;
        SqlTextBuilder sqlExpress;
        #endregion
        #region 属性定义部分

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleSelectColumnSchema Columns { get { return this.GetColumnSchema() as OracleSelectColumnSchema; } }

        internal string AliasName { get { return this.aliasName; } set { this.aliasName = value; } }
        /// <summary>
        /// Name is uppercased in InitDataEntityName, so a schema whose entity name is emp yields
        /// the quoted identifier "EMP".
        /// </summary>
        internal string FullName { get { return "\"" + this.Name + "\""; } }
        internal string DefinitionContent { get { return "\"" + this.AliasName + "\""; } }
        #endregion

        #region 初始化部分
        protected internal OracleSelectTable(object tableAttr, ISqlContainer sqlContainer) : base(tableAttr, sqlContainer) { }
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }
        /// <summary>
        /// Returns true whether or not a rebuild happened; when unchanged, the text registered
        /// earlier stays in force.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool sqlBuild = false;
            if (this.Changed)
            {
                ISqlContainer sqlC = this.GetSqlContainer();
                //生成sql语句
                this.sqlExpress.Clear();
                this.sqlExpress.Add(this.FullName);
                this.sqlExpress.Add(this.DefinitionContent);
                // With no container, Changed is still cleared below, so nothing is registered
                // until the table is marked changed again.
                if (sqlC != null)
                {
                    sqlC.RegisterSql(this, this.sqlExpress.ToString());
                }
                sqlBuild = true;
                this.Changed = false;
            }
            else
            {
                sqlBuild = true;
            }
            return sqlBuild;
        }
        protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
        {
            return new OracleSelectColumnSchema(schema, table as OracleSelectTable);
        }
        protected override void InitColumnSchema()
        {
            bool retry = false;
            int retryCount = 0;
            Column col = null;
            ColumnSchema cols = this.CreateColumnSchema(null, this);
            Dictionary<string, ColumnFieldInfo> dict = null;
            // A null field value triggers one InitDataSchema call, discards the columns gathered
            // so far and restarts the scan. On the second pass, null fields are only traced by
            // name and left out of the schema.
            do
            {
                retry = false;
                dict = this.GetDataFactory().TableFactory.GetColumnFieldInfos(this.DataSchema);
                foreach (var field in dict.Values)
                {
                    col = field.FieldInfo.GetValue(this.DataSchema) as Column;
                    if (col != null)
                    {
                        cols.Add(col);
                    }
                    else
                    {
                        if (retryCount < 1)
                        {
                            this.GetDataFactory().TableFactory.InitDataSchema(this.DataSchema);
                            retry = true;
                            retryCount++;
                            cols.Clear();
                            break;
                        }
                        System.Diagnostics.Trace.TraceWarning(field.FieldInfo.Name);
                    }
                }
            }
            while (retry);
            //设置列描述集合
            this.SetColumnSchema(cols);
        }
        protected override void InitDataEntityName()
        {
            // With no data schema the name is empty, so FullName becomes just a pair of quotes.
            if (this._dataSchema == null)
            {
                this._name = string.Empty;
            }
            else
            {
                this._name = this.GetDataFactory().TableFactory.GetDataEntityName(this._dataSchema).ToUpper();
            }
        }
        protected override void InitInstance()
        {
            base.InitInstance();
            // The alias is taken once per instance; after that it changes only through AliasName.
            this.aliasName = UniqueNames.Table.Next();
            this.sqlExpress = new SqlTextBuilder();
        }
        #endregion
    }
}

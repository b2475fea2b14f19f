/*
 * Models one source table of an OLE DB SELECT statement. When a site is attached it takes its
 * entity name from the data schema, uppercased for Oracle, and in InitInstance it gets a generated
 * unique second name. Both names are quoted in the style of the site's provider. Its column list
 * is built from the Column values stored in the data schema's fields, and the schema is
 * initialized once if any of those values is missing. While Changed is set, ComponentSqlBuilder
 * writes the quoted names into its builder and registers that text with the container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;
using Telremex.Data.OleDb.Columns;

namespace Telremex.Data.OleDb.Tables
{
    /// <summary>
    /// OLE DB SELECT 표 데이터베이스 개체 클래스입니다.
    /// </summary>
    public class OleDbSelectTable : TableComponent
    {
        /// <summary>
        /// Set up in InitInstance, then cleared and refilled by ComponentSqlBuilder on every
        /// rebuild, so it only ever holds the latest text.
        /// </summary>
        internal SqlTextBuilder selectSqlBuilder;

        /// <summary>
        /// InitInstance replaces this with a generated name, and the TableName setter can overwrite
        /// it later.
        /// </summary>
        private string realizedTableName = string.Empty;

        /// <summary>
        /// OleDbSelectTable 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="dataSchema">DataSchema 인스턴스입니다.</param>
        /// <param name="container">SqlContainer 인스턴스입니다.</param>
        protected internal OleDbSelectTable(object dataSchema, ISqlContainer container) : base(dataSchema, container)
        {
        }

        /// <summary>
        /// 인스턴스 필드를 초기화합니다.
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();
            // Every instance draws its own name from UniqueNames.Table.Next, so two SELECT tables
            // over the same schema still get different second identifiers.
            this.realizedTableName = UniqueNames.Table.Next();
            this.selectSqlBuilder = new SqlTextBuilder();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbSelectColumnSchema Columns
        {
            get { return this.GetColumnSchema() as OleDbSelectColumnSchema; }
        }

        /// <summary>
        /// The name of the first column the data schema marks as primary key, or an empty string.
        /// </summary>
        internal string PrimaryKey
        {
            get
            {
                ColumnFieldInfo[] keys = this.GetDataFactory().TableFactory.GetKeyColumns(
                    this.GetDataFactory().TableFactory.GetColumnFieldInfos(this.DataSchema));
                // Only the first key counts: keys Id and Code give "Id", and a schema with no key
                // gives "".
                return keys.Length > 0 ? keys[0].Name : string.Empty;
            }
        }

        internal string TableName
        {
            get { return this.realizedTableName; }
            set { this.realizedTableName = value; }
        }

        internal string RealizedName
        {
            get
            {
                OleDbSite site = this.GetSqlSite() as OleDbSite;

                if (site != null)
                {
                    // SqlClient, SqlServerCe and MsAccess get brackets, Oracle gets double quotes
                    // and MySql gets backticks. Any other provider, or a site that is not an
                    // OleDbSite, gets the bare name. For example, Orders on SqlClient becomes
                    // [Orders].
                    if (site.ProviderID == DbProviderID.SqlClient || site.ProviderID == DbProviderID.SqlServerCe ||
                        site.ProviderID == DbProviderID.MsAccess)
                    {
                        return string.Format("[{0}]", this.Name);
                    }
                    else if (site.ProviderID == DbProviderID.Oracle)
                    {
                        return string.Format("\"{0}\"", this.Name);
                    }
                    else if (site.ProviderID == DbProviderID.MySql)
                    {
                        return string.Format("`{0}`", this.Name);
                    }
                }

                return this.Name;
            }
        }

        /// <summary>
        /// Uses the same provider quoting rules as RealizedName, but applies them to the generated
        /// TableName.
        /// </summary>
        internal string RealizedTableName
        {
            get
            {
                OleDbSite site = this.GetSqlSite() as OleDbSite;

                if (site != null)
                {
                    if (site.ProviderID == DbProviderID.SqlClient || site.ProviderID == DbProviderID.SqlServerCe ||
                        site.ProviderID == DbProviderID.MsAccess)
                    {
                        return string.Format("[{0}]", this.TableName);
                    }
                    else if (site.ProviderID == DbProviderID.Oracle)
                    {
                        return string.Format("\"{0}\"", this.TableName);
                    }
                    else if (site.ProviderID == DbProviderID.MySql)
                    {
                        return string.Format("`{0}`", this.TableName);
                    }
                }
            
                return this.TableName;
            }
        }

        protected override void InitColumnSchema()
        {
            bool saved = false;
            int saveTime = 0;

            ColumnSchema columns = this.CreateColumnSchema(null, this);
            Column columnSchema = null;

            Dictionary<string, ColumnFieldInfo> columnFields;

            // Each value that is not a Column triggers one call to InitDataSchema, after which the
            // scan restarts. saveTime allows only one such retry, so a second missing value throws
            // through ThrowInvalidColumn and the loop always ends.
            do
            {
                saved = false;

                columnFields = this.GetDataFactory().TableFactory.GetColumnFieldInfos(this.DataSchema);

                foreach (ColumnFieldInfo item in columnFields.Values)
                {
                    columnSchema = item.FieldInfo.GetValue(this.DataSchema) as Column;

                    if (columnSchema != null)
                    {
                        columns.Add(columnSchema);
                    }
                    else
                    {
                        if (saveTime < 1)
                        {
                            this.GetDataFactory().TableFactory.InitDataSchema(this.DataSchema);

                            saved = true;

                            saveTime++;

                            // Drops the columns gathered before the missing value so they are not
                            // added twice when the scan restarts.
                            columns.Clear();

                            break;
                        }
                        else
                        {
                            ExceptionHelper.ThrowInvalidColumn("DataSchema", item.FieldInfo.Name);
                        }
                    }
                }
            } while (saved);

            this.SetColumnSchema(columns);
        }

        /// <summary>
        /// OleDbSelectColumnSchema 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="schema">SELECT 표의 Column 구조체 배열입니다.</param>
        /// <param name="table">열 목록을 소유하는 표입니다.</param>
        /// <returns>초기화된 OleDbSelectColumnSchema 목록을 반환합니다.</returns>
        protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
        {
            // InitColumnSchema passes a null array here and then adds the columns one by one.
            ColumnSchema columns = new OleDbSelectColumnSchema(schema, table as OleDbSelectTable);

            return columns;
        }

        protected override void InitDataEntityName()
        {
            // With no data schema the name stays empty, so RealizedName yields empty quotes, such
            // as [] on SqlClient.
            if (this.DataSchema == null)
            {
                this._name = string.Empty;
            }
            else
            {
                // 실제 Oracle 개체명은 대문자 처리해야 하므로, 상속하여 설정합니다.
                OleDbSite oleDbSite = this.GetSqlSite() as OleDbSite;

                // 그렇지 않으면 사용자가 설정한 개체명 반환
                if (oleDbSite != null && oleDbSite.ProviderID == DbProviderID.Oracle)
                {
                    this._name = this.GetDataFactory().TableFactory.GetDataEntityName(
                        this.DataSchema).ToUpper();
                }
                else
                {
                    this._name = this.GetDataFactory().TableFactory.GetDataEntityName(
                        this.DataSchema);
                }
            }
        }

        /// <summary>
        /// Returns true on both paths; the text is only rebuilt while Changed is set.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool successful = false;

            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                // SqlStatement에 SELECT 쿼리문을 설정합니다.
                this.selectSqlBuilder.Clear();
                // The entity name goes in first and the generated table name second, which is the
                // order the registered text uses.
                this.selectSqlBuilder.Add(this.RealizedName);
                this.selectSqlBuilder.Add(this.RealizedTableName);

                if (container != null)
                {
                    container.RegisterSql(this, this.selectSqlBuilder.ToString());
                }

                successful = true;

                // Changed is cleared even when there is no container, so registration only happens
                // again after the next change.
                this.Changed = false;
            }
            else
            {
                successful = true;
            }

            return successful;
        }

        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        /// <summary>
        /// The entity name is recomputed here because its Oracle uppercasing depends on the
        /// provider of the attached site. A null site leaves the previous name in place.
        /// </summary>
        protected override void SetSqlSite(ISqlSite site)
        {
            base.SetSqlSite(site);

            if (site != null)
            {
                this.InitDataEntityName();
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Data.OleDb;

using Telremex.Data.Common;
using Telremex.Data.OleDb.Columns;
using Telremex.Data.OleDb.Common;

namespace Telremex.Data.OleDb.Tables
{
	/// <summary>
	/// 以 OLEDB 方式連結資料庫的資料表。
	/// </summary>
	/// <remarks>
	/// 資料操作物件：新增表格
	/// </remarks>
	public class OleDbInsertTable : TableComponent
	{
		#region 屬性

		/// <summary>
		/// 取得屬性結構。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new OleDbInsertColumnSchema Columns
		{
			get
			{
                // This is null when the schema is of another type.
                return GetColumnSchema() as OleDbInsertColumnSchema;	// 配合視覺項目功能
			}
		}

		// 取得 SQL 語法的表格名稱
		internal string SqlTableName
		{
			get 
			{
				OleDbSite connectSite = GetSqlSite() as OleDbSite;
				if (connectSite != null)
				{
					if (connectSite.ProviderID == DbProviderID.SqlClient || connectSite.ProviderID == DbProviderID.SqlServerCe ||
						connectSite.ProviderID == DbProviderID.MsAccess)
					{
						// For example, a table named Orders gives [Orders].
						return String.Format("[{0}]", Name);
					}
					else if (connectSite.ProviderID == DbProviderID.Oracle)
					{
						return String.Format("\"{0}\"", Name);
					}
					else if (connectSite.ProviderID == DbProviderID.MySql)
					{
						return String.Format("`{0}`", Name);
					}
				}
				// Other providers, or a site that is not an OleDbSite, get the bare name.
				return Name;
			}	
		}

		#endregion

		#region 建構函式

		/// <summary>
		/// 合併欄位及資料類型結構來建構表格。
		/// </summary>
		/// <param name="schema">欄位及資料類型結構。</param>
		/// <param name="asSelectQuery">建立表格的選取語句。</param>
		protected internal OleDbInsertTable(object schema, ISqlContainer asSelectQuery)
			: base(schema, asSelectQuery)
		{
		}

		#endregion

		#region 公用函式

		/// <summary>
		/// 取得欄位物件工廠實體。
		/// </summary>
		/// <returns>回傳資料實體工廠。</returns>
		protected override DataFactory GetDataFactory()
		{
			return OleDbDataFactory.Instance;
		}

		/// <summary>
		/// 設置 SQL 資料來源。
		/// </summary>
		/// <param name="site">資料來源。</param>
		protected override void SetSqlSite(ISqlSite site)
		{
			base.SetSqlSite(site);
			// The name depends on the provider of the site, so it is only re-read once a site is
			// set.
			if (site != null)
			{
				InitDataEntityName();
			}
		}
		
		/// <summary>
		/// 建立表格及屬性結構的 SQL 語法。
		/// </summary>
		/// <returns>成功建立 SQL 語傳回 true。</returns>
		protected override bool ComponentSqlBuilder()
		{
			bool result = false;

			if (Changed)
			{
				ISqlContainer container = GetSqlContainer();
				if (container != null)
				{
					container.RegisterSql(this, SqlTableName);	// 提交表格 SQL 語法
				}

				result = true;
				// The flag is cleared even when no container was found, so a later build does not
				// register this table again.
				Changed = false;
			}
			else
			{
				// An unchanged table is already registered; this method always reports success.
				result = true;
			}

			return result;
		}

		/// <summary>
		/// 建立表格設置結構。
		/// </summary>
		/// <param name="schema">欄位及資料類型結構。</param>
		/// <param name="table">表格。</param>
		/// <returns>回傳欄位屬性結構。</returns>
		protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
		{
			return new OleDbInsertColumnSchema(schema, table as OleDbInsertTable);
		}

		/// <summary>
		/// 初始化表格名稱。
		/// </summary>
		protected override void InitDataEntityName()
		{
			// Without a data schema the name is left empty.
			if (DataSchema == null)
			{
				_name = String.Empty;
			}
			else
			{
				OleDbSite connectSite = GetSqlSite() as OleDbSite;
				if (connectSite != null && connectSite.ProviderID == DbProviderID.Oracle)
				{
					// Oracle stores unquoted identifiers in upper case, so the name taken from the
					// select query is upper-cased to match it.
					_name = GetDataFactory().TableFactory.GetDataEntityName(DataSchema).ToUpper();
				}
				else
				{
					_name = GetDataFactory().TableFactory.GetDataEntityName(DataSchema);
				}
			}
		}

		#endregion
	}
}

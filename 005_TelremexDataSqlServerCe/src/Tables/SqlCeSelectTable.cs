/*
 * Represents a subquery used as a table in the FROM clause of a SELECT, and builds its SQL
 * fragment in the form "[Name] AS [alias]". InitInstance gives each instance an alias from
 * UniqueNames.Table and creates the text builder, so it has to run before ComponentSqlBuilder can
 * use that builder. The column schema comes from reflection over the Column fields on DataSchema.
 */
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Data.SqlServerCe.Columns;

namespace Telremex.Data.SqlServerCe.Tables
{
	/// <summary>
	/// 表示 SELECT 语句中的 FROM 子查询
	/// </summary>
	public class SqlCeSelectTable: TableComponent
	{
		internal SqlTextBuilder sqlStatements;

		/// <summary>
		/// 获取当前 SELECT 的固定输出列
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new SqlCeSelectColumnSchema Columns
		{
			get
			{
				return GetColumnSchema() as SqlCeSelectColumnSchema;
			}
		}

		/// <summary>
		/// 获取或设置当前对象在 SQL 中的别名
		/// </summary>
		private string referenceSql = string.Empty;
		internal new string ReferenceSql
		{
			get
			{
				return referenceSql;
			}
			set
			{
				referenceSql = value;
			}
		}

		/// <summary>
		/// 获取当前对象在 SQL 中使用时的名称
		/// </summary>
		internal string Sql
		{
			get
			{
				// Wraps the name in brackets, so a Name of T1 gives [T1]. SqlSchema does the same
				// for the alias.
				return string.Format("[{0}]", Name);
			}
		}

		/// <summary>
		/// 获取当前对象在 SQL 中使用时的别名
		/// </summary>
		internal string SqlSchema
		{
			get
			{
				return string.Format("[{0}]", ReferenceSql);
			}
		}

		protected internal SqlCeSelectTable(object name, ISqlContainer container)
			: base(name, container)
		{ }

		protected override DataFactory GetDataFactory()
		{
			return SqlCeDataFactory.Instance;
		}

		/// <summary>
		/// Rebuilds only when Changed is set, and then clears the flag. A later call with no
		/// changes returns true without registering again, so the method never returns false.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool isOK = false;

			if (Changed)
			{
				ISqlContainer container = GetSqlContainer();

				// Clearing first keeps a rebuild from adding to the previous fragment.
				sqlStatements.Clear();
				sqlStatements.Add(Sql);
				sqlStatements.Add("AS");
				sqlStatements.Add(SqlSchema);

				// With no container the text is still built and Changed is cleared, but nothing
				// registers the text.
				if (container != null)
				{
					container.RegisterSql(this, sqlStatements.ToString());
				}

				isOK = true;
				Changed = false;
			}
			else
			{
				isOK = true;
			}

			return isOK;
		}

		protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
		{
			return new SqlCeSelectColumnSchema(schema, table as SqlCeSelectTable);
		}

		protected override void InitColumnSchema()
		{
			bool isRetrying = false;
            int retryTimes = 0;
            Column column = null;

            ColumnSchema columns = CreateColumnSchema(null, this);
            Dictionary<string, ColumnFieldInfo> fields;

            do
            {
                isRetrying = false;
                fields = GetDataFactory().TableFactory.GetColumnFieldInfos(DataSchema);

                // The first field that holds no Column triggers InitDataSchema once. The columns
                // gathered so far are cleared and the scan restarts. If a field is still empty on
                // the second pass, ThrowColumnNotFound is called with that field's name.
                foreach (ColumnFieldInfo field in fields.Values)
                {
                    column = field.FieldInfo.GetValue(DataSchema) as Column;

                    if (column != null)
                    {
                        columns.Add(column);
                        continue;
                    }
                    else if (retryTimes < 1)
                    {
                        GetDataFactory().TableFactory.InitDataSchema(DataSchema);
                        isRetrying = true;
                        retryTimes++;
                        columns.Clear();
                        break;
                    }
                    else
                    {
                        ExceptionHelper.ThrowColumnNotFound(field.FieldInfo.Name);
                    }
                }
            } while (isRetrying);
            
            SetColumnSchema(columns);
		}

        protected override void InitInstance()
        {
            base.InitInstance();

            referenceSql = UniqueNames.Table.Next();
            sqlStatements = new SqlTextBuilder();
        }
	}
}

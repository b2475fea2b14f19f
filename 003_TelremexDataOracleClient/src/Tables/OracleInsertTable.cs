/*
 * Represents one table of an Oracle insert in a component tree: the Oracle data factory supplies
 * table naming, and its column schema is built as an OracleInsertColumnSchema. InitDataEntityName
 * stores the table name upper-cased, InsertName wraps it in double quotes, and ComponentSqlBuilder
 * registers that quoted name with the SQL container while the table is marked changed.
 */
namespace Telremex.Data.OracleClient.Tables
{
	using System;
	using System.ComponentModel;
    using Telremex.Data.Common;
    using Telremex.Data.OracleClient.Common;
	using Telremex.Data.OracleClient.Columns;

	public class OracleInsertTable : TableComponent
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new OracleInsertColumnSchema Columns
		{
			get
			{
				return GetColumnSchema() as OracleInsertColumnSchema;
			}
		}

		internal string InsertName
		{
			get
			{
				// For example, a Name of ORDERS becomes "ORDERS", quotes included.
				return string.Format("\"{0}\"", Name);
			}
		}

		#region Constructors
		protected internal OracleInsertTable(object entity, ISqlContainer store): base(entity, store) {}
        #endregion

        #region DataFactory
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

		protected override bool ComponentSqlBuilder()
		{
			bool result = false;
			// The Changed flag is cleared after registering, so a repeated call registers nothing;
			// both branches return true, even when no container is present.
			if (Changed)
			{
				ISqlContainer sqlContainer = GetSqlContainer();
				if (sqlContainer != null)
				{
					sqlContainer.RegisterSql(this, InsertName);
				}
				result = true;
				Changed = false;
			}
			else
			{
				result = true;
			}

			return result;
		}
		#endregion

		#region Add Columns
		protected override ColumnSchema CreateColumnSchema (Column[] schema, TableComponent table) {
			return new OracleInsertColumnSchema(schema, table as OracleInsertTable);
		}
		#endregion

        #region InitDataEntityName
		protected override void InitDataEntityName()
		{
			if (_dataSchema == null)
			{
				_name = string.Empty;
			}
			else
			{
				// A null schema gives an empty name; otherwise the cast fails with
				// InvalidCastException if the table factory is not a DataEntityFactoryBase.
				_name = ((DataEntityFactoryBase)GetDataFactory().TableFactory).GetDataEntityName(_dataSchema).ToUpper();
			}
		}
		#endregion
	}
}

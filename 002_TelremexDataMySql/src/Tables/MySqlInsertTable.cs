/*
 * Builds MySQL INSERT table components: it supplies the MySQL data factory and an insert-specific
 * column schema, and when the component is marked changed it registers itself with its SQL
 * container under a backtick-quoted name, then clears the flag.
 */
using System;
using System.ComponentModel;

using Telremex.Data.Common;
using Telremex.Data.MySql.Columns;
using Telremex.Data.MySql.Common;

namespace Telremex.Data.MySql.Tables {
  /// <summary>
  /// 用于执行 MySQL 数据库数据操作语句（INSERT）的操作（表）组件。
  /// </summary>
  /// <remarks>
  /// 用于处理 MySQL 数据库数据操作语句（INSERT）操作的表组件。
  /// Table component for processing MySQL database data manipulation operation (INSERT).
  /// </remarks>
  /// <preliminary/>
  public class MySqlInsertTable: TableComponent {
    [EditorBrowsable(EditorBrowsableState.Never)]
    public new MySqlInsertColumnSchema Columns {
      // The "as" cast yields null if the base schema is not a MySqlInsertColumnSchema.
      get { return GetColumnSchema() as MySqlInsertColumnSchema; }
    }

    internal string TableName {
      // For example, Name "users" becomes `users`.
      get { return String.Format("`{0}`", Name); }
    }

    #region 构造方法 Constructor

    protected internal MySqlInsertTable(object dataSchema, ISqlContainer container): base(dataSchema, container) {
    }
    #endregion

    protected override DataFactory GetDataFactory() {
      return MySqlDataFactory.Instance;
    }

    protected override bool ComponentSqlBuilder() {
      bool success = false;

      if(Changed) {
        ISqlContainer container = GetSqlContainer();

        if(container != null) {
          container.RegisterSql(this, TableName);
        }

        // Success is reported even when no container exists, so nothing was registered.
        success = true;
        // Clearing the flag stops later builds from registering again until another change.
        Changed = false;
      }
      else {
        success = true;
      }

      return success;
    }

    protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table) {
      return new MySqlInsertColumnSchema(schema, table as MySqlInsertTable);
    }
  }
}

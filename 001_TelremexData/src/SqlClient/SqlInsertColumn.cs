/*
 * Models the columns of an insert statement for SQL Server. Once a column belongs to a table it
 * renders as its name in square brackets, and a build after a change registers that text with its
 * container. SqlInsertAll stands for every column: it names itself "*" and fills its container
 * collection with the table's schema columns at construction. It registers no SQL of its own.
 */
using System;

using Telremex.Data;
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient
{
	/// <summary>
	/// Represent a column object of SQL 4/6 table.
	/// </summary>	
	public class SqlInsertColumn : ColumnComponent
	{
		/// <summary>
		/// Set by InitInstance, which every constructor runs, from DataFactories.GetColumnName()
		/// and exposed as FormatColumnName; it is separate from Name.
		/// </summary>
		private string columnName = String.Empty;

		/// <summary>
		/// Gets a SqlInsertTable object.
		/// </summary>
		public SqlInsertTable Table
		{
			get { return GetTable() as SqlInsertTable; }
			internal set { SetTable(value); }
		}
		///<summary>
		/// Get Column Name format of SQL Server.
		/// </summary>
		internal string FormatColumnName
		{
			get { return columnName; }
		}

		///<summary>
		/// Get Column String format of SQL Server.
		/// </summary>
		internal string FormatColumnString
		{
			get { return ParseColumnString(); }
		}

		#region Constructor
		protected internal SqlInsertColumn( SqlInsertColumn parentColumn , ISqlContainer container )
			: base( parentColumn , container )
		{
			InitInstance();	
		}

		protected internal SqlInsertColumn( SqlInsertColumn parentColumn ,
			ISqlContainer container , bool isCascaded )
			: base ( parentColumn , container , isCascaded )
		{
			InitInstance();	
		}

		protected internal SqlInsertColumn( Column parentColumn , SqlInsertTable table ,
			ISqlContainer container )
			: base ( parentColumn , table , container )
		{
			InitInstance();
		}

		protected internal SqlInsertColumn( Column parentColumn , SqlInsertTable table ,
			ISqlContainer container , bool isCascaded )
			: base ( parentColumn , table , container , isCascaded )
		{
			InitInstance();
		}
		#endregion
		
		#region Virtual method
		/// <summary>
		/// For Name "Price" with a table set, this gives "[Price]"; a column with no table renders
		/// as an empty string.
		/// </summary>
		internal virtual string ParseColumnString()
		{
			if ( Table != null )
				return String.Format( "[{0}]" , Name );
			else
				return String.Empty;
		}
		#endregion

		#region Override methods
		/// <summary>
		/// Always reports success; Changed is cleared after the one registration, so later calls
		/// register nothing until the column changes again.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool ret = false;

			// 判断SQL代码是否已经创建
			if ( Changed )
			{
				// 获得组件容器
				ISqlContainer container = this.GetSqlContainer();
						
				// 生成可支援的 SQL 表达式
				if ( container != null )
					container.RegisterSql( this , FormatColumnString );
			
				// 设置成功标志
				ret = true;

				// 标识SQL代码已经创建
				Changed = false;
			}
			else
			{
				// 设置成功标志
				ret = true;
			}
			
			return ret;
		}

		protected virtual void InitInstance()
		{
			columnName = DataFactories.GetColumnName();
		}
		#endregion
	}

	/// <summary>
	/// Represent all column object of SQL 4/6 table.
	/// </summary>
	public sealed class SqlInsertAll : SqlInsertColumn
	{
		private SqlInsertColumnCollection columnCollections = null;

		/// <summary>
		/// Gets all of column of table.
		/// </summary>
		protected SqlInsertColumnCollection ColumnCollections
		{
			get { return columnCollections; }
		}

		#region Constructor
		internal SqlInsertAll( SqlInsertTable table , ISqlContainer container )
			: base ( Column.All() , table , container )
		{
			// InitializeComponents must run first, since InitializeColumns fills the collection it
			// finds.
			InitializeComponents();
			InitializeColumns();
		}
		#endregion
		
		#region Override methods
		/// <summary>
		/// Returns success without registering SQL, so "*" produces no text of its own.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			return true;
		}
		#endregion

		#region Private method
		private void InitializeComponents()
		{
			this.columnCollections =
				this.GetSqlContainer() as SqlInsertColumnCollection;
			this.SetName( "*" );
		}

		private void InitializeColumns()
		{
			// Does nothing when the container is not a SqlInsertColumnCollection; otherwise the
			// collection's existing entries are replaced by the table's schema columns.
			if ( columnCollections != null )
			{
				columnCollections.Clear();

				// 添加栏位
				columnCollections.AddRange( this.Table.Columns.Schema );
			}

		}
		#endregion
    }
}

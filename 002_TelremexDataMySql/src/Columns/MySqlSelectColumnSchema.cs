#region Using Directives
using System;
using System.Data.Common;
using System.ComponentModel;
using System.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.MySql.Tables;
#endregion

namespace Telremex.Data.MySql.Columns
{
	/// <summary>
	/// 表示列选择项的架构。
	/// </summary>
	public class MySqlSelectColumnSchema : ColumnSchema
	{
		#region Indexers
		/// <summary>
		/// 通过指定的键获取列选择项。
		/// </summary>
		/// <param name="column">要获取其构件的已定义列。</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public new MySqlSelectColumn this[Column column]
		{
			get
			{
				// The "as" cast yields null both when no entry matches the column and when the
				// stored entry is not a MySqlSelectColumn.
				return GetColumnComponent( column ) as MySqlSelectColumn;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// 获取创建该架构的选择表实例。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public MySqlSelectTable Table
		{
			get
			{
				// This returns null if the owning table is not a MySqlSelectTable.
				return GetTable() as MySqlSelectTable;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// 使用现有的列架构初始化 <see cref="MySqlSelectColumnSchema"/> 类的新实例。
		/// </summary>
		/// <param name="schema">
		/// 提供已定义列的列架构。
		/// </param>
		/// <param name="table">
		/// 拥有该选择列构件的选择表。
		/// </param>
		protected internal MySqlSelectColumnSchema( ColumnSchema schema, MySqlSelectTable table )
			: base( schema, table )
		{
			// 空语句。
		}
		/// <summary>
		/// 初始化 <see cref="MySqlSelectColumnSchema"/> 类的新实例。
		/// </summary>
		/// <param name="columns">
		/// 定义该选择列构件的已定义列架构列表。
		/// </param>
		/// <param name="table">
		/// 拥有该选择列构件的选择表。
		/// </param>
		protected internal MySqlSelectColumnSchema( Column[] columns, MySqlSelectTable table )
			: base( columns, table )
		{
			// 空语句。
		}
		#endregion

		#region Methods
		/// <summary>
		/// 确定选择列架构是否包含指定的构件。
		/// </summary>
		/// <param name="column">要查找的构件。</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool ContainsComponent( MySqlSelectColumn column )
		{
			// This typed overload only narrows the argument type and defers the lookup to the base
			// schema.
			return base.ContainsComponent( column );
		}
		/// <summary>
		/// 从特定的数组索引处开始，将当前列架构的构件列表复制到数组中。
		/// </summary>
		/// <param name="array">
		/// 作为从 ColumnSchema 复制的构件列表的目标的一维数组。该数组必须具有从零开始的索引。
		/// </param>
		/// <param name="arrayIndex">array 中从零开始的索引，应从此处开始进行复制。</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void CopyTo( MySqlSelectColumn[] array, int arrayIndex )
		{
			base.CopyTo( array, arrayIndex );
		}
		/// <summary>
		/// 使用指定的已定义列架构和数据表构件创建并返回新的列构件。
		/// </summary>
		/// <param name="schema">
		/// 用于创建列构件的已定义列架构。
		/// </param>
		/// <param name="table">
		/// 包含已创建列的数据表构件。
		/// </param>
		protected override ColumnComponent CreateColumnComponent( Column schema, TableComponent table )
		{
			// The table argument is cast with "as", so any table that is not a MySqlSelectTable
			// reaches the new column as null rather than raising an error here.
			return new MySqlSelectColumn( schema, table as MySqlSelectTable, null );
		}
		#endregion
	}
}

/*
 * Narrows the general column schema to OleDb SELECT statements by exposing strongly typed
 * OleDbSelectColumn and OleDbSelectTable members over the base class's untyped ones. The public
 * members forward to the base implementation. The CreateColumnComponent override makes each
 * component this schema creates an OleDbSelectColumn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Tables;

namespace Telremex.Data.OleDb.Columns
{
	/// <summary>
	/// OleDb提供程序的SELECT语句中的列架构。
	/// </summary>
	public class OleDbSelectColumnSchema : ColumnSchema
	{
		#region 构造函数

		/// <summary>
		/// 通过指定的列架构和所在的表构造一个OleDb提供程序的SELECT语句中的列架构的新实例。
		/// </summary>
		/// <param name="schema">要构造OleDb提供程序的SELECT语句中的列架构的新实例的列架构。</param>
		/// <param name="table">列所在的表。</param>
		protected internal OleDbSelectColumnSchema(
			ColumnSchema schema, OleDbSelectTable table) : 
			base(schema, table) { }

		/// <summary>
		/// 通过指定的列架构空间和所在的表构造一个OleDb提供程序的SELECT语句中的列架构的新实例。
		/// </summary>
		/// <param name="schema">要构造OleDb提供程序的SELECT语句中的列架构的新实例的列架构。</param>
		/// <param name="table">列所在表。</param>
		protected internal OleDbSelectColumnSchema(
			Column[] schema, OleDbSelectTable table) : 
			base(schema, table) { }

		#endregion

		#region 公共方法

		#region ContainsComponent 确定指定的列是否属于该列组件。

		/// <summary>
		/// 确定指定的列是否属于该列组件。
		/// </summary>
		/// <param name="column">要测试的列</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool ContainsComponent(OleDbSelectColumn column)
		{
			// Forwards to the base check; taking OleDbSelectColumn here only narrows the argument
			// type callers may pass.
			return base.ContainsComponent(column);
		}

		#endregion

		#region CopyTo(OleDbSelectColumn[], int) 从特定的类型为 OleDbSelectColumn 的一维数组的指定索引处开始，将集合中的 OleDbSelectColumn 对象复制到数组。

		/// <summary>
		/// 从特定的类型为 OleDbSelectColumn 的一维数组的指定索引处开始，将集合中的 OleDbSelectColumn 对象复制到数组。
		/// </summary>
		/// <param name="array">作为从集合中复制的元素的目标的一维数组。数组必须具有从零开始的索引。</param>
		/// <param name="arrayIndex">array 中从零开始的索引，从此索引处开始进行复制。</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void CopyTo(OleDbSelectColumn[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}

		#endregion
		#endregion

		#region 重写

		/// <summary>
		/// 创建一个列组件并指定列架构和列组件所在的表组件。
		/// </summary>
		/// <param name="schema">要创建的列组件的列架构。</param>
		/// <param name="table">列组件所在的表组件。</param>
		protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
		{
			// If the table is not an OleDbSelectTable, the as-cast passes null as the table.
			// Casting null to ISqlContainer selects the constructor overload with that parameter
			// and passes no container.
			return new OleDbSelectColumn(
				schema, table as OleDbSelectTable, (ISqlContainer)null);
		}

		#endregion

		#region 索引器

		#region this[Column] 获取指定的列构件。

		/// <summary>
		/// 获取指定的列构件。
		/// </summary>
		/// <param name="column">要获取构件的列架构。</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OleDbSelectColumn this[Column column]
		{
			get
			{
				// The as-cast returns null when the base lookup yields nothing or a component of
				// another type, so callers must check for null.
				return GetColumnComponent(column) as OleDbSelectColumn;
			}
		}

		#endregion
		#endregion

		#region 公共属性

		#region Table 获取列所在的表。

		/// <summary>
		/// 获取列所在的表。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new OleDbSelectTable Table
		{
			get
			{
				// The new modifier hides the base Table property, and the as-cast yields null if
				// the stored table is not an OleDbSelectTable.
				return GetTable() as OleDbSelectTable;
			}
		}

		#endregion
		#endregion
	}
}

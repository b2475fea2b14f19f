using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Data.Common;
namespace Telremex.Data.SqlClient.Columns
{
    /// <summary>
    /// 删除语句的数据列架构基类
    /// </summary>
    public class SqlDeleteColumnSchema : ColumnSchema
    {
        /// <summary>
        /// 获取 <see cref="SqlDeleteColumn"/> 对象
        /// </summary>
        /// <param name="column">删除语句的数据列模式对象</param>
        /// <returns>删除语句的数据列对象</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new SqlDeleteColumn this[Column column] { get { return GetColumnComponent(column) as SqlDeleteColumn; } }
        /// <summary>
        /// 获取表对象
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Tables.SqlDeleteTable Table { get { return GetTable() as Tables.SqlDeleteTable; } }

        #region 构造函数
        /// <summary>
        /// 构造一个删除语句的数据列架构对象
        /// </summary>
        /// <param name="schema">保存数据列集合的架构对象</param>
        /// <param name="declareColumns">删除语句的数据列集合对象</param>
        protected internal SqlDeleteColumnSchema(ColumnSchema schema, Tables.SqlDeleteTable declareColumns)
            : base(schema, declareColumns) { }
        /// <summary>
        /// 构造一个删除语句的数据列架构对象
        /// </summary>
        /// <param name="columns">保存数据列集合的架构对象数组</param>
        /// <param name="declareColumns">删除语句的数据列集合对象</param>
        protected internal SqlDeleteColumnSchema(Column[] columns, Tables.SqlDeleteTable declareColumns)
            : base(columns, declareColumns) { }
        #endregion

        /// <summary>
        /// 确定数据列集合是否包含指定的组件
        /// </summary>
        /// <param name="column">删除语句的数据列对象</param>
        /// <returns>如果数据列集合保存了指定的组件则为 true，否则为 false</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new bool ContainsComponent(SqlDeleteColumn column) { return base.ContainsComponent(column); }
        /// <summary>
        /// 将数据列集合复制到兼容的一维数组中，从目标数组的指定索引处开始
        /// </summary>
        /// <param name="array">删除语句数据列集合的一维数组</param>
        /// <param name="arrayIndex">复制的起始位置</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new void CopyTo(SqlDeleteColumn[] array, int arrayIndex) { base.CopyTo(array, arrayIndex); }
        /// <summary>
        /// 创建删除语句的数据列对象
        /// </summary>
        /// <param name="schema">数据列架构对象</param>
        /// <param name="table">保存数据列集架构对象的上一级对象</param>
        /// <returns>删除语句的数据列对象</returns>
        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
        {
            // The new column is always created without a container, so every column this schema
            // builds starts with a null container.
            ISqlContainer container = null;
            // The "as" cast gives null instead of throwing when the table is not a SqlDeleteTable,
            // and that null is passed straight to the new column. The indexer and Table property
            // above read through "as" as well, so they also return null for objects of another
            // type.
            return new SqlDeleteColumn(schema, table as Tables.SqlDeleteTable, container);
        }
    }
}

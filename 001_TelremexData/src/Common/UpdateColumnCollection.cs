/*
 * Describes the columns of an UPDATE statement in a provider-neutral way and turns each column
 * value into SQL text plus a bound parameter. Subclasses supply storage through the abstract
 * count, lookup, schema and add/remove members. The public indexer, the Schema property and the
 * explicit IColumnCollection members all route to those same abstract methods. GetChildSqlData is
 * the shared step a column component calls to get the right-hand side of its "column = value"
 * pair.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Collections;

#region

using Telremex.Data.Common;

#endregion

namespace Telremex.Data.Common
{
    /// <summary>
    /// 更新列容器对象
    /// </summary>
    public abstract class UpdateColumnCollection : SqlComponentContainerBase, IColumnCollection
    {
        #region Members

        /// <summary>
        /// 该接口用于处理更新列集合的全部插入
        /// </summary>
        public abstract void All();
        #endregion
        #region	Subtotals And Helpers

        /// <summary>
        /// 获取该对象拥有的列成员数量
        /// </summary>
        protected abstract int GetItemsCount();
        /// <summary>
        /// 获取该列更新对象
        /// </summary>
        /// <param name="column">列结构名称</param>
        protected abstract ColumnComponent GetColumnComponent(Column column);
        /// <summary>
        /// 获取对象架构信息
        /// </summary>
        protected abstract Column[] GetColumnSchema();
        /// <summary>
        /// 添加列
        /// </summary>
        public abstract void Add(Column column);
        /// <summary>
        /// 清空该集合
        /// </summary>
        public abstract void Clear();
        /// <summary>
        /// 移除指定列,该对象将忽略对更新表的Key列的添加
        /// </summary>
        public abstract bool Remove(Column column);
        /// <summary>
        /// 获取枚举
        /// </summary>
        public abstract IEnumerator GetEnumerator();

        #endregion
        #region	Properties

        /// <summary>
        /// 获取更新列
        /// </summary>
        /// <param name="column">列结构名称</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ColumnComponent this[Column column]
        {
            get
            {
                return this.GetColumnComponent(column);
            }
        }
        /// <summary>
        /// 获取该对象的架构信息
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Column[] Schema
        {
            get
            {
                return this.GetColumnSchema();
            }
        }

        #endregion
        #region Virtual Methods

        /// <summary>
        /// Returns null when column is null. Otherwise it returns a CommandData whose SqlText is
        /// either the DEFAULT keyword or a parameter marker. The column then appends this text
        /// after "=".
        /// </summary>
        internal virtual CommandData GetChildSqlData(ColumnComponent column, string prefixName)
        {
            CommandData childData = null;
            if (column != null)
            {
				childData = new CommandData();
				//默认值
				if (column.ColumnSchema.IsDefaultValue)
				{
					childData.SqlText = "DEFAULT";
				}
				else
				{
					// A caller that passes no prefix gets one drawn from
					// UniqueNames.Parameter.Next(). The SQL marker and the parameter name below
					// are then still derived from the same prefix.
					if (string.IsNullOrEmpty(prefixName))
					{
						prefixName = UniqueNames.Parameter.Next();
					}
					// The marker is what appears in the SQL text, while the name is what the
					// DbParameter carries. The data factory builds both from one prefix so they
					// refer to the same parameter.
					string parameterMarker = this.GetDataFactory().GetParameterMarker(prefixName);
					string parameterName = this.GetDataFactory().GetParameterName(prefixName);
					DbParameter commandParameter = this.GetDataFactory().CreateParameter();
					commandParameter.ParameterName = parameterName;
					commandParameter.Direction = ParameterDirection.Input;
					commandParameter.DbType = column.DbType;
					commandParameter.Size = column.ColumnSchema.Size;
					// ADO.NET sends SQL NULL only through DBNull.Value, so a null column value is
					// mapped to it rather than assigned directly.
					commandParameter.Value = column.Value == null ? DBNull.Value : column.Value;

					childData.SqlText = parameterMarker;
					childData.Parameters.Add(commandParameter);
				}
			}
            return childData;
        }

        #endregion
        #region IColumnCollection

        /// <summary>
        /// These explicit interface members expose the same abstract implementations through
        /// IColumnCollection.
        /// </summary>
        int IColumnCollection.Count
        {
            get
            {
                return this.GetItemsCount();
            }
        }
        IColumnComponent IColumnCollection.this[Column column]
        {
            get
            {
                return this.GetColumnComponent(column);
            }
        }

        #endregion

        #region	Constructors

        /// <summary>
        /// 初始化新实例对象
        /// </summary>
        protected UpdateColumnCollection() { }
        #endregion 
    }
}

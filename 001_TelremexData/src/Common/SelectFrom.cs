/*
 * Defines an abstract SELECT query whose columns, tables, where, group-by, order-by, provider name
 * and provider version all come from abstract getters that a subclass supplies. Each public
 * property and its explicit ISqlMapper, ISelect or ISelectFrom counterpart call the same getter,
 * so both views return the same object. The connection string is the only state kept here.
 * Distinct hands the work to the subclass and returns the instance, and Execute returns a
 * DataView.
 */
using System.Data;
using Telremex.Data;

namespace Telremex.Data.Common
{
	public abstract partial class SelectFrom : SqlComponentContainerBase, ISelectFrom
	{
		#region 构造函数        
		public SelectFrom()
		{
		}
		#endregion

		#region 基本属性
		/// <summary>
		/// Starts empty, so ConnectionString reads as an empty string until something sets it,
		/// unless a subclass overrides the virtual getter and setter.
		/// </summary>
		private string m_ConnectionString = string.Empty;
		ProviderName ISqlMapper.ProviderName
		{
			get{
				return this.GetProviderName();
			}
		}

		object ISqlMapper.ProviderVersion
		{
			get{
				return this.GetProviderVersion();
			}
			set{
				this.SetProviderVersion(value);
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string ConnectionString
		{
			get{
				return this.GetConnectionString();
			}
			set{
				this.SetConnectionString(value);
			}
		}
		/// <summary>
		/// Goes through the same getter and setter as the public property, so a value set through
		/// either is seen through both.
		/// </summary>
		string ISqlMapper.ConnectionString
		{
			get{
				return this.GetConnectionString();
			}
			set{
				this.SetConnectionString(value);
			}
		}
		protected abstract ProviderName GetProviderName();
		protected abstract object GetProviderVersion();
		protected abstract SelectColumnCollection GetColumns();
		protected abstract RelationTableCollection GetTables();
		protected abstract Where GetWhere();
		protected abstract GroupBy GetGroupBy();
		protected abstract OrderBy GetOrderBy();
		#endregion

		#region 表达方法
		public SelectColumnCollection Columns
		{
			get
			{
				return this.GetColumns();
			}
		}
		IColumnCollection ISelect.Columns
		{
			get
			{
				return this.GetColumns();
			}
		}
		public RelationTableCollection Tables
		{
			get
			{
				return this.GetTables();
			}
		}
		ITableCollection ISelectFrom.Tables
		{
			get
			{
				return this.GetTables();
			}
		}
		public Where Where
		{
			get
			{
				return this.GetWhere();
			}
		}
		IWhere ISelectFrom.Where
		{
			get
			{
				return this.GetWhere();
			}
		}
		public GroupBy Group
		{
			get
			{
				return this.GetGroupBy();
			}
		}
		IGroupBy ISelectFrom.Group
		{
			get
			{
				return this.GetGroupBy();
			}
		}
		public OrderBy Order
		{
			get
			{
				return this.GetOrderBy();
			}
		}
		IOrderBy ISelectFrom.Order
		{
			get
			{
				return this.GetOrderBy();
			}
		}

		/// <summary>
		/// 会被执行的SQL语句中加入DISTINCT
		/// </summary>
		public SelectFrom Distinct()
		{
			this.SetDistinctComponent();
			// Returning this instance lets calls chain, as in query.Distinct().Execute().
			return this;
		}
		#endregion

		#region 执行方法
		public abstract DataView Execute();
		protected abstract void SetProviderVersion(object value);
		protected abstract void SetDistinctComponent();
		protected virtual string GetConnectionString()
		{
			return m_ConnectionString;
		}
		protected virtual void SetConnectionString(string value)
		{
			m_ConnectionString = value;
		}
		protected abstract bool MapperSqlBuilder();
		#endregion
	}
}

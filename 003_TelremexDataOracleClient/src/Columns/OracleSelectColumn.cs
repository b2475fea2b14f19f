/*
 * Builds one Oracle select-list item, the quoted qualified column name followed by AS and a quoted
 * output alias, and registers that text with the owning SQL container. The names come from
 * overridable getters. The qualified name uses the table alias when one exists. The output alias
 * is the schema alias if set, or else is composed from the table alias, the upper-cased column
 * name and the schema's unique ID. A Changed flag gates rebuilding, and the explicit
 * ISqlIdentifier members expose the same getters.
 */
using System;

using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Columns
{
	/// <summary>查询字段的组件类.</summary>
	public class OracleSelectColumn : ColumnComponent, ISqlIdentifier
	{
		/// <summary>
		/// Holds the pieces of the select item; it is cleared and refilled on every rebuild.
		/// </summary>
		internal SqlTextBuilder mSqlParts;

		/// <summary>构造函数.</summary>
		/// <param name="column">对应的字段构架类.</param>
		/// <param name="container">操作语句的容器接口.</param>
		protected internal OracleSelectColumn(OracleSelectColumn column, ISqlContainer container)
			: base(column, container)
		{
			// Each constructor creates mSqlParts here so that ComponentSqlBuilder has a builder to
			// fill.
			InitInstance();
		}

		/// <summary>构造函数.</summary>
		/// <param name="column">对应的字段构架类.</param>
		/// <param name="container">操作语句的容器接口.</param>
		/// <param name="prefixChecked">是否检查字段的前缀.</param>
		protected internal OracleSelectColumn(OracleSelectColumn column, ISqlContainer container, bool prefixChecked)
			: base(column, container, prefixChecked)
		{
			InitInstance();
		}

		/// <summary>构造函数.</summary>
		/// <param name="column">构架中的字段类.</param>
		/// <param name="table">对应的数据表类.</param>
		/// <param name="container">操作语句的容器接口.</param>
		protected internal OracleSelectColumn(Column column, OracleSelectTable table, ISqlContainer container)
			: base(column, table, container)
		{
			InitInstance();
		}

		/// <summary>构造函数.</summary>
		/// <param name="column">构架中的字段类.</param>
		/// <param name="table">对应的数据表类.</param>
		/// <param name="container">操作语句的容器接口.</param>
		/// <param name="prefixChecked">是否检查输出字段的前缀.</param>
		protected internal OracleSelectColumn(Column column, OracleSelectTable table, ISqlContainer container, bool prefixChecked)
			: base(column, table, container, prefixChecked)
		{
			InitInstance();
		}

		/// <summary>字段别名改变时标记需要重新组成语句.</summary>
		protected override void ColumnSchemaPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// An alias change only requires regenerating the text, so it returns without passing
			// the event to the base handler.
			if (e.PropertyName == "AliasName")
			{
				Changed = true;
				return;
			}
			base.ColumnSchemaPropertyChanged(sender, e);
		}

		/// <summary>组成此组件对应的操作语句.</summary>
		protected override bool ComponentSqlBuilder()
		{
			bool result = false;

			if (Changed)
			{
				ISqlContainer container = GetSqlContainer();
				// Clearing first keeps repeated builds from appending a second copy of the item.
				mSqlParts.Clear();

				// Example: table alias T1, name ID, no schema alias and UniqueID 3 give the parts
				// "T1"."ID", AS and "T1_ID_3".
				mSqlParts.Add(QualifiedName);
				mSqlParts.Add("AS");
				mSqlParts.Add(SqlAliasName);

				// Without a container the text is built but not registered, yet Changed is still
				// cleared below.
				if (container != null)
				{
					container.RegisterSql(this, mSqlParts.ToString());
				}

				result = true;
				Changed = false;
			}
			else
			{
				// With nothing changed the build still reports success, and the text registered
				// earlier stands.
				result = true;
			}

			return result;
		}

		/// <summary>从指定的字段构架类中初始化字段的名称.</summary>
		protected override void InitFromColumnSchema()
		{
			if (ColumnSchema == null)
			{
				_name = string.Empty;
				return;
			}
			// Names are upper-cased because the quotes in GetQualifiedName make Oracle match them
			// case-sensitively.
			_name = ColumnSchema.Name.ToUpper();
		}

		/// <summary>初始化对象的状态.</summary>
		protected virtual void InitInstance()
		{
			mSqlParts = new SqlTextBuilder();
		}

		/// <summary>获得对应的数据表中的当前字段的名称.</summary>
		internal virtual string GetQualifiedName()
		{
			if (!string.IsNullOrEmpty(TableNameSpecified))
			{
				return string.Format("\"{0}\".\"{1}\"", TableNameSpecified, Name);
			}
			return string.Format("\"{0}\"", Name);
		}

		/// <summary>获得限定字段名称时使用的数据表名称.</summary>
		internal virtual string GetTableNameSpecified()
		{
			// An empty result makes GetQualifiedName fall back to the bare quoted column name.
			return Table != null ? Table.AliasName : string.Empty;
		}

		/// <summary>获得输出字段的别名.</summary>
		internal virtual string GetAliasName()
		{
			// Priority: an explicit schema alias wins, then a table-prefixed name, then the bare
			// name.
			if (ColumnSchema != null && !string.IsNullOrEmpty(ColumnSchema.AliasName))
			{
				return ColumnSchema.AliasName;
			}
			if (Table != null)
			{
				if (ColumnSchema == null)
				{
					return string.Format("{0}_{1}", Table.AliasName, Name);
				}
				// Appending the UniqueID gives two entries with the same table and column
				// different aliases when their IDs differ.
				return string.Format("{0}_{1}_{2}", Table.AliasName, Name, ColumnSchema.UniqueID);
			}
			if (ColumnSchema == null)
			{
				return Name;
			}
			return string.Format("{0}_{1}", Name, ColumnSchema.UniqueID);
		}

		/// <summary>获得在查询语句中对应的完整字段名称.</summary>
		internal virtual string GetSqlAliasName()
		{
			return string.Format("\"{0}\"", AliasName);
		}

		/// <summary>获得对应的数据表的类.</summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public new OracleSelectTable Table
		{
			// The as-cast yields null when the base table is not an OracleSelectTable.
			get { return GetTable() as OracleSelectTable; }
			internal set { SetTable(value); }
		}

		/// <summary>获得对应的数据表中的当前字段的名称.</summary>
		internal string QualifiedName
		{
			get { return GetQualifiedName(); }
		}

		/// <summary>获得限定字段名称时使用的数据表名称.</summary>
		internal string TableNameSpecified
		{
			get { return GetTableNameSpecified(); }
		}

		/// <summary>获得在查询语句中对应的字段别名.</summary>
		internal string SqlAliasName
		{
			get { return GetSqlAliasName(); }
		}

		/// <summary>获得输出字段的别名.</summary>
		internal string AliasName
		{
			get { return GetAliasName(); }
		}

		#region ISqlIdentifier 成员

		string Telremex.Data.ISqlIdentifier.Name
		{
			get { return GetName(); }
		}

		string Telremex.Data.ISqlIdentifier.AliasName
		{
			get { return GetAliasName(); }
		}

		/// <summary>
		/// SqllName maps to the quoted, table-qualified name.
		/// </summary>
		string Telremex.Data.ISqlIdentifier.SqllName
		{
			get { return GetQualifiedName(); }
		}

		string Telremex.Data.ISqlIdentifier.SqlAliasName
		{
			get { return GetSqlAliasName(); }
		}

		#endregion
	}
}

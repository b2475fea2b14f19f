/*
 * Turns insert values into the items of an INSERT VALUES list. Each BuildValues overload returns a
 * CommandData holding either the keyword DEFAULT or a parameter marker together with one input
 * DbParameter. Subclasses supply the column collection and the DataFactory, which formats markers
 * and names and creates provider parameters. The overloads differ only in where the value and its
 * type come from: the column, a column plus a separate value, or a bare value.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Telremex.Data.Common {
	/// <summary>
	/// 插入值组件基类。用于生成 SQL 插入命令的 VALUES 部分及其参数。
	/// </summary>
	public abstract class InsertValuesComponent : SqlComponentBase {
		/// <summary>
		/// 获取选中的列集合。
		/// </summary>
		/// <returns>返回选中的列集合。</returns>
		protected abstract InsertColumnCollection GetSelectedColumns();
		/// <summary>
		/// 获取数据工厂实例。
		/// </summary>
		/// <returns>返回数据工厂。</returns>
		protected abstract DataFactory GetDataFactory();

		/// <summary>
		/// 获取插入的列集合。
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public InsertColumnCollection Columns {
			get { return GetSelectedColumns(); }
		}

		/// <summary>
		/// Passes an empty name so that the full overload generates a unique parameter name.
		/// </summary>
		internal virtual CommandData BuildValues(ColumnComponent column) {
			return BuildValues(column, string.Empty);
		}

		internal virtual CommandData BuildValues(ColumnComponent column, string paramName) {
			CommandData data = null;
			// A null column yields a null result rather than an empty CommandData.
			if (column != null) {
				data = new CommandData();
				// Here the column's schema flag, not its value, decides whether the database
				// default is used, and in that case no parameter is created.
				if (column.ColumnSchema.IsDefaultValue) {
					data.SqlText = "DEFAULT";
				} else {
					if (string.IsNullOrEmpty(paramName)) {
						paramName = UniqueNames.Parameter.Next();
					}
					// The marker is the text placed in the SQL, while the name is what the
					// DbParameter is keyed by, and both come from the same paramName.
					string paraString = GetDataFactory().GetParameterMarker(paramName);
					string paramKey = GetDataFactory().GetParameterName(paramName);
					DbParameter param = GetDataFactory().CreateParameter();
					param.ParameterName = paramKey;
					param.Direction = ParameterDirection.Input;
					param.DbType = column.DbType;
					param.Size = column.ColumnSchema.Size;
					// ADO.NET represents a database null as DBNull.Value, so a null column value
					// is converted to it.
					param.Value = (column.Value == null) ? DBNull.Value : column.Value;
					data.SqlText = paraString;
					data.Parameters.Add(param);
				}
			}
			return data;
		}

		internal virtual CommandData BuildValues(ColumnComponent column, object obj) {
			return BuildValues(column, obj, string.Empty);
		}

		internal virtual CommandData BuildValues(ColumnComponent column, object obj, string paramName) {
			CommandData data = null;
			if (column != null) {
				data = new CommandData();
				// Unlike the overload above, the supplied value decides here: passing the
				// Column.DEFAULT object emits DEFAULT, while the type and size still come from the
				// column.
				if (Column.DEFAULT == obj) {
					data.SqlText = "DEFAULT";
				} else {
					if (string.IsNullOrEmpty(paramName)) {
						paramName = UniqueNames.Parameter.Next();
					}
					string paraString = GetDataFactory().GetParameterMarker(paramName);
					string paramKey = GetDataFactory().GetParameterName(paramName);
					DbParameter param = GetDataFactory().CreateParameter();
					param.ParameterName = paramKey;
					param.Direction = ParameterDirection.Input;
					param.DbType = column.DbType;
					param.Size = column.ColumnSchema.Size;
					param.Value = (obj == null) ? DBNull.Value : obj;
					data.SqlText = paraString;
					data.Parameters.Add(param);
				}
			}
			return data;
		}

		internal virtual CommandData BuildValues(object obj) {
			return BuildValues(obj, string.Empty);
		}

		internal virtual CommandData BuildValues(object obj, string paramName) {
			CommandData data = new CommandData();
			if (Column.DEFAULT == obj) {
				data.SqlText = "DEFAULT";
			} else {
				if (string.IsNullOrEmpty(paramName)) {
					paramName = UniqueNames.Parameter.Next();
				}
				string paraString = GetDataFactory().GetParameterMarker(paramName);
				string paramKey = GetDataFactory().GetParameterName(paramName);
				DbParameter param = GetDataFactory().CreateParameter();
				param.ParameterName = paramKey;
				param.Direction = ParameterDirection.Input;
				// A null value gets DBNull.Value and leaves DbType unset, since there is no
				// runtime type to infer it from.
				if (obj == null) {
					param.Value = System.DBNull.Value;
				} else {
					// Without a column, the DbType is looked up from the value's runtime type; a
					// string also gets its length as Size, so "abc" gets Size 3.
					param.DbType = GetDataFactory().GetDbTypeMapper().GetDefaultDbType(obj.GetType());
					if (obj is string) {
						param.Size = ((string)obj).Length;
					}
					param.Value = obj;
				}
				data.SqlText = paraString;
				data.Parameters.Add(param);
			}
			return data;
		}
	}
}

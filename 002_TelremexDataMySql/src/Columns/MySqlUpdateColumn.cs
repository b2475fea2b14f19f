/*
 * Builds one column assignment of a MySQL UPDATE as `name`=value text and registers that text and
 * the value's parameters with the SQL container. Every constructor ends by calling the virtual
 * InitInstance, which creates the text builder and draws a fresh parameter name, so an override
 * must call the base. ComponentSqlBuilder rebuilds only while Changed is set and clears the flag
 * afterward. When the container is an UpdateColumnCollection, that collection supplies the value
 * text and parameters; otherwise only the backquoted name is registered, with null parameters.
 */
using System.ComponentModel;
using System.Data;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Columns
{
	/// <summary>
	/// Update指令列類別。
	/// </summary>
	/// <remarks>使用於Update SQL指令。</remarks>
	public class MySqlUpdateColumn : ColumnComponent
	{
		#region Private methods

		/// <summary>
		/// SQL語法字串。
		/// </summary>
		private SqlTextBuilder sqlSyntaxText;

		/// <summary>
		/// 參數名稱。
		/// </summary>
		private string parameterName = string.Empty;

		#endregion


		#region Protected properties

		/// <summary>
		/// 參數名稱。
		/// </summary>
		internal string ParameterName
		{
			get
			{
				return parameterName;
			}
		}

		/// <summary>
		/// <see cref="Table"/>字串。
		/// </summary>
		internal virtual string TableString
		{
			get
			{
				// Wraps the name in MySQL backquotes, so a column named id gives `id`.
				return string.Format(@"`{0}`", Name);
			}
		}

		/// <summary>
		/// 參數值集合。
		/// </summary>
		internal UpdateColumnCollection ColumnCollections
		{
			get
			{
				// Null when there is no container or it is another type; ComponentSqlBuilder then
				// emits only the name.
				return GetSqlContainer() as UpdateColumnCollection;
			}
		}

		#endregion


		#region Public properties

		//
		// Hide property
		//

		/// <summary>
		/// 實際更新資料的目標Table物件實體。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new MySqlUpdateTable Table
		{
			get
			{
				// Null when the table held by the base is not a MySqlUpdateTable.
				return GetTable() as MySqlUpdateTable;
			}
			internal set
			{
				SetTable(value);
			}
		}

		#endregion


		#region Constructor

		/// <summary>
		/// 提供實作Update指令Column元件所需的初始體驗(因本函數為受保護函數，
		/// 故為進階運用，僅供開發人員非特殊時不應使用此函數)。
		/// </summary>
		/// <param name="tableColumn"><see cref="MySqlUpdateColumn"/>資料結構描述。</param>
		/// <param name="container">SQL語法容器與外部資料接合界面。</param>
		/// <param name="parameterRename">是否重新命名參數名稱。
		/// <para>true=於指令中之參數名稱重新命名，以避免資料庫系統判為相同。</para>
		/// <para>false=參數名稱不依指令設定重新命名，可能與資料庫系統判為相同鍵值。</para></param>
		protected internal MySqlUpdateColumn(MySqlUpdateColumn tableColumn,
			ISqlContainer container, bool parameterRename)
			: base(tableColumn, container, parameterRename)
		{
			// A virtual call here runs a subclass override before that subclass's own constructor
			// body.
			InitInstance();
		}

		/// <summary>
		/// 提供實作Update指令Column元件所需的初始體驗(因本函數為受保護函數，
		/// 故為進階運用，僅供開發人員非特殊時不應使用此函數)。
		/// </summary>
		/// <param name="tableColumn"><see cref="MySqlUpdateColumn"/>資料結構描述。</param>
		/// <param name="container">SQL語法容器與外部資料接合界面。</param>
		protected internal MySqlUpdateColumn(MySqlUpdateColumn tableColumn,
			ISqlContainer container)
			: base(tableColumn, container)
		{
			InitInstance();
		}

		/// <summary>
		/// 提供實作Update指令Column元件所需的初始體驗(因本函數為受保護函數，
		/// 故為進階運用，僅供開發人員非特殊時不應使用此函數)。
		/// </summary>
		/// <param name="item"><see cref="Column"/>欄位資料結構描述。</param>
		/// <param name="table"><see cref="MySqlUpdateTable"/>資料表資料結構描述。</param>
		/// <param name="container">SQL語法容器與外部資料接合界面。</param>
		/// <param name="parameterRename">是否重新命名參數名稱。
		/// <para>true=於指令中之參數名稱重新命名，以避免資料庫系統判為相同。</para>
		/// <para>false=參數名稱不依指令設定重新命名，可能與資料庫系統判為相同鍵值。</para></param>
		protected internal MySqlUpdateColumn(Column item, MySqlUpdateTable table,
			ISqlContainer container, bool parameterRename)
			: base(item, table, container, parameterRename)
		{
			InitInstance();
		}

		/// <summary>
		/// 提供實作Update指令Column元件所需的初始體驗(因本函數為受保護函數，
		/// 故為進階運用，僅供開發人員非特殊時不應使用此函數)。
		/// </summary>
		/// <param name="item"><see cref="Column"/>欄位資料結構描述。</param>
		/// <param name="table"><see cref="MySqlUpdateTable"/>資料表資料結構描述。</param>
		/// <param name="container">SQL語法容器與外部資料接合界面。</param>
		protected internal MySqlUpdateColumn(Column item, MySqlUpdateTable table,
			ISqlContainer container)
			: base(item, table, container)
		{
			InitInstance();
		}

		#endregion


		#region ColumnComponent members

		/// <summary>
		/// 子類別實作內容以發展不同之功能。
		/// </summary>
		/// <returns>false=SQL語法建置失敗。</returns>
		protected override bool ComponentSqlBuilder()
		{
			bool result = false;

			//
			// 當修改變數時，重新產生 Sql
			//

			if (Changed)
			{
				ISqlContainer container = GetSqlContainer();
				CommandData commandData = null;

				// Discards text from an earlier build so that a rebuild does not append to it.
				sqlSyntaxText.Clear();
				sqlSyntaxText.Add(TableString);
				if (ColumnCollections != null)
				{
					// The collection returns the value's SQL text and parameters, looked up with
					// this column and its parameter name.
					commandData = ColumnCollections.GetChildSqlData(this, parameterName);
					sqlSyntaxText.Add("=");
					sqlSyntaxText.Add(commandData.SqlText);
				}

				if (container != null)
				{
					container.RegisterSql(this, sqlSyntaxText.ToString());
					if (commandData != null)
					{
						container.RegisterParameter(this, commandData.Parameters.ToArray());
					}
					else
					{
						// The cast picks the array overload for the null argument.
						container.RegisterParameter(this, (IDataParameter[])null);
					}
				}

				result = true;
				// Resetting the flag makes later calls return true without rebuilding until a
				// change sets it again.
				Changed = false;
			}
			else
			{
				// Nothing changed, so the text and parameters registered earlier stay as they are.
				result = true;
			}

			return result;
		}

		#endregion


		#region ComponentSet members

		/// <summary>
		/// 實作元件初始體驗事件。
		/// </summary>
		protected virtual void InitInstance()
		{
			sqlSyntaxText = new SqlTextBuilder();
			// Each instance draws the next unique name, so two columns in one command do not share
			// a parameter.
			parameterName = UniqueNames.Parameter.Next();
		}

		#endregion
	}
}

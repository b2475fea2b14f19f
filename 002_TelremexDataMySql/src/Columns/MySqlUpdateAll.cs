/*
 * Represents an UPDATE of every column in a table as one column component named "*". After the
 * base constructor runs, it reads the table's column schema into its container, but only when that
 * container is a MySqlUpdateColumnCollection. It builds no SQL of its own: ComponentSqlBuilder
 * reports success without registering text or parameters, so the collection does the work.
 */
using Telremex.Data.Common;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Columns
{
	/// <summary>
	/// 全部Update指令列類別。
	/// </summary>
	/// <remarks>使用於Update SQL指令。</remarks>
	public sealed class MySqlUpdateAll : MySqlUpdateColumn
	{
		#region Private methods

		/// <summary>
		/// 參數值集合。
		/// </summary>
		private MySqlUpdateColumnCollection columnCollections;

		/// <summary>
		/// Update指令欄位集合更新用。
		/// </summary>
		private void NewColumns()
		{
			// Does nothing when the container is not a MySqlUpdateColumnCollection, because the
			// cached field is then null.
			if (ColumnCollections != null)
			{
				// Clearing first keeps the collection to exactly the schema's columns instead of
				// adding them to earlier entries.
				ColumnCollections.Clear();
				ColumnCollections.AddRange(Table.Columns.Schema);
			}
		}
		#endregion


		#region Protected properties

		/// <summary>
		/// 參數值集合。
		/// </summary>
		protected new MySqlUpdateColumnCollection ColumnCollections
		{
			get
			{
				return columnCollections;
			}
		}

		#endregion


		#region Constructor

		/// <summary>
		/// 提供實作Update指令Column元件所需的初始體驗(因本函數為受保護函數，
		/// 故為進階運用，僅供開發人員非特殊時不應使用此函數)。
		/// </summary>
		/// <param name="table"><see cref="MySqlUpdateTable"/>資料表資料結構描述。</param>
		/// <param name="container">SQL語法容器與外部資料接合界面。</param>
		internal MySqlUpdateAll(MySqlUpdateTable table, ISqlContainer container)
			: base(new Column(), table, container)
		{
			// Runs after the base constructor has stored the table and container, so Table.Columns
			// can be read here.
			NewColumns();
		}

		#endregion


		#region ColumnComponent members

		/// <summary>
		/// 設定SQL語法容器與外部資料接合界面。
		/// </summary>
		/// <param name="container">SQL語法容器與外部資料接合界面。</param>
		protected override void SetSqlContainer(ISqlContainer container)
		{
			base.SetSqlContainer(container);
			// The as cast leaves the field null for any other container type, and NewColumns then
			// skips the refill.
			columnCollections = GetSqlContainer() as MySqlUpdateColumnCollection;
		}

		/// <summary>
		/// 子類別實作內容以發展不同之功能。
		/// </summary>
		/// <returns>false=SQL語法建置失敗。</returns>
		protected override bool ComponentSqlBuilder()
		{
			// Success is returned without registering SQL or parameters for this component.
			return true;
		}
		#endregion

		#region ComponentSet members

		/// <summary>
		/// 實作元件初始化事件。
		/// </summary>
		protected override void InitInstance()
		{
			base.InitInstance();
			// Calls the base first so the text builder and parameter name exist before the name is
			// replaced with "*".
			SetName("*");
		}

		#endregion
	}
}

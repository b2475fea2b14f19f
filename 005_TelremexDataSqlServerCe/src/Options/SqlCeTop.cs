using Telremex.Collections.Generic;
using Telremex.Data;
using Telremex.Data.Common;

namespace Telremex.Data.SqlServerCe.Options
{
	/// <summary>
	/// SqlCe Top 操作类
	/// </summary>
	public class SqlCeTop : SqlComponentBase
	{
		#region 字段

		private uint _top;
		private SqlTextBuilder _sqlText;

		#endregion

		#region 属性

		/// <summary>
		/// 取得或设置 Top 值
		/// </summary>
		public uint Value
		{
			get { return GetValue(); }
			set { SetValue(value); }
		}

		#endregion

		#region 构造函数

		public SqlCeTop(ISqlContainer container)
			: this(1, container) { }

		public SqlCeTop(uint value, ISqlContainer container)
		{
			// Must run before SetValue so the text list exists before any build.
			InitInstance();

			SetValue(value);
			SetSqlContainer(container);
		}

		#endregion

		#region 虚方法

		protected virtual uint GetValue()
		{
			return _top;
		}

		protected virtual void SetValue(uint value)
		{
			// Assigning the same value leaves Changed untouched, so the SQL text is not rebuilt
			// needlessly.
			if (_top != value)
			{
				_top = value;
				Changed = true;
			}
		}

		protected override bool ComponentSqlBuilder()
		{
			bool result = true;

			// Nothing is rebuilt or registered unless the value changed since the last build; the
			// text registered before then stands and true is returned.
			if (Changed)
			{
				#region 生成 Top Sql 语句

				ISqlContainer sqlContainer = GetSqlContainer();

				_sqlText.Clear();
				// For a value of 10 the text becomes "TOP(10)"; the number is inlined, so no
				// parameter is registered.
				_sqlText.Add("TOP(" + _top.ToString() + ")");

				if (sqlContainer != null)
				{
					sqlContainer.RegisterSql(this, _sqlText.ToString());
					sqlContainer.RegisterParameter(this, null);
				}

				#endregion

				// Cleared only after building, so the next call keeps the registered text until the
				// value changes again.
				Changed = false;
			}

			return result;
		}

		#endregion

		#region 受保护的方法

		/// <summary>
		/// 初始化类的实例
		/// </summary>
		protected virtual void InitInstance()
		{
			_sqlText = new SqlTextBuilder();
		}

		#endregion
	}
}

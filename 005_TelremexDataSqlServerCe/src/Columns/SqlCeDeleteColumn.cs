using System;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Tables;

namespace Telremex.Data.SqlServerCe.Columns
{
	/// <summary>
	/// SQL Server Compact の削除用列コンポーネントを表します。
	/// </summary>
	/// <remarks>このオブジェクトは、削除用の列の SQL コマンド文字列を展開時に更新し、
	/// 現行の SQL コマンド文字列に適用します。</remarks>
	public class SqlCeDeleteColumn : ColumnComponent
	{
		#region プロパティ

		/// <summary>
		/// 列コンポーネントを配置するテーブルを取得または設定します。
		/// </summary>
		/// <value>列コンポーネントを配置するテーブルデータの物理的情報を公開する SQL Server Compact 用の削除用テーブルコンポーネントを表す <see cref="SqlCeDeleteTable"/>。</value>
		/// <include file="../XmlComments.xml" path="/comments/property[@name='Table']/*"/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new SqlCeDeleteTable Table
		{
			get
			{
				// The as cast yields null instead of throwing when the stored table is not a
				// SqlCeDeleteTable.
				return this.GetTable() as SqlCeDeleteTable;
			}
			internal set
			{
				this.SetTable(value);
			}
		}

		#endregion

		#region 内部プロパティ

		internal string Content
		{
			get
			{
				// Wraps the name in square brackets, so a column named Order Id becomes "[Order
				// Id]"; the name is inserted as it stands.
				return String.Format("[{0}]", this.Name);
			}
		}

		#endregion

		#region 保護されたコンストラクタ

		/// <summary>
		/// 指定した列を初期値として、<strong>SqlCeDeleteColumn</strong> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="column">使用する <see cref="SqlCeDeleteColumn"/>。</param>
		/// <param name="container">この SqlCeDeleteColumn を格納する <see cref="ISqlContainer"/>。</param>
		protected internal SqlCeDeleteColumn(SqlCeDeleteColumn column, ISqlContainer container)
			: base(column, container)
		{
		}

		/// <summary>
		/// 指定した列を初期値として、<strong>SqlCeDeleteColumn</strong> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="column">使用する <see cref="SqlCeDeleteColumn"/>。</param>
		/// <param name="container">この SqlCeDeleteColumn を格納する <see cref="ISqlContainer"/>。</param>
		/// <param name="isNonContainer">コンテナオブジェクトで使用する場合は true、非コンテナオブジェクトで使用する場合は false。</param>
		protected internal SqlCeDeleteColumn(SqlCeDeleteColumn column, ISqlContainer container, bool isNonContainer)
			: base(column, container, isNonContainer)
		{
		}

		#endregion

		#region インターナルコンストラクタ

		/// <summary>
		/// 指定した列を初期値として、<strong>SqlCeDeleteColumn</strong> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="column">使用する <see cref="Column"/>。</param>
		/// <param name="table">使用する <see cref="SqlCeDeleteTable"/>。</param>
		/// <param name="container">この SqlCeDeleteColumn を格納する <see cref="ISqlContainer"/>。</param>
		protected internal SqlCeDeleteColumn(Column column, SqlCeDeleteTable table, ISqlContainer container)
			: base(column, table, container)
		{
		}

		/// <summary>
		/// 指定した列を初期値として、<strong>SqlCeDeleteColumn</strong> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="column">使用する <see cref="Column"/>。</param>
		/// <param name="table">使用する <see cref="SqlCeDeleteTable"/>。</param>
		/// <param name="container">この SqlCeDeleteColumn を格納する <see cref="ISqlContainer"/>。</param>
		/// <param name="isNonContainer">非コンテナオブジェクト場合は true、コンテナオブジェクト場合は false。</param>
		protected internal SqlCeDeleteColumn(Column column, SqlCeDeleteTable table, ISqlContainer container, bool isNonContainer)
			: base(column, table, container, isNonContainer)
		{
		}

		#endregion

		#region オーバーライドメソッド

		/// <summary>
		/// 派生クラスのカスタム要素の処理を行います。
		/// </summary>
		/// <returns>常に true。</returns>
		/// <remarks>変更がある場合、列名の SQL コマンド文字列をコンテナに登録します。</remarks>
		protected override bool ComponentSqlBuilder()
		{
			bool returnValue = false;

			if (this.Changed)
			{
				// コンテナに登録。
				ISqlContainer container = this.GetSqlContainer();
				// With no container nothing is registered, yet the column still counts as built
				// and its change flag is still cleared.
				if (container != null)
				{
					container.RegisterSql(this, this.Content);
				}

				returnValue = true;

				// Clearing the flag only after registering means later builds skip re-registering
				// the same text until the column is marked changed again.
				this.Changed = false;
			}
			else
			{
				// Both branches return true, so this method never reports failure to its caller.
				returnValue = true;
			}

			return returnValue;
		}

		#endregion
	}
}

using System;
using Telremex.Data.Common;

namespace Telremex.Data.SqlServerCe.Common
{
	/// <summary>
	/// SQL Server Compact のサポート関数オブジェクトのファクトリクラスを表します。
	/// </summary>
	/// <include file="../XmlComments.xml" path="/comments/extendClass[@name='FunctionFactory']/*"/>
	public class SqlCeFunctionFactory : FunctionFactory
	{
		/// <inheritdoc/>
		public override bool IsSupported(object function)
		{
			// サポートされる関数はありません。
			return false;
		}

		/// <inheritdoc/>
		public override bool IsSupported(Type functionType)
		{
			// サポートされる関数はありません。
			return false;
		}
	}
}

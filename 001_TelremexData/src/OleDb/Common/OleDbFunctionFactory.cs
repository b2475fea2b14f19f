/*
 * Both IsSupported overloads return false, so no function, whether given as an object or a type,
 * counts as supported here.
 */
using System;

namespace Telremex.Data.OleDb.Common
{
	/// <summary>
	/// OLEDB 方式的函数工厂。
	/// </summary>
	public class OleDbFunctionFactory : Data.Common.FunctionFactory
	{
		#region 方法

		public override bool IsSupported(object function)
		{
			return false;
		}

		public override bool IsSupported(Type functionType)
		{
			return false;
		}

		#endregion
	}
}

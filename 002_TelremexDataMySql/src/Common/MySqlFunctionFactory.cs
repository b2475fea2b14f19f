using System;

using Telremex.Data.Common;
using Telremex.Data.Parse;

namespace Telremex.Data.MySql.Common
{
	/// <summary>
	/// Every function query is checked against FunctionType.None, so support depends only on how
	/// IsValidType treats that value.
	/// </summary>
	public class MySqlFunctionFactory : FunctionFactory
	{
		public override bool IsSupported(object function)
		{
			return IsValidType(function, FunctionType.None);
		}
		
		public override bool IsSupported(Type functionType)
		{
			return IsValidType(functionType, FunctionType.None);
		}
	}
}

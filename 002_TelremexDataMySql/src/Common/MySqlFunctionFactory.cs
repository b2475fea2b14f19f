using System;

using Telremex.Data.Common;

namespace Telremex.Data.MySql.Common
{
	/// <summary>
	/// Every function query is checked without a function type, so scalar and table functions are
	/// both supported.
	/// </summary>
	public class MySqlFunctionFactory : FunctionFactory
	{
		public override bool IsSupported(object function)
		{
			return IsValidType(function);
		}
		
		public override bool IsSupported(Type functionType)
		{
			return IsValidType(functionType);
		}
	}
}

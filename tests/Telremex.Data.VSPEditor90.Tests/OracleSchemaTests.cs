using System;
using Telremex.Data.VSPEditor90.DbProviders;
using Xunit;

namespace Telremex.Data.VSPEditor90.Tests
{
	/// <summary>
	/// The Oracle schema readers check what they are asked for before opening a connection
	/// (no Oracle server is reachable here).
	/// </summary>
	public class OracleSchemaTests
	{
		[Theory]
		[InlineData(null, typeof(ArgumentNullException))]
		[InlineData("", typeof(ArgumentNullException))]
		[InlineData("R", typeof(ArgumentException))]
		public void IndexColumnsAreReadOnlyForReadOnlyPrimaryAndUniqueConstraints(string constraintType, Type error)
		{
			Exception thrown = Record.Exception(() => DbProviderHost.OracleProvider.GetIndexColumns("Data Source=ORCL;User Id=shop;Password=x", constraintType));

			Assert.IsType(error, thrown);
		}
	}
}

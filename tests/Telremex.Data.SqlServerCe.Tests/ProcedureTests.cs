/*
 * Checks that the SQL Server Compact factory recognises procedure and function attributes but
 * refuses them. It also checks that a select built from a function instance fails on its
 * dataSchema argument with a message that starts with the TableAttribute name.
 */
using System;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;
using Xunit;

namespace Telremex.Data.SqlServerCe.Tests
{
	public class ProcedureTests
	{
		[Fact]
		public void ProceduresAndFunctions_AreRefusedByTheProvider()
		{
			DataFactory factory = DataFactories.GetDataFactory(ProviderName.SqlServerCe);

			Assert.Same(SqlCeDataFactory.Instance, factory);
			Assert.True(factory.ProcedureFactory.IsValidType(typeof(GetOrdersProcedure)));
			Assert.False(factory.ProcedureFactory.IsSupported(typeof(GetOrdersProcedure)));
			Assert.True(factory.FunctionFactory.IsValidType(typeof(OrderTotalFunction)));
			Assert.False(factory.FunctionFactory.IsSupported(typeof(OrderTotalFunction)));
			// CreateSelectFrom needs a [Table] type, and OrderTotalFunction carries only
			// [Function].
			ArgumentException error = Assert.Throws<ArgumentException>(() => factory.CreateSelectFrom(new OrderTotalFunction()));
			Assert.Equal("dataSchema", error.ParamName);
			Assert.StartsWith(typeof(TableAttribute).Name, error.Message);
		}
	}
}

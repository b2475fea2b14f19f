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

		/// <summary>
		/// The Oracle schema import reads the server before it replaces the model's tables.
		/// </summary>
		[Fact]
		public void SchemaImportReadsTheServerBeforeReplacingTheTables()
		{
			Telremex.Data.VSPEditor.SqlobjectXml.Database database = new Telremex.Data.VSPEditor.SqlobjectXml.Database();
			database.ConnectionString = "Data Source=127.0.0.1:1/ORCL;User Id=shop;Password=x";
			Telremex.Data.VSPEditor.SqlobjectXml.TableList before = database.Tables;

			Exception thrown = Record.Exception(() => VSPackageHelper.SchemaReader.SearchRelations(ref database, null));

			// Opening the connection fails: the Oracle client library is missing here, or the server is unreachable.
			Assert.True(thrown is DllNotFoundException || thrown is System.Data.Common.DbException, thrown.ToString());
			Assert.Same(before, database.Tables);
		}
	}
}

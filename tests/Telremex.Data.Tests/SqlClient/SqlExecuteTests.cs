using System;
using Telremex.Data;
using Telremex.Data.SqlClient;
using Telremex.Data.SqlClient.Common;
using Xunit;

namespace Telremex.Data.Tests.SqlClient
{
    /// <summary>
    /// No SQL Server runs here: these only show that executing without a connection string ends
    /// in the code's own error path, before any server is reached.
    /// </summary>
    public class SqlExecuteTests
    {
        [Fact]
        public void SelectExecute_WithoutConnectionString_Throws()
        {
            SqlCustomer c = new SqlCustomer();
            SqlSelectFrom select = (SqlSelectFrom)SqlDataFactory.Instance.CreateSelectFrom(c);

            ArgumentException error = Assert.Throws<ArgumentException>(() => select.Execute());
            Assert.Equal("ConnectionString", error.ParamName);
        }

        [Theory]
        [InlineData("Execute")]
        [InlineData("ExecuteTableResults")]
        [InlineData("ExecuteScalar")]
        public void StoredProcedure_WithoutConnectionString_FailsToExecute(string method)
        {
            GetOrdersProcedure procedure = new GetOrdersProcedure();
            procedure.CustomerId.Value = 3;
            SqlExecuteStoredProcedure execute = new SqlExecuteStoredProcedure(procedure);

            Exception error = Record.Exception(() => typeof(SqlExecuteStoredProcedure).GetMethod(method, Type.EmptyTypes).Invoke(execute, null));

            Assert.NotNull(error);
            Assert.IsType<SqlObjectException>(error.InnerException);
        }
    }
}

/*
 * Builds statements from attribute-described procedures, functions and a table select, reads back
 * their SQL text and parameters through Recorder, and checks the SQL Server types those parameters
 * get. Output values declared without a size must still build and come out as DateTime, and
 * unsigned .NET values must map to a signed SQL type wide enough to hold them. Norm takes the
 * parameter numbering out of the SQL so the text can be compared.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Telremex.Data;
using Telremex.Data.SqlClient;
using Telremex.Data.SqlClient.Common;
using Xunit;

namespace Telremex.Data.Tests.SqlClient
{
    /// <summary>
    /// The SQL Server types and sizes the statements give their parameters.
    /// </summary>
    public class SqlParameterTypeTests
    {
        private static string Norm(string sql)
        {
            return Regex.Replace(sql, @"@P\d+", "@P#");
        }

        [Fact]
        public void Output_DateTimeWithoutSizeBuilds()
        {
            LastOrderProcedure procedure = new LastOrderProcedure();
            procedure.CustomerId.Value = 3;
            LastOrderDateFunction function = new LastOrderDateFunction();

            Recorder byProcedure = Recorder.Build(new SqlExecuteStoredProcedure(procedure));
            Recorder byFunction = Recorder.Build(new SqlExecuteScalarFunction(function));

            Assert.Equal("EXECUTE [dbo].[LastOrder] @P# , @P# OUT", Norm(byProcedure.Sql));
            // The procedure's output is its second parameter, When. The function's return value is
            // parameter 0, because the call is written as EXECUTE @P = function.
            Assert.Equal(ParameterDirection.Output, byProcedure.Parameters[1].Direction);
            Assert.Equal(SqlDbType.DateTime, ((SqlParameter)byProcedure.Parameters[1]).SqlDbType);
            Assert.Equal("EXECUTE @P# = [dbo].[LastOrderDate]", Norm(byFunction.Sql));
            Assert.Equal(ParameterDirection.Output, byFunction.Parameters[0].Direction);
            Assert.Equal(SqlDbType.DateTime, ((SqlParameter)byFunction.Parameters[0]).SqlDbType);
        }

        [Fact]
        public void UnsignedValues_GetSqlTypesThatHoldThem()
        {
            SqlCustomer c = new SqlCustomer();
            SqlSelectFrom select = (SqlSelectFrom)SqlDataFactory.Instance.CreateSelectFrom(c);
            select.Column(c.Id);
            // 40000 is above smallint's upper bound of 32767, so it needs Int. 3000000000 is above
            // int's 2147483647, so it needs BigInt.
            select.Where.Compare(c.Id, ComparisonOperator.Equal, (ushort)40000)
                .Or().Compare(c.Id, ComparisonOperator.Equal, 3000000000u);

            Recorder r = Recorder.Build(select);

            Assert.Equal(SqlDbType.Int, ((SqlParameter)r.Parameters[0]).SqlDbType);
            Assert.Equal(SqlDbType.BigInt, ((SqlParameter)r.Parameters[1]).SqlDbType);
        }
    }

    [Telremex.Data.SqlClient.Attributes.SqlUserDefinedProcedure("dbo", "LastOrder")]
    public class LastOrderProcedure
    {
        [Parameter("CustomerId", DbType.Int32)]
        private Parameter customerId;

        /// <summary>
        /// An output parameter with no size given, the case the first test builds.
        /// </summary>
        [Parameter("When", DbType.DateTime, ParameterDirection = ParameterDirection.Output)]
        private Parameter when;

        public LastOrderProcedure()
        {
            DataFactories.InitProcedureSchema(this);
        }

        public Parameter CustomerId { get { return customerId; } }

        public Parameter When { get { return when; } }
    }

    [Telremex.Data.SqlClient.Attributes.SqlScalarUserDefinedFunction("dbo", "LastOrderDate")]
    public class LastOrderDateFunction
    {
        [ReturnScalar("When", DbType.DateTime)]
        private Return when;

        public LastOrderDateFunction()
        {
            DataFactories.InitFunctionSchema(this);
        }

        public Return When { get { return when; } }
    }
}

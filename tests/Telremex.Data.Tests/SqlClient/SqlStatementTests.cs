/*
 * Builds SQL Server statements for the mapped SqlCustomer and SqlOrder classes and for the
 * procedure and function classes. Each statement is hung under a Recorder, and the test compares
 * the normalized SQL text with the parameter names and values captured. Norm is shared with
 * SqlRebuildTests. Parameter values are checked in the order the statement registered them, which
 * in these tests matches their order in the SQL text. The tests cover SELECT clauses, joins,
 * grouping, ranking functions, INSERT, UPDATE, DELETE, stored procedure and scalar function calls,
 * a table function as the FROM source, refused statements and a column built without a schema.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Telremex.Data;
using Telremex.Data.SqlClient;
using Telremex.Data.SqlClient.Common;
using Xunit;

namespace Telremex.Data.Tests.SqlClient
{
    /// <summary>
    /// The SQL text and parameters the SQL Server statements build, read through the container
    /// seam (ISqlContainer.RegisterSql / RegisterParameter). Table aliases (T0, T1, ...),
    /// parameter names (@P0, ...) and column unique ids are counters, so they are normalized.
    /// </summary>
    public class SqlStatementTests
    {
        internal static string Norm(string sql)
        {
            // T followed by digits as a whole word is a table alias, so '[T12].[Id]' becomes
            // '[T#].[Id]'. The T12 inside a column alias such as '[T12.Id.15]' is also a whole
            // word and becomes T#.
            sql = Regex.Replace(sql, @"\bT\d+\b", "T#");
            // '@P3' becomes '@P#'. Named parameters such as @CustomerId do not start with @P
            // followed by digits and are left alone.
            sql = Regex.Replace(sql, @"@P\d+", "@P#");
            // A dot, digits and a closing bracket form the unique id ending a column alias. After
            // the first replacement, '[T#.Id.15]' becomes '[T#.Id.#]'.
            return Regex.Replace(sql, @"\.\d+\]", ".#]");
        }

        /// <summary>
        /// Values are matched by position against the registered parameters, and each name must
        /// start with '@'. Called with no values, it checks that no parameter was registered.
        /// </summary>
        private static void AssertParameters(Recorder recorder, params object[] values)
        {
            Assert.Equal(values.Length, recorder.Parameters.Length);
            for (int i = 0; i < values.Length; i++)
            {
                Assert.StartsWith("@", recorder.Parameters[i].ParameterName);
                // Assert.Equal on two objects also compares the boxed type, so an expected int 4
                // does not match a uint 4.
                Assert.Equal(values[i], recorder.Parameters[i].Value);
            }
        }

        private static SqlSelectFrom Select(object dataSchema)
        {
            // The factory is the one DataFactories loads for the SqlClient provider.
            return (SqlSelectFrom)DataFactories.GetDataFactory(ProviderName.SqlClient).CreateSelectFrom(dataSchema);
        }

        [Fact]
        public void Select_ColumnsDistinctTopWhereOrderBy()
        {
            SqlCustomer c = new SqlCustomer();
            SqlSelectFrom select = Select(c);
            // Distinct and Top chain before Column, and the output puts DISTINCT before TOP(10).
            select.Distinct().Top(10).Column(c.Id, c.Name);
            // The chain yields three ANDed terms, the middle one a bracketed OR. The parameters
            // follow the text: 1, 'A%', BETWEEN 1 and 9, then IN 1, 2, 3, seven in all.
            select.Where.Compare(c.Id, ComparisonOperator.GreaterOrEqual, 1).And().OpenCurveBracket()
                .Like(c.Name, "A%").Or().Between(c.Id, 1, 9).CloseCurveBracket()
                .And().In(c.Id, 1, 2, 3);
            select.Order.By(c.Name, SortOrder.Descending);

            Recorder r = Recorder.Build(select);

            Assert.Equal("SELECT DISTINCT TOP(10) [T#].[Id] AS [T#.Id.#],[T#].[Name] AS [T#.Name.#] FROM [Customers] AS [T#]"
                + " WHERE [T#].[Id] >= @P# AND ( [T#].[Name] LIKE @P# OR [T#].[Id] BETWEEN @P# AND @P# ) AND [T#].[Id] IN ( @P# , @P# , @P# )"
                + " ORDER BY [T#].[Name] DESC", Norm(r.Sql));
            AssertParameters(r, 1, "A%", 1, 9, 1, 2, 3);
            // The first parameter (Id >= 1) carries Int32 and the second (the LIKE pattern on
            // Name) carries String.
            Assert.Equal(DbType.Int32, r.Parameters[0].DbType);
            Assert.Equal(DbType.String, r.Parameters[1].DbType);
        }

        [Fact]
        public void Select_InnerOuterAndCrossJoinWithOn()
        {
            SqlCustomer c = new SqlCustomer();
            SqlOrder o = new SqlOrder();
            SqlSelectFrom select = Select(c);
            select.Tables.InnerJoin(o).On.Compare(o.CustomerId, ComparisonOperator.Equal, c.Id);
            SqlOrder late = new SqlOrder();
            // A second SqlOrder instance is joined, so Orders appears twice in the FROM, each time
            // with its own ON condition.
            select.Tables.LeftOuterJoin(late).On.Compare(late.CustomerId, ComparisonOperator.Equal, c.Id);
            // A cross join has no ON condition. Comparisons between two columns add no parameter
            // either, so this statement registers none.
            select.Tables.CrossJoin(new SqlOrder());
            select.Column(c.Name);

            Recorder r = Recorder.Build(select);

            Assert.Equal("SELECT [T#].[Name] AS [T#.Name.#] FROM [Customers] AS [T#]"
                + " INNER JOIN [Orders] AS [T#] ON [T#].[CustomerId] = [T#].[Id]"
                + " LEFT OUTER JOIN [Orders] AS [T#] ON [T#].[CustomerId] = [T#].[Id]"
                + " CROSS JOIN [Orders] AS [T#]", Norm(r.Sql));
            AssertParameters(r);
        }

        [Fact]
        public void Select_AggregatesWithGroupByAndHaving()
        {
            SqlOrder o = new SqlOrder();
            SqlSelectFrom select = Select(o);
            select.Column(o.CustomerId);
            select.Columns.Sum(o.Amount);
            select.Columns.Count(o.OrderId);
            // Grouping on CustomerId is what lets the plain CustomerId sit beside SUM and COUNT;
            // the next test shows the same shape refused without it.
            select.Group.By(o.CustomerId);
            select.Group.Having.Compare(o.CustomerId, ComparisonOperator.Greater, 3);

            Recorder r = Recorder.Build(select);

            // Aggregate aliases are function, column and id, for example [SUM.Amount.#]. The
            // HAVING value 3 is the only parameter.
            Assert.Equal("SELECT [T#].[CustomerId] AS [T#.CustomerId.#],SUM([T#].[Amount]) AS [SUM.Amount.#],COUNT([T#].[OrderId]) AS [COUNT.OrderId.#]"
                + " FROM [Orders] AS [T#] GROUP BY [T#].[CustomerId] HAVING [T#].[CustomerId] > @P#", Norm(r.Sql));
            AssertParameters(r, 3);
        }

        [Fact]
        public void Select_PlainColumnBesideAggregateMustBeGrouped()
        {
            SqlOrder o = new SqlOrder();
            SqlSelectFrom select = Select(o);
            select.Column(o.CustomerId);
            select.Columns.Sum(o.Amount);

            // The refusal happens at build time, and the message names the ungrouped column.
            ArgumentException error = Assert.Throws<ArgumentException>(() => Recorder.Build(select));
            Assert.Contains("CustomerId", error.Message);
        }

        [Fact]
        public void Select_RankingFunctionsWithOverPartitionBy()
        {
            SqlOrder o = new SqlOrder();
            SqlSelectFrom select = Select(o);
            select.Column(o.OrderId);
            // Each ranking function gets its own OVER. RANK has both PARTITION BY and ORDER BY;
            // the others have only ORDER BY.
            var rank = select.Columns.Rank();
            rank.Over.Partition.By(o.CustomerId);
            rank.Over.Order.By(o.Amount, SortOrder.Descending);
            select.Columns.RowNumber().Over.Order.By(o.OrderId, SortOrder.Ascending);
            select.Columns.DenseRank().Over.Order.By(o.Amount, SortOrder.Ascending);
            // NTile's count of 4 is sent as a parameter rather than written into the text. It is
            // the statement's only parameter and is expected as the unsigned 4u.
            select.Columns.NTile(4).Over.Order.By(o.Amount, SortOrder.Ascending);

            Recorder r = Recorder.Build(select);

            Assert.Equal("SELECT [T#].[OrderId] AS [T#.OrderId.#],"
                + "RANK() OVER ( PARTITION BY [T#].[CustomerId] ORDER BY [T#].[Amount] DESC ) AS [RANK.#],"
                + "ROW_NUMBER() OVER ( ORDER BY [T#].[OrderId] ASC ) AS [ROW_NUMBER.#],"
                + "DENSE_RANK() OVER ( ORDER BY [T#].[Amount] ASC ) AS [DENSE_RANK.#],"
                + "NTILE(@P#) OVER ( ORDER BY [T#].[Amount] ASC ) AS [NTILE.#] FROM [Orders] AS [T#]", Norm(r.Sql));
            AssertParameters(r, 4u);
        }

        [Fact]
        public void Select_OrderByScalarFunctionNamesItsSelectAlias()
        {
            SqlOrder o = new SqlOrder();
            LateFeeFunction fee = new LateFeeFunction();
            // Giving the function parameter a Column as its value makes the call take the select's
            // OrderId column instead of a parameter.
            fee.OrderId.Value = o.OrderId;
            SqlSelectFrom select = Select(o);
            select.Column(o.CustomerId);
            select.Columns.AddUserScalarFunction(fee);
            select.Order.ByUserScalarFunction(fee, SortOrder.Descending);

            Recorder r = Recorder.Build(select);

            // The alias id is a counter, so the regex captures the exact alias the function got in
            // the SELECT list. The ORDER BY must repeat that alias, not the function call.
            Match alias = Regex.Match(r.Sql, @"\[lib\]\.\[fn_LateFee\] \( \[T\d+\]\.\[OrderId\] \) AS (\[Fee\.\d+\]) FROM");
            Assert.True(alias.Success, r.Sql);
            Assert.EndsWith(" ORDER BY " + alias.Groups[1].Value + " DESC", r.Sql);
        }

        [Fact]
        public void Select_RowNumberOnSql2000NamesTheVersionItRequires()
        {
            SqlOrder o = new SqlOrder();
            // The select is constructed directly with Sql2000 rather than through the factory, so
            // the version check applies.
            SqlSelectFrom select = new SqlSelectFrom(o, SqlServerVersion.Sql2000);

            // The refusal comes when RowNumber is added, before any build.
            NotSupportedException error = Assert.Throws<NotSupportedException>(() => select.Columns.RowNumber());

            Assert.Equal("The SqlRowNumberFunction requires version Sql2005 or later.", error.Message);
        }

        [Fact]
        public void Insert_ChosenColumnsAndAllColumns()
        {
            SqlCustomer c = new SqlCustomer();
            c.Id.Value = 7;
            c.Name.Value = "Ann";
            // One insert picks Name only. The other uses AllColumns, which takes Id and Name, each
            // value becoming a parameter in that order.
            SqlInsertInto chosen = (SqlInsertInto)SqlDataFactory.Instance.CreateInsertInto(c);
            chosen.Column(c.Name);
            SqlInsertInto all = (SqlInsertInto)SqlDataFactory.Instance.CreateInsertInto(c);
            all.AllColumns();

            Recorder one = Recorder.Build(chosen);
            Recorder both = Recorder.Build(all);

            Assert.Equal("INSERT INTO [Customers] ( [Name] ) VALUES ( @P# )", Norm(one.Sql));
            AssertParameters(one, "Ann");
            Assert.Equal("INSERT INTO [Customers] ( [Id],[Name] ) VALUES ( @P#,@P# )", Norm(both.Sql));
            AssertParameters(both, 7, "Ann");
        }

        [Fact]
        public void Update_SetWithWhere()
        {
            SqlCustomer c = new SqlCustomer();
            c.Name.Value = "Bob";
            SqlUpdate update = (SqlUpdate)SqlDataFactory.Instance.CreateUpdate(c);
            update.Column(c.Name);
            update.Where.Compare(c.Id, ComparisonOperator.Equal, 7);

            Recorder r = Recorder.Build(update);

            // UPDATE and DELETE write unqualified column names without table aliases. The SET
            // value comes before the WHERE value.
            Assert.Equal("UPDATE [Customers] SET [Name] = @P# WHERE [Id] = @P#", Norm(r.Sql));
            AssertParameters(r, "Bob", 7);
        }

        [Fact]
        public void Delete_WithWhere()
        {
            SqlCustomer c = new SqlCustomer();
            SqlDeleteFrom delete = (SqlDeleteFrom)SqlDataFactory.Instance.CreateDeleteFrom(c);
            delete.Where.Compare(c.Id, ComparisonOperator.Equal, 7);

            Recorder r = Recorder.Build(delete);

            Assert.Equal("DELETE FROM [Customers] WHERE [Id] = @P#", Norm(r.Sql));
            AssertParameters(r, 7);
        }

        [Fact]
        public void StoredProcedure_ExecuteStatement()
        {
            GetOrdersProcedure procedure = new GetOrdersProcedure();
            procedure.CustomerId.Value = 3;

            // The procedure's CustomerId value 3 becomes the one parameter written after the
            // procedure name.
            Recorder r = Recorder.Build(new SqlExecuteStoredProcedure(procedure));

            Assert.Equal("EXECUTE [dbo].[GetOrders] @P#", Norm(r.Sql));
            AssertParameters(r, 3);
        }

        [Fact]
        public void ScalarFunction_ExecuteWithReturnParameter()
        {
            OrderTotalFunction function = new OrderTotalFunction();
            function.CustomerId.Value = 3;

            Recorder r = Recorder.Build(new SqlExecuteScalarFunction(function));

            // The return value goes to a first, output parameter of type Decimal placed before
            // '='. The argument keeps its declared name @CustomerId rather than a counter name, so
            // two parameters are registered.
            Assert.Equal("EXECUTE @P# = [dbo].[OrderTotal] @CustomerId", Norm(r.Sql));
            Assert.Equal(2, r.Parameters.Length);
            Assert.Equal(ParameterDirection.Output, r.Parameters[0].Direction);
            Assert.Equal(DbType.Decimal, r.Parameters[0].DbType);
            Assert.Equal("@CustomerId", r.Parameters[1].ParameterName);
            Assert.Equal(3, r.Parameters[1].Value);
        }

        [Fact]
        public void TableFunction_AsFromSource()
        {
            OrdersOfFunction function = new OrdersOfFunction();
            function.CustomerId.Value = 3;
            // A table function instance is passed as the data schema. Columns are selected through
            // its Orders member, and its argument becomes the parameter inside the FROM call.
            SqlSelectFrom select = Select(function);
            select.Column(function.Orders.Amount);

            Recorder r = Recorder.Build(select);

            Assert.Equal("SELECT [T#].[Amount] AS [T#.Amount.#] FROM [dbo].[OrdersOf] ( @P# ) AS [T#]", Norm(r.Sql));
            AssertParameters(r, 3);
        }

        /// <summary>A select column made without a schema, given its name by hand.</summary>
        private sealed class UnlinkedColumn : Telremex.Data.SqlClient.Columns.SqlSelectColumn
        {
            /// <summary>
            /// Null for the column and the two other arguments leaves the column with no schema, so
            /// SetName supplies the only name it can build from.
            /// </summary>
            public UnlinkedColumn(string name) : base((Column)null, null, null)
            {
                SetName(name);
            }
        }

        [Fact]
        public void Column_WithoutSchemaBuildsWithoutUniqueId()
        {
            Recorder r = Recorder.Build(new UnlinkedColumn("Total"));

            // No Norm is needed: with no schema there is no alias counter or id, so the name is
            // just bracketed and aliased to itself.
            Assert.Equal("[Total] AS [Total]", r.Sql);
        }
    }
}

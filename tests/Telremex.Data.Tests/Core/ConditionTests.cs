/*
 * Drives TestComplex through its fluent And, Or and bracket calls and checks both the joined
 * condition text and that two conditions without And or Or between them are rejected.
 */
using System;
using System.Data;
using Telremex.Data;
using Xunit;

namespace Telremex.Data.Tests.Core
{
    public class ConditionTests
    {
        [Fact]
        public void ComplexCondition_JoinsComparisonLikeBetweenAndInWithBrackets()
        {
            Customer customer = new Customer();
            TestComplex where = new TestComplex();

            where.Compare(DbType.Int32, customer.Id, ComparisonOperator.GreaterOrEqual, 5)
                .And().OpenCurveBracket()
                    .Like(DbType.String, customer.Name, "A%")
                    .Or().Between(DbType.Int32, customer.Id, 1, 9)
                .CloseCurveBracket()
                .And().In(DbType.Int32, customer.Id, 1, 2, 3);

            // Each part renders as its column name, operator and literals, with brackets kept as
            // separate tokens.
            Assert.Equal("Id >= 5 AND ( Name LIKE 'A%' OR Id BETWEEN 1 AND 9 ) AND Id IN ( 1 , 2 , 3 )", where.Build());
        }

        [Fact]
        public void ComplexCondition_RejectsConditionsNotJoinedByAndOr()
        {
            Customer customer = new Customer();
            TestComplex where = new TestComplex();

            where.Compare(DbType.Int32, customer.Id, ComparisonOperator.Equal, 1);

            // The first Compare is still open with no And or Or, so the second one throws.
            Assert.Throws<InvalidOperationException>(() => where.Compare(DbType.Int32, customer.Id, ComparisonOperator.Equal, 2));
        }
    }
}

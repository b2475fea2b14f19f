/*
 * Checks that a MySqlSelectFrom inner join still filters rows after its DataSchema is swapped for
 * a new Dept object. Both runs go over five employees, one of whom has no matching department, and
 * both must return four rows.
 */
using Telremex.Data;
using Telremex.Data.MySql;
using Telremex.Data.MySql.Relations;
using Xunit;

namespace Telremex.Data.MySql.Tests
{
    public class JoinDataSchemaTests
    {
        [Fact]
        public void JoinMovedToAnotherTableStaysInTheSelect()
        {
            using (MariaDb db = new MariaDb(
                "CREATE TABLE emp (id INT PRIMARY KEY, name VARCHAR(40), dept VARCHAR(10), salary INT)",
                "CREATE TABLE dept (code VARCHAR(10) PRIMARY KEY, title VARCHAR(40))",
                "INSERT INTO emp VALUES (1,'Ann','IT',300),(2,'Bob','IT',200),(3,'Cid','HR',100),(4,'Dee','HR',100),(5,'Eve','OPS',500)",
                "INSERT INTO dept VALUES ('IT','Computing'),('HR','People')"))
            {
                Emp e = new Emp();
                Dept first = new Dept();
                MySqlSelectFrom select = new MySqlSelectFrom(e, MySqlVersion.MySql5_6, db.ConnectionString);
                MySqlSelectInnerJoin join = select.Tables.InnerJoin(first);
                join.On.Compare(e.Dept, ComparisonOperator.Equal, first.Code);
                select.Column(e.Name);
                // Ann and Bob (IT) and Cid and Dee (HR) find a dept row, but Eve's OPS has none,
                // so the inner join keeps 4 of the 5 employees.
                Assert.Equal(4, select.Execute().Rows.Count);

                // The join is pointed at another dept object and joined on it again: still 4 rows,
                // the employee without a department stays out.
                Dept second = new Dept();
                join.DataSchema = second;
                join.On.Compare(e.Dept, ComparisonOperator.Equal, second.Code);
                Assert.Equal(4, select.Execute().Rows.Count);
            }
        }
    }
}

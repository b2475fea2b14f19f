/*
 * Exercises the MySQL provider end to end: each test hands setup statements to a MariaDb helper,
 * builds SELECT, INSERT, UPDATE, DELETE, function and procedure objects from entity instances,
 * runs them on that helper's connection string, and checks rows or affected counts against values
 * traced from the seed data. The constants below are the shared schema and seed rows, so the
 * expected numbers in several tests depend on them together. Direct SQL through db.Scalar reads
 * back the effect of each write, apart from the builders under test. The factory lookup and the
 * IGNORE version check need no server.
 */
using System;
using System.Linq;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.MySql;
using Telremex.Data.MySql.Common;
using MySql.Data.MySqlClient;
using Xunit;

namespace Telremex.Data.MySql.Tests
{
    public class MySqlProviderTests
    {
        /// <summary>
        /// The emp table is keyed on id, and its dept holds a code that matches dept.code in
        /// DeptTable, which is what the join in the select test relies on.
        /// </summary>
        private const string EmpTable = "CREATE TABLE emp (id INT PRIMARY KEY, name VARCHAR(40), dept VARCHAR(10), salary INT)";
        private const string DeptTable = "CREATE TABLE dept (code VARCHAR(10) PRIMARY KEY, title VARCHAR(40))";
        /// <summary>
        /// Five seed rows with salaries 300, 200, 100, 100 and 500, summing to 1200; the expected
        /// counts, averages and limits below are traced from these.
        /// </summary>
        private const string Rows = "INSERT INTO emp VALUES (1,'Ann','IT',300),(2,'Bob','IT',200),(3,'Cid','HR',100),(4,'Dee','HR',100),(5,'Eve','OPS',500)";
        private const string Depts = "INSERT INTO dept VALUES ('IT','Computing'),('HR','People'),('OPS','Operations')";

        [Fact]
        public void FactoryIsLoadedByProviderName()
        {
            // Assert.Same checks that the lookup by provider name returns that very singleton, not
            // merely another MySqlDataFactory.
            Assert.Same(MySqlDataFactory.Instance, DataFactories.GetDataFactory(ProviderName.MySql));
        }

        [Fact]
        public void SelectWithWhereJoinGroupHavingOrderLimitDistinct()
        {
            // The using block disposes the helper when the test ends, whether the assertions pass
            // or throw.
            using (MariaDb db = new MariaDb(EmpTable, DeptTable, Rows, Depts))
            {
                Emp e = new Emp();
                Dept d = new Dept();

                // WHERE, inner join, ORDER BY, LIMIT start,count
                MySqlSelectFrom select = new MySqlSelectFrom(e, MySqlVersion.MySql5_6, db.ConnectionString);
                // Every emp dept value has a matching dept row, so the inner join drops no
                // employee.
                select.Tables.InnerJoin(d).On.Compare(e.Dept, ComparisonOperator.Equal, d.Code);
                select.Column(e.Name, d.Title);
                select.Where.Compare(e.Salary, ComparisonOperator.GreaterOrEqual, 100);
                select.Order.By(e.Name, SortOrder.Descending);
                // All five salaries are at least 100, so the names sorted descending are Eve, Dee,
                // Cid, Bob, Ann; skipping one and taking two leaves Dee and Cid.
                select.Limit(1, 2);
                DataView view = select.Execute();
                Assert.Equal(2, view.Rows.Count);
                Assert.Equal("Dee", view.Rows[0][0]);
                // Dee is in HR, whose dept title is People.
                Assert.Equal("People", view.Rows[0][1]);
                Assert.Equal("Cid", view.Rows[1][0]);

                // DISTINCT, GROUP BY with HAVING
                MySqlSelectFrom groups = new MySqlSelectFrom(new Emp(), MySqlVersion.MySql5_6, db.ConnectionString);
                // The entity passed to the constructor is read back through FirstDataSchema, so
                // the columns used below belong to the statement's own table.
                Emp g = (Emp)groups.Tables.FirstDataSchema;
                groups.Distinct().Column(g.Dept);
                groups.Group.By(g.Dept);
                // The distinct departments are IT, HR and OPS; HAVING drops OPS, and the ascending
                // order gives HR then IT.
                groups.Group.Having.Compare(g.Dept, ComparisonOperator.NotEqual, "OPS");
                groups.Order.By(g.Dept, SortOrder.Ascending);
                view = groups.Execute();
                Assert.Equal(2, view.Rows.Count);
                Assert.Equal("HR", view.Rows[0][0]);
                Assert.Equal("IT", view.Rows[1][0]);
            }
        }

        [Fact]
        public void InsertWithOptionsUpdateAndDeleteWithWhereAndOrder()
        {
            using (MariaDb db = new MariaDb(EmpTable, Rows))
            {
                Emp e = new Emp();
                e.Id.Value = 6; e.Name.Value = "Fay"; e.Dept.Value = "IT"; e.Salary.Value = 50;
                // Fay, id 6, is a new key, so the plain insert affects one row.
                Assert.Equal(1, new MySqlInsertInto(e, MySqlVersion.MySql5_6, db.ConnectionString).HighPriority().Execute());

                // IGNORE: the duplicate key is skipped, no row affected.
                Assert.Equal(0, new MySqlInsertInto(e, MySqlVersion.MySql5_6, db.ConnectionString).Ignore().Execute());

                // ON DUPLICATE KEY UPDATE: MariaDB counts an updated row as 2.
                e.Salary.Value = 60;
                MySqlInsertInto upsert = new MySqlInsertInto(e, MySqlVersion.MySql5_6, db.ConnectionString);
                upsert.OnDuplicateKey.Update(e.Salary, 60);
                Assert.Equal(2, upsert.Execute());
                Assert.Equal(60, Convert.ToInt32(db.Scalar("SELECT salary FROM emp WHERE id=6")));

                // UPDATE ... WHERE ... ORDER BY ... LIMIT 1: only the lowest-paid IT row changes.
                Emp u = new Emp();
                u.Salary.Value = 999;
                // Only Salary is listed as a column, so the SET clause changes salary alone
                // although u's other fields are empty.
                MySqlUpdate update = new MySqlUpdate(u, MySqlVersion.MySql5_6, db.ConnectionString);
                update.Column(u.Salary);
                update.Where.Compare(u.Dept, ComparisonOperator.Equal, "IT");
                update.Order.By(u.Salary, SortOrder.Ascending);
                // After the upsert the IT rows are Ann 300, Bob 200 and Fay 60; ascending by
                // salary with a limit of one picks Fay, id 6.
                update.Limit(1);
                Assert.Equal(1, update.Execute());
                Assert.Equal(999, Convert.ToInt32(db.Scalar("SELECT salary FROM emp WHERE id=6")));

                // DELETE ... WHERE ... ORDER BY ... LIMIT 1
                Emp r = new Emp();
                MySqlDeleteFrom delete = new MySqlDeleteFrom(r, MySqlVersion.MySql5_6, db.ConnectionString);
                delete.Where.Compare(r.Dept, ComparisonOperator.Equal, "HR");
                // The HR rows are ids 3 and 4; descending by id with a limit of one removes id 4.
                delete.Order.By(r.Id, SortOrder.Descending);
                delete.Limit(1);
                Assert.Equal(1, delete.Execute());
                Assert.Equal(0L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM emp WHERE id=4")));
                // Six rows after the insert, less the one deleted, leaves five.
                Assert.Equal(5L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM emp")));
            }
        }

        [Fact]
        public void StoredProcedureAndScalarFunction()
        {
            using (MariaDb db = new MariaDb(EmpTable, Rows,
                "CREATE FUNCTION fn_bonus(amount INT) RETURNS INT DETERMINISTIC RETURN amount * 2",
                "CREATE PROCEDURE raise_salary(IN pid INT, IN amount INT) UPDATE emp SET salary = salary + amount WHERE id = pid"))
            {
                // Scalar function in the select list, its argument a column of the query.
                Emp e = new Emp();
                Bonus bonus = new Bonus();
                // The parameter takes a column instead of a constant, so the function is applied
                // to each row's salary.
                bonus.Amount.Value = e.Salary;
                MySqlSelectFrom select = new MySqlSelectFrom(e, MySqlVersion.MySql5_6, db.ConnectionString);
                select.Column(e.Name);
                select.Columns.AddUserScalarFunction(bonus);
                select.Where.Compare(e.Id, ComparisonOperator.Equal, 3);
                DataView view = select.Execute();
                Assert.Equal("Cid", view.Rows[0][0]);
                // Cid earns 100, and fn_bonus doubles it to 200.
                Assert.Equal(200, Convert.ToInt32(view.Rows[0][1]));

                // Stored procedure: its text and parameters, run as a CALL.
                Raise raise = new Raise();
                raise.Pid.Value = 3;
                raise.Amount.Value = 50;
                CallHolder holder = new CallHolder();
                // The procedure object is sited in the holder and only builds text and parameters;
                // the test opens its own connection and prefixes CALL to run it.
                ISqlComponent procedure = new Telremex.Data.MySql.Procedures.MySqlUserDefinedStoredProcedure(raise, holder);
                // The build has to succeed before holder.Sql and holder.Parameters are read below.
                Assert.True(procedure.SqlBuilder());
                using (MySqlConnection c = new MySqlConnection(db.ConnectionString))
                {
                    c.Open();
                    MySqlCommand call = new MySqlCommand("CALL " + holder.Sql, c);
                    call.Parameters.AddRange(holder.Parameters);
                    // Exactly one emp row has id 3, so the procedure's UPDATE reports one affected
                    // row.
                    Assert.Equal(1, call.ExecuteNonQuery());
                }
                // Cid's 100 plus the amount of 50 gives 150.
                Assert.Equal(150, Convert.ToInt32(db.Scalar("SELECT salary FROM emp WHERE id=3")));
            }
        }

        [Fact]
        public void Aggregates()
        {
            using (MariaDb db = new MariaDb(EmpTable, Rows))
            {
                // Two aggregates of one column share its return column, so each column is used once.
                Emp e = new Emp();
                MySqlSelectFrom select = new MySqlSelectFrom(e, MySqlVersion.MySql5_6, db.ConnectionString);
                select.Columns.Avg(e.Salary);
                select.Columns.Count(e.Id);
                select.Columns.Max(e.Name);
                select.Columns.Min(e.Dept);
                DataView view = select.Execute();
                Assert.Equal(1, view.Rows.Count);
                // 1200 over five rows averages 240.
                Assert.Equal(240m, Convert.ToDecimal(view.Rows[0][0]));
                Assert.Equal(5L, Convert.ToInt64(view.Rows[0][1]));
                // MAX and MIN also work on strings: Eve is the greatest name, and HR sorts before
                // IT and OPS.
                Assert.Equal("Eve", view.Rows[0][2]);
                Assert.Equal("HR", view.Rows[0][3]);

                Emp s = new Emp();
                MySqlSelectFrom sum = new MySqlSelectFrom(s, MySqlVersion.MySql5_6, db.ConnectionString);
                sum.Columns.Sum(s.Salary);
                // 300+200+100+100+500 gives 1200.
                Assert.Equal(1200m, Convert.ToDecimal(sum.Execute().Rows[0][0]));
            }
        }

        [Fact]
        public void RelationFieldsReadTheRelatedRowsBothWays()
        {
            using (MariaDb db = new MariaDb(
                "CREATE TABLE plot (code VARCHAR(10) PRIMARY KEY, owner VARCHAR(40))",
                "CREATE TABLE crop (id INT PRIMARY KEY, plot_code VARCHAR(10), kilos INT)",
                "INSERT INTO plot VALUES ('P7','Ines'),('P8','Omar')",
                "INSERT INTO crop VALUES (1,'P7',40),(2,'P8',55),(3,'P7',61),(4,'P7',72)"))
            {
                // The plot's crops: the relation's default status, the rows on the foreign side.
                Plot plot = new Plot();
                // Only the key is set; the relation field reads the crops whose plot_code matches
                // it.
                plot.Code.Value = "P7";
                plot.Crops.ConnectionString = db.ConnectionString;
                plot.Crops.Select();
                // Crops 1, 3 and 4 belong to P7; the kilos are sorted before comparing because the
                // query asks for no order.
                Assert.Equal(new[] { 40, 61, 72 }, plot.Crops.Rows.Select(r => Convert.ToInt32(r.DataItem.Kilos.Value)).OrderBy(k => k));

                // The crop's plot: the rows on the primary or unique side.
                Crop crop = new Crop();
                crop.PlotCode.Value = "P8";
                crop.Plot.ConnectionString = db.ConnectionString;
                // Here the foreign key value P8 is set on the crop, and the relation reads the one
                // plot row with that code.
                crop.Plot.Select();
                Assert.Equal("Omar", crop.Plot.Rows.Single().DataItem.Owner.Value);
            }
        }

        [Theory]
        [InlineData(MySqlVersion.MySql4_0, true)]
        [InlineData(MySqlVersion.MySql4_1, false)]
        public void IgnoreNeedsMySql41(MySqlVersion version, bool refused)
        {
            MySqlInsertInto insert = new MySqlInsertInto(new Emp(), version);
            // Record.Exception returns null when Ignore does not throw, which lets one test body
            // check both versions.
            Exception error = Record.Exception(() => insert.Ignore());
            Assert.Equal(refused, error is NotSupportedException);
            // Together with the line above, this requires MySql4_1 to throw nothing of any type,
            // not merely no NotSupportedException.
            Assert.Equal(refused, error != null);
        }

        [Fact]
        public void StatementOnMissingTableFailsWithProviderException()
        {
            // No setup statements are passed, so nothing creates the Missing entity's table.
            using (MariaDb db = new MariaDb())
            {
                MySqlSelectFrom select = new MySqlSelectFrom(new Missing(), MySqlVersion.MySql5_6, db.ConnectionString);
                SqlObjectException error = Assert.Throws<SqlObjectException>(() => select.Execute());
                // The driver's MySqlException is kept as the inner exception, so the server's
                // error can still be read.
                Assert.IsType<global::MySql.Data.MySqlClient.MySqlException>(error.InnerException);
            }
        }
    }
}

/*
 * Checks that an ON DUPLICATE KEY UPDATE clause given the inserted row's own column writes the
 * incoming value, not the stored one.
 */
using System;
using Telremex.Data;
using Telremex.Data.MySql;
using Xunit;

namespace Telremex.Data.MySql.Tests
{
    public class OnDuplicateKeyTests
    {
        [Fact]
        public void UpdateWithAnInsertedColumnTakesItsNewValue()
        {
            using (MariaDb db = new MariaDb(
                "CREATE TABLE emp (id INT PRIMARY KEY, name VARCHAR(40), dept VARCHAR(10), salary INT)",
                "INSERT INTO emp VALUES (1,'Ann','IT',300)"))
            {
                // INSERT ... ON DUPLICATE KEY UPDATE salary = VALUES(salary)
                Emp e = new Emp();
                e.Id.Value = 1; e.Name.Value = "Ann"; e.Dept.Value = "IT"; e.Salary.Value = 350;
                MySqlInsertInto upsert = new MySqlInsertInto(e, MySqlVersion.MySql5_6, db.ConnectionString);
                // Passing e.Salary as the new value turns the existing 300 into the inserted 350,
                // and the changed row is counted as two affected rows.
                upsert.OnDuplicateKey.Update(e.Salary, e.Salary);
                Assert.Equal(2, upsert.Execute());
                Assert.Equal(350, Convert.ToInt32(db.Scalar("SELECT salary FROM emp WHERE id=1")));
            }
        }
    }
}

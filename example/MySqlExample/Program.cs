/*
 * Runs INSERT, UPDATE, DELETE and SELECT against a MySQL table through the Telremex.Data mapping.
 * Main takes the connection string, Setup recreates the person table empty, three rows go in,
 * Bob's age changes and Ann's row is deleted. Print lists the table after the inserts and again at
 * the end. Each statement is built on a fresh Person, whose attribute-marked Column fields carry
 * values and name the columns in SET, WHERE and ORDER BY.
 */
using System;
using DbType = System.Data.DbType;
using MySql.Data.MySqlClient;
using Telremex.Data;
using Telremex.Data.MySql;

namespace MySqlExample
{
    /// <summary>
    /// A mapped class: the table and its columns are named by attributes on private fields.
    /// </summary>
    [Table("person")]
    public class Person
    {
        /// <summary>
        /// These fields have no initializer, so only the constructor's InitTableSchema call can
        /// give them values; without it, Id, Name and Age return null.
        /// </summary>
        [Column("id", DbType.Int32, PrimaryKey = true)] private Column id;
        [Column("name", DbType.String)] private Column name;
        [Column("age", DbType.Int32)] private Column age;

        public Column Id { get { return id; } }
        public Column Name { get { return name; } }
        public Column Age { get { return age; } }

        public Person() { DataFactories.InitTableSchema(this); }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            // The exit code is 2 when no connection string is given and 0 after a full run.
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: MySqlExample.exe \"Server=...;Uid=...;Pwd=...;Database=...;\"");
                return 2;
            }
            string cs = args[0];
            Setup(cs);

            // INSERT three people.
            string[] names = { "Ann", "Bob", "Cid" };
            for (int i = 0; i < names.Length; i++)
            {
                Person p = new Person();
                // The rows get ids 1 to 3 and ages 30 to 32: Ann is 1/30, Bob is 2/31 and Cid is
                // 3/32.
                p.Id.Value = i + 1;
                p.Name.Value = names[i];
                p.Age.Value = 30 + i;
                new MySqlInsertInto(p, MySqlVersion.MySql5_6, cs).Execute();
            }
            Print("after insert", cs);

            // UPDATE Bob's age.
            Person u = new Person();
            u.Age.Value = 41;
            // Bob goes from 31 to 41: Column names Age as the column to set, the value is held on
            // u.Age, and Where matches name = Bob.
            MySqlUpdate update = new MySqlUpdate(u, MySqlVersion.MySql5_6, cs);
            update.Column(u.Age);
            update.Where.Compare(u.Name, ComparisonOperator.Equal, "Bob");
            Console.WriteLine("updated " + update.Execute());

            // DELETE Ann.
            Person d = new Person();
            MySqlDeleteFrom delete = new MySqlDeleteFrom(d, MySqlVersion.MySql5_6, cs);
            // Id 1 is Ann, the first name inserted.
            delete.Where.Compare(d.Id, ComparisonOperator.Equal, 1);
            Console.WriteLine("deleted " + delete.Execute());

            Print("after update and delete", cs);
            return 0;
        }

        /// <summary>
        /// SELECT every person, ordered by id, and print the rows.
        /// </summary>
        private static void Print(string title, string cs)
        {
            Person p = new Person();
            MySqlSelectFrom select = new MySqlSelectFrom(p, MySqlVersion.MySql5_6, cs);
            select.Column(p.Id, p.Name, p.Age);
            select.Order.By(p.Id, SortOrder.Ascending);
            DataView view = select.Execute();
            Console.WriteLine(title + ":");
            foreach (DataRow row in view.Rows)
            {
                Console.WriteLine("  " + row[p.Id] + " " + row[p.Name] + " " + row[p.Age]);
            }
        }

        /// <summary>
        /// The example's own table, created empty in the database the connection string names.
        /// </summary>
        private static void Setup(string cs)
        {
            // The database is blanked in the builder so the connection can open even when that
            // database does not exist yet. ChangeDatabase moves to it once it has been created.
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(cs);
            string database = builder.Database;
            builder.Database = string.Empty;
            using (MySqlConnection c = new MySqlConnection(builder.ConnectionString))
            {
                c.Open();
                new MySqlCommand("CREATE DATABASE IF NOT EXISTS `" + database + "`", c).ExecuteNonQuery();
                c.ChangeDatabase(database);
                // Dropping and creating the table leaves it empty on every run, so reruns print
                // the same rows. Its columns match Person's attributes.
                new MySqlCommand("DROP TABLE IF EXISTS person", c).ExecuteNonQuery();
                new MySqlCommand("CREATE TABLE person (id INT PRIMARY KEY, name VARCHAR(40), age INT)", c).ExecuteNonQuery();
            }
        }
    }
}

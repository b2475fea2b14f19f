/*
 * Simulates pressing OK in the group's table, procedure and function collection dialogs. Each
 * nested dialog subclass exposes the protected SetItems, and the tests pass it a subset or a
 * reordering of the group's items. NewGroup builds the data, one database and a group whose items
 * each map one table, procedure or function. The tests then check the list contents, their order
 * and each item's ObjectGroup.
 */
using System;
using System.Data;
using System.Linq;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors;
using Xunit;

namespace Telremex.Data.VSPEditor.SqlobjectXml.Tests
{
    /// <summary>
    /// The collection dialogs of a group's tables, procedures and functions: on OK the dialog hands
    /// its items to SetItems, as CollectionEditor does.
    /// </summary>
    public class DataClassListEditorTests
    {
        private sealed class TablesDialog : TableObjectCollectionEditor
        {
            /// <summary>
            /// The dialog is built for the list type whose items it edits.
            /// </summary>
            public TablesDialog() : base(typeof(TableObjectList)) { }
            public void Ok(object list, params object[] items) { SetItems(list, items); }
        }

        private sealed class ProceduresDialog : ProcedureObjectCollectionEditor
        {
            public ProceduresDialog() : base(typeof(ProcedureObjectList)) { }
            public void Ok(object list, params object[] items) { SetItems(list, items); }
        }

        private sealed class FunctionsDialog : FunctionObjectCollectionEditor
        {
            public FunctionsDialog() : base(typeof(FunctionObjectList)) { }
            public void Ok(object list, params object[] items) { SetItems(list, items); }
        }

        /// <summary>
        /// A group with two tables, two procedures and two functions of one database.
        /// </summary>
        private static DataObjectGroup NewGroup()
        {
            // The data's databases, object groups and diagrams are initialised before anything is
            // added to them, and so are the database's tables, procedures and functions.
            TelremexData data = new TelremexData();
            data.InitializeDatabases();
            data.InitializeSqlDataObjects();
            data.InitializeDiagrams();

            Database db = new Database("db1", "Server=127.0.0.1;");
            db.Name = "Sales";
            db.InitializeTables();
            db.BuildProcedureCollection();
            db.BuildFunctionCollection();
            data.Databases.Add(db);
            DataObjectGroup group = new DataObjectGroup("Shop");
            data.SqlDataObjects.Add(group);

            foreach (string name in new[] { "Customers", "Orders" })
            {
                Table table = new Table(db, "dbo", name);
                table.Columns.Add(new Column("Id", DbType.Int32));
                db.Tables.Add(table);
                // Each object's TypeName matches its table's name, and the group's Find looks
                // objects up by that name.
                group.Tables.Add(new TableObject(table) { TypeName = name });
            }
            foreach (string name in new[] { "GetOrders", "GetCustomers" })
            {
                Procedure proc = new Procedure(db, "dbo", name);
                db.Procedures.Add(proc);
                group.Procedures.Add(new ProcedureObject(proc) { TypeName = name });
            }
            foreach (string name in new[] { "OrderTotal", "OrderCount" })
            {
                Function func = new Function(db, "dbo", name);
                // Each function gets an Int32 scalar return before it is added to the database.
                func.Return = new ReturnScalarFunction(func) { DbType = DbType.Int32 };
                db.Functions.Add(func);
                group.Functions.Add(new FunctionObject(func) { TypeName = name });
            }
            return group;
        }

        [Fact]
        public void RemovedItemsLeaveTheListAndTheGroup()
        {
            DataObjectGroup group = NewGroup();

            TableObject customers = group.Tables.Find("Customers");
            TableObject orders = group.Tables.Find("Orders");
            // Passing only orders drops customers, which leaves the list and loses its group link.
            new TablesDialog().Ok(group.Tables, orders);
            Assert.Equal(new[] { orders }, group.Tables.ToArray());
            Assert.Null(customers.ObjectGroup);

            ProcedureObject getOrders = group.Procedures.Find("GetOrders");
            ProcedureObject getCustomers = group.Procedures.Find("GetCustomers");
            new ProceduresDialog().Ok(group.Procedures, getCustomers);
            Assert.Equal(new[] { getCustomers }, group.Procedures.ToArray());
            Assert.Null(getOrders.ObjectGroup);

            // The dialog's order is kept, and a removed type's name can be used again.
            FunctionObject total = group.Functions.Find("OrderTotal");
            FunctionObject count = group.Functions.Find("OrderCount");
            // Count is passed before total, so the list must take the dialog's order rather than
            // keep its old one.
            new FunctionsDialog().Ok(group.Functions, count, total);
            Assert.Equal(new[] { count, total }, group.Functions.ToArray());
            new FunctionsDialog().Ok(group.Functions, count);
            Assert.Equal(new[] { count }, group.Functions.ToArray());
            Assert.Null(total.ObjectGroup);
            Assert.Same(group, count.ObjectGroup);
            // Once total is dropped, its TypeName "OrderTotal" is free again, so a new object with
            // that name can be added and the count becomes 2.
            group.Functions.Add(new FunctionObject { TypeName = "OrderTotal" });
            Assert.Equal(2, group.Functions.Count);
        }
    }
}

using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Telremex.Data.VSPEditor.Controls.TypeEditors;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors;
using Xunit;

namespace Telremex.Data.VSPEditor.SqlobjectXml.Tests
{
    /// <summary>
    /// The drop-down editors of the Properties window: the grid opens the drop-down through its
    /// IWindowsFormsEditorService and writes back what EditValue returns.
    /// </summary>
    public class DropDownEditorTests
    {
        /// <summary>
        /// The grid's side of a drop-down edit: the context of the edited property and the editor
        /// service, whose DropDownControl lets the user click a row or close the list unpicked.
        /// </summary>
        private sealed class Grid : ITypeDescriptorContext, IWindowsFormsEditorService
        {
            private readonly object instance;
            private readonly int pickRow;
            public string[] Rows;

            /// <param name="pickRow">The row the user clicks, or -1 to press Escape.</param>
            public Grid(object instance, int pickRow)
            {
                this.instance = instance;
                this.pickRow = pickRow;
            }

            public object Instance { get { return instance; } }
            public IContainer Container { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public bool OnComponentChanging() { return true; }
            public void OnComponentChanged() { }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            }

            public void DropDownControl(Control control)
            {
                SelectionControl list = (SelectionControl)control;
                Rows = new string[list.Controls.Count];
                for (int i = 0; i < Rows.Length; i++)
                {
                    Rows[i] = Convert.ToString(((SelectionControl.SelectionItem)list.Controls[i]).DataItem);
                }
                // A click on a row selects its item, as SelectionItem.OnMouseUp does.
                if (pickRow >= 0)
                {
                    list.SelectedItem = ((SelectionControl.SelectionItem)list.Controls[pickRow]).DataItem;
                }
            }

            public void CloseDropDown() { }
            public DialogResult ShowDialog(Form dialog) { return DialogResult.Cancel; }
        }

        /// <summary>
        /// One database: table dbo.Customers and function fn.OrderTotal, mapped in group Shop.
        /// </summary>
        private static DataObjectGroup NewGroup()
        {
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
            Table customers = new Table(db, "dbo", "Customers");
            customers.Columns.Add(new Column("Id", DbType.Int32));
            customers.Columns.Add(new Column("Name", DbType.String, 50));
            db.Tables.Add(customers);
            Function func = new Function(db, "fn", "OrderTotal");
            func.Return = new ReturnScalarFunction(func) { DbType = DbType.Decimal };
            db.Functions.Add(func);

            DataObjectGroup group = new DataObjectGroup("Shop");
            data.SqlDataObjects.Add(group);
            TableObject customer = new TableObject(customers);
            customer.TypeName = "Customer";
            group.Tables.Add(customer);
            FunctionObject total = new FunctionObject(func);
            total.TypeName = "OrderTotal";
            group.Functions.Add(total);
            return group;
        }

        [Fact]
        public void EscapeKeepsTheValueTheListDoesNotHold()
        {
            DataObjectGroup group = NewGroup();
            TableObject customer = group.Tables.Find("Customer");

            // A schema typed by hand, not among the database's schemas.
            Grid grid = new Grid(customer.MapTo, -1);
            Assert.Equal("sales", new EntitySchemaEditor().EditValue(grid, grid, "sales"));
            Assert.Equal(new[] { "dbo" }, grid.Rows);

            // A relation's database: the list holds only the current value, unselected.
            RelationObject relation = new RelationObject { MapTo = new Entity("db1", "dbo", "Customers") };
            grid = new Grid(relation.MapTo, -1);
            Assert.Equal("db1", new EntityDatabaseEditor().EditValue(grid, grid, "db1"));

            // A column mapped to a name the table does not have.
            ColumnObject email = new ColumnObject { PropertyName = "Email", Name = "Email", DbType = DbType.String };
            customer.Columns.Add(email);
            grid = new Grid(email, -1);
            Assert.Equal("Email", new ColumnObjectMapToEditor().EditValue(grid, grid, "Email"));

            // A picked column is still taken.
            grid = new Grid(email, 1);
            Assert.Equal("Name", new ColumnObjectMapToEditor().EditValue(grid, grid, "Email"));
        }

        [Fact]
        public void FunctionSchemaIsPickedAmongTheFunctionsSchemas()
        {
            FunctionObject total = NewGroup().Functions.Find("OrderTotal");
            Grid grid = new Grid(total.MapTo, 0);
            Assert.Equal("fn", new EntitySchemaEditor().EditValue(grid, grid, string.Empty));
            Assert.Equal(new[] { "fn" }, grid.Rows);
        }
    }
}

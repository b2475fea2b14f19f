using System.Windows.Forms;
using Xunit;

namespace Telremex.Data.VSPEditor.Controls.Tests
{
    public class RelationLineTests
    {
        [Fact]
        public void RelationBetweenColumnsAtTheSamePlace_Paints()
        {
            EntityDiagram diagram = new EntityDiagram();
            using (Form form = Fixtures.Show(diagram))
            {
                // Two boxes laid at the same place: both first columns plug in at the same point,
                // so the line between them has no length.
                EntityDescriptor order = Fixtures.Box(diagram, "Order", 0, 0, "CustomerId");
                Fixtures.Box(diagram, "Customer", 0, 0, "Id");
                EntityAccordion.ListBoxItem foreign = Fixtures.Item(order, "CustomerId");

                foreign.AddRelation("Customer", "Id");

                Fixtures.Paint(diagram);
            }
        }

        [Fact]
        public void RemovingAHiddenLine_KeepsTheMarkerOfTheOtherLineOnTheKeyColumn()
        {
            EntityDiagram diagram = new EntityDiagram();
            using (Form form = Fixtures.Show(diagram))
            {
                EntityDescriptor order = Fixtures.Box(diagram, "Order", 0, 0, "CustomerId");
                EntityDescriptor invoice = Fixtures.Box(diagram, "Invoice", 0, 200, "CustomerId");
                EntityDescriptor customer = Fixtures.Box(diagram, "Customer", 300, 100, "Id");
                EntityAccordion.ListBoxItem key = Fixtures.Item(customer, "Id");
                Fixtures.Item(order, "CustomerId").AddRelation("Customer", "Id");
                Fixtures.Item(invoice, "CustomerId").AddRelation("Customer", "Id");
                Assert.True(key.HasLeftConnector);

                // Collapsing the order box hides its line at the next paint, which takes its marker
                // off the key column; removing the hidden line then must leave the invoice line's.
                order.Collapse = true;
                Fixtures.Paint(diagram);
                Assert.True(diagram.RemoveRelation(order, "CustomerId", "Customer"));

                Assert.True(Fixtures.Item(invoice, "CustomerId")._relationsList[0].Visible);
                Assert.True(key.HasLeftConnector);
            }
        }
    }
}

/*
 * Exercises the entity diagram through shown forms and direct mouse calls: a relation line between
 * two boxes' columns, dragging a box with a MovingMarker, widening through the WideningMarker a
 * box creates on an edge press, the read-only case, and removing a relation. Line ends are read
 * from RelationBase's private fields. Fixtures.Paint runs a full paint after each change, so a
 * fault in any painter fails the test.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Telremex.Data.VSPEditor.Controls.Tests
{
    public class EntityDiagramTests
    {
        [Fact]
        public void Diagram_DrawsRelationBetweenColumns_AndMovingABoxMovesTheLineEnd()
        {
            EntityDiagram diagram = new EntityDiagram();
            using (Form form = Fixtures.Show(diagram))
            {
                EntityDescriptor order = Fixtures.Box(diagram, "Order", 0, 0, "Id", "CustomerId");
                EntityDescriptor customer = Fixtures.Box(diagram, "Customer", 300, 50, "Id");
                EntityAccordion.ListBoxItem foreign = Fixtures.Item(order, "CustomerId");
                EntityAccordion.ListBoxItem key = Fixtures.Item(customer, "Id");

                // The relation is named by destination entity and column, and must at once point
                // at the Customer box and be registered and visible.
                foreign.AddRelation("Customer", "Id");

                RelationBase relation = foreign._relationsList[0];
                Assert.Same(customer, relation.EntityDescriptor);
                Assert.True(relation.Registered);
                Assert.True(relation.Visible);
                // The customer box lies to the right: the line runs from the foreign column's right
                // plug to the key column's left plug.
                Assert.Equal(foreign.RightPlugInConnPoint, Fixtures.LineStart(relation));
                Assert.Equal(key.LeftPlugInConnPoint, Fixtures.LineEnd(relation));
                Fixtures.Paint(diagram);

                // Moving the box must carry its column along and re-aim the line end at the
                // column's new left plug. The start stays on the unmoved order box.
                customer.X = 400;
                customer.Y = 200;

                Assert.Equal(400, key.X);
                Assert.Equal(key.LeftPlugInConnPoint, Fixtures.LineEnd(relation));
                Assert.Equal(foreign.RightPlugInConnPoint, Fixtures.LineStart(relation));
                Fixtures.Paint(diagram);
            }
        }

        [Fact]
        public void MovingMarker_DragMovesTheBoxAndItsColumns()
        {
            EntityDiagram diagram = new EntityDiagram();
            using (Form form = Fixtures.Show(diagram))
            {
                EntityDescriptor box = Fixtures.Box(diagram, "Order", 10, 10, "Id");
                MovingMarker marker = new MovingMarker(box);
                diagram.MovingMarker = marker;

                // The drag moves by (120-20, 70-20) = (100, 50), so the box at (10, 10) ends at
                // (110, 60) and its column's X follows. The release also clears the diagram's
                // marker.
                marker.MouseDown(Fixtures.Left(20, 20));
                marker.MouseMove(Fixtures.Left(120, 70));
                marker.MouseUp(Fixtures.Left(120, 70));

                Assert.Equal(new Point(110, 60), new Point(box.X, box.Y));
                Assert.Equal(110, Fixtures.Item(box, "Id").X);
                Assert.Null(diagram.MovingMarker);
            }
        }

        [Theory]
        [InlineData(40, 160)]
        [InlineData(-500, 10)]
        public void WideningTheRightEdge_ChangesWidthButNeverBelowTheMinimum(int drag, int expectedWidth)
        {
            EntityDiagram diagram = new EntityDiagram();
            using (Form form = Fixtures.Show(diagram))
            {
                EntityDescriptor box = Fixtures.Box(diagram, "Order", 100, 10, "Id");
                // Fixtures.Box makes the box 120 wide at X 100, so Right is 220 and the press at
                // 218 lands on the right edge. A drag of 40 gives 160; a drag of -500 would give a
                // negative width and is held at 10.
                int edge = box.Right - 2;

                box.MouseDown(Fixtures.Left(edge, 30));
                WideningMarker marker = diagram.WideningMarker;
                Assert.NotNull(marker);
                marker.MouseMove(Fixtures.Left(edge + drag, 30));
                marker.MouseUp(Fixtures.Left(marker.BodyRectangle.Right - 1, 30));

                Assert.Equal(expectedWidth, box.Width);
                Assert.Equal(expectedWidth, Fixtures.Item(box, "Id").Width);
            }
        }

        [Fact]
        public void ReadOnlyDiagram_StartsNoResize()
        {
            EntityDiagram diagram = new EntityDiagram();
            using (Form form = Fixtures.Show(diagram))
            {
                EntityDescriptor box = Fixtures.Box(diagram, "Order", 100, 10, "Id");
                // ReadOnly is set on the diagram after the box exists and must still reach the
                // box.
                diagram.ReadOnly = true;

                box.MouseDown(Fixtures.Left(box.Right - 2, 30));

                Assert.True(box.ReadOnly);
                Assert.Null(diagram.WideningMarker);
            }
        }

        [Fact]
        public void RemovingTheDestinationBox_UnregistersItsRelations()
        {
            // No form is shown here, so removing a relation must work on a diagram that was never
            // displayed.
            EntityDiagram diagram = new EntityDiagram();
            EntityDescriptor order = Fixtures.Box(diagram, "Order", 0, 0, "CustomerId");
            EntityDescriptor customer = Fixtures.Box(diagram, "Customer", 300, 0, "Id");
            EntityAccordion.ListBoxItem foreign = Fixtures.Item(order, "CustomerId");
            foreign.AddRelation("Customer", "Id");
            RelationBase relation = foreign._relationsList[0];

            // The call must report success, unregister the relation, clear its box and empty the
            // column's relation list.
            Assert.True(diagram.RemoveRelation(order, "CustomerId", "Customer"));

            Assert.False(relation.Registered);
            Assert.Null(relation.EntityDescriptor);
            Assert.Empty(foreign._relationsList);
        }
    }
}

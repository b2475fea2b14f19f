/*
 * Drives the editor's two accordion kinds by hand. Sections inside an entity box are toggled and
 * picked through the box's mouse handlers. Side panels stacked in the editor's group are toggled
 * through Collapse and picked through the tree view's selected node. Each test checks the layout
 * before and after collapsing, and that the pick reaches the editor's SelectedControlManager.
 */
using System.Windows.Forms;
using Xunit;

namespace Telremex.Data.VSPEditor.Controls.Tests
{
    public class AccordionTests
    {
        [Fact]
        public void BoxSection_CollapsesAndExpandsFromItsHeaderIcon_AndReportsTheClickedItem()
        {
            TestEditor editor = new TestEditor();
            using (Form form = Fixtures.Show(editor))
            {
                EntityDiagram diagram = new EntityDiagram();
                editor.DiagramPanel.Controls.Add(diagram);
                EntityDescriptor box = Fixtures.Box(diagram, "Order", 20, 20, "Id", "Name");
                EntityAccordion section = box.Accordions[0];
                int expandedHeight = box.Height;
                // The point lies just inside the left edge of the section header, where the header
                // icon is; a press and release there toggles the section.
                int iconX = section.X + 6, iconY = section.Y + 5;

                box.MouseDown(Fixtures.Left(iconX, iconY));
                box.MouseUp(Fixtures.Left(iconX, iconY));

                Assert.True(section.Collapse);
                Assert.False(Fixtures.Item(box, "Name").Visible);
                Assert.True(box.Height < expandedHeight);

                box.MouseDown(Fixtures.Left(iconX, iconY));
                box.MouseUp(Fixtures.Left(iconX, iconY));

                Assert.False(section.Collapse);
                // Expanding again must restore the exact height, not just grow the box.
                Assert.Equal(expandedHeight, box.Height);

                EntityAccordion.ListBoxItem name = Fixtures.Item(box, "Name");
                // Only a press is sent: that alone must select the row and make it the editor's
                // selected control.
                box.MouseDown(Fixtures.Left(name.X + 30, name.Y + 5));

                Assert.True(name.Selected);
                Assert.Same(name, editor.SelectedControlManager.SelectedControl);
            }
        }

        [Fact]
        public void SideAccordion_StacksSections_CollapsingOneMovesTheNextUp_AndReportsTheSelectedNode()
        {
            TestEditor editor = new TestEditor();
            using (Form form = Fixtures.Show(editor))
            {
                SmallAccordion tables = new SmallAccordion(editor.Accordions);
                tables.HeadTitle = "Tables";
                tables.TreeView.AddTreeNode("Order", TreeNodeType.Table);
                SmallAccordionTreeView.TreeNodeExt customer = tables.TreeView.AddTreeNode("Customer", TreeNodeType.Table);
                SmallAccordion procedures = new SmallAccordion(editor.Accordions);
                procedures.TreeView.AddTreeNode("GetOrders", TreeNodeType.Procedure);
                // Pumps pending window messages so both sections are laid out before their bounds
                // are compared.
                Application.DoEvents();

                Assert.Equal(2, editor.Accordions.Accordions.Count);
                Assert.Equal(tables.Bottom, procedures.Top);
                int expandedBottom = tables.Bottom;

                tables.Collapse = true;

                Assert.False(tables.TreeView.Visible);
                // A collapsed section is only as tall as its header, and the next section moves up
                // to meet its new bottom.
                Assert.Equal(tables.Header.Height, tables.Height);
                Assert.Equal(tables.Bottom, procedures.Top);
                Assert.True(procedures.Top < expandedBottom);

                tables.Collapse = false;

                Assert.Equal(expandedBottom, procedures.Top);

                tables.TreeView.SelectedNode = customer;

                Assert.Same(customer, editor.SelectedControlManager.SelectedControl);
            }
        }
    }
}

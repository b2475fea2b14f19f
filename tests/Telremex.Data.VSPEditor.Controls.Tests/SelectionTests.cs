/*
 * Checks the editor's SelectedControlManager. Clicking a box's title strip selects that box and
 * deselects the previous one, raising a changing event before each changed event. A control
 * outside the editor's tree is refused.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace Telremex.Data.VSPEditor.Controls.Tests
{
    public class SelectionTests
    {
        [Fact]
        public void ClickingOneBoxThenAnother_MovesTheEditorSelectionAndRaisesEvents()
        {
            TestEditor editor = new TestEditor();
            using (Form form = Fixtures.Show(editor))
            {
                EntityDiagram diagram = new EntityDiagram();
                editor.DiagramPanel.Controls.Add(diagram);
                EntityDescriptor order = Fixtures.Box(diagram, "Order", 0, 0, "Id");
                EntityDescriptor customer = Fixtures.Box(diagram, "Customer", 300, 0, "Id");
                List<string> events = new List<string>();
                // Changing reports the outgoing control with its OldValue, and an empty name when
                // there is none; changed reports the incoming control. That is why the expected
                // list starts with "changing  False".
                editor.SelectedControlManager.SelectedControlChanging += (s, e) => events.Add("changing " + Name(e.Control) + " " + e.OldValue);
                editor.SelectedControlManager.SelectedControlChanged += (s, e) => events.Add("changed " + Name(e.Control));

                // The title strip at the top of a box takes the click that selects it.
                order.MouseDown(Fixtures.Left(order.X + 50, order.Y + 5));
                customer.MouseDown(Fixtures.Left(customer.X + 50, customer.Y + 5));

                Assert.Same(customer, editor.SelectedControlManager.SelectedControl);
                Assert.True(customer.Selected);
                Assert.False(order.Selected);
                Assert.Equal(new[] { "changing  False", "changed Order", "changing Order True", "changed Customer" }, events);
            }
        }

        [Fact]
        public void SelectingAControlOfAnotherRoot_IsRejected()
        {
            TestEditor editor = new TestEditor();
            EntityDiagram loose = new EntityDiagram();
            EntityDescriptor box = Fixtures.Box(loose, "Order", 0, 0, "Id");

            // The box sits on a diagram that was never added to the editor, so the setter throws
            // and the selection stays null.
            Assert.Throws<ArgumentException>(() => editor.SelectedControlManager.SelectedControl = box);
            Assert.Null(editor.SelectedControlManager.SelectedControl);
        }

        private static string Name(ISelectedControl c)
        {
            EntityDescriptor box = c as EntityDescriptor;
            // Any control that is not an entity box, null included, gets an empty name.
            return box == null ? "" : box.Name;
        }
    }
}

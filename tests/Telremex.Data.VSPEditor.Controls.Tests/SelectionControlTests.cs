/*
 * Checks the SelectionControl list. Bind makes one row control per item, and a left release on a
 * row picks its item. SelectionItemChanged fires only when the pick actually changes, and also
 * when rebinding drops the old selection. Clicks go through reflection because Control.OnMouseUp
 * is protected.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls.TypeEditors;
using Xunit;

namespace Telremex.Data.VSPEditor.Controls.Tests
{
    public class SelectionControlTests
    {
        [DefaultProperty("Title")]
        private class Choice
        {
            public string Title;
            public Choice(string title) { Title = title; }
        }

        private static void Click(Control row)
        {
            // A left release on a row is what picks it.
            MethodInfo onMouseUp = typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
            // The point (5, 5) is relative to the row, so it falls inside the row wherever the row
            // sits in the list.
            onMouseUp.Invoke(row, new object[] { Fixtures.Left(5, 5) });
        }

        [Fact]
        public void ListsItems_AndClickingOneRaisesSelectionItemChangedOnce()
        {
            SelectionControl list = new SelectionControl();
            using (Form form = Fixtures.Show(list))
            {
                Choice a = new Choice("Alpha"), b = new Choice("Beta");
                List<SelectionItemChangedArgs> changes = new List<SelectionItemChangedArgs>();
                list.SelectionItemChanged += (s, e) => changes.Add(e);

                list.Bind(new[] { a, b });

                Assert.Equal(2, list.Controls.Count);
                // Rows are stacked, and the second one starts 18 pixels down.
                Assert.Equal(18, list.Controls[1].Top);

                Click(list.Controls[1]);
                // A second click on the row already picked must raise no further event. The one
                // event must report no previous item.
                Click(list.Controls[1]);

                Assert.Same(b, list.SelectedItem);
                Assert.Single(changes);
                Assert.Null(changes[0].OldItem);
                Assert.Same(b, changes[0].NewItem);
            }
        }

        [Fact]
        public void Rebinding_ClearsTheSelectionWithAnEvent()
        {
            SelectionControl list = new SelectionControl();
            using (Form form = Fixtures.Show(list))
            {
                Choice a = new Choice("Alpha");
                list.Bind(new[] { a });
                Click(list.Controls[0]);
                SelectionItemChangedArgs last = null;
                // The handler is attached only after the first pick, so it sees just the event
                // that rebinding raises.
                list.SelectionItemChanged += (s, e) => last = e;

                list.Bind(new[] { new Choice("Gamma") });

                Assert.Null(list.SelectedItem);
                Assert.Same(a, last.OldItem);
                Assert.Single(list.Controls);
            }
        }
    }
}

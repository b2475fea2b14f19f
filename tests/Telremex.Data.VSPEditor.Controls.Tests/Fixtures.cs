using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;
using Xunit;

// WinForms under Mono is not safe to drive from several test threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telremex.Data.VSPEditor.Controls.Tests
{
    /// <summary>
    /// The editor shell with its protected panels reachable, as the add-in's editors reach them.
    /// </summary>
    internal class TestEditor : Editor
    {
        public Panel DiagramPanel { get { return EntityDiagramPanel; } }
        public SmallAccordionGroup Accordions { get { return SmallAccordionGroup; } }
    }

    internal static class Fixtures
    {
        public static Form Show(Control c)
        {
            Form form = new Form();
            form.ClientSize = new Size(800, 600);
            c.Dock = DockStyle.Fill;
            form.Controls.Add(c);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// An entity box with one "Columns" section listing the given columns.
        /// </summary>
        public static EntityDescriptor Box(EntityDiagram diagram, string name, int x, int y, params string[] columns)
        {
            EntityDescriptor box = new EntityDescriptor(diagram);
            box.Name = name;
            EntityAccordion section = new EntityAccordion(null);
            section.Title = "Columns";
            box.Accordions.Add(section);
            foreach (string column in columns)
                section.List.Add(column);
            diagram.Entities.Add(box);
            box.Width = 120;
            box.X = x;
            box.Y = y;
            return box;
        }

        public static EntityAccordion.ListBoxItem Item(EntityDescriptor box, string column)
        {
            return box.Accordions[0].List.Items[column];
        }

        public static MouseEventArgs Left(int x, int y)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        /// <summary>
        /// Paints the diagram the way WM_PAINT does, so a fault in any painter surfaces here.
        /// </summary>
        public static void Paint(EntityDiagram diagram)
        {
            using (Bitmap bmp = new Bitmap(800, 600))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                MethodInfo onPaint = typeof(EntityDiagram).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance);
                onPaint.Invoke(diagram, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 800, 600)) });
            }
        }

        public static Point LineStart(RelationBase r)
        {
            return (Point)typeof(RelationBase).GetField("_lineStartingPoint", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(r);
        }

        public static Point LineEnd(RelationBase r)
        {
            return (Point)typeof(RelationBase).GetField("_lineEndingPoint", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(r);
        }
    }
}

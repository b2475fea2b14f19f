/*
 * Checks the relation-target dialog for a user relation. It builds one group of three tables,
 * where the third owns the relation, and opens the dialog modelessly so the test can drive it
 * directly. It then picks a table in the tree and clicks OK. The choice is read back from the
 * form's Namespace and TypeName, and the relation's existing column pairs must stay in place.
 */
using System.Linq;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.Controls.TypeEditors;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Xunit;

namespace Telremex.Data.VSPEditor.Tests
{
	public class TableObjectRefEditorFormTests
	{
		private static TableObject AddTable(DataObjectGroup group, string typeName)
		{
			TableObject table = new TableObject();
			table.TypeName = typeName;
			group.Tables.Add(table);
			return table;
		}

		/// <summary>
		/// Depth-first search that tests each child before descending into it; returns the first
		/// match in Controls order, or null when nothing under the control is a T.
		/// </summary>
		private static T FindControl<T>(Control control) where T : Control
		{
			foreach (Control child in control.Controls)
			{
				T found = child as T ?? FindControl<T>(child);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		[Fact]
		public void UserRelationReferenceDialogReturnsTheChosenTable()
		{
			TelremexData data = new TelremexData();
			data.SqlDataObjects = new DataObjectGroupList();
			DataObjectGroup group = new DataObjectGroup("Shop");
			group.Tables = new TableObjectList();
			data.SqlDataObjects.Add(group);
			AddTable(group, "Customer");
			AddTable(group, "Product");
			TableObject order = AddTable(group, "Order");
			order.Relations = new RelationObjectList();
			UserRelationObject relation = new UserRelationObject();
			relation.PropertyName = "Buyer";
			order.Relations.Add(relation);
			relation.TableObjectReference = new TableObjectReference();
			ColumnObjectPairList pairs = new ColumnObjectPairList(relation);
			pairs.Add(new ColumnPair(relation, "Id", "ProductId"));
			relation.ColumnPairs = pairs;

			using (TableObjectRefEditorForm form = new TableObjectRefEditorForm(relation))
			{
				// Show rather than ShowDialog keeps this call from blocking, so the next lines can
				// act on the form.
				form.Show();
				SmallAccordionTreeView tree = FindControl<SmallAccordion>(form).TreeView;
				TreeNode shop = tree.Nodes.Cast<TreeNode>().Single();

				// The owner table is not offered.
				Assert.Equal(new[] { "Customer", "Product" }, shop.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());

				// Index 1 is "Product" in the order asserted just above.
				tree.SelectedNode = shop.Nodes[1];
				// Only the form's direct children are searched, so exactly one top-level button
				// must read "OK".
				form.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();

				Assert.Equal(DialogResult.OK, form.DialogResult);
				Assert.Equal("Shop", form.Namespace);
				Assert.Equal("Product", form.TypeName);
				// The column-pair menu was not used, so the relation keeps its pairs.
				Assert.Same(pairs, relation.ColumnPairs);
				Assert.Equal("ProductId", relation.ColumnPairs.Single().DependantColumn);
			}
		}
	}
}

/*
 * Tests that the add-in's type editors show their dialogs through an editor service and write the
 * user's choice back into the model. A fake grid context stands in for the property grid and hands
 * out the given object only when asked for IEditorService. EditValue blocks in a modal dialog, so
 * each editor test starts a WinForms timer first. Its ticks run inside the dialog's message loop,
 * find the open form, fill it in and close it. Afterwards the assertions check the returned value
 * or the edited object.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors;
using Telremex.Data.VSPEditor90.Controls.TypeEditors;
using Telremex.Data.VSPEditor90.Services;
using Xunit;

namespace Telremex.Data.VSPEditor90.Tests
{
	/// <summary>
	/// The model's type editors get their dialogs from the add-in's editor service.
	/// </summary>
	[Collection("WinForms")]
	public class TypeEditorTests
	{
		/// <summary>
		/// What the property grid hands a type editor: the edited object and the services.
		/// </summary>
		private sealed class GridContext : ITypeDescriptorContext
		{
			private readonly object instance;
			/// <summary>
			/// Returned by GetService for IEditorService only; any other service type gets null.
			/// </summary>
			private readonly object service;

			public GridContext(object instance, object service)
			{
				this.instance = instance;
				this.service = service;
			}

			public object Instance { get { return instance; } }
			public IContainer Container { get { return null; } }
			public PropertyDescriptor PropertyDescriptor { get { return null; } }
			public void OnComponentChanged() { }
			public bool OnComponentChanging() { return true; }
			public object GetService(Type serviceType) { return serviceType == typeof(IEditorService) ? service : null; }
		}

		private static TableObject AddTable(DataObjectGroup group, string typeName)
		{
			TableObject table = new TableObject();
			table.TypeName = typeName;
			group.Tables.Add(table);
			return table;
		}

		/// <summary>
		/// Depth-first, checking each child before its descendants; returns the first match or
		/// null.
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
		public void TableReferenceEditorOpensEntityEditorForm2AndReturnsTheChosenEntity()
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

			string[] offered = null;
			// Started before EditValue, because that call does not return until the modal dialog
			// closes; each tick polls for the dialog from within its message loop.
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				EntityEditorForm2 form = Application.OpenForms.OfType<EntityEditorForm2>().FirstOrDefault();
				// Ticks that run before the dialog opens do nothing and wait for the next one.
				if (form == null)
				{
					return;
				}
				// Stopped first so a later tick cannot act on the same form again.
				timer.Stop();
				try
				{
					SmallAccordionTreeView tree = FindControl<SmallAccordion>(form).TreeView;
					TreeNode shop = tree.Nodes.Cast<TreeNode>().Single();
					offered = shop.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
					tree.SelectedNode = shop.Nodes.Cast<TreeNode>().Single(n => n.Text == "Customer");
					form.Controls.Find("btnOk", true).OfType<Button>().Single().PerformClick();
				}
				finally
				{
					// If anything above threw or the click left the dialog open, cancelling closes
					// it so EditValue returns instead of hanging the test.
					if (form.Visible && form.DialogResult == DialogResult.None)
					{
						form.DialogResult = DialogResult.Cancel;
					}
				}
			};
			timer.Start();

			// The same kind of context serves as both descriptor context and service provider; the
			// incoming value is null, so the returned reference has to be the relation's own, as
			// Assert.Same below checks.
			object value = new TableObjectReferenceEditor().EditValue(new GridContext(relation, new EditorService()), new GridContext(relation, new EditorService()), null);
			timer.Dispose();

			// The owner table is not offered; the chosen one becomes the relation's reference.
			Assert.Equal(new[] { "Customer", "Product" }, offered);
			TableObjectReference reference = Assert.IsType<TableObjectReference>(value);
			Assert.Same(relation.TableObjectReference, reference);
			Assert.Equal("Shop", reference.Namespace);
			Assert.Equal("Customer", reference.TypeName);
		}

		[Fact]
		public void UserRelationKeepsItsColumnPairsWhenTheirDialogWasNotUsed()
		{
			TelremexData data = new TelremexData();
			data.SqlDataObjects = new DataObjectGroupList();
			DataObjectGroup group = new DataObjectGroup("Shop");
			group.Tables = new TableObjectList();
			data.SqlDataObjects.Add(group);
			AddTable(group, "Customer");
			TableObject order = AddTable(group, "Order");
			order.Relations = new RelationObjectList();
			UserRelationObject relation = new UserRelationObject();
			relation.PropertyName = "Buyer";
			order.Relations.Add(relation);
			relation.TableObjectReference = new TableObjectReference();
			ColumnObjectPairList pairs = new ColumnObjectPairList(relation);
			pairs.Add(new ColumnPair(relation, "Id", "CustomerId"));
			relation.ColumnPairs = pairs;

			using (EntityEditorForm2 form = new EntityEditorForm2(relation))
			{
				form.Show();
				SmallAccordionTreeView tree = FindControl<SmallAccordion>(form).TreeView;
				// First group, first table; with the owner "Order" not offered, as the previous
				// test asserts, that node is "Customer".
				tree.SelectedNode = tree.Nodes[0].Nodes[0];
				form.Controls.Find("btnOk", true).OfType<Button>().Single().PerformClick();

				Assert.Equal(DialogResult.OK, form.DialogResult);
				Assert.Same(pairs, relation.ColumnPairs);
				Assert.Equal("CustomerId", relation.ColumnPairs.Single().DependantColumn);
			}
		}

		[Fact]
		public void FunctionReturnEditorOpensItsFormThroughTheServiceThePackageOffers()
		{
			FunctionObject function = new FunctionObject();
			ReturnScalarFunctionObject scalar = new ReturnScalarFunctionObject();
			scalar.PropertyName = "Total";
			function.Return = scalar;
			// What the package offers Visual Studio, the Properties window hands the type editor.
			object offered = ((IServiceProvider)new TelremexDataEditorVSPackage()).GetService(typeof(IEditorService));

			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.OfType<Telremex.Data.VSPEditor.SqlobjectXml.Controls.ReturnFuncObjectEditorForm>().FirstOrDefault();
				if (form != null)
				{
					timer.Stop();
					// The dialog must have exactly one text box among its direct children; "Sum"
					// is what the final assertion reads back.
					form.Controls.OfType<TextBox>().Single().Text = "Sum";
					form.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
				}
			};
			timer.Start();
			// Looked up from the Return property's descriptor, the way the Properties window finds
			// it, rather than constructed directly.
			UITypeEditor editor = (UITypeEditor)TypeDescriptor.GetProperties(function)["Return"].GetEditor(typeof(UITypeEditor));
			editor.EditValue(new GridContext(function, offered), new GridContext(function, offered), scalar);
			timer.Dispose();

			Assert.Equal("Sum", ((ReturnScalarFunctionObject)function.Return).PropertyName);
		}
	}
}

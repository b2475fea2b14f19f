using System;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor
{
	/// <summary>
	/// The designer of the editor pane: the <see cref="Editor"/> shell showing a model's database
	/// tables as entities in the diagram and as nodes in the databases accordion.
	/// </summary>
	public class TelremexDataEditorControl : Editor
	{
		private readonly EntityDiagram entityDiagram;
		private readonly SmallAccordion databasesAccordion;
		private SqlobjectXml.TelremexData document;

		public TelremexDataEditorControl()
		{
			entityDiagram = new EntityDiagram();
			entityDiagram.Dock = DockStyle.Fill;
			EntityDiagramPanel.Controls.Add(entityDiagram);

			databasesAccordion = new SmallAccordion(SmallAccordionGroup);
			databasesAccordion.HeadTitle = "Databases";
		}

		/// <summary>
		/// The model shown; setting it rebuilds the diagram and the accordion.
		/// </summary>
		public SqlobjectXml.TelremexData Document
		{
			get { return document; }
			set
			{
				document = value;
				ShowDocument();
			}
		}

		private void ShowDocument()
		{
			entityDiagram.Entities.Clear();
			databasesAccordion.TreeView.Clear();

			if (document == null || document.Databases == null)
			{
				return;
			}

			// Entities are laid out left to right in the order of the model, 150 pixels wide.
			int left = 10;

			foreach (SqlobjectXml.Database database in document.Databases)
			{
				SmallAccordionTreeView.TreeNodeExt databaseNode = databasesAccordion.TreeView.AddTreeNode(database.ID, database.Name, TreeNodeType.Database);
				databaseNode.DataItem = database;

				if (database.Tables == null)
				{
					continue;
				}

				foreach (SqlobjectXml.Table table in database.Tables)
				{
					SmallAccordionTreeView.TreeNodeExt tableNode = databaseNode.AddTreeNode(table.Name, table.Name, TreeNodeType.Table);
					tableNode.DataItem = table;

					EntityDescriptor entity = CreateEntity(table);
					entityDiagram.Entities.Add(entity);
					entity.X = left;
					entity.Y = 10;
					entity.Width = 150;
					left += entity.Width + 20;
				}

				databaseNode.Expand();
			}
		}

		/// <summary>
		/// Makes the diagram box of a model item (a <see cref="SqlobjectXml.Table"/>, function,
		/// procedure or data class); null where the item has no box.
		/// </summary>
		protected virtual EntityDescriptor CreateEntity(object dataItem)
		{
			SqlobjectXml.Table table = dataItem as SqlobjectXml.Table;

			if (table == null)
			{
				return null;
			}

			EntityDescriptor entity = new EntityDescriptor();
			entity.Name = table.Name;
			entity.DataItem = table;

			EntityAccordion columns = new EntityAccordion(null);
			columns.Title = "Columns";
			entity.Accordions.Add(columns);

			if (table.Columns != null)
			{
				foreach (SqlobjectXml.Column column in table.Columns)
				{
					columns.List.Add(column);
				}
			}

			return entity;
		}

		/// <summary>
		/// Makes the accordion node of a data class of <c>SqlDataObjects</c> (a table, function or
		/// procedure object).
		/// </summary>
		protected virtual SmallAccordionTreeView.TreeNodeExt CreateDataClassNode(SqlobjectXml.DataClass dataClass)
		{
			SmallAccordionTreeView.TreeNodeExt node = new SmallAccordionTreeView.TreeNodeExt(dataClass.TypeName,
				dataClass is SqlobjectXml.ProcedureObject ? TreeNodeType.Procedure : dataClass is SqlobjectXml.FunctionObject ? TreeNodeType.ScalarFunction : TreeNodeType.Table);
			node.DataItem = dataClass;
			return node;
		}
	}
}

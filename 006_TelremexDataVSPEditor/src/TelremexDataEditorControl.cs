using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor
{
	/// <summary>
	/// The designer of the editor pane: the <see cref="Editor"/> shell showing a model's diagrams
	/// (chosen in the combo box) and, in the accordion, each database's tables, procedures and
	/// functions and the data classes of each namespace.
	/// </summary>
	public class TelremexDataEditorControl : Editor
	{
		protected readonly EntityDiagram entityDiagram;
		private readonly SmallAccordion databasesAccordion;
		private readonly SmallAccordion dataClassesAccordion;
		private SqlobjectXml.TelremexData document;

		/// <summary>
		/// What takes a removed box's shape out of the diagram shown.
		/// </summary>
		private readonly Dictionary<EntityDescriptor, Action> shapeRemovers = new Dictionary<EntityDescriptor, Action>();

		public TelremexDataEditorControl()
		{
			entityDiagram = new EntityDiagram();
			entityDiagram.Dock = DockStyle.Fill;
			entityDiagram.Entities.CollectionChanged += EntitiesChanged;
			EntityDiagramPanel.Controls.Add(entityDiagram);

			databasesAccordion = new SmallAccordion(SmallAccordionGroup);
			databasesAccordion.HeadTitle = "Databases";
			dataClassesAccordion = new SmallAccordion(SmallAccordionGroup);
			dataClassesAccordion.HeadTitle = "Types";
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
			ClearDiagram();
			databasesAccordion.TreeView.Clear();
			dataClassesAccordion.TreeView.Clear();
			ActiveEditorComboBox.Items.Clear();

			if (document == null || document.Databases == null)
			{
				return;
			}

			bool hasDiagrams = document.Diagrams != null && document.Diagrams.Diagrams != null && document.Diagrams.Diagrams.Count > 0;

			// Without diagrams the tables are laid out left to right in the order of the model,
			// 150 pixels wide.
			int left = 10;

			foreach (SqlobjectXml.Database database in document.Databases)
			{
				SmallAccordionTreeView.TreeNodeExt databaseNode = databasesAccordion.TreeView.AddTreeNode(database.ID, database.Name, TreeNodeType.Database);
				databaseNode.DataItem = database;
				AddNodes(databaseNode, database.Tables, TreeNodeType.Table);
				AddNodes(databaseNode, database.Procedures, TreeNodeType.Procedure);
				AddNodes(databaseNode, database.Functions, TreeNodeType.ScalarFunction);
				databaseNode.Expand();

				if (hasDiagrams || database.Tables == null)
				{
					continue;
				}

				foreach (SqlobjectXml.Table table in database.Tables)
				{
					EntityDescriptor entity = CreateEntity(table);
					entityDiagram.Entities.Add(entity);
					entity.X = left;
					entity.Y = 10;
					entity.Width = 150;
					left += entity.Width + 20;
				}
			}

			if (document.SqlDataObjects != null)
			{
				foreach (SqlobjectXml.DataObjectGroup group in document.SqlDataObjects)
				{
					SmallAccordionTreeView.TreeNodeExt groupNode = dataClassesAccordion.TreeView.AddTreeNode(group.Namespace, group.Namespace, TreeNodeType.DataFolder);
					groupNode.DataItem = group;

					foreach (IEnumerable dataClasses in new IEnumerable[] { group.Tables, group.Functions, group.Procedures })
					{
						foreach (SqlobjectXml.DataClass dataClass in dataClasses)
						{
							groupNode.Add(CreateDataClassNode(dataClass));
						}
					}

					groupNode.Expand();
				}
			}

			if (hasDiagrams)
			{
				// Choosing the diagram shows it (ActiveEditorComboBoxSelectedIndexChanged);
				// without a known ActiveView the first one is shown.
				foreach (SqlobjectXml.Diagram diagram in document.Diagrams.Diagrams)
				{
					ActiveEditorComboBox.Items.Add(diagram.Name);
				}

				ActiveEditorComboBox.SelectedIndex = Math.Max(0, ActiveEditorComboBox.Items.IndexOf(document.Diagrams.ActiveView));
			}
		}

		private static void AddNodes(SmallAccordionTreeView.TreeNodeExt parent, IEnumerable items, TreeNodeType type)
		{
			foreach (SqlobjectXml.SchemaObject item in items ?? new object[0])
			{
				parent.AddTreeNode(item.Name, item.Name, type).DataItem = item;
			}
		}

		/// <summary>
		/// Shows the diagram of that name and makes it the model's ActiveView.
		/// </summary>
		protected override void SetActiveEditor(string name)
		{
			base.SetActiveEditor(name);
			document.Diagrams.ActiveView = name;
			ClearDiagram();
			SqlobjectXml.Diagram diagram = document.Diagrams.Diagrams.Find(name);

			if (diagram is SqlobjectXml.DataEntityDiagram)
			{
				ShowShapes(((SqlobjectXml.DataEntityDiagram)diagram).Shapes, s => (object)s.tableShape ?? (object)s.functionShape ?? s.procedureShape);
			}
			else
			{
				ShowShapes(((SqlobjectXml.ClassDiagram)diagram).Shapes, s => (object)s._tableObj ?? (object)s._functionObj ?? s._procedureObj);
			}

			entityDiagram.Invalidate();
		}

		private void ClearDiagram()
		{
			shapeRemovers.Clear();
			entityDiagram.Entities.Clear();
		}

		/// <summary>
		/// One box for each shape whose item is in the model, standing where the shape says; moving,
		/// widening or collapsing the box is written back into the shape.
		/// </summary>
		private void ShowShapes<T>(SqlobjectXml.ShapeList<T> shapes, Func<T, object> dataItem) where T : SqlobjectXml.ShapeBase
		{
			foreach (T shape in shapes)
			{
				EntityDescriptor entity = CreateEntity(dataItem(shape));

				if (entity == null)
				{
					continue;
				}

				entityDiagram.Entities.Add(entity);
				entity.X = shape.PointX;
				entity.Y = shape.PointY;
				entity.Width = shape.Width;
				entity.Collapse = !shape.IsExpanded;
				EventHandler keep = delegate
				{
					shape.PointX = entity.X;
					shape.PointY = entity.Y;
					shape.Width = entity.Width;
					shape.IsExpanded = !entity.Collapse;
				};
				entity.EntityLocationChanged += keep.Invoke;
				entity.EntitySizeChanged += keep.Invoke;
				shapeRemovers[entity] = delegate { shapes.Remove(shape); };
			}
		}

		/// <summary>
		/// A box removed from the diagram (its Remove menu) leaves the screen and takes its shape out
		/// of the model's diagram.
		/// </summary>
		private void EntitiesChanged(object sender, Telremex.Collections.NotifyCollectionChangedEventArgs e)
		{
			if (e.Action != Telremex.Collections.NotifyCollectionChangedAction.Remove)
			{
				return;
			}

			entityDiagram.Invalidate();

			foreach (EntityDescriptor entity in e.OldItems)
			{
				Action remove;

				if (shapeRemovers.TryGetValue(entity, out remove))
				{
					shapeRemovers.Remove(entity);
					remove();
				}
			}
		}

		/// <summary>
		/// Makes the diagram box of a model item (a <see cref="SqlobjectXml.Table"/>, function,
		/// procedure or data class); null where the item has no box. A table's box lists its
		/// columns; the other kinds get a plain box with their name.
		/// </summary>
		protected virtual EntityDescriptor CreateEntity(object dataItem)
		{
			if (dataItem == null)
			{
				return null;
			}

			EntityDescriptor entity = new EntityDescriptor();
			entity.Name = dataItem is SqlobjectXml.DataClass ? ((SqlobjectXml.DataClass)dataItem).TypeName : ((SqlobjectXml.SchemaObject)dataItem).Name;
			entity.DataItem = dataItem;
			SqlobjectXml.Table table = dataItem as SqlobjectXml.Table;

			if (table == null)
			{
				return entity;
			}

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

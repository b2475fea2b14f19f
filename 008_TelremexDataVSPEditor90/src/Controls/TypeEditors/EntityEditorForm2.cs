/*
 * Lets the user pick a table as a mapping target from a tree of namespace folders, each holding
 * tables whose columns and relations appear beneath them as nodes that cannot be selected. Each
 * constructor builds the designer controls, adds a SmallAccordion to the accordion group and hands
 * its argument to an inherited property, while OnLoad later fills the tree according to which kind
 * of reference or relation is held. Selecting a node turns OK on only for table nodes. OK copies
 * the chosen table's namespace and type name into inherited fields and, for user relations, stores
 * any column pairs confirmed through a table's context menu, while Cancel blanks the namespace and
 * type name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.SqlobjectXml.Controls;

namespace Telremex.Data.VSPEditor90.Controls.TypeEditors
{
    internal partial class EntityEditorForm2 : TableObjectRefEditorForm
    {
        /// <summary>
        /// Text of the single context-menu item put on each table node, only in the tree built for
        /// a user relation; clicking it runs Menu_Click.
        /// </summary>
        private const string s_relationshipColumnCheckGroup = "Foreign and Master Columns";

        /// <summary>
        /// This is set only by a confirmed Telremex.Data.VSPEditor.Controls.TypeEditors.ColumnsPairEditorForm and is copied to the user relation on OK.
        /// </summary>
        private ColumnObjectPairList _columnPairs;
        /// <summary>
        /// Accordion created in InitializeNodeTreeView whose TreeView holds every node; it must
        /// exist before any PopulateTreeView overload runs.
        /// </summary>
        private SmallAccordion nodeTreeView;

        /// <summary>
        /// Every constructor calls InitializeComponent before InitializeNodeTreeView, because the
        /// latter adds to cagDatabases and suspends pnlDatabases, which only exist after
        /// InitializeComponent.
        /// </summary>
        public EntityEditorForm2(TableObjectReference tableReference)
        {
            InitializeComponent();
            InitializeNodeTreeView();

            TableObjectReference = tableReference;
        }

        public EntityEditorForm2(RelationObject relationObject)
        {
            InitializeComponent();
            InitializeNodeTreeView();

            RelationObject = relationObject;
        }

        /// <summary>
        /// Shares the RelationObject property with the RelationObject overload; PopulateTreeView
        /// picks the user-relation tree by testing the held relation's runtime type.
        /// </summary>
        public EntityEditorForm2(UserRelationObject relationObject)
        {
            InitializeComponent();
            InitializeNodeTreeView();

            RelationObject = relationObject;
        }

        public EntityEditorForm2(TableFunctionReference functionReference)
        {
            InitializeComponent();
            InitializeNodeTreeView();

            TableFunctionReference = functionReference;
        }

        public EntityEditorForm2(TableProcedureReference procedureReference)
        {
            InitializeComponent();
            InitializeNodeTreeView();

            TableProcedureReference = procedureReference;
        }

        #region Overriden protected methods
        /// <summary>
        /// Filling waits until load and is skipped in DesignMode, so opening the form in the
        /// designer never walks the data objects.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!DesignMode)
            {
                PopulateTreeView();
            }
        }

        /// <summary>
        /// Base-class hook that here only toggles OK; OnAfterSelect calls it with true just when a
        /// table node is selected.
        /// </summary>
        protected override void ControlEnabled(bool enabled)
        {
            btnOk.Enabled = enabled;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Node tooltips are turned on so the ToolTipText set by the builders shows, and
        /// AfterSelect is wired to OnAfterSelect to drive the OK button; layout is suspended while
        /// the accordion is added.
        /// </summary>
        private void InitializeNodeTreeView()
        {
            nodeTreeView = new SmallAccordion();
            pnlDatabases.SuspendLayout();
            SuspendLayout();

            nodeTreeView.HeadTitle = "Types";
            nodeTreeView.AttachToSelectedCtrlMngr = false;
            ((TreeView)nodeTreeView.TreeView).ShowNodeToolTips = true;
            ((TreeView)nodeTreeView.TreeView).AfterSelect += new TreeViewEventHandler(OnAfterSelect);
            cagDatabases.Controls.Add(nodeTreeView);

            pnlDatabases.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Clears the tree, then builds at most one tree, checking in order: a RelationObject, a
        /// UserRelationObject, a function reference, a procedure reference. A form built from a
        /// plain TableObjectReference matches no branch and stays empty. Every branch requires
        /// CanLoadTables; a relation also needs MapTo and a non-empty parent namespace, and
        /// function or procedure results need at least one column.
        /// </summary>
        private void PopulateTreeView()
        {
            nodeTreeView.TreeView.Nodes.Clear();

            if (_relationObject is RelationObject)
            {
                RelationObject relationObject = _relationObject as RelationObject;

                if (Telremex.Data.VSPEditor.EditorHelper.DataObjects.CanLoadTables(_relationObject)
                    && relationObject.MapTo != null
                    && !string.IsNullOrEmpty(relationObject.ParentTableObject.Namespace))
                {
                    PopulateTreeView(relationObject);
                }
            }
            else if (_relationObject is UserRelationObject)
            {
                UserRelationObject userRelationObject = _relationObject as UserRelationObject;

                if (Telremex.Data.VSPEditor.EditorHelper.DataObjects.CanLoadTables(_relationObject))
                {
                    PopulateTreeView(userRelationObject);
                }
            }
            else if (_tableFunctionReference != null)
            {
                if (Telremex.Data.VSPEditor.EditorHelper.DataObjects.CanLoadTables(_tableFunctionReference) && _tableFunctionReference.TableFunction != null && _tableFunctionReference.TableFunction.Columns != null && _tableFunctionReference.TableFunction.Columns.Count > 0)
                {
                    PopulateTreeView(_tableFunctionReference);
                }
            }
            else if (_tableProcedureReference != null && Telremex.Data.VSPEditor.EditorHelper.DataObjects.CanLoadTables(_tableProcedureReference) && _tableProcedureReference.TableProcedure != null && _tableProcedureReference.TableProcedure.Columns != null && _tableProcedureReference.TableProcedure.Columns.Count > 0)
            {
                PopulateTreeView(_tableProcedureReference);
            }

            // The user-relation builder can fall back to selecting the first root, which is a
            // namespace folder; that selection is dropped here so only a table can be selected
            // when the form opens.
            if (nodeTreeView.TreeView.SelectedNode != null)
            {
                SmallAccordionTreeView.TreeNodeExt node = nodeTreeView.TreeView.SelectedNode as SmallAccordionTreeView.TreeNodeExt;

                if (!(node.DataItem is TableObject))
                {
                    nodeTreeView.TreeView.SelectedNode = null;
                }
            }
        }
        #endregion

        #region Private helper methods
        /// <summary>
        /// GroupTables gets the parent table's namespace and the MapTo schema and name, and returns
        /// tables keyed by group. Each group becomes an expanded folder node that cannot be
        /// selected and carries the group as its DataItem.
        /// </summary>
        private void PopulateTreeView(RelationObject relationObject)
        {
            Dictionary<DataObjectGroup, List<TableObject>> dataObjects = Telremex.Data.VSPEditor.EditorHelper.DataObjects.GroupTables(relationObject.ParentTableObject.ObjectGroup.Owner.SqlDataObjects, relationObject.ParentTableObject.Namespace, relationObject.MapTo.Schema, relationObject.MapTo.Name);
            SmallAccordionTreeView.TreeNodeExt nsNode = null;

            foreach (KeyValuePair<DataObjectGroup, List<TableObject>> item in dataObjects)
            {
                nsNode = nodeTreeView.TreeView.AddTreeNode(item.Key.Namespace, item.Key.Namespace, TreeNodeType.DataFolder);
                nsNode.DataItem = item.Key;
                nsNode.CanSelect = false;
                nsNode.ToolTipText = item.Key.Namespace;

                PopulateTreeView((IList<TableObject>)item.Value, nsNode);

                nsNode.Expand();
            }
        }

        /// <summary>
        /// Lists every group of the owner with all its tables, passing the parent table as
        /// selectedObject so it is left out, and giving each table the column-pair context menu.
        /// _tableObjectReference is taken from the relation first so the table loop can preselect
        /// the matching table.
        /// </summary>
        private void PopulateTreeView(UserRelationObject relationObject)
        {
            SmallAccordionTreeView.TreeNodeExt nsNode = null;
            SmallAccordionTreeView.TreeNodeExt nsExpNode = null;
            Telremex.Data.VSPEditor.Controls.TypeEditors.TreeNodeExtra[] dataObjectGroups = new Telremex.Data.VSPEditor.Controls.TypeEditors.TreeNodeExtra[] { new Telremex.Data.VSPEditor.Controls.TypeEditors.TreeNodeExtra(s_relationshipColumnCheckGroup, new EventHandler(Menu_Click)) };

            _tableObjectReference = relationObject.TableObjectReference;

            foreach (DataObjectGroup item in relationObject.ParentTableObject.ObjectGroup.Owner.SqlDataObjects)
            {
                nsNode = nodeTreeView.TreeView.AddTreeNode(item.Namespace, item.Namespace, TreeNodeType.DataFolder);
                nsNode.DataItem = item;
                nsNode.CanSelect = false;
                nsNode.ToolTipText = item.Namespace;

                PopulateTreeView((IList<TableObject>)item.Tables, relationObject.ParentTableObject, dataObjectGroups, nsNode);

                // Only the parent table's own group folder is expanded; other groups stay
                // collapsed.
                if (relationObject.ParentTableObject == null
                    || relationObject.ParentTableObject.ObjectGroup == null
                    || relationObject.ParentTableObject.ObjectGroup == item)
                {
                    nsNode.Expand();
                }

                // Remembers the parent's group folder as the place to pick a default table from.
                if (relationObject.ParentTableObject != null
                    && relationObject.ParentTableObject.ObjectGroup != null
                    && relationObject.ParentTableObject.ObjectGroup == item)
                {
                    nsExpNode = nsNode;
                }
            }

            // If no table matched the relation's reference, the first table in the parent's group
            // is selected. Example: groups A and B with the parent in B and no match, so the first
            // other table of B is selected. If B holds only the parent, nothing is chosen here.
            if (!(nodeTreeView.TreeView.SelectedNode is SmallAccordionTreeView.TreeNodeExt)
                && nsExpNode != null && nsExpNode.Nodes.Count > 0)
            {
                nodeTreeView.TreeView.SelectedNode = nsExpNode.Nodes[0];
            }

            // Last fallback selects the first root folder; PopulateTreeView then clears it because
            // its DataItem is not a TableObject.
            if (nodeTreeView.TreeView.SelectedNode == null && nodeTreeView.TreeView.Nodes.Count > 0)
            {
                nodeTreeView.TreeView.SelectedNode = nodeTreeView.TreeView.Nodes[0];
            }
        }

        /// <summary>
        /// Groups tables against the function's result columns; the reference is cast to
        /// ReturnFunctionObject to reach the function's owner and its data objects.
        /// </summary>
        private void PopulateTreeView(TableFunctionReference functionReference)
        {
            Dictionary<DataObjectGroup, List<TableObject>> dataObjects = Telremex.Data.VSPEditor.EditorHelper.DataObjects.GroupTables(((ReturnFunctionObject)functionReference).Function.ObjectGroup.Owner.SqlDataObjects, functionReference.TableFunction.Columns);
            SmallAccordionTreeView.TreeNodeExt nsNode = null;

            foreach (KeyValuePair<DataObjectGroup, List<TableObject>> item in dataObjects)
            {
                nsNode = nodeTreeView.TreeView.AddTreeNode(item.Key.Namespace, item.Key.Namespace, TreeNodeType.DataFolder);
                nsNode.DataItem = item.Key;
                nsNode.CanSelect = false;
                nsNode.ToolTipText = item.Key.Namespace;

                PopulateTreeView((IList<TableObject>)item.Value, nsNode);

                nsNode.Expand();
            }
        }

        /// <summary>
        /// Uses the procedure's own owner when Procedure is set, otherwise the owner reached
        /// through multiResults; when neither is set, dataObjects stays null and no node is added.
        /// </summary>
        private void PopulateTreeView(TableProcedureReference procedureReference)
        {
            Dictionary<DataObjectGroup, List<TableObject>> dataObjects = null;
            if (((ProcedureObjectResult)procedureReference).Procedure != null)
            {
                dataObjects = Telremex.Data.VSPEditor.EditorHelper.DataObjects.GroupTables(((ProcedureObjectResult)procedureReference).Procedure.ObjectGroup.Owner.SqlDataObjects, procedureReference.TableProcedure.Columns);
            }
            else if (procedureReference.multiResults != null)
            {
                dataObjects = Telremex.Data.VSPEditor.EditorHelper.DataObjects.GroupTables(((ProcedureObjectResult)procedureReference.multiResults).Procedure.ObjectGroup.Owner.SqlDataObjects, procedureReference.TableProcedure.Columns);
            }

            if (dataObjects == null)
            {
                return;
            }

            SmallAccordionTreeView.TreeNodeExt nsNode = null;

            foreach (KeyValuePair<DataObjectGroup, List<TableObject>> item in dataObjects)
            {
                nsNode = nodeTreeView.TreeView.AddTreeNode(item.Key.Namespace, item.Key.Namespace, TreeNodeType.DataFolder);
                nsNode.DataItem = item.Key;
                nsNode.CanSelect = false;
                nsNode.ToolTipText = item.Key.Namespace;

                PopulateTreeView((IList<TableObject>)item.Value, nsNode);

                nsNode.Expand();
            }
        }

        /// <summary>
        /// Adds tables with nothing excluded and no context menu.
        /// </summary>
        private void PopulateTreeView(IList<TableObject> tableObjects, SmallAccordionTreeView.TreeNodeExt nsNode)
        {
            PopulateTreeView(tableObjects, null, null, nsNode);
        }

        /// <summary>
        /// Adds tables leaving out one table, with no context menu.
        /// </summary>
        private void PopulateTreeView(IList<TableObject> tableObjects, TableObject selectedObject, SmallAccordionTreeView.TreeNodeExt nsNode)
        {
            PopulateTreeView(tableObjects, selectedObject, null, nsNode);
        }

        /// <summary>
        /// Core table loop shared by every builder; a null list adds nothing.
        /// </summary>
        private void PopulateTreeView(IList<TableObject> tableObjects, TableObject selectedObject, IList<Telremex.Data.VSPEditor.Controls.TypeEditors.TreeNodeExtra> dataObjectGroups, SmallAccordionTreeView.TreeNodeExt nsNode)
        {
            if (tableObjects == null)
            {
                return;
            }

            SmallAccordionTreeView.TreeNodeExt tableNode = null;
            bool selectedExists = false;
            ToolStripMenuItem menuItem = null;

            foreach (TableObject item in tableObjects)
            {
                // Exclusion compares references, so only the same TableObject instance is skipped,
                // not an equal-named one.
                if (item != selectedObject)
                {
                    tableNode = nsNode.AddTreeNode(item.TypeName, item.TypeName, TreeNodeType.Table);
                    tableNode.DataItem = item;
                    tableNode.ToolTipText = item.FullName;

                    // Namespace and type name are compared with the EditorOptions string comparer.
                    // selectedExists is local, so within one call only the first match is
                    // selected, but a later call for another group can move the selection.
                    if (!selectedExists && _tableObjectReference != null
                        && EditorOptions.GetStringComparer().Equals(_tableObjectReference.Namespace, item.Namespace)
                        && EditorOptions.GetStringComparer().Equals(_tableObjectReference.TypeName, item.TypeName))
                    {
                        nodeTreeView.TreeView.SelectedNode = tableNode;
                        selectedExists = true;
                    }

                    if (dataObjectGroups != null)
                    {
                        // Each table gets its own ContextMenuStrip; Tag stores the table node so
                        // Menu_Click can recover the table from the clicked item.
                        tableNode.ContextMenuStrip = new ContextMenuStrip();

                        foreach (Telremex.Data.VSPEditor.Controls.TypeEditors.TreeNodeExtra dataObject in dataObjectGroups)
                        {
                            menuItem = new ToolStripMenuItem(dataObject.Text);
                            menuItem.Click += dataObject.Click;
                            menuItem.Tag = tableNode;

                            tableNode.ContextMenuStrip.Items.Add(menuItem);
                        }
                    }

                    // Columns and relations go under the table node, so its children appear as
                    // columns first, then relations.
                    PopulateTreeView(item.Columns, tableNode);
                    PopulateTreeView(item.Relations, tableNode);
                }
            }
        }

        /// <summary>
        /// Columns become leaf nodes labelled by property name that cannot be selected; a null list
        /// adds nothing.
        /// </summary>
        private void PopulateTreeView(IList<ColumnObject> columnObjects, SmallAccordionTreeView.TreeNodeExt tableNode)
        {
            if (columnObjects == null)
            {
                return;
            }

            SmallAccordionTreeView.TreeNodeExt columnNode = null;

            foreach (ColumnObject item in columnObjects)
            {
                columnNode = tableNode.AddTreeNode(item.PropertyName, item.PropertyName, TreeNodeType.Column);
                columnNode.DataItem = item;
                columnNode.ToolTipText = item.PropertyName;
                columnNode.CanSelect = false;
            }
        }

        /// <summary>
        /// Relations become nodes that cannot be selected. The tooltip names the MapTo target for a
        /// RelationObject, says user-column for a UserRelationObject, and is left unset for any
        /// other subtype.
        /// </summary>
        private void PopulateTreeView(IList<RelationObjectBase> relationObjects, SmallAccordionTreeView.TreeNodeExt tableNode)
        {
            if (relationObjects == null)
            {
                return;
            }

            SmallAccordionTreeView.TreeNodeExt relationNode = null;

            foreach (RelationObjectBase item in relationObjects)
            {
                relationNode = tableNode.AddTreeNode(item.PropertyName, item.PropertyName, TreeNodeType.Relation);
                relationNode.DataItem = item;
                relationNode.CanSelect = false;

                if (item is RelationObject)
                {
                    RelationObject relationObject = item as RelationObject;
                    relationNode.ToolTipText = string.Format("{0} is mapped to {1}."
                        , relationObject.PropertyName, relationObject.MapTo);
                }
                else if (item is UserRelationObject)
                {
                    relationNode.ToolTipText = string.Format("{0} user-column.", item.PropertyName);
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Only width follows the panel's client area; the accordion group's height stays as set in
        /// the designer.
        /// </summary>
        protected virtual void OnSizeChanged(object sender, EventArgs e)
        {
            cagDatabases.Width = pnlDatabases.ClientRectangle.Width;
        }

        /// <summary>
        /// OK is enabled only while a table is selected.
        /// </summary>
        private void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            // A node that is not a TreeNodeExt yields null here and disables OK the same way as a
            // folder, column or relation node.
            SmallAccordionTreeView.TreeNodeExt node = e.Node as SmallAccordionTreeView.TreeNodeExt;

            ControlEnabled(node != null && node.DataItem is TableObject);
        }

        /// <summary>
        /// Warns and keeps the dialog open when nothing is selected. A selected node that is not a
        /// table leaves _namespace and _typeName unchanged but still closes with OK.
        /// </summary>
        private void Ok_Click(object sender, EventArgs e)
        {
            if (nodeTreeView.TreeView.SelectedNode == null)
            {
                Telremex.Data.VSPEditor90.Utilities.VisualStudioUI.MessageDialog.ShowWarning(Telremex.Data.VSPEditor.Resources.MSG_SELECT_TABLE_REFERENCE, Telremex.Data.VSPEditor.Resources.TITLE_MESSAGE);

                return;
            }

            SmallAccordionTreeView.TreeNodeExt selected = nodeTreeView.TreeView.SelectedNode as SmallAccordionTreeView.TreeNodeExt;

            if (selected.DataItem is TableObject)
            {
                TableObject table = selected.DataItem as TableObject;

                _namespace = table.Namespace;
                _typeName = table.TypeName;
            }

            // Only user relations take the column pairs, and only when the column dialog was
            // confirmed; otherwise the relation keeps its pairs.
            if (RelationObject is UserRelationObject && _columnPairs != null)
            {
                ((UserRelationObject)RelationObject).ColumnPairs = _columnPairs;
            }

            // Setting DialogResult closes the modal form; btnOk has no DialogResult of its own, so
            // this line is what closes it.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Blanks both fields before closing, so a caller reading them after Cancel gets empty
        /// strings rather than the values read at load.
        /// </summary>
        private void OnCancel(object sender, EventArgs e)
        {
            _namespace = _typeName = string.Empty;

            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Runs from a table's context-menu item and opens ColumnsPairEditorForm for the owner
        /// table and the clicked table; a sender that is not a ToolStripMenuItem is ignored.
        /// </summary>
        private void Menu_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                SmallAccordionTreeView.TreeNodeExt node = (sender as ToolStripMenuItem).Tag as SmallAccordionTreeView.TreeNodeExt;

                if (node.DataItem is TableObject)
                {
                    Telremex.Data.VSPEditor.Controls.TypeEditors.ColumnsPairEditorForm entityForm = null;

                    // With TableStatus.ForeignTable the owner table goes in as the first table and the
                    // picked table second; in any other status the two are swapped before the
                    // dialog opens.
                    if (RelationObject.TableStatus == TableStatus.ForeignTable)
                    {
                        entityForm = new Telremex.Data.VSPEditor.Controls.TypeEditors.ColumnsPairEditorForm(RelationObject as UserRelationObject
                            , RelationObject.ParentTableObject, node.DataItem as TableObject);
                    }
                    else
                    {
                        entityForm = new Telremex.Data.VSPEditor.Controls.TypeEditors.ColumnsPairEditorForm(RelationObject as UserRelationObject
                            , node.DataItem as TableObject, RelationObject.ParentTableObject);
                    }

                    // Pairs are kept only when the column dialog returns OK; a cancelled dialog
                    // keeps any earlier pairs, and each later confirmed dialog overwrites them.
                    // They reach the relation only if the user then presses OK.
                    if (entityForm.ShowDialog() == DialogResult.OK)
                    {
                        _columnPairs = entityForm.ColumnPairs;
                    }
                }
            }
        }
        #endregion
    }
}

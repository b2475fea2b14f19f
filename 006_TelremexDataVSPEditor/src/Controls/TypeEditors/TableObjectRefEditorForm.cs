/*
 * Shows a modal picker for the table that a table reference, a relation, a user relation, a
 * table-function reference or a table-procedure reference points to. Each constructor builds the
 * controls, adds the accordion and stores one source object; OnLoad then calls LoadTableObjects,
 * which picks a branch by which source is set and fills the tree with namespace folders, their
 * tables, and each table's columns and relations. Only table nodes can enable OK. OK copies the
 * chosen table's namespace and type name into _namespace and _typeName and, for a user relation,
 * writes back column pairs chosen through a table node's context menu; Cancel empties both names.
 */
using System;
using System.Collections.Generic;

namespace Telremex.Data.VSPEditor.Controls.TypeEditors
{
    /// <summary>
    /// Represents a table object reference form editor.
    /// </summary>
    partial class TableObjectRefEditorForm : Telremex.Data.VSPEditor.SqlobjectXml.Controls.TableObjectRefEditorForm
    {
        /// <summary>
        /// Text of the one context-menu item that the user-relation branch attaches to each table
        /// node.
        /// </summary>
        private const string MENU_ADD_FOREIGN_MASTER = "Foreign and Master Columns";

        /// <summary>
        /// Column pairs returned by ColumnsPairEditorForm; stays null until that dialog closes with
        /// OK, and btnOk_Click copies it to the user relation only when it is not null.
        /// </summary>
        private SqlobjectXml.ColumnObjectPairList _columnPairs;

        /// <summary>
        /// InitializeComponent must run before InitializeAccordion, because the accordion is added
        /// to accGroup1 and panel1 is suspended there, both created by InitializeComponent;
        /// swapping the calls would fail on null fields.
        /// </summary>
        public TableObjectRefEditorForm(SqlobjectXml.TableObjectReference tableObjectReference)
        {
            InitializeComponent();
            InitializeAccordion();

            TableObjectReference = tableObjectReference;
        }

        /// <summary>
        /// LoadTableObjects tests _relationObject by runtime type, so this constructor and the
        /// UserRelationObject one lead to different tree contents.
        /// </summary>
        public TableObjectRefEditorForm(SqlobjectXml.RelationObject relationObject)
        {
            InitializeComponent();
            InitializeAccordion();

            RelationObject = relationObject;
        }

        public TableObjectRefEditorForm(SqlobjectXml.UserRelationObject relationObject)
        {
            InitializeComponent();
            InitializeAccordion();

            RelationObject = relationObject;
        }

        /// <summary>
        /// Table-function source: the tree is filled only if the function has at least one column.
        /// </summary>
        public TableObjectRefEditorForm(SqlobjectXml.TableFunctionReference tableFunctionReference)
        {
            InitializeComponent();
            InitializeAccordion();

            TableFunctionReference = tableFunctionReference;
        }

        /// <summary>
        /// Table-procedure source: like the function case, loading needs a procedure with at least
        /// one column.
        /// </summary>
        public TableObjectRefEditorForm(SqlobjectXml.TableProcedureReference tableProcedureReference)
        {
            InitializeComponent();
            InitializeAccordion();

            TableProcedureReference = tableProcedureReference;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // In the designer there are no data objects to read, so the tree is left empty there.
            if (!DesignMode)
            {
                LoadTableObjects();
            }
        }

        /// <summary>
        /// Method to call when enables changes.
        /// </summary>
        /// <param name="enabled">
        /// True to enable the OK button; otherwise, false.
        /// </param>
        protected override void ControlEnabled(bool enabled)
        {
            // Only the OK button follows the enabled state; Cancel stays usable all the time.
            btnOk.Enabled = enabled;
        }

        #region Private Methods and Functions

        /// <summary>
        /// Builds the fixed layout: OK starts disabled so nothing can be confirmed before a table
        /// node is selected, panel1 is anchored on all sides so it grows with the form, and
        /// AcceptButton and CancelButton map Enter and Esc to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.accGroup1 = new SmallAccordionGroup();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblInfo = new System.Windows.Forms.Label();
            this.labelLine = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(10, 15);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(149, 13);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "Select a table type reference :";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.accGroup1);
            this.panel1.Location = new System.Drawing.Point(10, 32);
            this.panel1.Name = "pnlDatabases";
            this.panel1.Size = new System.Drawing.Size(272, 191);
            this.panel1.TabIndex = 2;
            // 
            // accGroup1
            // 
            this.accGroup1.BackColor = System.Drawing.Color.White;
            this.accGroup1.Location = new System.Drawing.Point(0, 0);
            this.accGroup1.Name = "SmallAccordionGroup";
            this.accGroup1.Size = new System.Drawing.Size(272, 191);
            this.accGroup1.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.AutoEllipsis = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(207, 238);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.AutoEllipsis = true;
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(126, 238);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // labelLine
            // 
            this.labelLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelLine.Location = new System.Drawing.Point(10, 230);
            this.labelLine.Name = "labelLine";
            this.labelLine.Size = new System.Drawing.Size(272, 2);
            this.labelLine.TabIndex = 10;
            this.labelLine.Text = "label5";
            // 
            // TableObjectRefEditorForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.labelLine);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblInfo);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TableObjectRefEditorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Table Reference Editor";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Loads table objects.
        /// </summary>
        private void LoadTableObjects()
        {
            // Clearing first keeps a second load from adding duplicate nodes.
            smallAccordion1.TreeView.Nodes.Clear();

            // The branches are tried in this order, and only the first matching source is loaded.
            if (_relationObject is SqlobjectXml.RelationObject)
            {
                SqlobjectXml.RelationObject rel = _relationObject as SqlobjectXml.RelationObject;

                // A relation needs MapTo and a non-empty parent namespace, since both are handed
                // to GroupTables.
                if (Telremex.Data.VSPEditor.EditorHelper.DataObjects.CanLoadTables(_relationObject) &&
                  rel.MapTo != null && !string.IsNullOrEmpty(rel.ParentTableObject.Namespace))
                {
                    LoadTableObjects(rel);
                }
            }
            else if (_relationObject is SqlobjectXml.UserRelationObject)
            {
                SqlobjectXml.UserRelationObject rel = _relationObject as
                  SqlobjectXml.UserRelationObject;

                // A user relation needs only CanLoadTables, because its branch lists every group
                // of the owner.
                if (Telremex.Data.VSPEditor.EditorHelper.DataObjects.CanLoadTables(_relationObject))
                {
                    LoadTableObjects(rel);
                }
            }
            else if (_tableFunctionReference != null)
            {
                if (Telremex.Data.VSPEditor.EditorHelper.DataObjects.CanLoadTables(_tableFunctionReference) &&
                  _tableFunctionReference.TableFunction != null)
                {
                    // An empty or null column list leaves the tree empty and OK disabled.
                    if (_tableFunctionReference.TableFunction.Columns != null && _tableFunctionReference.TableFunction.Columns.Count > 0)
                    {
                        LoadTableObjects(_tableFunctionReference);
                    }
                }
            }
            else if (_tableProcedureReference != null)
            {
                if (Telremex.Data.VSPEditor.EditorHelper.DataObjects.CanLoadTables(_tableProcedureReference) &&
                  _tableProcedureReference.TableProcedure != null)
                {
                    if (_tableProcedureReference.TableProcedure.Columns != null && _tableProcedureReference.TableProcedure.Columns.Count > 0)
                    {
                        LoadTableObjects(_tableProcedureReference);
                    }
                }
            }

            // Whatever a branch left selected is kept only if it is a table; a selected namespace
            // folder, for example from the user-relation fallback, is deselected here.
            if (smallAccordion1.TreeView.SelectedNode != null)
            {
                SmallAccordionTreeView.TreeNodeExt sNode =
                  smallAccordion1.TreeView.SelectedNode as SmallAccordionTreeView.TreeNodeExt;

                if (!(sNode.DataItem is SqlobjectXml.TableObject))
                {
                    smallAccordion1.TreeView.SelectedNode = null;
                }
            }
        }

        /// <summary>
        /// Loads table objects for relation object.
        /// </summary>
        /// <param name="relationObject">
        /// A Relation Object.
        /// </param>
        private void LoadTableObjects(SqlobjectXml.RelationObject relationObject)
        {
            // GroupTables receives the owner's data objects, the parent table's namespace and
            // MapTo's schema and name; each returned group becomes one expanded folder holding
            // that group's tables.
            Dictionary<SqlobjectXml.DataObjectGroup, List<SqlobjectXml.TableObject>> dictTables =
              Telremex.Data.VSPEditor.EditorHelper.DataObjects.GroupTables(
                relationObject.ParentTableObject.ObjectGroup.Owner.SqlDataObjects, relationObject.ParentTableObject.Namespace,
                relationObject.MapTo.Schema, relationObject.MapTo.Name);
            SmallAccordionTreeView.TreeNodeExt tableNode = null;

            foreach (KeyValuePair<SqlobjectXml.DataObjectGroup, List<SqlobjectXml.TableObject>>
              group in dictTables)
            {
                // Folder nodes carry the group as DataItem and cannot be selected, so the user can
                // only pick tables.
                tableNode = smallAccordion1.TreeView.AddTreeNode(group.Key.Namespace, group.Key.Namespace,
                  TreeNodeType.DataFolder);
                tableNode.DataItem = group.Key;
                tableNode.CanSelect = false;
                tableNode.ToolTipText = group.Key.Namespace;

                // No owner table to skip and no context menu in this case.
                LoadTableObjects(group.Value, tableNode);

                tableNode.Expand();
            }
        }

        /// <summary>
        /// Unlike the other sources, lists every group of the owner, leaves out the parent table
        /// itself and gives each table node the context menu for choosing column pairs.
        /// </summary>
        private void LoadTableObjects(SqlobjectXml.UserRelationObject relationObject)
        {
            SmallAccordionTreeView.TreeNodeExt namespaceNode = null;
            SmallAccordionTreeView.TreeNodeExt selNodeExtre = null;
            // The one TreeNodeExtra is shared by all table nodes; the menu item's Tag tells the
            // handler which table was clicked.
            TreeNodeExtra[] nodeExtras = new TreeNodeExtra[1];
            nodeExtras[0] = new TreeNodeExtra(MENU_ADD_FOREIGN_MASTER,
            new System.EventHandler(this.toolStripAddForeignMaster_MenuItem_Click));

            // Setting the current reference lets the table loop preselect the node whose namespace
            // and type name match it.
            _tableObjectReference = relationObject.TableObjectReference;

            foreach (SqlobjectXml.DataObjectGroup group in relationObject.ParentTableObject.ObjectGroup.Owner.SqlDataObjects)
            {
                namespaceNode = smallAccordion1.TreeView.AddTreeNode(group.Namespace, group.Namespace,
                  TreeNodeType.DataFolder);
                namespaceNode.DataItem = group;
                namespaceNode.CanSelect = false;
                namespaceNode.ToolTipText = group.Namespace;

                LoadTableObjects(group.Tables, relationObject.ParentTableObject, nodeExtras, namespaceNode);

                // Expands every folder when the parent's group is unknown; otherwise expands only
                // the parent's own group.
                if (relationObject.ParentTableObject == null || relationObject.ParentTableObject.ObjectGroup == null ||
                  relationObject.ParentTableObject.ObjectGroup == group)
                {
                    namespaceNode.Expand();
                }

                // Remembers the parent's group folder for the fallback selection below.
                if (relationObject.ParentTableObject != null && relationObject.ParentTableObject.ObjectGroup != null &&
                  relationObject.ParentTableObject.ObjectGroup == group)
                {
                    selNodeExtre = namespaceNode;
                }
            }

            // Fallback when no table was preselected: the first child of the parent's group
            // folder, which is always a table node since folders only receive tables. Example: no
            // match and that folder holds tables A and B, so A is selected.
            if (!(smallAccordion1.TreeView.SelectedNode is SmallAccordionTreeView.TreeNodeExt) &&
                selNodeExtre != null && selNodeExtre.Nodes.Count > 0)
            {
                smallAccordion1.TreeView.SelectedNode = selNodeExtre.Nodes[0];
            }

            // Last fallback selects the first root node, a namespace folder; LoadTableObjects then
            // deselects it because it is not a table.
            if (smallAccordion1.TreeView.SelectedNode == null && smallAccordion1.TreeView.Nodes.Count > 0)
            {
                smallAccordion1.TreeView.SelectedNode = smallAccordion1.TreeView.Nodes[0];
            }
        }

        /// <summary>
        /// The reference is cast to ReturnFunctionObject to reach its Function's owner, and tables
        /// are grouped against the function's column list.
        /// </summary>
        private void LoadTableObjects(SqlobjectXml.TableFunctionReference tableFunctionReference)
        {
            Dictionary<SqlobjectXml.DataObjectGroup, List<SqlobjectXml.TableObject>> dictTables =
              Telremex.Data.VSPEditor.EditorHelper.DataObjects.GroupTables(
                ((SqlobjectXml.ReturnFunctionObject)tableFunctionReference).Function.ObjectGroup.Owner.SqlDataObjects,
                tableFunctionReference.TableFunction.Columns);
            SmallAccordionTreeView.TreeNodeExt tableNode = null;

            foreach (KeyValuePair<SqlobjectXml.DataObjectGroup, List<SqlobjectXml.TableObject>>
              group in dictTables)
            {
                tableNode = smallAccordion1.TreeView.AddTreeNode(group.Key.Namespace, group.Key.Namespace,
                  TreeNodeType.DataFolder);
                tableNode.DataItem = group.Key;
                tableNode.CanSelect = false;
                tableNode.ToolTipText = group.Key.Namespace;

                LoadTableObjects(group.Value, tableNode);

                tableNode.Expand();
            }
        }

        private void LoadTableObjects(SqlobjectXml.TableProcedureReference tableProcedureReference)
        {
            Dictionary<SqlobjectXml.DataObjectGroup, List<SqlobjectXml.TableObject>> dictTables = null;

            // A procedure reference reaches the database either through its own Procedure or
            // through the Procedure of its multiResults. If it has neither, dictTables stays null.
            if (((SqlobjectXml.ProcedureObjectResult)tableProcedureReference).Procedure != null)
            {
                dictTables = Telremex.Data.VSPEditor.EditorHelper.DataObjects.GroupTables(
                  ((SqlobjectXml.ProcedureObjectResult)tableProcedureReference).Procedure.ObjectGroup.Owner.SqlDataObjects,
                  tableProcedureReference.TableProcedure.Columns);
            }
            else if (tableProcedureReference.multiResults != null)
            {
                // Falls back to the procedure reached through multiResults, cast to
                // ProcedureObjectResult.
                dictTables = Telremex.Data.VSPEditor.EditorHelper.DataObjects.GroupTables(
                  ((SqlobjectXml.ProcedureObjectResult)tableProcedureReference.multiResults).Procedure.ObjectGroup.Owner.SqlDataObjects,
                  tableProcedureReference.TableProcedure.Columns);
            }

            SmallAccordionTreeView.TreeNodeExt tableNode = null;

            foreach (KeyValuePair<SqlobjectXml.DataObjectGroup, List<SqlobjectXml.TableObject>>
              group in dictTables)
            {
                tableNode = smallAccordion1.TreeView.AddTreeNode(group.Key.Namespace, group.Key.Namespace,
                  TreeNodeType.DataFolder);
                tableNode.DataItem = group.Key;
                tableNode.CanSelect = false;
                tableNode.ToolTipText = group.Key.Namespace;

                LoadTableObjects(group.Value, tableNode);

                tableNode.Expand();
            }
        }

        /// <summary>
        /// Loads table objects.
        /// </summary>
        private void LoadTableObjects(IList<SqlobjectXml.TableObject> tables,
          SmallAccordionTreeView.TreeNodeExt namespceNode)
        {
            // Shorthand for the full overload with no owner table to skip and no context menu.
            LoadTableObjects(tables, null, null, namespceNode);
        }

        /// <summary>
        /// Loads table objects.
        /// </summary>
        private void LoadTableObjects(IList<SqlobjectXml.TableObject> tables,
          SqlobjectXml.TableObject ownerTable, SmallAccordionTreeView.TreeNodeExt namespaceNode)
        {
            // Shorthand for the full overload without a context menu.
            LoadTableObjects(tables, ownerTable, null, namespaceNode);
        }

        /// <summary>
        /// Loads table objects.
        /// </summary>
        private void LoadTableObjects(IList<SqlobjectXml.TableObject> tables,
          SqlobjectXml.TableObject ownerTable, TreeNodeExtra[] nodeExtras,
          SmallAccordionTreeView.TreeNodeExt namespaceNode)
        {
            // A null table list adds nothing under the folder.
            if (tables == null)
            {
                return;
            }

            SmallAccordionTreeView.TreeNodeExt tableNode = null;
            // sel restricts preselection to the first matching table in this list; it resets on
            // each call.
            bool sel = false;
            System.Windows.Forms.ToolStripMenuItem menuItem = null;

            foreach (SqlobjectXml.TableObject table in tables)
            {
                // Reference comparison; with a null ownerTable no table is skipped.
                if (table != ownerTable)
                {
                    tableNode = namespaceNode.AddTreeNode(table.TypeName, table.TypeName,
                      TreeNodeType.Table);
                    tableNode.DataItem = table;

                    tableNode.ToolTipText = table.FullName;

                    // Namespace and type name are both compared with the editor's string comparer;
                    // with no current reference nothing is preselected here.
                    if (!sel && _tableObjectReference != null &&
                      SqlobjectXml.EditorOptions.GetStringComparer().Equals(_tableObjectReference.Namespace, table.Namespace)
                      && SqlobjectXml.EditorOptions.GetStringComparer().Equals(_tableObjectReference.TypeName, table.TypeName))
                    {
                        smallAccordion1.TreeView.SelectedNode = tableNode;
                        sel = true;
                    }

                    #region Creates context menu strip

                    if (nodeExtras != null)
                    {
                        // Each table node gets its own menu strip, whose item points back to that
                        // node through Tag.
                        tableNode.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();

                        foreach (TreeNodeExtra item in nodeExtras)
                        {
                            menuItem = new System.Windows.Forms.ToolStripMenuItem(item.Text);
                            menuItem.Click += item.Click;
                            menuItem.Tag = tableNode;
                            tableNode.ContextMenuStrip.Items.Add(menuItem);
                        }
                    }

                    #endregion

                    // Columns and relations are added under the table as unselectable children, so
                    // they show the table's content without being choosable.
                    LoadColumnObjects(table.Columns, tableNode);
                    LoadRelationObjects(table.Relations, tableNode);
                }
            }
        }

        private void LoadColumnObjects(IList<SqlobjectXml.ColumnObject> columns,
          SmallAccordionTreeView.TreeNodeExt tableNode)
        {
            if (columns == null)
            {
                return;
            }

            SmallAccordionTreeView.TreeNodeExt columnNode = null;

            foreach (SqlobjectXml.ColumnObject column in columns)
            {
                // Columns are labelled and tooltipped by their property name.
                columnNode = tableNode.AddTreeNode(column.PropertyName, column.PropertyName,
                  TreeNodeType.Column);
                columnNode.DataItem = column;
                columnNode.ToolTipText = column.PropertyName;
                columnNode.CanSelect = false;
            }
        }

        private void LoadRelationObjects(IList<SqlobjectXml.RelationObjectBase> relations,
          SmallAccordionTreeView.TreeNodeExt tableNode)
        {
            if (relations == null)
            {
                return;
            }

            SmallAccordionTreeView.TreeNodeExt relationNode = null;
            SqlobjectXml.RelationObject relationObject = null;

            foreach (SqlobjectXml.RelationObjectBase relation in relations)
            {
                relationNode = tableNode.AddTreeNode(relation.PropertyName, relation.PropertyName,
                  TreeNodeType.Relation);
                relationNode.DataItem = relation;

                relationNode.CanSelect = false;

                // The tooltip depends on the relation's type; other RelationObjectBase types get
                // none.
                if (relation is SqlobjectXml.RelationObject)
                {
                    relationObject = relation as SqlobjectXml.RelationObject;

                    // MapTo is inserted through its string form; a null MapTo leaves that place
                    // empty.
                    relationNode.ToolTipText = string.Format("{0} is mapped to {1}.", relationObject.PropertyName,
                      relationObject.MapTo);
                }
                else if (relation is SqlobjectXml.UserRelationObject)
                {
                    relationNode.ToolTipText = string.Format("{0} user-column.", relation.PropertyName);
                }
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Event handlers

        // Event handler of table panel that is Resize event handler.

        protected virtual void panelTables_Resize(object sender, EventArgs e)
        {
            // Keeps the accordion group as wide as the panel's client area.
            accGroup1.Width = panel1.ClientRectangle.Width;
        }

        // Event handler of the tree view that is AfterSelect event handler: OK is enabled only
        // while a table is selected.

        private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            SmallAccordionTreeView.TreeNodeExt sNode = e.Node as SmallAccordionTreeView.TreeNodeExt;

            // A node that is not a TreeNodeExt counts as no table and disables OK.
            ControlEnabled(sNode != null && sNode.DataItem is SqlobjectXml.TableObject);
        }

        // Event handler of Ok button that is Click event handler.

        private void btnOk_Click(object sender, EventArgs e)
        {
            // With nothing selected the dialog warns and stays open.
            if (smallAccordion1.TreeView.SelectedNode == null)
            {
                Telremex.Data.VSPEditor.MessageHelper.Dialogs.ShowWarning(
                  Telremex.Data.VSPEditor.Resources.MSG_SELECT_TABLE_REFERENCE,
                  Telremex.Data.VSPEditor.Resources.TITLE_MESSAGE);
                return;
            }

            SmallAccordionTreeView.TreeNodeExt sNode =
              smallAccordion1.TreeView.SelectedNode as SmallAccordionTreeView.TreeNodeExt;

            // Only a table node updates the namespace and type name kept by the dialog.
            if (sNode.DataItem is SqlobjectXml.TableObject)
            {
                SqlobjectXml.TableObject table = sNode.DataItem as
                  SqlobjectXml.TableObject;

                _namespace = table.Namespace;
                _typeName = table.TypeName;
            }

            // Column pairs are written back only when OK is pressed. If the menu was never
            // confirmed, _columnPairs is still null and the relation keeps its pairs.
            if (RelationObject is SqlobjectXml.UserRelationObject && _columnPairs != null)
            {
                ((SqlobjectXml.UserRelationObject)RelationObject).ColumnPairs = _columnPairs;
            }

            // Setting DialogResult closes the modal dialog with OK.
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        // Event handler of Cancel button that is Click event handler.

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel leaves both names empty, so the caller reads empty strings.
            _namespace = _typeName = string.Empty;

            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// Event handler of tool strip menu item that is click event handler.
        /// </summary>
        /// <param name="sender">
        /// Event sender.
        /// </param>
        /// <param name="e">
        /// Event argument.
        /// </param>
        private void toolStripAddForeignMaster_MenuItem_Click(object sender, EventArgs e)
        {
            // The clicked table comes from the menu item's Tag, set when the table nodes were
            // built.
            if (sender is System.Windows.Forms.ToolStripMenuItem)
            {
                SmallAccordionTreeView.TreeNodeExt selTableNode = ((System.Windows.Forms.ToolStripMenuItem)sender).Tag as SmallAccordionTreeView.TreeNodeExt;

                if (selTableNode.DataItem is SqlobjectXml.TableObject)
                {
                    ColumnsPairEditorForm columnPairEditor = null;

                    // For a foreign table the parent table is passed before the chosen table;
                    // otherwise the two are passed in reverse order.
                    if (RelationObject.TableStatus == Data.TableStatus.ForeignTable)
                    {
                        columnPairEditor = new ColumnsPairEditorForm(
                          RelationObject as SqlobjectXml.UserRelationObject, RelationObject.ParentTableObject,
                          selTableNode.DataItem as SqlobjectXml.TableObject);
                    }
                    else
                    {
                        columnPairEditor = new ColumnsPairEditorForm(
                          RelationObject as SqlobjectXml.UserRelationObject, selTableNode.DataItem as SqlobjectXml.TableObject,
                          RelationObject.ParentTableObject);
                    }

                    // Only a confirmed pair dialog replaces _columnPairs, so the last confirmed
                    // choice wins, and it reaches the relation only when this form's OK is
                    // pressed.
                    if (columnPairEditor.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        _columnPairs = columnPairEditor.ColumnPairs;
                    }
                }
            }
        }

        #endregion

        #region Designer Objects' Declaruation

        /// <summary>
        /// smallAccordion1 is created in InitializeAccordion; the other controls are created in
        /// InitializeComponent.
        /// </summary>
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Panel panel1;
        private SmallAccordionGroup accGroup1;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label labelLine;
        private SmallAccordion smallAccordion1;

        #endregion
    }
}

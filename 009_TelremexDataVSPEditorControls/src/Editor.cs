/*
 * Editor is a WinForms user control laid out as a split container. The left side holds a combo box
 * above an auto-scrolling diagram panel, and the right side holds an accordion group kept as wide
 * as its panel. Picking a string item in the combo box sets ActiveEditor, which, like ReadOnly,
 * passes through a virtual setter that subclasses can override. A selection manager rooted at this
 * control is created on first access.
 */
using System;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls
{
    public class Editor : UserControl
    {
        #region Члены

        internal string _activeEditor = string.Empty;

        protected bool _readOnly;
        protected Panel EntityDiagramPanel;
        protected Panel RightPanel;
        protected SmallAccordionGroup SmallAccordionGroup;
        protected ComboBox ActiveEditorComboBox;
        private SplitContainer _splitContainerEditor;
        PrivateSelectedControlManager _selectedControlManager;
        internal object _context;

        #endregion Члены

        #region Свойства

        public string ActiveEditor
        {
            get { return _activeEditor; }
            set { SetActiveEditor(value); }
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set { SetReadOnly(value); }
        }

        /// <summary>
        /// Created lazily and cached, so every caller shares one manager whose root is this editor.
        /// </summary>
        protected internal PrivateSelectedControlManager SelectedControlManager
        {
            get
            {
                if (_selectedControlManager == null)
                {
                    _selectedControlManager = new PrivateSelectedControlManager(this);
                }
                return _selectedControlManager;
            }
        }

        #endregion Свойства

        public Editor()
        {
            //
            // Обязательный вызов для поддержки конструктора
            //
            InitializeComponent();
        }

        #region Виртуальные методы

        /// <summary>
        /// Stores the name only when it differs, so overrides can use the base call to commit an
        /// actual change.
        /// </summary>
        protected virtual void SetActiveEditor(string name)
        {
            if (_activeEditor != name)
			{
				_activeEditor = name;
			}
        }

        protected virtual void SetReadOnly(bool value)
        {
            if (_readOnly != value)
            {
                _readOnly = value;
            }
        }

        #endregion Виртуальные методы

        #region Приватные методы

        /// <summary>
        /// Layout is suspended on every container before children are configured and resumed at the
        /// end, so the tree lays out once rather than after each property set.
        /// </summary>
        private void InitializeComponent()
        {
            this._splitContainerEditor = new System.Windows.Forms.SplitContainer();
            ActiveEditorComboBox = new System.Windows.Forms.ComboBox();
            EntityDiagramPanel = new System.Windows.Forms.Panel();
            RightPanel = new System.Windows.Forms.Panel();
            this.SmallAccordionGroup = new SmallAccordionGroup();
            this._splitContainerEditor.Panel1.SuspendLayout();
            this._splitContainerEditor.Panel2.SuspendLayout();
            this._splitContainerEditor.SuspendLayout();
            RightPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // SplitContainerEditor
            // 
            this._splitContainerEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._splitContainerEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this._splitContainerEditor.Location = new System.Drawing.Point(0, 0);
            this._splitContainerEditor.Name = "SplitContainerEditor";
            // 
            // SplitContainerEditor.Panel1
            // 
            this._splitContainerEditor.Panel1.BackColor = System.Drawing.Color.White;
            this._splitContainerEditor.Panel1.Controls.Add(ActiveEditorComboBox);
            this._splitContainerEditor.Panel1.Controls.Add(EntityDiagramPanel);
            // 
            // SplitContainerEditor.Panel2
            // 
            this._splitContainerEditor.Panel2.BackColor = System.Drawing.Color.White;
            this._splitContainerEditor.Panel2.Controls.Add(RightPanel);
            this._splitContainerEditor.Size = new System.Drawing.Size(800, 600);
            this._splitContainerEditor.SplitterDistance = 550;
            this._splitContainerEditor.TabIndex = 2;
            // 
            // ActiveEditorComboBox
            // 
            ActiveEditorComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            ActiveEditorComboBox.Location = new System.Drawing.Point(0, 0);
            ActiveEditorComboBox.Name = "ActiveEditorComboBox";
            ActiveEditorComboBox.Size = new System.Drawing.Size(550, 21);
            ActiveEditorComboBox.TabIndex = 0;
            ActiveEditorComboBox.SelectedIndexChanged += new System.EventHandler(this.ActiveEditorComboBoxSelectedIndexChanged);
            // 
            // EntityDiagramPanel
            // 
            EntityDiagramPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            EntityDiagramPanel.AutoScroll = true;
            EntityDiagramPanel.BackColor = System.Drawing.SystemColors.Window;
            EntityDiagramPanel.Location = new System.Drawing.Point(0, 21);
            EntityDiagramPanel.Name = "EntityDiagramPanel";
            EntityDiagramPanel.Size = new System.Drawing.Size(548, 577);
            EntityDiagramPanel.TabIndex = 1;
            // 
            // RightPanel
            // 
            RightPanel.Controls.Add(this.SmallAccordionGroup);
            RightPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            RightPanel.Location = new System.Drawing.Point(0, 0);
            RightPanel.Name = "RightPanel";
            RightPanel.Size = new System.Drawing.Size(244, 598);
            RightPanel.TabIndex = 2;
            RightPanel.SizeChanged += new EventHandler(RightPanelSizeChanged);
            // 
            // SmallAccordionGroup
            // 
            this.SmallAccordionGroup.AutoScroll = false;
            this.SmallAccordionGroup.BackColor = System.Drawing.Color.White;
            this.SmallAccordionGroup.Location = new System.Drawing.Point(0, 0);
            this.SmallAccordionGroup.Name = "SmallAccordionGroup";
            this.SmallAccordionGroup.Size = new System.Drawing.Size(244, 598);
            this.SmallAccordionGroup.TabIndex = 2;
            // 
            // Editor
            // 
            this.Controls.Add(this._splitContainerEditor);
            this.Name = "Editor";
            this.Size = new System.Drawing.Size(800, 600);
            this._splitContainerEditor.Panel1.ResumeLayout(false);
            this._splitContainerEditor.Panel2.ResumeLayout(false);
            this._splitContainerEditor.ResumeLayout(false);
            RightPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion Приватные методы

        #region Обработчики событий

        protected virtual void ActiveEditorComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            // Items that are not strings, and a null selection (index -1), leave ActiveEditor
            // unchanged.
            if (ActiveEditorComboBox.SelectedItem is string)
            {
                ActiveEditor = ActiveEditorComboBox.SelectedItem.ToString();
            }
        }

        protected virtual void RightPanelSizeChanged(object sender, EventArgs e)
        {
            // The accordion is not docked, so its width is copied from the panel's client width on
            // each resize.
            SmallAccordionGroup.Width = RightPanel.ClientRectangle.Width;
        }

        #endregion Обработчики событий
    }
}

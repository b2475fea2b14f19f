namespace Telremex.Data.VSPEditor.Controls.TypeEditors
{
    partial class TableObjectRefEditorForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the accordion control and places it into the accordion group.
        /// </summary>
        private void InitializeAccordion()
        {
            this.smallAccordion1 = new SmallAccordion();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // smallAccordion1
            // 
            this.smallAccordion1.HeadTitle = "Types";
            this.smallAccordion1.AttachToSelectedCtrlMngr = false;
            ((System.Windows.Forms.TreeView)this.smallAccordion1.TreeView).ShowNodeToolTips = true;
            ((System.Windows.Forms.TreeView)this.smallAccordion1.TreeView).AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);

            this.accGroup1.Controls.Add(this.smallAccordion1);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}

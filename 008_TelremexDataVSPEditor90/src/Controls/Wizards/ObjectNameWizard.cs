/*
 * Keeps a tree of database objects' check states consistent, fills the namespace box from the
 * chosen data provider or source, shows or hides a message panel, and exposes this wizard step to
 * its dialog through explicit IWizardStep members. When the user checks a node, that state is
 * pushed down to all its descendants. Then each ancestor is checked only when all of its children
 * agree, and cleared otherwise. The step has no next step, so the dialog can only go back, finish
 * or cancel from here.
 */
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;
using Microsoft.Data.ConnectionUI;

namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    internal partial class ObjectNameWizard : WizardDialog
    {
        private partial class DbObjectsStep : IWizardStep
        {
            private void OnNodeAfterCheck(TreeViewEventArgs e)
            {
                // Setting Checked from code raises AfterCheck with an Unknown action, so this
                // return stops the cascades below from triggering themselves again; only user
                // clicks or keys start a cascade.
                if (e.Action == TreeViewAction.Unknown)
                {
                    return;
                }
                CheckChildNodes(e.Node);
                UpdateParentNode(e.Node);
            }

            private void UpdateParentNode(TreeNode node)
            {
                if (node == null || node.Parent == null)
                {
                    return;
                }
                // isChecked ends up as the state of the first sibling that differs from this node,
                // or stays equal to node.Checked when every sibling matches.
                bool isChecked = node.Checked;
                foreach (TreeNode sibling in node.Parent.Nodes)
                {
                    if (sibling != node && sibling.Checked != isChecked)
                    {
                        isChecked = sibling.Checked;
                        break;
                    }
                }
                // Mixed siblings mean the parent cannot be fully checked, so it is only cleared.
                // For example, if a parent has three children, two are checked and the user checks
                // the third, all three agree, the parent becomes checked, and the rule then
                // repeats one level up.
                if (isChecked != node.Checked)
                {
                    if (node.Parent.Checked)
                    {
                        node.Parent.Checked = false;
                        UpdateParentNode(node.Parent);
                    }
                }
                else if (node.Parent.Checked != isChecked)
                {
                    node.Parent.Checked = isChecked;
                    UpdateParentNode(node.Parent);
                }
            }

            /// <summary>
            /// Recursion only continues into children whose state actually changed, so the
            /// descendants of a child already in the target state are not visited.
            /// </summary>
            private void CheckChildNodes(TreeNode node)
            {
                if (node == null || node.Nodes.Count <= 0)
                {
                    return;
                }
                foreach (TreeNode child in node.Nodes)
                {
                    if (child.Checked != node.Checked)
                    {
                        child.Checked = node.Checked;
                        CheckChildNodes(child);
                    }
                }
            }

            private void SetNamespace(DataSource dataSource, DataProvider dataProvider, string databaseName)
            {
                // A missing provider or an empty database name falls back to the configured
                // default namespace.
                if (dataProvider == null || string.IsNullOrEmpty(databaseName))
                {
                    namespaceTextBox.Text = dialog.Options.DefaultNamespace;
                    return;
                }
                // Known providers are tried first, in this order: SQL Server, Oracle, Informix,
                // MySQL. Only after that is the data source checked for SQL Server, and anything
                // still unmatched uses the Informix naming rule.
                if (DataProvider.SqlDataProvider.Equals(dataProvider))
                {
                    namespaceTextBox.Text = Telremex.Data.VSPEditor90.DbProviders.SqlServerProvider.GetNamespace(databaseName, dialog.Options.DefaultNamespace, Dialog.CodeLanguage);
                    return;
                }
                if (CustomDataProviders.OracleDataProvider.Equals(dataProvider))
                {
                    namespaceTextBox.Text = Telremex.Data.VSPEditor90.DbProviders.OracleProvider.GetNamespace(databaseName, dialog.Options.DefaultNamespace, Dialog.CodeLanguage);
                    return;
                }
                if (CustomDataProviders.InformixDataProvider.Equals(dataProvider))
                {
                    namespaceTextBox.Text = Telremex.Data.VSPEditor90.DbProviders.InformixProvider.GetNamespace(databaseName, dialog.Options.DefaultNamespace, Dialog.CodeLanguage);
                    return;
                }
                if (CustomDataProviders.MySqlDataProvider.Equals(dataProvider))
                {
                    namespaceTextBox.Text = Telremex.Data.VSPEditor90.DbProviders.MySqlProvider.GetNamespace(databaseName, dialog.Options.DefaultNamespace, Dialog.CodeLanguage);
                    return;
                }
                if (DataSource.SqlDataSource.Equals(dataSource))
                {
                    namespaceTextBox.Text = Telremex.Data.VSPEditor90.DbProviders.SqlServerProvider.GetNamespace(databaseName, dialog.Options.DefaultNamespace, Dialog.CodeLanguage);
                    return;
                }
                namespaceTextBox.Text = Telremex.Data.VSPEditor90.DbProviders.InformixProvider.GetNamespace(databaseName, dialog.Options.DefaultNamespace, Dialog.CodeLanguage);
            }

            /// <summary>
            /// Besides setting the text and showing the panel, this invalidates the title panel so
            /// that it repaints.
            /// </summary>
            private void ShowMessage(string message)
            {
                loadingInfoLabel.Text = message;
                messagePanel.Visible = true;
                pnlTitle.Invalidate();
            }

            /// <summary>
            /// Restores the panel only when a message text is already present, for example after
            /// HideMessage.
            /// </summary>
            private void ShowMessage()
            {
                messagePanel.Visible = !string.IsNullOrEmpty(loadingInfoLabel.Text);
            }

            private void HideMessage()
            {
                messagePanel.Visible = false;
            }

            #region IWizardStep 成员

            bool IWizardStep.CanDoPrevious
            {
                get { return canDoPrevious; }
            }

            bool IWizardStep.CanDoNext
            {
                get { return canDoNext; }
            }

            bool IWizardStep.CanDoFinish
            {
                get { return canDoFinish; }
            }

            bool IWizardStep.CanDoCancel
            {
                get { return canDoCancel; }
            }

            Form IWizardStep.Dialog
            {
                get { return this.Dialog; }
            }

            Panel IWizardStep.Container
            {
                get { return this.pnlContent; }
            }

            void IWizardStep.LoadData()
            {
                LoadDbObjects();
            }

            /// <summary>
            /// The 'as' cast passes null when the form is not an ObjectNameWizard.
            /// </summary>
            void IWizardStep.InitializeComponent(Panel content, Form form)
            {
                this.InitializeComponent(content, form as ObjectNameWizard);
            }

            IWizardStep IWizardStep.PreviousStep()
            {
                return GetPreviousStep();
            }

            IWizardStep IWizardStep.NextStep()
            {
                // Returning null marks this as the final step of the wizard.
                return null;
            }

            bool IWizardStep.FinishStep()
            {
                return Finish();
            }

            bool IWizardStep.CancelStep()
            {
                return Cancel();
            }

            #endregion

            private partial class ObjectInfo
            {
                /// <summary>
                /// DataSource is typed as object, so any source value can be held here, and Message
                /// starts empty rather than null.
                /// </summary>
                public object DataSource;
                public string Message = string.Empty;
            }
        }
    }
}

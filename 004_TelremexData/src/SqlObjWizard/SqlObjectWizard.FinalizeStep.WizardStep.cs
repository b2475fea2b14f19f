/*
 * Final page of the SQL object wizard, reached by Previous from an earlier page and closed with
 * Finish. The IWizardStep members forward to internal members, so the wizard host reads button
 * availability and step navigation only through the interface. While generation runs, Previous,
 * Finish and Cancel are all blocked. Check changes in the tree cascade down to child nodes and up
 * to parent nodes. A read-only summary of the chosen connection appears in m_connectionInfoBox,
 * and a message panel shows loading text.
 */
using System;
using System.Windows.Forms;

using Microsoft.Data.ConnectionUI;

using Telremex.Data.VSPEditor;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.SqlObjWizard
{
    internal partial class SqlObjectWizard : Telremex.Data.VSPEditor.Controls.WizardBase
    {
        private partial class FinalizeStep : IWizardStep
        {
            #region Internal Fields

            /// <summary>
            /// Receives the connection description written by ShowConnectionInfo, or
            /// WizardResources.NotSpecified when there is no provider or connection string.
            /// </summary>
            internal System.Windows.Forms.TextBox m_connectionInfoBox;

            #endregion

            #region Private Fields


            #endregion

            #region Internal Properties

            /// <summary>
            /// Previous and Cancel are both disabled while IsGenerating is true, so the user cannot
            /// leave the page during generation.
            /// </summary>
            internal bool CanDoPrevious { get { return !IsGenerating; } }

            /// <summary>
            /// This is the last page, so Next is never offered and NextStep returns null.
            /// </summary>
            internal bool CanDoNext { get { return false; } }

            /// <summary>
            /// Finish needs both conditions: the step must be Initialized and no generation may be
            /// in progress.
            /// </summary>
            internal bool CanDoFinish { get { return !IsGenerating && Initialized; } }

            internal bool CanDoCancel { get { return !IsGenerating; } }

            internal SqlObjectWizard WizardForm { get { return _wizard; } }

            internal Panel Container { get { return _panel; } }

            #endregion

            #region IWizardStep membles

            /// <summary>
            /// The explicit interface members only forward to the internal members above, so the
            /// button rules live in one place.
            /// </summary>
            bool IWizardStep.CanDoPrevious
            {
                get { return this.CanDoPrevious; }
            }

            bool IWizardStep.CanDoNext
            {
                get { return this.CanDoNext; }
            }

            bool IWizardStep.CanDoFinish
            {
                get { return this.CanDoFinish; }
            }

            bool IWizardStep.CanDoCancel
            {
                get { return this.CanDoCancel; }
            }

            Form IWizardStep.Dialog
            {
                get { return this.WizardForm; }
            }

            Panel IWizardStep.Container
            {
                get { return this.Container; }
            }

            void IWizardStep.LoadData()
            {
                this.LoadStepData();
            }

            /// <summary>
            /// The as-cast passes null if the host form is not a SqlObjectWizard.
            /// </summary>
            void IWizardStep.InitializeComponent(Panel content, Form form)
            {
                this.DataWizard_LoadDatabaseInfo(content, form as SqlObjectWizard);
            }

            IWizardStep IWizardStep.PreviousStep()
            {
                return this.PrevForm();
            }

            IWizardStep IWizardStep.NextStep()
            {
                return null;
            }

            bool IWizardStep.FinishStep()
            {
                return this.CompleteWizard();
            }

            /// <summary>
            /// Cancel is routed to OnNext, and its bool result is what the host receives.
            /// </summary>
            bool IWizardStep.CancelStep()
            {
                return this.OnNext();
            }

            #endregion

            #region UI Event Methods

            /// <summary>
            /// Tree view after check
            /// </summary>
            /// <param name="e">e</param>
            private void HandleAfterCheck(TreeViewEventArgs e)
            {
                // WinForms reports Action Unknown when Checked is set from code, which is what
                // CheckChildNodes and UpdateParentNodes do. Returning here stops those changes
                // from cascading again, so only a user's click starts propagation.
                if (e.Action == TreeViewAction.Unknown)
                {
                    return;
                }

                // Children are set first, then ancestors are recomputed from the clicked node's
                // siblings.
                this.CheckChildNodes(e.Node);
                this.UpdateParentNodes(e.Node);
            }

            /// <summary>
            /// Updates the check state of the parent nodes
            /// </summary>
            /// <param name="node">treeview node</param>
            private void UpdateParentNodes(TreeNode node)
            {
                // A root node has no parent to update, which also ends the upward recursion.
                if (node == null || node.Parent == null)
                {
                    return;
                }

                bool state = node.Checked;

                // Finds the first sibling whose state differs from this node; if none is found,
                // state keeps the node's own value.
                foreach (TreeNode child in node.Parent.Nodes)
                {
                    if ((child != node) && (child.Checked != state))
                    {
                        state = child.Checked;
                        break;
                    }
                }

                // Mixed siblings: for example, parent with A checked, B unchecked and C just
                // checked gives state false. A checked parent is then cleared and the check
                // continues upward; an already unchecked parent stops the walk.
                if (state != node.Checked)
                {
                    if (node.Parent.Checked)
                    {
                        node.Parent.Checked = false;
                        this.UpdateParentNodes(node.Parent);
                    }
                }
                else
                {
                    // All siblings agree, so the parent takes their shared state; for example,
                    // checking the last unchecked child checks the parent and then re-evaluates
                    // the grandparent.
                    if ((state == node.Checked) && (node.Parent.Checked != state))
                    {
                        node.Parent.Checked = state;
                        this.UpdateParentNodes(node.Parent);
                    }
                }
            }

            /// <summary>
            /// tree view checked nodes
            /// </summary>
            /// <param name="treeNode">tree view node</param>
            private void CheckChildNodes(TreeNode treeNode)
            {
                // Leaf nodes and null end the downward recursion.
                if (treeNode == null || treeNode.Nodes.Count <= 0)
                {
                    return;
                }

                foreach (TreeNode item in treeNode.Nodes)
                {
                    // Only children whose state differs are changed and recursed into, so a child
                    // that already matches keeps its descendants untouched.
                    if (item.Checked != treeNode.Checked)
                    {
                        item.Checked = treeNode.Checked;

                        this.CheckChildNodes(item);
                    }
                }
            }

            #endregion

            #region DataSource Data Operator Methods

            /// <summary>
            /// load connection information
            /// </summary>
            private void ShowConnectionInfo(DataSource dataSource, DataProvider dataProvider, string connectionString)
            {
                // No provider or an empty connection string shows the NotSpecified text, and no
                // description is built.
                if (dataProvider == null || string.IsNullOrEmpty(connectionString))
                {
                    this.m_connectionInfoBox.Text = WizardResources.NotSpecified;

                    return;
                }
                // Each branch calls DescribeConnection with NotSpecified as its second argument.
                if (DataProvider.SqlDataProvider.Equals(dataProvider))
                {
                    this.m_connectionInfoBox.Text = Telremex.Data.VSPEditor.DbProviders.GenericProvider.DescribeConnection(
                        connectionString, WizardResources.NotSpecified);

                    return;
                }
                // The extended providers can be null, so each one is null-checked before Equals is
                // called on it.
                if (ExtendedDataProviders.OracleDataProvider != null && ExtendedDataProviders.OracleDataProvider.Equals(dataProvider))
                {
                    this.m_connectionInfoBox.Text = Telremex.Data.VSPEditor.DbProviders.GenericProvider.DescribeConnection(
                        connectionString, WizardResources.NotSpecified);

                    return;
                }
                if (ExtendedDataProviders.MicrosoftDataProvider != null && ExtendedDataProviders.MicrosoftDataProvider.Equals(dataProvider))
                {
                    this.m_connectionInfoBox.Text = Telremex.Data.VSPEditor.DbProviders.GenericProvider.DescribeConnection(
                        connectionString, WizardResources.NotSpecified);

                    return;
                }
                if (ExtendedDataProviders.DataDirectProvider != null && ExtendedDataProviders.DataDirectProvider.Equals(dataProvider))
                {
                    this.m_connectionInfoBox.Text = Telremex.Data.VSPEditor.DbProviders.GenericProvider.DescribeConnection(
                        connectionString, WizardResources.NotSpecified);

                    return;
                }
                if (dataSource != null && dataSource.Equals(DataSource.SqlDataSource))
                {
                    this.m_connectionInfoBox.Text = Telremex.Data.VSPEditor.DbProviders.GenericProvider.DescribeConnection(
                        connectionString, WizardResources.NotSpecified);

                    return;
                }

                // Any provider not matched above still gets a description built from the
                // connection string.
                this.m_connectionInfoBox.Text = Telremex.Data.VSPEditor.DbProviders.GenericProvider.DescribeConnection(
                        connectionString, WizardResources.NotSpecified);
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// Shows the text container.
            /// </summary>
            /// <param name="text">Text</param>
            private void ShowTextContainer(string text)
            {
                // Sets the message, shows the panel, then invalidates _panel so it is repainted.
                this.lblLoadingInfo.Text = text;
                this.pnlMessage.Visible = true;
                this._panel.Invalidate();
            }

            /// <summary>
            /// Shows the text container.
            /// </summary>
            private void ShowTextContainer()
            {
                // Shows the panel again only if a message was set earlier; an empty or null label
                // keeps it hidden.
                this.pnlMessage.Visible = !string.IsNullOrEmpty(this.lblLoadingInfo.Text);
            }

            /// <summary>
            /// Hides the container.
            /// </summary>
            private void HideTextContainer()
            {
                this.pnlMessage.Visible = false;
            }

            #endregion

            private partial class NodeItem
            {
                /// <summary>
                /// Holds a value together with its display name; Name starts as an empty string
                /// rather than null.
                /// </summary>
                public object Value;
                public string Name = string.Empty;
            }
        }
    }
}

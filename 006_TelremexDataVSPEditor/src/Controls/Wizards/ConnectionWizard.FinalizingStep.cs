/*
 * The finalizing page of the connection wizard. It keeps a checkbox tree consistent in both
 * directions, fills a description label from the chosen data provider and connection string, and
 * shows or hides a message panel. It also answers the wizard host through an explicit IWizardStep
 * implementation. The button-state properties return stored flags, and LoadData, FinishStep,
 * CancelStep and PreviousStep hand off to ReloadData, UpdateData, CancelUpdate and
 * CreatePreviousStep.
 */
using System;
using System.ComponentModel;
using System.Management;
using System.Management.Instrumentation;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Microsoft.Data.ConnectionUI;

namespace Telremex.Data.VSPEditor.Controls.Wizards
{
    partial class ConnectionWizard
    {
        /// <summary>
        /// 連線精靈的完成頁面。
        /// </summary>
        private partial class FinalizingStep : IWizardStep
        {
            /// <summary>
            /// 處理樹狀節點勾選後的連動。
            /// </summary>
            /// <param name="e">樹狀檢視事件參數。</param>
            private void HandleAfterCheck(System.Windows.Forms.TreeViewEventArgs e)
            {
                // Setting Checked from code raises AfterCheck again with Action Unknown. Returning
                // here keeps the cascade's own assignments below from each starting a fresh
                // cascade, so only user-driven checks propagate.
                if (e.Action == TreeViewAction.Unknown)
                {
                    return;
                }
                // Descendants are brought in line first, then ancestors are reconciled from the
                // changed node's siblings.
                CheckChildNodes(e.Node);
                CheckParentNode(e.Node);
            }

            /// <summary>
            /// 依同層節點的勾選狀態更新上層節點。
            /// </summary>
            /// <param name="node">已變更的節點。</param>
            private void CheckParentNode(System.Windows.Forms.TreeNode node)
            {
                if (node == null || node.Parent == null)
                {
                    return;
                }
                // isChecked starts as the node's own state and switches to the first sibling that
                // disagrees, so after the loop it differs from node.Checked only when the siblings
                // are mixed.
                bool isChecked = node.Checked;
                foreach (System.Windows.Forms.TreeNode sibling in node.Parent.Nodes)
                {
                    if (sibling != node && sibling.Checked != isChecked)
                    {
                        isChecked = sibling.Checked;
                        break;
                    }
                }
                // With mixed siblings, the parent must be unchecked. For example, if children A, B
                // and C are all checked and the user unchecks B, A disagrees, the checked parent
                // is cleared, and the climb continues to the grandparent. If the parent is already
                // unchecked, nothing above it is touched.
                if (isChecked != node.Checked)
                {
                    if (node.Parent.Checked)
                    {
                        node.Parent.Checked = false;
                        CheckParentNode(node.Parent);
                        return;
                    }
                }
                else if (isChecked == node.Checked && node.Parent.Checked != isChecked)
                {
                    node.Parent.Checked = isChecked;
                    CheckParentNode(node.Parent);
                }
            }

            /// <summary>
            /// 將節點的勾選狀態套用到所有子節點。
            /// </summary>
            /// <param name="node">已變更的節點。</param>
            private void CheckChildNodes(System.Windows.Forms.TreeNode node)
            {
                // A null node or a leaf ends the recursion.
                if (node == null || node.Nodes.Count <= 0)
                {
                    return;
                }
                foreach (System.Windows.Forms.TreeNode child in node.Nodes)
                {
                    // Only children whose state actually changes are recursed into. A child that
                    // already matches is left as is, together with its own descendants.
                    if (child.Checked != node.Checked)
                    {
                        child.Checked = node.Checked;
                        CheckChildNodes(child);
                    }
                }
            }

            /// <summary>
            /// 依資料來源與提供者顯示連線說明。
            /// </summary>
            /// <param name="source">資料來源。</param>
            /// <param name="provider">資料提供者。</param>
            /// <param name="connectionString">連線字串。</param>
            private void UpdateConnectionDescription(Microsoft.Data.ConnectionUI.DataSource source, Microsoft.Data.ConnectionUI.DataProvider provider, string connectionString)
            {
                // A missing provider or an empty connection string gives the fallback text without
                // calling any describer.
                if (provider == null || string.IsNullOrEmpty(connectionString))
                {
                    m_DescriptionLabel.Text = WizardResources.Messages.NoDescription;
                    return;
                }
                // Providers are matched in a fixed order: SQL Server, then the optional SQL CE,
                // OLE DB and ODBC providers. Each describer receives the connection string, the
                // fallback text and the wizard's SqlDataObjects.
                if (Microsoft.Data.ConnectionUI.DataProvider.SqlDataProvider.Equals(provider))
                {
                    m_DescriptionLabel.Text = Telremex.Data.VSPEditor.DbProviders.SqlServerDescriber.GetDescription(connectionString, WizardResources.Messages.NoDescription, m_Wizard.SqlDataObjects);
                    return;
                }
                // The additional providers may be null, so each is tested before Equals is called
                // on it.
                if (AdditionalDataProviders.SqlCeProvider != null && AdditionalDataProviders.SqlCeProvider.Equals(provider))
                {
                    m_DescriptionLabel.Text = Telremex.Data.VSPEditor.DbProviders.SqlCeDescriber.GetDescription(connectionString, WizardResources.Messages.NoDescription, m_Wizard.SqlDataObjects);
                    return;
                }
                if (AdditionalDataProviders.OleDbProvider != null && AdditionalDataProviders.OleDbProvider.Equals(provider))
                {
                    m_DescriptionLabel.Text = Telremex.Data.VSPEditor.DbProviders.OleDbDescriber.GetDescription(connectionString, WizardResources.Messages.NoDescription, m_Wizard.SqlDataObjects);
                    return;
                }
                if (AdditionalDataProviders.OdbcProvider != null && AdditionalDataProviders.OdbcProvider.Equals(provider))
                {
                    m_DescriptionLabel.Text = Telremex.Data.VSPEditor.DbProviders.OdbcDescriber.GetDescription(connectionString, WizardResources.Messages.NoDescription, m_Wizard.SqlDataObjects);
                    return;
                }
                // When no known provider matches, the data source decides. A SQL data source still
                // uses the SQL Server describer.
                if (Microsoft.Data.ConnectionUI.DataSource.SqlDataSource.Equals(source))
                {
                    m_DescriptionLabel.Text = Telremex.Data.VSPEditor.DbProviders.SqlServerDescriber.GetDescription(connectionString, WizardResources.Messages.NoDescription, m_Wizard.SqlDataObjects);
                    return;
                }
                // Anything else falls back to the OLE DB describer.
                m_DescriptionLabel.Text = Telremex.Data.VSPEditor.DbProviders.OleDbDescriber.GetDescription(connectionString, WizardResources.Messages.NoDescription, m_Wizard.SqlDataObjects);
            }

            /// <summary>
            /// 顯示訊息。
            /// </summary>
            /// <param name="message">訊息內容。</param>
            private void ShowMessage(string message)
            {
                m_MessageTextBox.Text = message;
                m_MessagePanel.Visible = true;
                // Invalidating the content panel makes it repaint after the message panel appears.
                m_ContentPanel.Invalidate();
            }

            /// <summary>
            /// 有訊息內容時顯示訊息。
            /// </summary>
            private void ShowMessage()
            {
                // Restores the panel only when text is still present. HideMessage leaves the text
                // in place, so this overload can bring the same message back.
                m_MessagePanel.Visible = !string.IsNullOrEmpty(m_MessageTextBox.Text);
            }

            /// <summary>
            /// 隱藏訊息。
            /// </summary>
            private void HideMessage()
            {
                m_MessagePanel.Visible = false;
            }

            /// <summary>
            /// 取得能否使用上一步按鈕。
            /// </summary>
            bool IWizardStep.CanDoPrevious
            {
                get
                {
                    // These button-state flags are fields that other members of the step set. The
                    // wizard host only reads them through the interface.
                    return m_CanDoPrevious;
                }
            }

            /// <summary>
            /// 取得能否使用下一步按鈕。
            /// </summary>
            bool IWizardStep.CanDoNext
            {
                get
                {
                    return m_CanDoNext;
                }
            }

            /// <summary>
            /// 取得能否使用完成按鈕。
            /// </summary>
            bool IWizardStep.CanDoFinish
            {
                get
                {
                    return m_CanDoFinish;
                }
            }

            /// <summary>
            /// 取得能否使用取消按鈕。
            /// </summary>
            bool IWizardStep.CanDoCancel
            {
                get
                {
                    return m_CanDoCancel;
                }
            }

            /// <summary>
            /// 取得本類別用於內容的 Windows Form 物件。
            /// </summary>
            System.Windows.Forms.Form IWizardStep.Dialog
            {
                get
                {
                    // The step's dialog is the owning wizard form itself.
                    return m_Wizard;
                }
            }

            /// <summary>
            /// 取得用於顯示本類別內容的容器。
            /// </summary>
            System.Windows.Forms.Panel IWizardStep.Container
            {
                get
                {
                    return m_Container;
                }
            }

            /// <summary>
            /// 讀取資料。
            /// </summary>
            void IWizardStep.LoadData()
            {
                // Loading always goes through ReloadData, so re-entering the page refreshes its
                // contents.
                ReloadData();
            }

            /// <summary>
            /// 初始化內容參考。
            /// </summary>
            /// <param name="content">用於顯示內容的容器。</param>
            /// <param name="form">用於內容的 Windows Form 物件。</param>
            void IWizardStep.InitializeComponent(System.Windows.Forms.Panel content, System.Windows.Forms.Form form)
            {
                InitializeControl(content, form as ConnectionWizard);
            }

            /// <summary>
            /// 取得前一步的精靈步驟。
            /// </summary>
            /// <returns>前一步的精靈步驟。</returns>
            IWizardStep IWizardStep.PreviousStep()
            {
                // Going back builds a new previous step through CreatePreviousStep.
                return CreatePreviousStep();
            }

            /// <summary>
            /// 取得下一步的精靈步驟。
            /// </summary>
            /// <returns>下一步的精靈步驟。</returns>
            IWizardStep IWizardStep.NextStep()
            {
                // This is the last page, so there is no next step to return.
                return null;
            }

            /// <summary>
            /// 完成工作。
            /// </summary>
            /// <returns>成功則為 true；否則為 false。</returns>
            bool IWizardStep.FinishStep()
            {
                // Finish succeeds only when UpdateData reports true.
                return UpdateData();
            }

            /// <summary>
            /// 取消工作。
            /// </summary>
            /// <returns>成功則為 true；否則為 false。</returns>
            bool IWizardStep.CancelStep()
            {
                // The result of CancelUpdate decides whether cancelling is accepted.
                return CancelUpdate();
            }

            /// <summary>
            /// 含顯示文字的資料項目。
            /// </summary>
            private class ObjectItem
            {
                /// <summary>
                /// Pairs display text with an arbitrary value. Value defaults to null, and Text
                /// defaults to an empty string rather than null.
                /// </summary>
                public object Value;
                public string Text = string.Empty;

                public ObjectItem()
                {
                }

                /// <summary>
                /// Stores the text and value exactly as passed; neither argument is checked.
                /// </summary>
                public ObjectItem(string text, object value)
                {
                    Text = text;
                    Value = value;
                }
            }
        }
    }
}

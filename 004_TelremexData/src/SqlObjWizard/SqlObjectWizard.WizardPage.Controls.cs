/*
 * Runs the controls of a wizard page where the user picks a data source, a data provider, a
 * connection string and a name. Choosing the OLE DB provider for an Oracle or SQL source can
 * switch the selection to the matching native provider after a confirmation, and a provider change
 * rewrites any existing connection string into that provider's form. The provider list is
 * owner-drawn and shows the highlighted provider's description in a tooltip. Browsing locks the
 * source, provider and browse controls and hands a snapshot of the three selections to a
 * background worker. ShowConnectionDialog opens the standard connection dialog and returns its
 * string, or an empty string.
 */
namespace Telremex.Data.SqlObjWizard {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.VisualStudio.TemplateWizard;
    using Telremex.Data;
    using Telremex.Data.VSPEditor.Controls;
    using Telremex.Data.VSPEditor;
    using Microsoft.Data.ConnectionUI;
    
    
    internal partial class SqlObjectWizard {
        
        private partial class WizardPage : IWizardStep {
            
            /// <summary>
            /// System.Windows.Forms.ComboBox
            /// </summary>
            internal ComboBox DataSourceBox;
            
            /// <summary>
            /// System.Windows.Forms.ComboBox
            /// </summary>
            internal ComboBox ProviderBox;
            
            /// <summary>
            /// System.Windows.Forms.TextBox
            /// </summary>
            internal TextBox ConnectionStringBox;
            
            /// <summary>
            /// System.Windows.Forms.Button
            /// </summary>
            internal Button BrowseButton;
            
            /// <summary>
            /// System.Windows.Forms.CheckBox
            /// </summary>
            internal CheckBox UseDefaultNameCheckBox;
            
            /// <summary>
            /// System.Windows.Forms.TextBox
            /// </summary>
            internal TextBox NameTextBox;
            
            /// <summary>
            /// System.Windows.Forms.CheckBox
            /// </summary>
            internal CheckBox NameOptionCheckBox;
            
            /// <summary>
            /// Microsoft.Data.ConnectionUI.DataSource
            /// </summary>
            internal DataSource CurrentDataSource;
            
            /// <summary>
            /// Microsoft.Data.ConnectionUI.DataProvider
            /// </summary>
            internal DataProvider CurrentDataProvider;
            
            /// <summary>
            /// Shown by ProviderBox_DrawItem with the highlighted provider's description, and
            /// hidden by ProviderBox_DropDownClosed.
            /// </summary>
            private ToolTip ProviderToolTip;
            
            /// <summary>
            /// Started by BrowseButton_Click only when idle, with a DataSourceEntity built from the
            /// current selections as its argument.
            /// </summary>
            private BackgroundWorker LoadWorker;
            
            /// <summary>
            /// Reset to false each time a browse starts.
            /// </summary>
            internal bool IsLoaded { get; set; }
            
            private void ProviderBox_SelectedIndexChanged(object sender, 

                    EventArgs e) {
                // An index of -1 means no provider is selected, so browsing is disabled in the
                // else branch.
                if ((ProviderBox.SelectedIndex > -1)) {
                    // If the user accepts, assigning SelectedItem raises this handler again for
                    // the native provider, so the return leaves the string conversion to that
                    // nested call. If the user declines, OLE DB stays selected and the code falls
                    // through.
                    if (ProviderBox.SelectedItem.Equals(DataProvider.OleDBDataProvider)) {
                        if (DataSourceBox.SelectedItem.Equals(DataSource.OracleDataSource)) {
                            if ((WizardServices.Session.Dialogs.Confirm(WizardResources.Caption, string.Format(WizardResources.ChangeProviderQuestion, DataProvider.OracleDataProvider.DisplayName)) == System.Windows.Forms.DialogResult.OK)) {
                                ProviderBox.SelectedItem = DataProvider.OracleDataProvider;
                                return;
                            }
                        }
                        else {
                            // The && short-circuits, so the question is only asked when the source
                            // is SQL.
                            if ((DataSourceBox.SelectedItem.Equals(DataSource.SqlDataSource)
                                        && WizardServices.Session.Dialogs.Confirm(WizardResources.Caption, string.Format(WizardResources.ChangeProviderQuestion, DataProvider.SqlDataProvider.DisplayName)) == System.Windows.Forms.DialogResult.OK)) {
                                ProviderBox.SelectedItem = DataProvider.SqlDataProvider;
                                return;
                            }
                        }
                    }
                    BrowseButton.Enabled = true;
                    BrowseButton.Focus();
                }
                else {
                    BrowseButton.Enabled = false;
                }
                // Conversion runs only when the provider actually changes, so reselecting the same
                // provider leaves the text alone.
                if ((CurrentDataProvider != ProviderBox.SelectedItem)) {
                    CurrentDataProvider = (ProviderBox.SelectedItem as DataProvider);
                    // An empty connection string is left empty.
                    if (!string.IsNullOrEmpty(ConnectionStringBox.Text)) {
                        if ((CurrentDataProvider == DataProvider.OleDBDataProvider)) {
                            // For OLE DB only a SQL source is converted. OLE DB with any other
                            // source keeps the text as it is.
                            if ((CurrentDataSource == DataSource.SqlDataSource)) {
                                ConnectionStringBox.Text = Telremex.Data.VSPEditor.DbProviders.OleDbProvider.SqlServer.FromConnectionString(ConnectionStringBox.Text);
                                return;
                            }
                        }
                        else {
                            if ((CurrentDataProvider == DataProvider.OracleDataProvider)) {
                                // Rewrites the current text into the Oracle provider's form.
                                ConnectionStringBox.Text = Telremex.Data.VSPEditor.DbProviders.OracleProvider.FromConnectionString(ConnectionStringBox.Text);
                            }
                            else {
                                if ((CurrentDataProvider == DataProvider.SqlDataProvider)) {
                                    // Rewrites the current text into the SQL provider's form.
                                    ConnectionStringBox.Text = Telremex.Data.VSPEditor.DbProviders.SqlProvider.FromConnectionString(ConnectionStringBox.Text);
                                }
                            }
                        }
                    }
                }
            }
            
            private void ProviderBox_DropDownClosed(object sender, 

                    EventArgs e) {
                // Hides the description tooltip so it does not linger after the list closes.
                System.Windows.Forms.ComboBox b = (sender as System.Windows.Forms.ComboBox);
                if ((b != null)) {
                    ProviderToolTip.Hide(b);
                }
            }
            
            private void ProviderBox_DrawItem(object sender, 

                    System.Windows.Forms.DrawItemEventArgs e) {
                // Only draws for ProviderBox and skips the negative index the combo box passes
                // when there is no item to draw.
                if (((sender != ProviderBox) 
                            || (e.Index < 0))) {
                    return;
                }
                string ItemText = ProviderBox.GetItemText(ProviderBox.Items[e.Index]);
                e.DrawBackground();
                // The brush uses the item's foreground colour and is disposed at the end of the
                // block.
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(e.ForeColor)) {
                    e.Graphics.DrawString(ItemText, e.Font, brush, e.Bounds);
                }
                if ((ProviderBox.DroppedDown && ((e.State & System.Windows.Forms.DrawItemState.Selected) 
                            == System.Windows.Forms.DrawItemState.Selected))) {
                    int Top;
                    // The tooltip position is relative to ProviderBox. For example, a client
                    // bottom of 21 and an item bottom of 45 give Top = 66.
                    Top = (ProviderBox.ClientRectangle.Bottom + e.Bounds.Bottom);
                    // ItemText is reused to hold the provider's description for the tooltip.
                    ItemText = WizardHelpers.ProviderInfo.GetDescription(ProviderBox.Items[e.Index] as DataProvider);
                    ProviderToolTip.Show(ItemText, ProviderBox, e.Bounds.Left, Top);
                }
                // Draws the focus rectangle last, over the item text.
                e.DrawFocusRectangle();
            }
            
            private void UseDefaultNameCheckBox_CheckedChanged(object sender, 

                    EventArgs e) {
                if ((sender != UseDefaultNameCheckBox)) {
                    return;
                }
                // One value drives three settings: the name box's Enabled, and both Enabled and
                // Checked on the option box. Unchecking the default-name box therefore also
                // unchecks the option box.
                NameOptionCheckBox.Checked = NameOptionCheckBox.Enabled = (NameTextBox.Enabled = UseDefaultNameCheckBox.Checked);
                // A default is filled in only when the box is empty, so a name the user typed is
                // kept.
                if (string.IsNullOrEmpty(NameTextBox.Text)) {
                    NameTextBox.Text = GetDefaultName();
                }
            }
            
            private void BrowseButton_Click(object sender, 

                    System.EventArgs e) {
                // The three selection controls stay disabled while the worker runs. A second click
                // while it is busy does nothing.
                IsLoaded = false;
                if (!LoadWorker.IsBusy) {
                    BrowseButton.Enabled = ProviderBox.Enabled 
                                = DataSourceBox.Enabled = false;
                    // Passes the selections as a DataSourceEntity, so the worker needs no access
                    // to the controls.
                    LoadWorker.RunWorkerAsync(new DataSourceEntity(

                                DataSourceBox.SelectedItem as DataSource, ProviderBox.SelectedItem as DataProvider, ConnectionStringBox.Text));
                }
            }
            
            private string ShowConnectionDialog() {
                // Both combo boxes need a real selection. Otherwise the method returns
                // String.Empty without showing the dialog.
                if ((((DataSourceBox.SelectedItem is DataSource) 
                            && (ProviderBox.SelectedItem is DataProvider)))) {
                    DataConnectionDialog Dialog = new DataConnectionDialog();
                    // Only the selected source is added, so the dialog offers just that source
                    // with the chosen provider and the current text.
                    Dialog.DataSources.Add((DataSourceBox.SelectedItem as DataSource));
                    Dialog.SelectedDataSource = (DataSourceBox.SelectedItem as DataSource);
                    Dialog.SelectedDataProvider = (ProviderBox.SelectedItem as DataProvider);
                    Dialog.ConnectionString = ConnectionStringBox.Text;
                    Dialog.StartPosition = FormStartPosition.CenterParent;
                    // Returns the dialog's string only when the user confirms with OK.
                    if ((Microsoft.Data.ConnectionUI.DataConnectionDialog.Show(Dialog) == System.Windows.Forms.DialogResult.OK)) {
                        string connectionString;
                        connectionString = Dialog.ConnectionString;
                        // When OLE DB is used for a SQL source and GetProviderName finds no
                        // provider name in the string, SQLOLEDB is prefixed. For example, "Data
                        // Source=.;Integrated Security=SSPI" becomes "Provider=SQLOLEDB;Data
                        // Source=.;Integrated Security=SSPI".
                        if ((!string.IsNullOrEmpty(connectionString) 
                                    && ((Dialog.SelectedDataProvider == DataProvider.OleDBDataProvider) 
                                    && (string.IsNullOrEmpty(Telremex.Data.VSPEditor.DbProviders.OleDbProvider.GetProviderName(connectionString)) && (Dialog.SelectedDataSource == DataSource.SqlDataSource))))) {
                            connectionString = ("Provider=SQLOLEDB;" + connectionString);
                        }
                        return connectionString;
                    }
                }
                // Returned on cancel or when either selection is missing. Callers cannot tell
                // these two cases apart.
                return String.Empty;
            }
        }
    }
}

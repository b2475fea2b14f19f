/*
 * Handles events for the wizard step where the user picks a data source, a data provider and a
 * connection string. Changing the provider may offer to switch from OLE DB to the native Oracle or
 * SQL provider for the chosen source. It also toggles the Next button and rewrites the connection
 * text for the new provider. The provider combo is owner-drawn and shows a description tooltip for
 * the highlighted item while its list is open; the tooltip is hidden when the list closes.
 * Building a connection string disables the Next button and both combos and hands the current
 * source, provider and text to a background worker.
 */
namespace Telremex.Data.VSPEditor.Controls.Wizards {

    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Microsoft.Data.ConnectionUI;

    internal partial class ConnectionWizard : WizardForm {

        /// <summary>
        /// Step to specify source info options.
        /// </summary>
        private partial class SpecifySourceInfoStep : IWizardStep {

            /// <summary>
            /// If the user confirms the prompt, assigning SelectedItem raises this handler again,
            /// so the return leaves the rest of the work to that nested call. If the user declines,
            /// execution falls through with OLE DB kept and Next enabled.
            /// </summary>
            private void DataProvider_SelectedIndexChanged(object sender, EventArgs e) {
                if (cboDataProvider.SelectedIndex > -1) {
                    if (cboDataProvider.SelectedItem.Equals(DataProvider.OleDBDataProvider)) {
                        if (cboDataSource.SelectedItem.Equals(DataSource.OracleDataSource)) {
                            if (Utility.Dialogs.MessageBox(Resources.WIZARD_COMPAREDBOBJECT_DBPROVIDER_MSG1, string.Format(Resources.WIZARD_COMPAREDBOBJECT_DBPROVIDER_MSG2, DataProvider.OracleDataProvider.DisplayName)) == DialogResult.OK) {
                                cboDataProvider.SelectedItem = DataProvider.OracleDataProvider;
                                return;
                            }
                        } else if (cboDataSource.SelectedItem.Equals(DataSource.SqlDataSource)) {
                            if (Utility.Dialogs.MessageBox(Resources.WIZARD_COMPAREDBOBJECT_DBPROVIDER_MSG1, string.Format(Resources.WIZARD_COMPAREDBOBJECT_DBPROVIDER_MSG2, DataProvider.SqlDataProvider.DisplayName)) == DialogResult.OK) {
                                cboDataProvider.SelectedItem = DataProvider.SqlDataProvider;
                                return;
                            }
                        }
                    }
                    btnNext.Enabled = true;
                    btnNext.Focus();
                } else {
                    btnNext.Enabled = false;
                }
                // selectedDataProvider caches the last provider, so the text is adapted only when
                // the selection actually changes. With no selection it becomes null and no branch
                // matches. Under OLE DB the text is rewritten only when the cached
                // selectedDataSource is the SQL source.
                if (selectedDataProvider != cboDataProvider.SelectedItem) {
                    selectedDataProvider = cboDataProvider.SelectedItem as DataProvider;
                    if (!string.IsNullOrEmpty(txtDataSource.Text)) {
                        if (selectedDataProvider == DataProvider.OleDBDataProvider) {
                            if (selectedDataSource == DataSource.SqlDataSource) {
                                txtDataSource.Text = DbProviders.OleDb.SqlServer.AdaptConnectionString(txtDataSource.Text);
                            }
                        } else if (selectedDataProvider == DataProvider.OracleDataProvider) {
                            txtDataSource.Text = DbProviders.Oracle.AdaptConnectionString(txtDataSource.Text);
                        } else if (selectedDataProvider == DataProvider.SqlDataProvider) {
                            txtDataSource.Text = DbProviders.SqlClient.AdaptConnectionString(txtDataSource.Text);
                        }
                    }
                }
            }

            /// <summary>
            /// Hides the tooltip that dropDown_DrawItem shows, so it does not linger once the list
            /// is closed.
            /// </summary>
            private void dropDown_DropDownClosed(object sender, EventArgs e) {
                ComboBox comboBox = sender as ComboBox;
                if (comboBox != null) {
                    providerToolTip.Hide(comboBox);
                }
            }

            private void dropDown_DrawItem(object sender, DrawItemEventArgs e) {
                // Only the provider combo is drawn here, and index -1 (no item to draw) is
                // skipped.
                if (sender != cboDataProvider || e.Index < 0) {
                    return;
                }

                string itemText = cboDataProvider.GetItemText(cboDataProvider.Items[e.Index]);
                e.DrawBackground();
                using (SolidBrush textBrush = new SolidBrush(e.ForeColor)) {
                    e.Graphics.DrawString(itemText, e.Font, textBrush, e.Bounds);
                }
                if (cboDataProvider.DroppedDown && (e.State & DrawItemState.Selected) == DrawItemState.Selected) {
                    int topPos;
                    // The tooltip's vertical offset adds the combo's client bottom to the item's
                    // bottom. For example, 21 + 34 puts the description at y = 55, relative to the
                    // combo.
                    topPos = cboDataProvider.ClientRectangle.Bottom + e.Bounds.Bottom;

                    itemText = DbProviderDescriptions.GetDescription(cboDataProvider.Items[e.Index] as DataProvider);
                    providerToolTip.Show(itemText, cboDataProvider, e.Bounds.Left, topPos);
                }
                e.DrawFocusRectangle();
            }

            private void chkInitialCatalog_CheckedChanged(object sender, EventArgs e) {
                if (sender != chkInitialCatalog) {
                    return;
                }
                // A single chained assignment: checking the box enables the catalog text and the
                // Windows authentication box and checks it, while unchecking clears and disables
                // both.
                chkWindowsAuthentication.Checked = chkWindowsAuthentication.Enabled = txtInitialCatalog.Enabled = chkInitialCatalog.Checked;
                if (string.IsNullOrEmpty(txtInitialCatalog.Text)) {
                    txtInitialCatalog.Text = GetDefaultCatalog();
                }
            }

            private void ConnectionString_Building(object sender, EventArgs e) {
                IsComparing = false;
                // The IsBusy guard avoids a second RunWorkerAsync while a run is in progress. The
                // controls disabled here are not re-enabled in this method.
                if (!comparisonWorker.IsBusy) {
                    btnNext.Enabled = cboDataProvider.Enabled = cboDataSource.Enabled = false;
                    comparisonWorker.RunWorkerAsync(
                        new ConnectionInfo(
                            cboDataSource.SelectedItem as DataSource,
                            cboDataProvider.SelectedItem as DataProvider,
                            txtDataSource.Text
                        )
                    );
                }
            }

            /// <summary>
            /// Returns an empty string when either combo lacks a typed item or the dialog is not
            /// closed with OK.
            /// </summary>
            private string GetConnectionString() {
                if (cboDataSource.SelectedItem is DataSource && cboDataProvider.SelectedItem is DataProvider) {
                    ConnectionDialog dialog = new ConnectionDialog();
                    // Only the selected source is added, so the dialog offers just that one.
                    dialog.DataSources.Add(
                        cboDataSource.SelectedItem as DataSource
                    );
                    dialog.SelectedDataSource = cboDataSource.SelectedItem as DataSource;
                    dialog.SelectedDataProvider = cboDataProvider.SelectedItem as DataProvider;
                    dialog.ConnectionString = txtDataSource.Text;
                    dialog.StartPosition = FormStartPosition.CenterParent;
                    if (DataConnectionDialog.Show(dialog) == DialogResult.OK) {
                        string connectionString = dialog.ConnectionString;
                        // An OLE DB string for the SQL source that has no provider gets SQLOLEDB
                        // prepended. For example, "Data Source=.;Integrated Security=SSPI" becomes
                        // "Provider=SQLOLEDB;Data Source=.;Integrated Security=SSPI".
                        if (!string.IsNullOrEmpty(connectionString) && dialog.SelectedDataProvider == DataProvider.OleDBDataProvider && string.IsNullOrEmpty(DbProviders.OleDb.GetProvider(connectionString)) && dialog.SelectedDataSource == DataSource.SqlDataSource) {
                            connectionString = @"Provider=SQLOLEDB;" + connectionString;
                        }
                        return connectionString;
                    }
                }
                return string.Empty;
            }
        }

    }

}

namespace Telremex.Data.VSPEditor90.Controls.Wizards {
    internal partial class DataAccessWizard : Telremex.Data.VSPEditor.Controls.WizardBase {
        private partial class ConnectionStep : Telremex.Data.VSPEditor.Controls.IWizardStep {
            private void DataProviderComboBox_SelectedIndexChanged(object sender, System.EventArgs e) {
                if (dataProviderComboBox.SelectedIndex > -1) {
                    if (dataProviderComboBox.SelectedItem.Equals(Microsoft.Data.ConnectionUI.DataProvider.OleDBDataProvider)) {
                        if (dataSourceComboBox.SelectedItem.Equals(Microsoft.Data.ConnectionUI.DataSource.OracleDataSource)) {
                            if (EditorPackage.Instance.Dialogs.ShowQuestion(Resources.ChangeProviderCaption, string.Format(Resources.ChangeProviderMessage, Microsoft.Data.ConnectionUI.DataProvider.OracleDataProvider.DisplayName)) == System.Windows.Forms.DialogResult.OK) {
                                dataProviderComboBox.SelectedItem = Microsoft.Data.ConnectionUI.DataProvider.OracleDataProvider;
                                return;
                            }
                        } else if (dataSourceComboBox.SelectedItem.Equals(Microsoft.Data.ConnectionUI.DataSource.SqlDataSource)
                            && EditorPackage.Instance.Dialogs.ShowQuestion(Resources.ChangeProviderCaption, string.Format(Resources.ChangeProviderMessage, Microsoft.Data.ConnectionUI.DataProvider.SqlDataProvider.DisplayName)) == System.Windows.Forms.DialogResult.OK) {
                            dataProviderComboBox.SelectedItem = Microsoft.Data.ConnectionUI.DataProvider.SqlDataProvider;
                            return;
                        }
                    }
                    connectButton.Enabled = true;
                    connectButton.Focus();
                }
                else {
                    connectButton.Enabled = false;
                }

                if (currentDataProvider != dataProviderComboBox.SelectedItem) {
                    currentDataProvider = dataProviderComboBox.SelectedItem as Microsoft.Data.ConnectionUI.DataProvider;
                    if (!string.IsNullOrEmpty(connectionStringTextBox.Text)) {
                        if (currentDataProvider == Microsoft.Data.ConnectionUI.DataProvider.OleDBDataProvider) {
                            if (selectedDataSource == Microsoft.Data.ConnectionUI.DataSource.SqlDataSource) {
                                connectionStringTextBox.Text
                                    = Telremex.Data.VSPEditor90.DbProviders.OleDbProvider.Converter.ToOleDbConnectionString(connectionStringTextBox.Text);
                                return;
                            }
                        }
                        else {
                            if (currentDataProvider == Microsoft.Data.ConnectionUI.DataProvider.OracleDataProvider) {
                                connectionStringTextBox.Text
                                    = Telremex.Data.VSPEditor90.DbProviders.OracleProvider.ConvertConnectionString(connectionStringTextBox.Text);
                                return;
                            }
                            if (currentDataProvider == Microsoft.Data.ConnectionUI.DataProvider.SqlDataProvider) {
                                connectionStringTextBox.Text
                                    = Telremex.Data.VSPEditor90.DbProviders.SqlProvider.ConvertConnectionString(connectionStringTextBox.Text);
                            }
                        }
                    }
                }
            }

            private void DataProviderComboBox_DropDownClosed(object sender, System.EventArgs e) {
                System.Windows.Forms.ComboBox b = sender as System.Windows.Forms.ComboBox;
                if (b != null) {
                    providerToolTip.Hide((System.Windows.Forms.IWin32Window)b);
                }
            }

            private void DataProviderComboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e) {
                if ((sender != dataProviderComboBox)
                    || (e.Index < 0)) {
                    return;
                }
                string text = dataProviderComboBox.GetItemText(dataProviderComboBox.Items[e.Index]);
                e.DrawBackground();
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(e.ForeColor)) {
                    e.Graphics.DrawString(
                        text,
                        e.Font,
                        brush,
                        e.Bounds
                        );
                }

                if ((dataProviderComboBox.DroppedDown) &&
                    ((e.State & System.Windows.Forms.DrawItemState.Selected) == System.Windows.Forms.DrawItemState.Selected)) {
                    int y = dataProviderComboBox.ClientRectangle.Bottom + e.Bounds.Bottom;
                    int x = e.Bounds.Left;
                    text = EditorPackage.ProviderInfo.GetDescription(dataProviderComboBox.Items[e.Index] as Microsoft.Data.ConnectionUI.DataProvider);
                    providerToolTip.Show(text, dataProviderComboBox, x, y);
                }

                e.DrawFocusRectangle();
            }

            private void EnableOutputCheckBox_CheckedChanged(object sender, System.EventArgs e) {
                if (sender != enableOutputCheckBox) {
                    return;
                }
                outputOptionCheckBox.Checked = outputOptionCheckBox.Enabled = outputTextBox.Enabled = enableOutputCheckBox.Checked;
                if (string.IsNullOrEmpty(outputTextBox.Text)) {
                    outputTextBox.Text
                        = GetDefaultOutputText();
                }
            }

            private void ConnectButton_Click(object sender, System.EventArgs e) {
                IsConnected = false;
                if (!connectWorker.IsBusy) {
                    connectButton.Enabled = dataProviderComboBox.Enabled
                        = dataSourceComboBox.Enabled = false;
                    connectWorker.RunWorkerAsync(new DataAccessWizard.ConnectionStep.ConnectArguments(
                        dataSourceComboBox.SelectedItem as Microsoft.Data.ConnectionUI.DataSource,
                        dataProviderComboBox.SelectedItem as Microsoft.Data.ConnectionUI.DataProvider,
                        connectionStringTextBox.Text));
                }
            }

            private string EditConnectionString() {
                if (dataSourceComboBox.SelectedItem is Microsoft.Data.ConnectionUI.DataSource
                    && dataProviderComboBox.SelectedItem is Microsoft.Data.ConnectionUI.DataProvider) {
                    ConnectionDialog dialog = new ConnectionDialog();
                    dialog.DataSources.Add(dataSourceComboBox.SelectedItem as Microsoft.Data.ConnectionUI.DataSource);
                    dialog.SelectedDataSource = dataSourceComboBox.SelectedItem as Microsoft.Data.ConnectionUI.DataSource;
                    dialog.SelectedDataProvider = dataProviderComboBox.SelectedItem as Microsoft.Data.ConnectionUI.DataProvider;
                    dialog.ConnectionString = connectionStringTextBox.Text;
                    dialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                    if (Microsoft.Data.ConnectionUI.DataConnectionDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK) {
                        string result = dialog.ConnectionString;
                        if (!string.IsNullOrEmpty(result)) {
                            if ((dialog.SelectedDataProvider == Microsoft.Data.ConnectionUI.DataProvider.OleDBDataProvider)
                                && string.IsNullOrEmpty(Telremex.Data.VSPEditor90.DbProviders.OleDbProvider.GetProviderName(result))
                                && (dialog.SelectedDataSource == Microsoft.Data.ConnectionUI.DataSource.SqlDataSource)) {
                                result = "Provider=SQLOLEDB;" + result;
                            }
                            return result;
                        }
                    }
                }
                return string.Empty;
            }
        }
    }
}

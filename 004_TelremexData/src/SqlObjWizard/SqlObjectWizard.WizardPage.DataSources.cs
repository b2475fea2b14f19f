namespace Telremex.Data.SqlObjWizard
{
    /// <summary>
    /// This class implements the IWizard interface
    /// </summary>
    internal partial class SqlObjectWizard : Telremex.Data.VSPEditor.Controls.WizardBase
    {
        #region Step 1.
        /// <summary>
        /// The class represents step 1
        /// </summary>
        private partial class WizardPage : Telremex.Data.VSPEditor.Controls.IWizardStep
        {
            /// <summary>
            /// Gets the next step. Returns null while the step cannot be left
            /// </summary>
            /// <returns>An object that implements IWizardStep interface</returns>
            internal Telremex.Data.VSPEditor.Controls.IWizardStep GetNextStep()
            {
                
                // Returning null keeps the wizard on this step.
                if (CanMoveNext)
                {
                    // Take the selected items when no value has been stored yet
                    if (CurrentDataSource == null)
                    {
                        // OnDataSourceChanged already sets this, so the box is read only if that
                        // handler has not run.
                        CurrentDataSource = DataSourceBox.SelectedItem as Microsoft.Data.ConnectionUI.DataSource;
                    }
                    if (CurrentDataProvider == null)
                    {
                        CurrentDataProvider = ProviderBox.SelectedItem as Microsoft.Data.ConnectionUI.DataProvider;
                    }
                    ProviderToolTip.Hide(ProviderBox);

                    // FinalizeStep is a shared instance, so its parent is reassigned on every
                    // move.
                    FinalizeStep finalizeStep = FinalizeStep.Instance;
                    finalizeStep.m_parent = this;
                    return finalizeStep;
                }

                return null;
            }

            /// <summary>
            /// Perform additional actions when moving to the next step
            /// </summary>
            /// <returns>Boolean value. Always true</returns>
            internal bool BeforeMoveToNextStep()
            {
                // Cancel the connection test if it is still running
                if (LoadWorker.IsBusy)
                {
                    // CancelAsync only raises a cancellation request and does not wait. The move
                    // to the next step is never blocked.
                    LoadWorker.CancelAsync();
                }
                return true;
            }

            /// <summary>
            /// Loads the list of the available data source types
            /// </summary>
            private void LoadDataSourceTypes()
            {
                // The list is built once and reused, so the order of the data source types stays
                // fixed between loads.
                if (dataSourceList == null)
                {
                    dataSourceList = new System.Collections.Generic.List<Microsoft.Data.ConnectionUI.DataSource>();

                    dataSourceList.Add(Microsoft.Data.ConnectionUI.DataSource.SqlDataSource);
                    dataSourceList.Add(Microsoft.Data.ConnectionUI.DataSource.SqlFileDataSource);
                    dataSourceList.Add(AdditionalDataSources.SqlCeDataSource);
                    dataSourceList.Add(AdditionalDataSources.SecondDataSource);
                    dataSourceList.Add(AdditionalDataSources.ThirdDataSource);
                }
                DataSourceBox.DataSource = dataSourceList;
                DataSourceBox.DisplayMember = "DisplayName";
            }

            /// <summary>
            /// Loads the list of the available data source providers:
            /// </summary>
            private void LoadProviders()
            {
                if (DataSourceBox.SelectedItem is Microsoft.Data.ConnectionUI.DataSource)
                {
                    Microsoft.Data.ConnectionUI.DataSource ds = DataSourceBox.SelectedItem as Microsoft.Data.ConnectionUI.DataSource;

                    if (ds != null)
                    {
                        // Fill the array with the list of the DataProvider objects
                        dataProviders = new Microsoft.Data.ConnectionUI.DataProvider[ds.Providers.Count];
                        // The providers are copied into an array before binding them to the
                        // combobox.
                        ds.Providers.CopyTo(dataProviders, 0);

                        // Fill the combobox
                        ProviderBox.DataSource = dataProviders;
                        ProviderBox.DisplayMember = "DisplayName";
                        return;
                    }
                }
                            // Fill the combobox with an empty value
                ProviderBox.DataSource = null;
            }

            /// <summary>
            /// Test the connection synchronously
            /// </summary>
            private void TestConnection(object sender, System.ComponentModel.DoWorkEventArgs e)
            {
                // This runs on the worker thread. If the argument has another type, Result stays
                // null.
                if (e.Argument is DataSourceEntity)
                {
                    DataSourceEntity arguments = e.Argument as DataSourceEntity;

                    if (TestConnection(arguments.DataSource, arguments.DataProvider, arguments.ConnectionString))
                    {
                        e.Result = boundTestSucceeded;
                    }
                    else
                    {
                        e.Result = boundTestFailed;
                    }
                }
            }

            /// <summary>
            /// Changes the control value
            /// </summary>
            private void ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
            {
                if (e.UserState is string)
                {
                    ShowMessage(e.UserState as string);
                }
            }

            /// <summary>
            /// Changes the control value
            /// </summary>
            private void TestConnectionCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
            {
                // The test is ended before the result is checked, so this happens for every
                // outcome.
                HideMessage();
                if (e.Result is string)
                {
                    if (boundTestSucceeded.Equals(e.Result))
                    {
                        // This is set only here, from a successful test.
                        SelectConnection = true;
                        BrowseButton.Enabled = ProviderBox.Enabled = DataSourceBox.Enabled = true;
                    }
                    else if (boundTestFailed.Equals(e.Result))
                    {
                        WizardServices.Session.Dialogs.ShowError(string.Empty, WizardResources.ConnectionTestFailed);
                        SelectConnection = false;

                        // Enable the input controls again
                        BrowseButton.Enabled = ProviderBox.Enabled = DataSourceBox.Enabled = true;
                    }
                }
            }

            /// <summary>
            /// Starts the connection test when the connection string is unchanged,
            /// otherwise shows the new connection string
            /// </summary>
            private void OnBrowseButtonClick(object sender, System.EventArgs e)
            {
                string connectionString = ShowConnectionDialog();
                // A click whose built string differs from the box only shows the new string. The
                // test starts only on a click where both are equal, so the string tested is the
                // one the user sees.
                if (connectionString == ConnectionStringBox.Text)
                {
                    // RunWorkerAsync throws InvalidOperationException while the worker is busy, so
                    // a click during a running test is ignored.
                    if (!LoadWorker.IsBusy)
                    {
                        // The inputs stay locked until TestConnectionCompleted, so the selection
                        // cannot change during the test.
                        BrowseButton.Enabled = ProviderBox.Enabled = DataSourceBox.Enabled = false;
                        // The selections are read here on the UI thread, because the worker thread
                        // must not touch the controls.
                        LoadWorker.RunWorkerAsync(new DataSourceEntity(
                            DataSourceBox.SelectedItem as Microsoft.Data.ConnectionUI.DataSource,
                            ProviderBox.SelectedItem as Microsoft.Data.ConnectionUI.DataProvider,
                            ConnectionStringBox.Text));
                    }
                }
                else
                {
                    ConnectionStringBox.Text = connectionString;
                }
            }

            /// <summary>
            /// Reloads the providers when another data source type is selected
            /// </summary>
            private void OnDataSourceChanged(object sender, System.EventArgs e)
            {
                // The stored data source always follows the selection.
                CurrentDataSource = DataSourceBox.SelectedItem as Microsoft.Data.ConnectionUI.DataSource;
                LoadProviders();
                // Focus moves to the provider box only when providers were loaded.
                if (ProviderBox.DataSource != null)
                {
                    ProviderBox.Focus();
                }
                // The old connection string belongs to the previous data source type, so it is
                // cleared.
                ConnectionStringBox.Text = string.Empty;
            }
        }
        #endregion Step 1.
    }
}

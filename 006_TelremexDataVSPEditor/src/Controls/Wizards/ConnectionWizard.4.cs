/*
 * Runs the connection-details page of a wizard. It fills the data-source list, rebuilds the
 * provider list whenever the source changes, tests the chosen connection on a BackgroundWorker,
 * and hands off to the finalizing step. A test click disables Back and both combo boxes and passes
 * the source, provider and password to DoWork. RunWorkerCompleted then re-enables them and records
 * the outcome in ConnectionTestSucceeded from the string result. Leaving the page requests
 * cancellation of a running test.
 */
namespace Telremex.Data.VSPEditor.Controls.Wizards
{
    internal partial class ConnectionWizard
    {
        private partial class ConnectionDetailsWizardStep : IWizardStep
        {
            /// <summary>
            /// Returns null while CanMoveNext is false, so the page stays put; otherwise it fills
            /// any unset current source or provider from the combo selections before moving on.
            /// </summary>
            public IWizardStep NextStep()
            {
                if (CanMoveNext)
                {
                    if (CurrentDataSource == null)
                    {
                        CurrentDataSource = ConnectionDataSourceComboBox.SelectedItem as Microsoft.Data.ConnectionUI.DataSource;
                    }

                    if (CurrentDataProvider == null)
                    {
                        CurrentDataProvider = ConnectionDataProviderComboBox.SelectedItem as Microsoft.Data.ConnectionUI.DataProvider;
                    }

                    infoTip.Hide(ConnectionDataProviderComboBox);
                    // The finalizing step is a shared Instance, so PreviousStep is set on each
                    // call to link it back to this page.
                    var s = ConnectionWizard.FinalizingStep.Instance;
                    s.PreviousStep = this;
                    return s;
                }
                else
                {
                    return null;
                }
            }

            public bool ShowPrevButton()
            {
                return false;
            }

            public bool OnDeactivate()
            {
                // CancelAsync only requests cancellation and does not wait for the worker;
                // deactivation is allowed either way.
                if (backgroundWorker.IsBusy)
                {
                    backgroundWorker.CancelAsync();
                }

                return true;
            }

            private void LoadDataSources()
            {
                // The list is built once and reused on later loads, and its insertion order is the
                // order the combo box shows.
                if (dataSources == null)
                {
                    dataSources = new System.Collections.Generic.List<Microsoft.Data.ConnectionUI.DataSource>();
                    dataSources.Add(Microsoft.Data.ConnectionUI.DataSource.SqlDataSource);
                    dataSources.Add(Microsoft.Data.ConnectionUI.DataSource.SqlFileDataSource);
                    dataSources.Add(CustomDataSources.DataSource1);
                    dataSources.Add(CustomDataSources.DataSource2);
                    dataSources.Add(CustomDataSources.DataSource3);
                }

                ConnectionDataSourceComboBox.DataSource = dataSources;
                ConnectionDataSourceComboBox.DisplayMember = "DisplayName";
            }

            private void UpdateDataProviders()
            {
                // Anything other than a DataSource, including no selection, clears the provider
                // list instead.
                if (ConnectionDataSourceComboBox.SelectedItem is Microsoft.Data.ConnectionUI.DataSource)
                {
                    var ds = ConnectionDataSourceComboBox.SelectedItem as Microsoft.Data.ConnectionUI.DataSource;

                    if (ds != null)
                    {
                        // Copies the source's providers into a fresh array on each call, so a
                        // source with two providers binds a two-element array.
                        DataProviders = new Microsoft.Data.ConnectionUI.DataProvider[ds.Providers.Count];
                        ds.Providers.CopyTo(DataProviders, 0);

                        ConnectionDataProviderComboBox.DataSource = DataProviders;
                        ConnectionDataProviderComboBox.DisplayMember = "DisplayName";
                    }
                }
                else
                {
                    ConnectionDataProviderComboBox.DataSource = null;
                }
            }

            private void backgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
            {
                // Only string progress states reach the info tip; any other user state is ignored.
                if (e.UserState is string)
                {
                    UpdateInfoTip(e.UserState as string);
                }
            }

            private void backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
            {
                CreateInfoTip();

                // The result is matched against the two marker messages only; any other result,
                // such as none when DoWork got no TestConnectionArgument, leaves the controls
                // disabled and the flag unchanged.
                if (e.Result is string)
                {
                    if (ConnectionTestSucceededMessage.Equals(e.Result))
                    {
                        ConnectionTestSucceeded = true;
                        BackButton.Enabled = true;
                        ConnectionDataSourceComboBox.Enabled = true;
                        ConnectionDataProviderComboBox.Enabled = true;
                    }
                    else if (ConnectionTestFailedMessage.Equals(e.Result))
                    {
                        // On failure the error is shown before the controls are re-enabled.
                        Telremex.Data.VSPEditor.Host.Current.Messages.ShowError(string.Empty, Telremex.Data.VSPEditor.MessageTexts.ConnectionTestFailed);
                        ConnectionTestSucceeded = false;
                        BackButton.Enabled = true;
                        ConnectionDataSourceComboBox.Enabled = true;
                        ConnectionDataProviderComboBox.Enabled = true;
                    }
                }
            }

            private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
            {
                // Result stays unset unless the argument is a TestConnectionArgument, and the
                // string set here is what the completion handler matches on.
                if (e.Argument is TestConnectionArgument)
                {
                    var args = e.Argument as TestConnectionArgument;

                    if (TestConnection(args.dataSource, args.dataProvider, args.password))
                    {
                        e.Result = ConnectionTestSucceededMessage;
                    }
                    else
                    {
                        e.Result = ConnectionTestFailedMessage;
                    }
                }
            }

            private void buttonTestConnection_Click(object sender, System.EventArgs e)
            {
                var currentPassword = GetPasswordText();

                // If the box differs from GetPasswordText, the box is reset to that value and no
                // test runs, so a second click is needed.
                if (currentPassword == ConnectionPasswordTextBox.Text)
                {
                    // RunWorkerAsync throws InvalidOperationException on a busy worker, so a click
                    // during a running test does nothing.
                    if (!backgroundWorker.IsBusy)
                    {
                        BackButton.Enabled = false;
                        ConnectionDataSourceComboBox.Enabled = false;
                        ConnectionDataProviderComboBox.Enabled = false;

                        backgroundWorker.RunWorkerAsync(
                            new TestConnectionArgument(
                            ConnectionDataSourceComboBox.SelectedItem as Microsoft.Data.ConnectionUI.DataSource,
                            ConnectionDataProviderComboBox.SelectedItem as Microsoft.Data.ConnectionUI.DataProvider,
                            ConnectionPasswordTextBox.Text));
                    }
                }
                else
                {
                    ConnectionPasswordTextBox.Text = currentPassword;
                }
            }

            private void ConnectionDataSourceComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
            {
                // Changing the source updates CurrentDataSource, rebuilds the providers, and
                // clears the password typed for the previous source.
                CurrentDataSource = ConnectionDataSourceComboBox.SelectedItem as Microsoft.Data.ConnectionUI.DataSource;
                UpdateDataProviders();

                if (ConnectionDataProviderComboBox.DataSource != null)
                {
                    ConnectionDataProviderComboBox.Focus();
                }

                ConnectionPasswordTextBox.Text = string.Empty;
            }
        }
    }
}

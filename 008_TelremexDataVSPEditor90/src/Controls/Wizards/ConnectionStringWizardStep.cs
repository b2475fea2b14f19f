/*
 * The wizard's connection step, nested inside DbObjectsStep, lets the user pick a data source and
 * provider and tests the typed connection string on a background worker. Picking a source rebinds
 * the provider list and clears the text; a text change first normalizes the text through
 * GetConnectionString and then starts a check. DoWork calls CheckConnection and returns one of two
 * marker strings, which the completion handler turns into IsConnectionStringValid. When IsValid
 * holds, UpdateData passes this step to the shared DbObjectsStep instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Data.ConnectionUI;

using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    internal partial class DbObjectsStep : WizardStepControl
    {
        private partial class ConnectionStringWizardStep : IWizardStep
        {
            /// <summary>
            /// A valid step hands itself to DbObjectsStep.Instance and returns that as the next
            /// step; null keeps the wizard on this step.
            /// </summary>
            IWizardStep IWizardStep.UpdateData()
            {
                if (this.IsValid)
                {
                    // Cached selections are filled only when still null, so values set earlier by
                    // the source combo's handler are kept.
                    if (this.dataSourceInfo == null)
                    {
                        this.dataSourceInfo =
                            this.cbxDataSource.SelectedItem as DataSource;
                    }
                    if (this.dataProviderInfo == null)
                    {
                        this.dataProviderInfo =
                            this.cbxDataProvider.SelectedItem as DataProvider;
                    }
                    this.tltpMessages.Hide(this.cbxDataProvider);
                    DbObjectsStep step = DbObjectsStep.Instance;
                    step.ConnectionStep = this;
                    return step;
                }
                return null;
            }

            bool IWizardStep.CanNext()
            {
                return false;
            }

            bool IWizardStep.CanCancel()
            {
                // CancelAsync only requests a stop, so the method returns true without waiting for
                // a running check to end.
                if (this.bwkCheckingWorker.IsBusy)
                {
                    this.bwkCheckingWorker.CancelAsync();
                }
                return true;
            }

            private void fillDataSources()
            {
                // The list is built once and reused on later calls; only the combo binding is
                // redone each time.
                if (this.dataSources == null)
                {
                    this.dataSources = new List<DataSource>();
                    this.dataSources.Add(DataSource.SqlDataSource);
                    this.dataSources.Add(DataSource.SqlFileDataSource);
                    this.dataSources.Add(ExtendedDataSources.OdbcDataSource);
                    this.dataSources.Add(ExtendedDataSources.OleDBDataSource);
                    this.dataSources.Add(ExtendedDataSources.ServerDataSource);
                }
                this.cbxDataSource.DataSource = this.dataSources;
                this.cbxDataSource.DisplayMember = "DisplayName";
            }

            private void fillDataProviders()
            {
                // With no DataSource selected, the provider combo is unbound so no provider from
                // an earlier source stays visible.
                if (this.cbxDataSource.SelectedItem is DataSource)
                {
                    DataSource ds = this.cbxDataSource.SelectedItem as DataSource;
                    if (ds != null)
                    {
                        // Providers are copied into a new array on each call, and that array
                        // becomes the combo's binding.
                        this.dataProviders = new DataProvider[ds.Providers.Count];
                        ds.Providers.CopyTo(this.dataProviders, 0);
                        this.cbxDataProvider.DataSource = this.dataProviders;
                        this.cbxDataProvider.DisplayMember = "DisplayName";
                    }
                }
                else
                {
                    this.cbxDataProvider.DataSource = null;
                }
            }

            #region Event handlers

            private void bwkCheckingWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
            {
                // Only string progress states are shown as messages; any other state is ignored.
                if (e.UserState is String)
                {
                    this.ShowMessage(e.UserState as String);
                }
            }

            private void bwkCheckingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // The animation is hidden for every completion, including cancellation or a result
                // that is not one of the two markers.
                this.HideAnimateWindow();
                if (e.Result is String)
                {
                    if (_CONNECTION_TEST_SUCCEEDED.Equals(e.Result))
                    {
                        this.IsConnectionStringValid = true;
                        // Controls disabled when the check started are re-enabled in both
                        // outcomes; a result matching neither marker leaves them disabled.
                        this.btnBuildConnection.Enabled = this.cbxDataProvider.Enabled = this.cbxDataSource.Enabled = true;
                    }
                    else if (_CONNECTION_TEST_FAILED.Equals(e.Result))
                    {
                        CommonInterop.ShowMessage(
                            string.Empty,
                            ConnectionResources.ConnectionInvalid);
                        this.IsConnectionStringValid = false;
                        this.btnBuildConnection.Enabled = this.cbxDataProvider.Enabled = this.cbxDataSource.Enabled = true;
                    }
                }
            }

            private void bwkCheckingWorker_DoWork(object sender, DoWorkEventArgs e)
            {
                // Without a ConnectionCheckArgs argument, Result stays null and the completion
                // handler only hides the animation.
                if (e.Argument is ConnectionCheckArgs)
                {
                    ConnectionCheckArgs args =
                        e.Argument as ConnectionCheckArgs;
                    if (this.CheckConnection(args.DataSource, args.DataProvider, args.ConnectionString))
                    {
                        e.Result = _CONNECTION_TEST_SUCCEEDED;
                    }
                    else
                    {
                        e.Result = _CONNECTION_TEST_FAILED;
                    }
                }
            }

            private void tbxConnectionString_TextChanged(object sender, EventArgs e)
            {
                string connectionString = this.GetConnectionString();
                // If the normalized string differs, rewriting Text raises TextChanged again, and
                // that second pass, now matching, starts the check.
                if (connectionString != tbxConnectionString.Text)
                {
                    this.tbxConnectionString.Text = connectionString;
                }
                else
                {
                    // While a check is running, no new check is started for this text change.
                    if (!this.bwkCheckingWorker.IsBusy)
                    {
                        // The selectors and build button stay disabled during the check so the
                        // source or provider cannot change under it.
                        this.btnBuildConnection.Enabled = this.cbxDataProvider.Enabled = this.cbxDataSource.Enabled = false;
                        this.bwkCheckingWorker.RunWorkerAsync(new ConnectionCheckArgs(
                            this.cbxDataSource.SelectedItem as DataSource,
                            this.cbxDataProvider.SelectedItem as DataProvider,
                            this.tbxConnectionString.Text));
                    }
                }
            }

            private void cbxDataSource_SelectedIndexChanged(object sender, EventArgs e)
            {
                // The cached data source follows every change of selection here, while UpdateData
                // only fills it when it is empty.
                this.dataSourceInfo = this.cbxDataSource.SelectedItem as DataSource;
                this.fillDataProviders();
                if (this.cbxDataProvider.DataSource != null)
                {
                    this.cbxDataProvider.Focus();
                }
                // Clearing the text drops any string built for the previous source; if the text
                // was not already empty, this raises TextChanged.
                this.tbxConnectionString.Text = string.Empty;
            }

            #endregion
        }
    }
}

/*
 * Loads the database objects for the wizard's object-selection step on a background worker and
 * hands them to the caller through progress reports. Run sends a status message, then a table of
 * group images on refresh, then one DbObjectGroup per object group. The loader is picked from the
 * connection's provider, or failing that its data source. Each ReportProgress call carries both a
 * percentage and the loaded data, so the progress handler receives the results.
 * finishActionProcessed stays true for the whole run, and the returned isDirty tells the caller
 * whether loading reached the end.
 */
namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    using Telremex.Data.VSPEditor.Controls;
    using Microsoft.Data.ConnectionUI;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    internal partial class ConnectionWizard_Object : DatabaseObjectSelectionTool
    {
        private partial class DbObjectsStep : IWizardStep
        {
            /// <summary>
            /// Returns isDirty, which is set to true only when every load finishes without an
            /// exception; after a failure it keeps whatever value it already had.
            /// </summary>
            private bool Run(bool isRefresh)
            {
                finishActionProcessed = true;
                try
                {
                    backgroundWorker.ReportProgress(0, "Loading database objects, please wait...");
                    if (isRefresh)
                    {
                        // Sent only on refresh, this maps the same group keys used by the
                        // DbObjectGroup reports below to their images.
                        Dictionary<string, Bitmap> imageTable = new Dictionary<string, Bitmap>
                        {
                            { GroupKey1, WizardImages.GroupImage1 },
                            { GroupKey2, WizardImages.GroupImage2 },
                            { GroupKey3, WizardImages.GroupImage3 },
                            { GroupKey4, WizardImages.GroupImage4 },
                            { GroupKey5, WizardImages.GroupImage5 },
                            { GroupKey6, WizardImages.GroupImage6 }
                        };
                        backgroundWorker.ReportProgress(10, imageTable);
                    }
                    // If connectionInfo is not a ConnectionInfo, no groups are reported, yet
                    // isDirty is still set to true below.
                    ConnectionInfo info = connectionInfo as ConnectionInfo;
                    if (info != null)
                    {
                        // Each optional provider is null-checked before Equals is called on it,
                        // because calling Equals on a null reference throws; a missing provider
                        // lets the chain fall through to the next test.
                        if (AdditionalProviders.ProviderA != null && AdditionalProviders.ProviderA.Equals(info.Provider))
                        {
                            // Groups load in the order 2, 3, 1 at 40, 70 and 99 percent. Each Load
                            // runs before its report, so an exception in one group stops the later
                            // groups.
                            backgroundWorker.ReportProgress(40, new DbObjectGroup { Key = GroupKey2, Objects = DbProviders.ProviderALoader.Group2.Load(info.ConnectionString, false) });
                            backgroundWorker.ReportProgress(70, new DbObjectGroup { Key = GroupKey3, Objects = DbProviders.ProviderALoader.Group3.Load(info.ConnectionString, false) });
                            backgroundWorker.ReportProgress(99, new DbObjectGroup { Key = GroupKey1, Objects = DbProviders.ProviderALoader.Group1.Load(info.ConnectionString, false) });
                        }
                        else if (DataProvider.SqlDataProvider.Equals(info.Provider))
                        {
                            backgroundWorker.ReportProgress(40, new DbObjectGroup { Key = GroupKey2, Objects = DbProviders.SqlServerLoader.Group2.Load(info.ConnectionString, false) });
                            backgroundWorker.ReportProgress(70, new DbObjectGroup { Key = GroupKey3, Objects = DbProviders.SqlServerLoader.Group3.Load(info.ConnectionString, false) });
                            backgroundWorker.ReportProgress(99, new DbObjectGroup { Key = GroupKey1, Objects = DbProviders.SqlServerLoader.Group1.Load(info.ConnectionString, false) });
                        }
                        else if (AdditionalProviders.ProviderB != null && AdditionalProviders.ProviderB.Equals(info.Provider))
                        {
                            // Providers with a single group report it straight at 99 percent.
                            backgroundWorker.ReportProgress(99, new DbObjectGroup { Key = GroupKey2, Objects = DbProviders.ProviderBLoader.Group2.Load(info.ConnectionString, false) });
                        }
                        else if (AdditionalProviders.ProviderC != null && AdditionalProviders.ProviderC.Equals(info.Provider))
                        {
                            backgroundWorker.ReportProgress(40, new DbObjectGroup { Key = GroupKey2, Objects = DbProviders.ProviderCLoader.Group2.Load(info.ConnectionString, false) });
                            backgroundWorker.ReportProgress(70, new DbObjectGroup { Key = GroupKey3, Objects = DbProviders.ProviderCLoader.Group3.Load(info.ConnectionString, false) });
                            backgroundWorker.ReportProgress(99, new DbObjectGroup { Key = GroupKey1, Objects = DbProviders.ProviderCLoader.Group1.Load(info.ConnectionString, false) });
                        }
                        else if (DataSource.SqlDataSource.Equals(info.Source))
                        {
                            // The data-source checks are reached only when none of the provider
                            // tests above matched.
                            backgroundWorker.ReportProgress(99, new DbObjectGroup { Key = GroupKey2, Objects = DbProviders.GenericLoader.SqlSource.Group2.Load(info.ConnectionString, false) });
                        }
                        else
                        {
                            backgroundWorker.ReportProgress(99, new DbObjectGroup { Key = GroupKey2, Objects = DbProviders.GenericLoader.OtherSource.Group2.Load(info.ConnectionString, false) });
                        }
                    }
                    isDirty = true;
                }
                catch (Exception exception)
                {
                    // Loading stops here without setting isDirty, so the method returns the
                    // earlier value.
                    MessageBox.Show(exception.Message);
                }
                finally
                {
                    // Runs on both the success and the failure path, so the flag is always cleared
                    // before returning.
                    finishActionProcessed = false;
                }
                return isDirty;
            }
        }
    }
}

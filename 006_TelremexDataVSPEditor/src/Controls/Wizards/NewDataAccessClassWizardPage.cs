/*
 * Loads the database's schema objects for the wizard's connection and sends them to whoever
 * handles the worker's progress reports. It picks a loader by provider kind. Reports go out in a
 * fixed order: a status string at 0, an optional image dictionary at 10, then one LoadDataResult
 * per object group. The handler has to tell these three payload types apart. The method shares the
 * isLoadDataInProgress and isDataLoaded flags with the rest of the step, and its return value is
 * read back from isDataLoaded rather than computed locally.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EnvDTE;

using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.DbProviders;

namespace Telremex.Data.VSPEditor.Controls.Wizards
{
    /// <summary>
    /// Represents the new data access class wizard page.
    /// </summary>
    internal partial class NewDataAccessClassWizardPage
    {
        /// <summary>
        /// Represents the loading data worker step.
        /// </summary>
        private partial class LoadDataWorkerStep : IWizardStep
        {
            #region Methods

            #region Internal
            /// <summary>
            /// Loads the database objects and reports them through the worker.
            /// </summary>
            /// <param name="loadImages">Whether the object images are reported as well.</param>
            /// <returns>True when the database objects were loaded.</returns>
            private bool LoadData(bool loadImages)
            {
                // Raised before any work and lowered only in the finally block, so the flag is
                // true exactly while this method runs, whichever way it exits.
                this.isLoadDataInProgress = true;

                try
                {
                    // The first report carries a plain string at 0 percent, so the progress
                    // handler sees a status text before any images or object groups.
                    this.worker.ReportProgress(0, "Loading database objects, please wait...");

                    Dictionary<string, System.Drawing.Bitmap> imageDictionary;
                    // When images are requested, all six bitmaps travel in one report, before any
                    // object group is sent. A handler can then have every image key ready by the
                    // time group results that may refer to them arrive.
                    if (loadImages)
                    {
                        imageDictionary = new Dictionary<string, System.Drawing.Bitmap>();
                        imageDictionary.Add(SqlObjectImageKey, Telremex.Data.VSPEditor.Resources.db_sqlobject);
                        imageDictionary.Add(StoredProcedureImageKey, Telremex.Data.VSPEditor.Resources.db_storedprocedure);
                        imageDictionary.Add(CommandImageKey, Telremex.Data.VSPEditor.Resources.db_sqlcommand);
                        imageDictionary.Add(ProcedureImageKey, Telremex.Data.VSPEditor.Resources.sql_procedure);
                        imageDictionary.Add(FunctionImageKey, Telremex.Data.VSPEditor.Resources.sql_function);
                        imageDictionary.Add(ViewImageKey, Telremex.Data.VSPEditor.Resources.sql_view);
                        // The dictionary is keyed by the step's image-key constants, so the keys
                        // the handler looks up must match those same constants; reusing a key in
                        // this block would throw from Add and end in the catch.
                        this.worker.ReportProgress(10, imageDictionary);
                    }

                    // Stays null when dbAccessProvider is null; in that case no group is reported,
                    // yet the method still reaches the success flag below.
                    LoadDataResult result = null;
                    if (this.dbAccessProvider != null)
                    {
                        // The provider kind returned by the helper alone chooses the branch; the
                        // connection string is handed to the chosen loader unchanged.
                        Telremex.Data.ProviderName providerName = Telremex.Data.VSPEditor.Helpers.Providers.GetProviderName(this.dbAccessProvider.Provider);
                        if (providerName == Telremex.Data.ProviderName.OracleProvider)
                        {
                            Dictionary<string, ColumnSource> objects1, objects2, objects3, objects4, objects5, objects6, objects7, objects8, objects9;
                            // The loader fills nine dictionaries through out parameters, and each
                            // one maps to the same-numbered ObjectGroup constant below.
                            OracleDbProvider.LoadObjects(this.dbAccessProvider.ConnectionString, false, this.dbAccessProvider, out objects1, out objects2, out objects3, out objects4, out objects5, out objects6, out objects7, out objects8, out objects9);

                            // A new LoadDataResult is created for every report instead of reusing
                            // one. A handler that keeps an earlier report therefore never sees its
                            // Group or Objects replaced by a later one.
                            result = new LoadDataResult();
                            result.Group = ObjectGroup1;
                            result.Objects = objects1;
                            // Group k is reported at 75 + 3 × (k − 1) percent: group 1 at 75,
                            // group 5 at 87, group 9 at 99. The method itself never reports 100.
                            this.worker.ReportProgress(75, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup2;
                            result.Objects = objects2;
                            this.worker.ReportProgress(78, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup3;
                            result.Objects = objects3;
                            this.worker.ReportProgress(81, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup4;
                            result.Objects = objects4;
                            this.worker.ReportProgress(84, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup5;
                            result.Objects = objects5;
                            this.worker.ReportProgress(87, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup6;
                            result.Objects = objects6;
                            this.worker.ReportProgress(90, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup7;
                            result.Objects = objects7;
                            this.worker.ReportProgress(93, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup8;
                            result.Objects = objects8;
                            this.worker.ReportProgress(96, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup9;
                            result.Objects = objects9;
                            this.worker.ReportProgress(99, result);
                        }
                        else if (providerName == Telremex.Data.ProviderName.SqlProvider)
                        {
                            Dictionary<string, QualifiedSource> objects1, objects2, objects3, objects4, objects5, objects6, objects7, objects8, objects9;
                            // Same nine-group sequence and percentages as the Oracle branch; only
                            // the loader and the value type held in the dictionaries differ.
                            SqlDbProvider.LoadObjects(this.dbAccessProvider.ConnectionString, false, this.dbAccessProvider, out objects1, out objects2, out objects3, out objects4, out objects5, out objects6, out objects7, out objects8, out objects9);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup1;
                            result.Objects = objects1;
                            this.worker.ReportProgress(75, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup2;
                            result.Objects = objects2;
                            this.worker.ReportProgress(78, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup3;
                            result.Objects = objects3;
                            this.worker.ReportProgress(81, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup4;
                            result.Objects = objects4;
                            this.worker.ReportProgress(84, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup5;
                            result.Objects = objects5;
                            this.worker.ReportProgress(87, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup6;
                            result.Objects = objects6;
                            this.worker.ReportProgress(90, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup7;
                            result.Objects = objects7;
                            this.worker.ReportProgress(93, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup8;
                            result.Objects = objects8;
                            this.worker.ReportProgress(96, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup9;
                            result.Objects = objects9;
                            this.worker.ReportProgress(99, result);
                        }
                        else if (providerName == Telremex.Data.ProviderName.OdbcProvider)
                        {
                            Dictionary<string, SchemaSource> objects1, objects4, objects7;
                            // This loader returns only groups 1, 4 and 7, so groups 2, 3, 5, 6, 8
                            // and 9 get no report at all under this provider.
                            OdbcDbProvider.LoadObjects(this.dbAccessProvider.ConnectionString, false, this.dbAccessProvider, out objects1, out objects4, out objects7);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup1;
                            result.Objects = objects1;
                            this.worker.ReportProgress(89, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup4;
                            result.Objects = objects4;
                            this.worker.ReportProgress(94, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup7;
                            result.Objects = objects7;
                            // The third report passes 89 again after 94, so the percentages this
                            // method sends are not guaranteed to rise from one report to the next.
                            this.worker.ReportProgress(89, result);
                        }
                        else if (providerName == Telremex.Data.ProviderName.IBMiDB2Provider)
                        {
                            Dictionary<string, ObjectSource> objects1, objects2, objects3, objects4, objects5, objects6, objects7, objects8, objects9;
                            // Same nine-group sequence and percentages as the Oracle and SQL
                            // branches, with ObjectSource values.
                            IBMiDB2DbProvider.LoadObjects(this.dbAccessProvider.ConnectionString, false, this.dbAccessProvider, out objects1, out objects2, out objects3, out objects4, out objects5, out objects6, out objects7, out objects8, out objects9);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup1;
                            result.Objects = objects1;
                            this.worker.ReportProgress(75, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup2;
                            result.Objects = objects2;
                            this.worker.ReportProgress(78, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup3;
                            result.Objects = objects3;
                            this.worker.ReportProgress(81, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup4;
                            result.Objects = objects4;
                            this.worker.ReportProgress(84, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup5;
                            result.Objects = objects5;
                            this.worker.ReportProgress(87, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup6;
                            result.Objects = objects6;
                            this.worker.ReportProgress(90, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup7;
                            result.Objects = objects7;
                            this.worker.ReportProgress(93, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup8;
                            result.Objects = objects8;
                            this.worker.ReportProgress(96, result);

                            result = new LoadDataResult();
                            result.Group = ObjectGroup9;
                            result.Objects = objects9;
                            this.worker.ReportProgress(99, result);
                        }
                        else if (providerName == Telremex.Data.ProviderName.OleDbProvider)
                        {
                            // The OLE DB provider name is read out of the connection string, and
                            // the branch below depends entirely on it.
                            string oleDbProvider = OleDbDbProvider.GetOleDbProvider(this.dbAccessProvider.ConnectionString);
                            // A null or empty provider name skips all loading. No group is
                            // reported, and isDataLoaded is still set to true after the branch.
                            if (!string.IsNullOrEmpty(oleDbProvider))
                            {
                                // Matching is a case-insensitive substring test, so any name that
                                // contains the text qualifies. For example, "oraoledb.oracle.1"
                                // passes this test.
                                if (oleDbProvider.IndexOf("OraOLEDB.Oracle", StringComparison.InvariantCultureIgnoreCase) >= 0)
                                {
                                    Dictionary<string, ColumnSource> objects1, objects4, objects7;
                                    // Like the plain ODBC branch, this loader yields only groups
                                    // 1, 4 and 7, with the same 89, 94, 89 percentages.
                                    OleDbDbProvider.OracleLoader.LoadObjects(this.dbAccessProvider.ConnectionString, false, this.dbAccessProvider, out objects1, out objects4, out objects7);

                                    result = new LoadDataResult();
                                    result.Group = ObjectGroup1;
                                    result.Objects = objects1;
                                    this.worker.ReportProgress(89, result);

                                    result = new LoadDataResult();
                                    result.Group = ObjectGroup4;
                                    result.Objects = objects4;
                                    this.worker.ReportProgress(94, result);

                                    result = new LoadDataResult();
                                    result.Group = ObjectGroup7;
                                    result.Objects = objects7;
                                    this.worker.ReportProgress(89, result);
                                }
                                else if (oleDbProvider.IndexOf("SQLOLEDB", StringComparison.InvariantCultureIgnoreCase) >= 0 || oleDbProvider.IndexOf("SQLNCLI", StringComparison.InvariantCultureIgnoreCase) >= 0)
                                {
                                    Dictionary<string, QualifiedSource> objects1, objects4, objects7;
                                    // Reports groups 1, 4 and 7 as QualifiedSource dictionaries,
                                    // in the same order and at the same percentages as the other
                                    // three-group branches.
                                    OleDbDbProvider.SqlServerLoader.LoadObjects(this.dbAccessProvider.ConnectionString, false, this.dbAccessProvider, out objects1, out objects4, out objects7);

                                    result = new LoadDataResult();
                                    result.Group = ObjectGroup1;
                                    result.Objects = objects1;
                                    this.worker.ReportProgress(89, result);

                                    result = new LoadDataResult();
                                    result.Group = ObjectGroup4;
                                    result.Objects = objects4;
                                    this.worker.ReportProgress(94, result);

                                    result = new LoadDataResult();
                                    result.Group = ObjectGroup7;
                                    result.Objects = objects7;
                                    this.worker.ReportProgress(89, result);
                                }
                            }
                        }
                        else
                        {
                            // An unrecognized provider kind only shows a message formatted with
                            // that kind's name. Execution then continues to the line below, so the
                            // method still returns true.
                            Telremex.Data.VSPEditor.Helpers.Shell.Messages.ShowMessage(string.Empty, string.Format(Telremex.Data.VSPEditor.Resources.UnrecognizedProviderMessage, providerName));
                        }
                    }

                    // Set on every path that finishes without an exception. That includes a null
                    // provider, an unrecognized provider and an unmatched OLE DB provider, so true
                    // means "no failure" rather than "objects were found".
                    this.isDataLoaded = true;
                }
                catch (Exception ex)
                {
                    // Any exception, from a loader or from ReportProgress, is shown as its message
                    // and then swallowed. isDataLoaded is not touched here, so it keeps whatever
                    // value it held before this call.
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    // Runs on both success and failure, so a new load can be started afterwards
                    // even when this one threw.
                    this.isLoadDataInProgress = false;
                }

                // Returns the field rather than a local. After an exception, the result is the
                // value left by an earlier call or by other code in the step, not a fresh false.
                return this.isDataLoaded;
            }
            #endregion

            #endregion

        }
    }
}

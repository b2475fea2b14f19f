/*
 * Loads schema objects for the connection chosen in the wizard and hands them to the wizard host
 * as progress reports. LoadDatabaseObjects can first send the folder images, then picks a schema
 * loader from the connection's provider or data source and reports each loaded set under a folder
 * key with a rising percentage. _loadingData is true while loading runs and is cleared in a
 * finally block. _objectsLoaded is set to true only when loading ends without an exception, and
 * any error is shown in a message box instead of being thrown.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.DbProviders;
using Microsoft.Data.ConnectionUI;

#endregion

namespace Telremex.Data.VSPEditor.Controls.Wizards
{
    internal partial class ConnectionWizard : Wizard
    {
        private partial class FinalizingStep : IWizardStep
        {
            /// <summary>
            /// Returns the value of _objectsLoaded after the attempt; when loadImages is false no
            /// image dictionary is reported.
            /// </summary>
            private bool LoadDatabaseObjects(bool loadImages)
            {
                // Set before the try so the finally block clears it whether loading succeeds or
                // throws.
                _loadingData = true;

                try
                {
                    IWizardStepHost host = Host;

                    // The host gets different user-state types on these reports (a string here,
                    // then a dictionary of images, then SqlDBQueryResult objects), so it must
                    // check the type of each one.
                    host.ReportProgress(0, "Loading database objects, please wait...");

                    if (loadImages)
                    {
                        // The images use the same folder keys as the query results below, which
                        // lets the host match each result set to its folder icon.
                        Dictionary<string, Bitmap> images = new Dictionary<string, Bitmap>();

                        images.Add(ColumnDefaultConstraintFolderKey, Resources.ColumnDefaultConstraintFolder);
                        images.Add(ColumnFolderKey, Resources.ColumnFolder);
                        images.Add(ForeignKeyFolderKey, Resources.ForeignKeyEnabledFolder);
                        images.Add(PrimaryKeyFolderKey, Resources.PrimaryKeyFolder);
                        images.Add(StoredProcedureFolderKey, Resources.StoredProcedureFolder);
                        images.Add(XmlSchemaCollectionFolderKey, Resources.XmlSchemaCollectionFolder);

                        host.ReportProgress(10, images);
                    }

                    SqlDBQueryResult queryResult = null;

                    // If the connection is not a ConnectionData, nothing is loaded, yet
                    // _objectsLoaded still becomes true.
                    if (DataConnection is ConnectionData)
                    {
                        ConnectionData connection = DataConnection as ConnectionData;

                        // The optional providers are checked for null before Equals is called on
                        // them. The branches are tested in order and the first match wins, so a
                        // connection that matches a provider never reaches the data source checks.
                        if (DataProviders.SqlprojProvider != null && DataProviders.SqlprojProvider.Equals(connection.DataProvider))
                        {
                            // Each report gets a new result object rather than reusing the one
                            // already passed to the host.
                            queryResult = new SqlDBQueryResult();
                            queryResult.FolderKey = ColumnFolderKey;
                            queryResult.Objects = SqlprojSchema.Columns.Load(connection.ConnectionString, false);

                            // With three object sets, progress goes 40, 70 and then 99 for
                            // columns, foreign keys and default constraints.
                            host.ReportProgress(40, queryResult);

                            queryResult = new SqlDBQueryResult();
                            queryResult.FolderKey = ForeignKeyFolderKey;
                            queryResult.Objects = SqlprojSchema.ForeignKeys.Load(connection.ConnectionString, false);

                            host.ReportProgress(70, queryResult);

                            queryResult = new SqlDBQueryResult();
                            queryResult.FolderKey = ColumnDefaultConstraintFolderKey;
                            queryResult.Objects = SqlprojSchema.ColumnDefaultConstraints.Load(connection.ConnectionString, false);

                            host.ReportProgress(99, queryResult);
                        }
                        else if (DataProvider.SqlDataProvider.Equals(connection.DataProvider))
                        {
                            queryResult = new SqlDBQueryResult();
                            queryResult.FolderKey = ColumnFolderKey;
                            queryResult.Objects = SqlClientSchema.Columns.Load(connection.ConnectionString, false);

                            host.ReportProgress(40, queryResult);

                            queryResult = new SqlDBQueryResult();
                            queryResult.FolderKey = ForeignKeyFolderKey;
                            queryResult.Objects = SqlClientSchema.ForeignKeys.Load(connection.ConnectionString, false);

                            host.ReportProgress(70, queryResult);

                            queryResult = new SqlDBQueryResult();
                            queryResult.FolderKey = ColumnDefaultConstraintFolderKey;
                            queryResult.Objects = SqlClientSchema.ColumnDefaultConstraints.Load(connection.ConnectionString, false);

                            host.ReportProgress(99, queryResult);
                        }
                        else if (DataProviders.OleDbProvider != null && DataProviders.OleDbProvider.Equals(connection.DataProvider))
                        {
                            queryResult = new SqlDBQueryResult();
                            queryResult.FolderKey = ColumnFolderKey;
                            queryResult.Objects = OleDbSchema.Columns.Load(connection.ConnectionString, false);

                            host.ReportProgress(99, queryResult);
                        }
                        else if (DataProviders.OdbcProvider != null && DataProviders.OdbcProvider.Equals(connection.DataProvider))
                        {
                            queryResult = new SqlDBQueryResult();
                            queryResult.FolderKey = ColumnFolderKey;
                            queryResult.Objects = OdbcSchema.Columns.Load(connection.ConnectionString, false);

                            host.ReportProgress(40, queryResult);

                            queryResult = new SqlDBQueryResult();
                            queryResult.FolderKey = ForeignKeyFolderKey;
                            queryResult.Objects = OdbcSchema.ForeignKeys.Load(connection.ConnectionString, false);

                            host.ReportProgress(70, queryResult);

                            queryResult = new SqlDBQueryResult();
                            queryResult.FolderKey = ColumnDefaultConstraintFolderKey;
                            queryResult.Objects = OdbcSchema.ColumnDefaultConstraints.Load(connection.ConnectionString, false);

                            host.ReportProgress(99, queryResult);
                        }
                        else if (DataSource.SqlDataSource.Equals(connection.DataSource))
                        {
                            queryResult = new SqlDBQueryResult();
                            queryResult.FolderKey = ColumnFolderKey;
                            queryResult.Objects = GenericSchema.SqlServer.Columns.Load(connection.ConnectionString, false);

                            host.ReportProgress(99, queryResult);
                        }
                        else
                        {
                            queryResult = new SqlDBQueryResult();
                            queryResult.FolderKey = ColumnFolderKey;
                            queryResult.Objects = GenericSchema.Default.Columns.Load(connection.ConnectionString, false);

                            host.ReportProgress(99, queryResult);
                        }
                    }

                    // Reached only when no loader threw, so a failure leaves the flag as it was
                    // before this call.
                    _objectsLoaded = true;
                }
                catch (Exception ex)
                {
                    // Only the message is shown; reports already sent before the failure stay with
                    // the host.
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    _loadingData = false;
                }

                // Because the field is not reset at the start, an earlier successful load can make
                // this return true after a later call fails.
                return _objectsLoaded;
            }
        }
    }
}

/*
 * Loads database schema objects on a background worker and hands them out through progress reports
 * rather than a return value: an optional image set at 10 percent, then one NodeData per object
 * collection, tagged with a key constant. The provider from settings picks the loader, and each
 * loader fills its collections through out parameters. The busy flag is set for the whole run, and
 * the loaded flag is set once the load path finishes without throwing.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
	partial class Wizard
	{
		private partial class TreeNodePopulator : IWizardStep
		{
			#region Methods

			/// <summary>
			/// Returns the loaded field rather than a local result, so after an exception the
			/// caller sees whatever loaded held before this call.
			/// </summary>
			private bool LoadObjects(bool loadImages)
			{
				// Set before the try so the finally block always clears it, on success and on
				// failure alike.
				busy = true;

				try
				{
					worker.ReportProgress(0, "Loading database objects, please wait...");

					Dictionary<string, Bitmap> imageList;
					// The images are sent as a single Dictionary payload at 10 percent, ahead of
					// any object collections, so whatever handles progress receives them first.
					if (loadImages)
					{
						imageList = new Dictionary<string, Bitmap>();

						// Dictionary.Add throws on a duplicate key, so the six image key constants
						// must all differ or the load ends in the catch block.
						imageList.Add(KeyImageKey, Properties.Resources.key);
						imageList.Add(TableImageKey, Properties.Resources.table);
						imageList.Add(ViewImageKey, Properties.Resources.view);
						imageList.Add(SynonymImageKey, Properties.Resources.synonym);
						imageList.Add(PrimaryKeyImageKey, Properties.Resources.primary_key);
						imageList.Add(ForeignKeyImageKey, Properties.Resources.foreign_key);

						worker.ReportProgress(10, imageList);
					}

					// With no settings, nothing beyond the images is reported, yet loaded still
					// becomes true.
					if (settings != null)
					{
						// The provider string is mapped to a ProviderName, and the switch below
						// dispatches on that value.
						ProviderName providerName = Common.ProviderNames.FromProvider(settings.Provider);

						switch (providerName)
						{
							case ProviderName.Oracle:
								{
									Dictionary<string, Telremex.Data.VSPEditor90.DbProviders.OracleColumnLinkIndex> tables, tableColumns, tableConstraints, views, viewColumns, viewConstraints, synonyms, synonymColumns, synonymConstraints;
									// Nine collections come back: tables, views and synonyms, each
									// with matching column and constraint collections.
									DbProviders.OracleObjectsLoader.Load(settings.ConnectionString, false, settings, out tables, out tableColumns, out tableConstraints, out views, out viewColumns, out viewConstraints, out synonyms, out synonymColumns, out synonymConstraints);

									// The nine reports step by 3 percent, from 75 through 99, in a
									// fixed order: tables, views, then synonyms, each followed by
									// its columns and constraints.
									worker.ReportProgress(75, new NodeData { Key = TablesKey, Objects = tables });
									worker.ReportProgress(78, new NodeData { Key = TableColumnsKey, Objects = tableColumns });
									worker.ReportProgress(81, new NodeData { Key = TableConstraintsKey, Objects = tableConstraints });
									worker.ReportProgress(84, new NodeData { Key = ViewsKey, Objects = views });
									worker.ReportProgress(87, new NodeData { Key = ViewColumnsKey, Objects = viewColumns });
									worker.ReportProgress(90, new NodeData { Key = ViewConstraintsKey, Objects = viewConstraints });
									worker.ReportProgress(93, new NodeData { Key = SynonymsKey, Objects = synonyms });
									worker.ReportProgress(96, new NodeData { Key = SynonymColumnsKey, Objects = synonymColumns });
									worker.ReportProgress(99, new NodeData { Key = SynonymConstraintsKey, Objects = synonymConstraints });
									break;
								}
							case ProviderName.SqlServer:
								{
									Dictionary<string, Telremex.Data.VSPEditor90.DbProviders.ColumnLinkIndex> tables, tableColumns, tableConstraints, views, viewColumns, viewConstraints, synonyms, synonymColumns, synonymConstraints;
									DbProviders.SqlServerObjectsLoader.Load(settings.ConnectionString, false, settings, out tables, out tableColumns, out tableConstraints, out views, out viewColumns, out viewConstraints, out synonyms, out synonymColumns, out synonymConstraints);

									worker.ReportProgress(75, new NodeData { Key = TablesKey, Objects = tables });
									worker.ReportProgress(78, new NodeData { Key = TableColumnsKey, Objects = tableColumns });
									worker.ReportProgress(81, new NodeData { Key = TableConstraintsKey, Objects = tableConstraints });
									worker.ReportProgress(84, new NodeData { Key = ViewsKey, Objects = views });
									worker.ReportProgress(87, new NodeData { Key = ViewColumnsKey, Objects = viewColumns });
									worker.ReportProgress(90, new NodeData { Key = ViewConstraintsKey, Objects = viewConstraints });
									worker.ReportProgress(93, new NodeData { Key = SynonymsKey, Objects = synonyms });
									worker.ReportProgress(96, new NodeData { Key = SynonymColumnsKey, Objects = synonymColumns });
									worker.ReportProgress(99, new NodeData { Key = SynonymConstraintsKey, Objects = synonymConstraints });
									break;
								}
							case ProviderName.OleDb:
								{
									// For OleDb the loader is chosen from the provider named
									// inside the connection string, not from settings.Provider.
									string provider = DbProviders.OleDbObjectsLoader.GetProvider(settings.ConnectionString);

									if (!string.IsNullOrEmpty(provider))
									{
										// The match is a case-insensitive substring search, so any
										// provider value containing this text takes the Oracle
										// branch. A value matching neither branch reports nothing
										// but still ends with loaded set.
										if (provider.IndexOf("OraOLEDB.Oracle", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
										{
											Dictionary<string, Telremex.Data.VSPEditor90.DbProviders.OracleColumnLinkIndex> tables, views, synonyms;
											// This loader returns only tables, views and synonyms,
											// so no column or constraint collections are reported
											// for OleDb.
											DbProviders.OleDbObjectsLoader.OracleLoader.Load(settings.ConnectionString, false, settings, out tables, out views, out synonyms);

											worker.ReportProgress(89, new NodeData { Key = TablesKey, Objects = tables });
											worker.ReportProgress(94, new NodeData { Key = ViewsKey, Objects = views });
											worker.ReportProgress(89, new NodeData { Key = SynonymsKey, Objects = synonyms });
										}
										else if (provider.IndexOf("SQLOLEDB", System.StringComparison.InvariantCultureIgnoreCase) >= 0 ||
											provider.IndexOf("SQLNCLI", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
										{
											Dictionary<string, Telremex.Data.VSPEditor90.DbProviders.ColumnLinkIndex> tables, views, synonyms;
											// The same three-collection shape as the Oracle
											// branch, checked only when the provider contains
											// neither Oracle text but contains SQLOLEDB or
											// SQLNCLI.
											DbProviders.OleDbObjectsLoader.SqlServerLoader.Load(settings.ConnectionString, false, settings, out tables, out views, out synonyms);

											worker.ReportProgress(89, new NodeData { Key = TablesKey, Objects = tables });
											worker.ReportProgress(94, new NodeData { Key = ViewsKey, Objects = views });
											worker.ReportProgress(89, new NodeData { Key = SynonymsKey, Objects = synonyms });
										}
									}
									
									break;
								}
							case ProviderName.Odbc:
								{
									Dictionary<string, Telremex.Data.VSPEditor90.DbProviders.OdbcColumnLinkIndex> tables, views, synonyms;
									// Like the OleDb loaders, this returns only three collections,
									// with no column or constraint data.
									DbProviders.OdbcObjectsLoader.Load(settings.ConnectionString, false, settings, out tables, out views, out synonyms);

									worker.ReportProgress(89, new NodeData { Key = TablesKey, Objects = tables });
									worker.ReportProgress(94, new NodeData { Key = ViewsKey, Objects = views });
									worker.ReportProgress(89, new NodeData { Key = SynonymsKey, Objects = synonyms });
									break;
								}
							case ProviderName.MappingAdapter:
								{
									Dictionary<string, Telremex.Data.VSPEditor90.DbProviders.MappingAdapterColumnLinkIndex> tables, tableColumns, tableConstraints, views, viewColumns, viewConstraints, synonyms, synonymColumns, synonymConstraints;
									// Follows the same nine-collection pattern and percentages as
									// the Oracle and SqlServer cases.
									DbProviders.MappingAdapterObjectsLoader.Load(settings.ConnectionString, false, settings, out tables, out tableColumns, out tableConstraints, out views, out viewColumns, out viewConstraints, out synonyms, out synonymColumns, out synonymConstraints);

									worker.ReportProgress(75, new NodeData { Key = TablesKey, Objects = tables });
									worker.ReportProgress(78, new NodeData { Key = TableColumnsKey, Objects = tableColumns });
									worker.ReportProgress(81, new NodeData { Key = TableConstraintsKey, Objects = tableConstraints });
									worker.ReportProgress(84, new NodeData { Key = ViewsKey, Objects = views });
									worker.ReportProgress(87, new NodeData { Key = ViewColumnsKey, Objects = viewColumns });
									worker.ReportProgress(90, new NodeData { Key = ViewConstraintsKey, Objects = viewConstraints });
									worker.ReportProgress(93, new NodeData { Key = SynonymsKey, Objects = synonyms });
									worker.ReportProgress(96, new NodeData { Key = SynonymColumnsKey, Objects = synonymColumns });
									worker.ReportProgress(99, new NodeData { Key = SynonymConstraintsKey, Objects = synonymConstraints });
									break;
								}
							default:
								{
									// An unsupported provider shows an error and loads nothing,
									// but it does not throw, so loaded is still set afterwards.
									Common.UI.MessageService.ShowError(string.Empty, string.Format(Properties.Resources.UnsupportedProviderName, providerName));
									break;
								}
						}
					}

					// Reached after any completed switch path, including the unsupported-provider
					// and unmatched-OleDb paths, so true means no exception was thrown, not that
					// any objects were found.
					loaded = true;
				}
				catch (System.Exception ex)
				{
					// Any exception from the loaders or the progress reports is shown as a message
					// box, and loaded is left unchanged.
					MessageBox.Show(ex.Message);
				}
				finally
				{
					// Cleared on every exit path, so a failed load never leaves busy set.
					busy = false;
				}

				return loaded;
			}

			#endregion
		}
	}
}

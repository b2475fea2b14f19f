/*
 * Collects the state and helpers one data-object wizard run needs inside Visual Studio, then turns
 * the user's checked database routines into a database definition and one data class per routine.
 * Session.Start must run first. It resets and fills the static shell, service provider and project
 * fields that the dialog helpers and the reference checks read later. The code generator opens a
 * connection through the provider named in the definition and reads each routine's parameters:
 * MySQL's from its schema collections, the others' by deriving them on a command. A data-access
 * pass then mirrors the definition's routines into data classes, while side helpers locate the
 * assemblies, write App.config connection strings and declare extra data sources and providers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Data.ConnectionUI;
using Microsoft.VisualStudio.Shell.Interop;

using Telremex.Data.VSPEditor;

namespace Telremex.Data.SqlObjWizard
{
    // The wizard's host façades and tables, written from their calls: the messages, the dialogs
    // (through the Visual Studio shell of the session) and the data sources beside those of the
    // connection dialog.

    /// <summary>
    /// The wizard's message texts.
    /// </summary>
    internal static class WizardResources
    {
        internal const string Caption = "Telremex Data Object Wizard";

        /// <summary>
        /// {0}: the display name of the provider offered instead.
        /// </summary>
        internal const string ChangeProviderQuestion = "The {0} is recommended for this data source. Do you want to use it?";

        internal const string ConnectionTestFailed = "Test connection failed. Check the connection string.";

        internal const string NotSpecified = "(not specified)";

        internal const string NoCodeObjectsQuestion = "No database object is selected. Do you want to create the database model without objects?";

        /// <summary>
        /// {0}: the connection name, {1}: the connection string.
        /// </summary>
        internal const string SaveConnectionFailed = "The connection '{0}' ({1}) could not be saved in the configuration file.";

        /// <summary>
        /// {0}: 32 bit or 64 bit, {1}: the assembly.
        /// </summary>
        internal const string MissingAssemblyForAnyCpu = "The {0} assembly {1} is not installed; the project (Any CPU) can't reference it.";

        /// <summary>
        /// Takes a single format argument, {0}; unlike the Any CPU text it has no slot for the bit
        /// width.
        /// </summary>
        internal const string MissingAssemblyForX64 = "The assembly {0} is not installed; the x64 project can't reference it.";

        /// <summary>
        /// Needs two format arguments like MissingAssemblyForAnyCpu: {0} before the word assembly
        /// and {1} after it; WrongAssemblyForX64 below takes only {0}.
        /// </summary>
        internal const string WrongAssemblyForAnyCpu = "The project (Any CPU) references another build than the {0} assembly {1}.";

        internal const string WrongAssemblyForX64 = "The x64 project references another build than the assembly {0}.";

        internal const string AssemblyRequiredForX86 = "The x86 project needs the assembly {0}.";
    }

    /// <summary>
    /// The session of one wizard run: the shell its messages go through.
    /// </summary>
    internal static partial class WizardServices
    {
        /// <summary>
        /// Every field here is static, so a second Start replaces the values a first run may still
        /// be reading.
        /// </summary>
        internal static class Session
        {
            /// <summary>
            /// The shell of the running Visual Studio; null outside it.
            /// </summary>
            internal static IVsUIShell UIShell;

            /// <summary>
            /// The services of the running Visual Studio (its DTE).
            /// </summary>
            internal static System.IServiceProvider ServiceProvider;

            /// <summary>
            /// Takes the project the item is added to from Visual Studio's automation object (its
            /// DTE) and the namespace from the template's replacements.
            /// </summary>
            internal static void Start(object automationObject, Dictionary<string, string> replacementsDictionary)
            {
                // The cast yields null when the host passes anything but a DTE. All the shell and
                // project fields then stay null, and the dialogs fall back to plain message boxes.
                EnvDTE.DTE dte = automationObject as EnvDTE.DTE;
                // Clearing all four fields before filling any keeps a failed or partial lookup
                // from leaving the previous run's project, references or shell in place.
                ProjectInfo.Project = null;
                ProjectInfo.References = null;
                ServiceProvider = null;
                UIShell = null;
                if (dte != null)
                {
                    // The DTE also implements the OLE service provider. Wrapping it in the managed
                    // ServiceProvider lets GetService return the UI shell, which the Dialogs use
                    // whenever it is not null.
                    Microsoft.VisualStudio.OLE.Interop.IServiceProvider site = dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
                    if (site != null)
                    {
                        ServiceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider(site);
                        UIShell = ServiceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
                    }
                    // ActiveSolutionProjects holds an array. Only its first entry is taken, so
                    // with several projects selected the wizard works on the first one.
                    Array projects = dte.ActiveSolutionProjects as Array;
                    if (projects != null && projects.Length > 0)
                    {
                        ProjectInfo.Project = projects.GetValue(0) as EnvDTE.Project;
                        // Object yields a VSProject only for project types that expose VSLangProj,
                        // such as C# and Visual Basic. For others, References stays null and
                        // reference checks must test for that.
                        VSLangProj.VSProject vsProject = ProjectInfo.Project == null ? null : ProjectInfo.Project.Object as VSLangProj.VSProject;
                        ProjectInfo.References = vsProject == null ? null : vsProject.References;
                    }
                }
                string rootNamespace;
                // The template engine's $rootnamespace$ replacement gives the default namespace. A
                // null dictionary or an absent key leaves it empty rather than null.
                ProjectInfo.DefaultNamespace = replacementsDictionary != null && replacementsDictionary.TryGetValue("$rootnamespace$", out rootNamespace) ? rootNamespace : string.Empty;
            }

            /// <summary>
            /// Filled by Start. Project and References are null when no suitable project was found,
            /// and DefaultNamespace is never null after Start.
            /// </summary>
            internal static class ProjectInfo
            {
                internal static EnvDTE.Project Project;
                internal static VSLangProj.References References;
                internal static string DefaultNamespace = string.Empty;
            }

            internal static class Dialogs
            {
                /// <summary>
                /// The parameters come as caption then text, but MessageBox.Show takes text then
                /// caption, so the swap must be kept. Outside Visual Studio a plain error box is
                /// shown; inside it the shell-based helper is used.
                /// </summary>
                internal static DialogResult ShowError(string caption, string text)
                {
                    if (UIShell == null)
                    {
                        return MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return MessageHelper.Dialogs.ShowError(UIShell, text, caption);
                }

                /// <summary>
                /// Unlike ShowError and Confirm, this and AskQuestion always use a plain
                /// MessageBox, whether or not the shell is set.
                /// </summary>
                internal static DialogResult ShowWarning(string caption, string text)
                {
                    return MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                /// <summary>
                /// Returns DialogResult.Yes or DialogResult.No, so callers compare against those,
                /// not against OK.
                /// </summary>
                internal static DialogResult AskQuestion(string caption, string text)
                {
                    return MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }

                /// <summary>
                /// Without the shell it returns OK or Cancel from a warning box. With the shell it
                /// hands text and caption to the helper's warning dialog and returns that result,
                /// so callers should test for OK.
                /// </summary>
                internal static DialogResult Confirm(string caption, string text)
                {
                    if (UIShell == null)
                    {
                        return MessageBox.Show(text, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    }
                    return MessageHelper.Dialogs.ShowWarning(text, caption);
                }
            }
        }
    }

    internal static partial class WizardServices
    {
        /// <summary>
        /// Builds the database definition and its data classes from the checked objects.
        /// </summary>
        internal static class CodeGenerator
        {
            /// <summary>
            /// The provider name is the connection type's namespace. MySqlConnection gives
            /// "MySql.Data.MySqlClient", the same text AddRoutines compares against and the name
            /// MySqlDataProvider is declared with; a null type gives an empty string.
            /// </summary>
            internal static string GetProviderName(Type connectionType)
            {
                return connectionType == null ? string.Empty : connectionType.Namespace;
            }

            /// <summary>
            /// Adds the checked routines, each with its parameters and a function with its return, read
            /// from the wizard's connection (MySQL's "Procedure Parameters", the others' derived
            /// parameters); packages and SQL Server Compact's items (its tables) have none to read.
            /// </summary>
            private static void AddRoutines<T>(Telremex.Data.VSPEditor.SqlobjectXml.Database database, List<T> items, string objectType)
                where T : Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem
            {
                // Both lists are created before the loop, so after any call they exist even when
                // items is empty.
                if (database.Procedures == null)
                    database.Procedures = new Telremex.Data.VSPEditor.SqlobjectXml.ProcedureList();
                if (database.Functions == null)
                    database.Functions = new Telremex.Data.VSPEditor.SqlobjectXml.FunctionList();
                // When read is false the connection stays null and is never opened, which is why
                // each use of it below sits behind the same flag. A using block accepts a null
                // resource.
                bool read = objectType != Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.PackageType && typeof(T) != typeof(Telremex.Data.VSPEditor.DbProviders.ViewItem);
                // MySQL is recognised by comparing the definition's provider name with the
                // MySqlConnection namespace. Every other name goes through DbProviderFactories,
                // which throws ArgumentException if that invariant name is not registered.
                bool mySql = database.Provider == typeof(MySql.Data.MySqlClient.MySqlConnection).Namespace;
                using (DbConnection connection = !read ? null : mySql ? new MySql.Data.MySqlClient.MySqlConnection() : DbProviderFactories.GetFactory(database.Provider).CreateConnection())
                {
                    if (read)
                    {
                        // One connection serves the whole list and is closed by the using block
                        // after the last item. If opening fails, the method ends before any
                        // routine of this list is added.
                        connection.ConnectionString = database.ConnectionString;
                        connection.Open();
                    }
                    foreach (T item in items)
                    {
                        Telremex.Data.VSPEditor.SqlobjectXml.Function function = null;
                        Telremex.Data.VSPEditor.SqlobjectXml.Procedure procedure = null;
                        // Exactly one of function and procedure is set for each item;
                        // ImportParameters relies on that to choose the list it adds to. Only
                        // FunctionType goes to the function list, so packages are added as
                        // procedures.
                        if (objectType == Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.FunctionType)
                            database.Functions.Add(function = new Telremex.Data.VSPEditor.SqlobjectXml.Function(database, item.SchemaName, item.TableName));
                        else
                            database.Procedures.Add(procedure = new Telremex.Data.VSPEditor.SqlobjectXml.Procedure(database, item.SchemaName, item.TableName));
                        // ReadMySqlParameters is lazy. ImportParameters enumerates it here, inside
                        // the using block, while the connection is still open; holding the
                        // sequence to enumerate later would run the schema queries on a closed
                        // connection.
                        if (read)
                            ImportParameters(procedure, function, mySql ? ReadMySqlParameters(connection, item) : DeriveParameters(connection, item));
                    }
                }
            }

            /// <summary>
            /// As 008's loaders take them: a table return is skipped, the return value (SQL Server's
            /// @RETURN_VALUE) is the routine's Return, every '@' is dropped from a name.
            /// </summary>
            internal static void ImportParameters(Telremex.Data.VSPEditor.SqlobjectXml.Procedure procedure, Telremex.Data.VSPEditor.SqlobjectXml.Function function, IEnumerable<DbParameter> parameters)
            {
                // Each parameter ends in one place: skipped, added as a parameter, or made the
                // Return. A function's Return keeps DbType and Size, a procedure's keeps only
                // DbType, and a later return-value parameter replaces an earlier Return.
                foreach (DbParameter parameter in parameters)
                {
                    // The name test comes before the direction test, so the table return is
                    // dropped even if its direction marks it as a return value.
                    if (parameter.ParameterName == Telremex.Data.VSPEditor.DbProviders.ReturnValueParameterNames.TableReturnValue)
                        continue;
                    // Every '@' is removed, so "@CustomerId" becomes "CustomerId" and "@@x"
                    // becomes "x". Size and Direction are carried over as the provider reported
                    // them.
                    if (parameter.Direction != ParameterDirection.ReturnValue)
                        (function != null ? function.Parameters : procedure.Parameters).Add(new Telremex.Data.VSPEditor.SqlobjectXml.Parameter(parameter.ParameterName.Replace("@", ""), parameter.DbType) { Size = parameter.Size, Direction = parameter.Direction });
                    else if (function != null)
                        function.Return = new Telremex.Data.VSPEditor.SqlobjectXml.ReturnScalarFunction(function) { DbType = parameter.DbType, Size = parameter.Size };
                    else
                        procedure.Return = new Telremex.Data.VSPEditor.SqlobjectXml.ProcedureReturn() { DbType = parameter.DbType };
                }
            }

            /// <summary>
            /// A MySQL routine's parameters: position 0 is a function's return; the type is the
            /// provider's DataTypes entry through the library's DbType mapping.
            /// </summary>
            private static IEnumerable<DbParameter> ReadMySqlParameters(DbConnection connection, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem item)
            {
                // The DataTypes collection is fetched once per routine and scanned from the top
                // for each parameter below.
                System.Data.DataTable types = connection.GetSchema(Telremex.Data.VSPEditor.DbProviders.SchemaCollectionNames.DataTypeCollection);
                // The four restrictions are null, schema, routine name and object type; the null
                // leaves the first one unrestricted.
                System.Data.DataTable rows = connection.GetSchema(Telremex.Data.VSPEditor.DbProviders.SchemaCollectionNames.ParameterCollection, new string[] { null, item.SchemaName, item.TableName, item.ObjectType });
                foreach (System.Data.DataRow row in rows.Rows)
                {
                    // The restrictions match with LIKE: a_b finds axb as well.
                    if (!item.SchemaName.Equals(row["SPECIFIC_SCHEMA"]) || !item.TableName.Equals(row[Telremex.Data.VSPEditor.DbProviders.RoutineColumnNames.SpecificName]))
                        continue;
                    MySql.Data.MySqlClient.MySqlParameter parameter = new MySql.Data.MySqlClient.MySqlParameter();
                    parameter.ParameterName = row["PARAMETER_NAME"].ToString();
                    string mode = row["PARAMETER_MODE"].ToString();
                    // Ordinal position 0 holds a function's return, so it becomes ReturnValue
                    // whatever its mode. Otherwise OUT and INOUT map to Output and InputOutput,
                    // and any other mode, IN included, maps to Input.
                    parameter.Direction = Convert.ToInt32(row["ORDINAL_POSITION"]) == 0 ? ParameterDirection.ReturnValue
                        : mode == "OUT" ? ParameterDirection.Output : mode == "INOUT" ? ParameterDirection.InputOutput : ParameterDirection.Input;
                    // DbType.Object stays when no DataTypes row matches the declared type name.
                    // The first case-insensitive match wins.
                    parameter.DbType = DbType.Object;
                    foreach (System.Data.DataRow type in types.Rows)
                    {
                        if (string.Equals(type[DbMetaDataColumnNames.TypeName].ToString(), row[Telremex.Data.VSPEditor.DbProviders.RoutineColumnNames.DataType].ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            // The DataTypes row names a .NET type as a string. Type.GetType
                            // resolves it, and DbTypeMapper picks that type's default DbType.
                            parameter.DbType = Telremex.Data.Common.DbTypeMapper.Instance.GetDefaultDbType(Type.GetType(type[DbMetaDataColumnNames.DataType].ToString()));
                            break;
                        }
                    }
                    object size = row[Telremex.Data.VSPEditor.DbProviders.RoutineColumnNames.CharacterMaximumLength];
                    // A DBNull length, as for types without a character length, gives 0. Larger
                    // lengths are clamped, so 4294967295 becomes 2147483647 instead of overflowing
                    // the int cast.
                    parameter.Size = size is DBNull ? 0 : (int)Math.Min(Convert.ToInt64(size), int.MaxValue);
                    yield return parameter;
                }
            }

            /// <summary>
            /// A routine's parameters as its provider (SqlClient, OracleClient, OLE DB, ODBC) derives them.
            /// </summary>
            private static DbParameter[] DeriveParameters(DbConnection connection, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem item)
            {
                // The command exists only to derive parameters and is disposed on return; it is
                // never executed.
                using (DbCommand command = connection.CreateCommand())
                {
                    // The item's ToString supplies the routine name the provider resolves.
                    // StoredProcedure is the command type the command builders derive parameters
                    // for.
                    command.CommandText = item.ToString();
                    command.CommandType = CommandType.StoredProcedure;
                    // The provider is told apart by the command's runtime type. A command that is
                    // not SqlClient, OLE DB or ODBC is cast to an OracleClient command, and any
                    // other type fails that cast with InvalidCastException.
                    if (command is System.Data.SqlClient.SqlCommand)
                        System.Data.SqlClient.SqlCommandBuilder.DeriveParameters((System.Data.SqlClient.SqlCommand)command);
                    else if (command is System.Data.OleDb.OleDbCommand)
                        System.Data.OleDb.OleDbCommandBuilder.DeriveParameters((System.Data.OleDb.OleDbCommand)command);
                    else if (command is System.Data.Odbc.OdbcCommand)
                        System.Data.Odbc.OdbcCommandBuilder.DeriveParameters((System.Data.Odbc.OdbcCommand)command);
                    else
                        System.Data.OracleClient.OracleCommandBuilder.DeriveParameters((System.Data.OracleClient.OracleCommand)command);
                    // The derived parameters are copied out and the collection cleared, so the
                    // returned array holds them detached from the command the using block then
                    // disposes. With SqlClient, a parameter still owned by one collection can't be
                    // added to another.
                    DbParameter[] parameters = new DbParameter[command.Parameters.Count];
                    command.Parameters.CopyTo(parameters, 0);
                    command.Parameters.Clear();
                    return parameters;
                }
            }

            /// <summary>
            /// One data class for each routine of the database.
            /// </summary>
            private static void AddDataAccess(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, Telremex.Data.VSPEditor.SqlobjectXml.Database database)
            {
                // The group's lists are created before the early return below, so callers always
                // get non-null lists.
                if (group.Procedures == null)
                    group.Procedures = new Telremex.Data.VSPEditor.SqlobjectXml.ProcedureObjectList();
                if (group.Functions == null)
                    group.Functions = new Telremex.Data.VSPEditor.SqlobjectXml.FunctionObjectList();
                // If either of the definition's lists is null, neither procedures nor functions
                // are mirrored. AddRoutines creates both, so after any AddRoutines call this test
                // passes.
                if (database.Procedures == null || database.Functions == null)
                    return;
                foreach (Telremex.Data.VSPEditor.SqlobjectXml.Procedure procedure in database.Procedures)
                {
                    Telremex.Data.VSPEditor.SqlobjectXml.ProcedureObject procedureObject = new Telremex.Data.VSPEditor.SqlobjectXml.ProcedureObject(procedure);
                    // Each data class takes its routine's name as its type name. Two routines of
                    // the same name in different schemas therefore give two classes with the same
                    // TypeName.
                    procedureObject.TypeName = procedure.Name;
                    group.Procedures.Add(procedureObject);
                }
                foreach (Telremex.Data.VSPEditor.SqlobjectXml.Function function in database.Functions)
                {
                    Telremex.Data.VSPEditor.SqlobjectXml.FunctionObject functionObject = new Telremex.Data.VSPEditor.SqlobjectXml.FunctionObject(function);
                    functionObject.TypeName = function.Name;
                    group.Functions.Add(functionObject);
                }
            }

            /// <summary>
            /// Each wrapper fixes only the object type. The list's element type picks T, and with
            /// it whether AddRoutines reads parameters; ViewItem lists never do.
            /// </summary>
            internal static void CreateOracleProcedures(ref Telremex.Data.VSPEditor.SqlobjectXml.Database db, List<Telremex.Data.VSPEditor.DbProviders.DbProviderSession> items) { AddRoutines(db, items, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.ProcedureType); }
            internal static void CreateOracleFunctions(ref Telremex.Data.VSPEditor.SqlobjectXml.Database db, List<Telremex.Data.VSPEditor.DbProviders.DbProviderSession> items) { AddRoutines(db, items, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.FunctionType); }
            internal static void CreateOraclePackages(ref Telremex.Data.VSPEditor.SqlobjectXml.Database db, List<Telremex.Data.VSPEditor.DbProviders.DbProviderSession> items) { AddRoutines(db, items, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.PackageType); }
            internal static void CreateSqlServerProcedures(ref Telremex.Data.VSPEditor.SqlobjectXml.Database db, List<Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog> items) { AddRoutines(db, items, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.ProcedureType); }
            internal static void CreateSqlServerFunctions(ref Telremex.Data.VSPEditor.SqlobjectXml.Database db, List<Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog> items) { AddRoutines(db, items, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.FunctionType); }
            internal static void CreateSqlServerPackages(ref Telremex.Data.VSPEditor.SqlobjectXml.Database db, List<Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog> items) { AddRoutines(db, items, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.PackageType); }
            internal static void CreateSqlServerCeProcedures(ref Telremex.Data.VSPEditor.SqlobjectXml.Database db, List<Telremex.Data.VSPEditor.DbProviders.ViewItem> items) { AddRoutines(db, items, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.ProcedureType); }
            internal static void CreateMySqlProcedures(ref Telremex.Data.VSPEditor.SqlobjectXml.Database db, List<Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem> items) { AddRoutines(db, items, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.ProcedureType); }
            internal static void CreateMySqlFunctions(ref Telremex.Data.VSPEditor.SqlobjectXml.Database db, List<Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem> items) { AddRoutines(db, items, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.FunctionType); }
            internal static void CreateMySqlPackages(ref Telremex.Data.VSPEditor.SqlobjectXml.Database db, List<Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem> items) { AddRoutines(db, items, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.PackageType); }
            internal static void CreateSqlDataSourceProcedures(ref Telremex.Data.VSPEditor.SqlobjectXml.Database db, List<Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog> items) { AddRoutines(db, items, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.ProcedureType); }
            internal static void CreateDefaultProcedures(ref Telremex.Data.VSPEditor.SqlobjectXml.Database db, List<Telremex.Data.VSPEditor.DbProviders.DbProviderSession> items) { AddRoutines(db, items, Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.ProcedureType); }

            // The connection, overloading and parameter options are not on the wizard's page and
            // stay off: each routine gets its plain data class.
            internal static void CreateOracleDataAccess(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, Telremex.Data.VSPEditor.SqlobjectXml.Database db, bool useConnection, bool overloading, bool parameterClasses) { AddDataAccess(ref group, db); }
            internal static void CreateSqlServerDataAccess(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, Telremex.Data.VSPEditor.SqlobjectXml.Database db, bool useConnection, bool overloading, bool parameterClasses) { AddDataAccess(ref group, db); }
            internal static void CreateSqlServerCeDataAccess(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, Telremex.Data.VSPEditor.SqlobjectXml.Database db, bool useConnection, bool overloading, bool parameterClasses) { AddDataAccess(ref group, db); }
            internal static void CreateMySqlDataAccess(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, Telremex.Data.VSPEditor.SqlobjectXml.Database db, bool useConnection, bool overloading, bool parameterClasses) { AddDataAccess(ref group, db); }
            internal static void CreateDefaultDataAccess(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, Telremex.Data.VSPEditor.SqlobjectXml.Database db, bool useConnection, bool overloading, bool parameterClasses) { AddDataAccess(ref group, db); }

            /// <summary>
            /// With results asked for, each procedure's data class collects its result columns.
            /// </summary>
            private static void AddResults(Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, bool withResults)
            {
                // Only procedure data classes collect results; functions in the group are left as
                // they are, and false leaves the group untouched.
                if (withResults)
                    foreach (Telremex.Data.VSPEditor.SqlobjectXml.ProcedureObject procedure in group.Procedures)
                        procedure.CollectResult();
            }

            private static void AddParameters(Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, bool withParameters)
            {
                // Works like AddResults but calls CollectParameters; both passes may run on one
                // group, and each touches only procedures.
                if (withParameters)
                    foreach (Telremex.Data.VSPEditor.SqlobjectXml.ProcedureObject procedure in group.Procedures)
                        procedure.CollectParameters();
            }

            /// <summary>
            /// These wrappers work on the group's existing procedure classes, so AddDataAccess must
            /// have filled the group first; a null Procedures list would throw
            /// NullReferenceException in the loop.
            /// </summary>
            internal static void CreateOracleResultClasses(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, Telremex.Data.VSPEditor.SqlobjectXml.Database db, bool withResults) { AddResults(group, withResults); }
            internal static void CreateSqlServerResultClasses(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, Telremex.Data.VSPEditor.SqlobjectXml.Database db, bool withResults) { AddResults(group, withResults); }
            internal static void CreateMySqlResultClasses(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, Telremex.Data.VSPEditor.SqlobjectXml.Database db, bool withResults) { AddResults(group, withResults); }
            internal static void CreateOracleParameterClasses(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, Telremex.Data.VSPEditor.SqlobjectXml.Database db, bool withParameters) { AddParameters(group, withParameters); }
            internal static void CreateSqlServerParameterClasses(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, Telremex.Data.VSPEditor.SqlobjectXml.Database db, bool withParameters) { AddParameters(group, withParameters); }
            internal static void CreateMySqlParameterClasses(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, Telremex.Data.VSPEditor.SqlobjectXml.Database db, bool withParameters) { AddParameters(group, withParameters); }
        }

        /// <summary>
        /// The references of the project the item is added to.
        /// </summary>
        internal static class ReferenceHelper
        {
            /// <summary>
            /// Compares names ignoring case and returns the first match; null means no reference of
            /// that name. The collection itself must not be null, which Start leaves it as for
            /// projects without VSLangProj.
            /// </summary>
            internal static VSLangProj.Reference FindReference(VSLangProj.References references, string name)
            {
                foreach (VSLangProj.Reference reference in references)
                {
                    if (string.Equals(reference.Name, name, StringComparison.OrdinalIgnoreCase))
                        return reference;
                }
                return null;
            }

            internal static bool HasReference(VSLangProj.References references, string name)
            {
                return FindReference(references, name) != null;
            }

            /// <summary>
            /// The project's target framework as Visual Studio numbers it (0x40000 for 4.0).
            /// </summary>
            internal static int GetFrameworkVersion(EnvDTE.Project project)
            {
                // Convert.ToInt32 turns the property's value into the framework number.
                return Convert.ToInt32(project.Properties.Item("TargetFramework").Value);
            }

            internal static bool Is64BitPlatform(EnvDTE.Project project)
            {
                // Any active platform other than exactly "x86" counts as 64-bit, so "Any CPU" and
                // "x64" both return true. A project with no configuration manager or no active
                // configuration returns false.
                return project.ConfigurationManager != null && project.ConfigurationManager.ActiveConfiguration != null
                    && project.ConfigurationManager.ActiveConfiguration.PlatformName != "x86";
            }
        }

        /// <summary>
        /// The library's assemblies, installed beside the add-in.
        /// </summary>
        internal static class AssemblyPaths
        {
            private static string InstallPath(string fileName)
            {
                // Files are looked for in the folder of the assembly that holds this class, not in
                // the project's or the process's folder.
                return Path.Combine(Path.GetDirectoryName(typeof(AssemblyPaths).Assembly.Location), fileName);
            }

            internal static string GetCorePath() { return InstallPath("Telremex.dll"); }
            internal static string GetDataPath() { return InstallPath("Telremex.Data.dll"); }
            internal static string GetMySqlPath() { return InstallPath("Telremex.Data.MySql.dll"); }
            internal static string GetSqlServerCePath() { return InstallPath("Telremex.Data.SqlServerCe.dll"); }
            /// <summary>
            /// The OracleClient build exists once per bitness, in x86 and x64 subfolders, under the
            /// same file name.
            /// </summary>
            internal static string GetOracleClient32Path() { return InstallPath(Path.Combine("x86", "Telremex.Data.OracleClient.dll")); }
            internal static string GetOracleClient64Path() { return InstallPath(Path.Combine("x64", "Telremex.Data.OracleClient.dll")); }
        }

        /// <summary>
        /// The project's configuration file.
        /// </summary>
        internal static class ConfigHelper
        {
            /// <summary>
            /// Adds (or replaces) the named connection string in the project's App.config.
            /// </summary>
            internal static void SaveConnectionString(EnvDTE.Project project, string name, string connectionString, System.IServiceProvider serviceProvider)
            {
                // App.config is placed beside the project file. It is loaded if present; otherwise
                // a new document with a bare configuration root is built.
                string path = Path.Combine(Path.GetDirectoryName(project.FullName), "App.config");
                XmlDocument document = new XmlDocument();
                if (File.Exists(path))
                    document.Load(path);
                else
                    document.AppendChild(document.CreateElement("configuration"));

                // Only a connectionStrings element directly under the root is used, and one is
                // appended when there is none.
                XmlElement connectionStrings = document.DocumentElement["connectionStrings"];
                if (connectionStrings == null)
                    connectionStrings = (XmlElement)document.DocumentElement.AppendChild(document.CreateElement("connectionStrings"));
                // Every existing add element with exactly this name, compared case-sensitively, is
                // removed. The new entry thus replaces them instead of duplicating the key, while
                // entries with other names keep their place.
                foreach (XmlElement add in connectionStrings.SelectNodes("add"))
                {
                    if (add.GetAttribute("name") == name)
                        connectionStrings.RemoveChild(add);
                }
                // The new entry carries only name and connectionString and is appended after the
                // remaining entries.
                XmlElement entry = (XmlElement)connectionStrings.AppendChild(document.CreateElement("add"));
                entry.SetAttribute("name", name);
                entry.SetAttribute("connectionString", connectionString);
                // Save writes the whole document back, creating the file when it did not exist; IO
                // errors reach the caller.
                document.Save(path);
            }
        }
    }

    internal static class WizardHelpers
    {
        internal static class ProviderInfo
        {
            internal static string GetDescription(DataProvider provider)
            {
                // A null provider gives an empty description rather than throwing.
                return provider == null ? string.Empty : provider.Description;
            }
        }
    }

    /// <summary>
    /// The data sources the wizard offers beside SQL Server and its database file.
    /// </summary>
    internal static class AdditionalDataSources
    {
        /// <summary>
        /// Built during type initialization from the Compact provider below, which may carry a null
        /// connection type when its assembly can't be loaded.
        /// </summary>
        internal static readonly DataSource SqlCeDataSource = new DataSource("MicrosoftSqlServerCe", "Microsoft SQL Server Compact Edition",
            ExtendedDataProviders.SqlServerCeDataProvider);
        /// <summary>
        /// Oracle reuses the connection dialog's own data source instead of declaring a new one.
        /// </summary>
        internal static readonly DataSource SecondDataSource = DataSource.OracleDataSource;
        internal static readonly DataSource ThirdDataSource = new DataSource("MySql", "MySQL Database",
            ExtendedDataProviders.MySqlDataProvider);

        /// <summary>
        /// An Access database file; the wizard does not offer it.
        /// </summary>
        internal static readonly DataSource AccessDataSource = null;
    }

    /// <summary>
    /// The providers the connection dialog does not bring.
    /// </summary>
    internal static class ExtendedDataProviders
    {
        internal static readonly DataProvider OracleDataProvider = DataProvider.OracleDataProvider;

        /// <summary>
        /// Type.GetType with throwOnError false returns null when the Compact assembly can't be
        /// resolved, so the provider is still created. GetProviderName then yields an empty string
        /// for it.
        /// </summary>
        internal static readonly DataProvider SqlServerCeDataProvider = new DataProvider("System.Data.SqlServerCe", ".NET Framework Data Provider for SQL Server Compact Edition",
            "Use this selection to connect to a Microsoft SQL Server Compact Edition database file.",
            Type.GetType("System.Data.SqlServerCe.SqlCeConnection, System.Data.SqlServerCe", false));

        /// <summary>
        /// Providers of other makers the wizard knows; none is installed with the add-in.
        /// </summary>
        internal static readonly DataProvider MicrosoftDataProvider = null;
        internal static readonly DataProvider DataDirectProvider = null;
        internal static readonly DataProvider AccessDataProvider = null;

        /// <summary>
        /// Bound with typeof, so the MySQL connector must load when this class is initialized. Its
        /// name equals MySqlConnection's namespace, which is what GetProviderName returns for it.
        /// </summary>
        internal static readonly DataProvider MySqlDataProvider = new DataProvider("MySql.Data.MySqlClient", ".NET Framework Data Provider for MySQL",
            "Use this selection to connect to MySQL using MySQL Connector/NET.", typeof(MySql.Data.MySqlClient.MySqlConnection));
    }
}

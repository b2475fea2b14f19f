/*
 * Wraps an Oracle scalar user-defined function as a holder of two parts: a parameter collection
 * component and a return value component. It builds the call from them and runs it over an Oracle
 * connection. Constructors set the provider version and a SQL site, then create both components.
 * When Changed is set, a builder asks the return component and then the parameter component to
 * build; their SQL text and parameters come back through RegisterSql and RegisterParameter into
 * two CommandData holders, which are then merged. ExecuteScalar runs the merged call and gathers
 * the output and return values into a DataScalar.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using OracleDataAccess = Oracle.DataAccess.Client;

namespace Telremex.Data.OracleClient.Functions.User
{
    public sealed class OracleScalarUserDefinedFunction : ScalarUserDefinedFunction, ISqlMapper
    {
        /// <summary>
        /// Parameter component of the function; what it registers is stored in
        /// executeScalarCommand. The field is set only by AddComponent.
        /// </summary>
        private OracleParameterCollectionComponent parameters;
        /// <summary>
        /// Holds the SQL text and parameters registered by the parameters component.
        /// </summary>
        private CommandData executeScalarCommand;
        /// <summary>
        /// Return value component; what it registers is stored in returnCommand.
        /// </summary>
        private OracleValueComponent functionReturn;
        /// <summary>
        /// Holds the SQL text and parameters registered by the return component.
        /// </summary>
        private CommandData returnCommand;
        /// <summary>
        /// Merged call text, cleared and rebuilt by each builder.
        /// </summary>
        private SqlTextBuilder commandText;
        /// <summary>
        /// Merged parameters: those of the return component first, then those of the parameter
        /// component.
        /// </summary>
        private ParameterCollection commandParameters;
        /// <summary>
        /// Starts at Oracle9, so constructors passing Oracle9 leave Changed untouched in
        /// InitDbVersion.
        /// </summary>
        private OracleVersion dbVersion = OracleVersion.Oracle9;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string ConnectionString
        {
            get { return base.ConnectionString; }
            set { base.ConnectionString = value; }
        }

        internal IParameterComponent[] ParameterComponents
        {
            get { return GetParameterComponents(); }
        }

        internal Return FunctionReturn
        {
            get { return GetReturn(); }
        }

        internal OracleValueComponent ReturnComponent
        {
            get { return GetReturnComponent() as OracleValueComponent; }
        }

        public OracleScalarUserDefinedFunction(Object dataSchema)
            : this(dataSchema, OracleVersion.Oracle9) { }

        /// <summary>
        /// The return component is created after the parameter component; both builders later use
        /// both fields without null checks.
        /// </summary>
        public OracleScalarUserDefinedFunction(Object dataSchema, OracleVersion version)
            : base(dataSchema, null)
        {
            this.InitDbVersion(version);
            this.InitSqlSite();
            this.InitialPropertyComponents();
            this.InitialReturnComponent();
        }

        public OracleScalarUserDefinedFunction(Object dataSchema, OracleVersion version, String connectionString)
            : base(dataSchema, null)
        {
            this.InitDbVersion(version);
            this.ConnectionString = connectionString;
            this.InitSqlSite();
            this.InitialPropertyComponents();
            this.InitialReturnComponent();
        }

        /// <summary>
        /// Skips version and site setup and relies on the given container. InitialReturnComponent
        /// then gives the return value Output direction rather than ReturnValue.
        /// </summary>
        public OracleScalarUserDefinedFunction(Object dataSchema, ISqlContainer container)
            : base(dataSchema, container)
        {
            this.InitialPropertyComponents();
            this.InitialReturnComponent();
        }

        /// <summary>
        /// Rebuilds only if needed, then runs the function by name as a stored procedure. Instead
        /// of using the ExecuteScalar result, it reads the values the provider wrote back into the
        /// parameters.
        /// </summary>
        public DataScalar ExecuteScalar()
        {
            TrialGuard.CheckExecutionLimit();
            DataScalar dataScalar = new DataScalar();
            // On success commandText holds only the function name, which suits
            // CommandType.StoredProcedure.
            if (this.SqlBuilder())
            {
                using (OracleDataAccess.OracleConnection connection = new OracleDataAccess.OracleConnection(this.ConnectionString))
                {
                    using (OracleDataAccess.OracleCommand command = new OracleDataAccess.OracleCommand(
                        this.commandText.ToString(), connection))
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        try
                        {
                            // The return parameters come first because of the order of
                            // commandParameters.
                            foreach (IDataParameter parameter in this.commandParameters)
                            {
                                command.Parameters.Add(parameter);
                            }
                            if (connection.State == ConnectionState.Closed)
                            {
                                connection.Open();
                            }
                            // The returned object is discarded; results are taken from the
                            // parameters below.
                            command.ExecuteScalar();
                            OracleParameterComponent component = null;
                            Parameter outputParameter;
                            Return @return;
                            // Only Output and InputOutput parameters are returned. Each is cloned
                            // so that the component's own Parameter never receives a value.
                            foreach (ISqlComponent item in this.ParameterComponents)
                            {
                                component = item as OracleParameterComponent;
                                if (component != null
                                    && (component.Parameter.ParameterDirection == ParameterDirection.Output ||
                                        component.Parameter.ParameterDirection == ParameterDirection.InputOutput))
                                {
                                    outputParameter = ((ICloneable)component.Parameter).Clone() as Parameter;
                                    if (outputParameter != null)
                                    {
                                        // The value is looked up in the command by the component's
                                        // ParameterName, which must match the name the parameter
                                        // was added under.
                                        outputParameter.Value = command.Parameters[component.ParameterName].Value;
                                        dataScalar.Add(outputParameter);
                                    }
                                }
                            }
                            // The return value is read by BaseParameterName, not ParameterName.
                            if (this.FunctionReturn != null && this.ReturnComponent != null)
                            {
                                @return = ((ICloneable)this.FunctionReturn).Clone() as Return;
                                if (@return != null)
                                {
                                    @return.Value = command.Parameters[this.ReturnComponent.BaseParameterName].Value;
                                    dataScalar.Add(@return);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Any failure inside the try, including the connection opening, is
                            // reported through ExceptionHelper.
                            ExceptionHelper.ThrowExecuteFailed(exception);
                        }
                        finally
                        {
                            // The same parameter objects stay in commandParameters for the next
                            // call. Clearing them here detaches them from this disposed command,
                            // even after an exception.
                            command.Parameters.Clear();
                        }
                    }
                }
            }
            else
            {
                // A failed build never opens a connection.
                ExceptionHelper.ThrowSqlBuildFailed();
            }
            return dataScalar;
        }

        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Parameters first, then the return value.
            ISqlComponent[] components = new ISqlComponent[2];
            components[0] = this.parameters;
            components[1] = this.functionReturn;
            return new SqlComponentCollection(components);
        }

        protected override IParameterComponent[] GetParameterComponents()
        {
            return this.parameters.ParameterComponents;
        }

        protected override ISqlComponent GetReturnComponent()
        {
            return this.functionReturn;
        }

        private ProviderName GetProviderName()
        {
            return ProviderName.OracleClient;
        }

        private Object GetProviderVersion()
        {
            return this.dbVersion;
        }

        private OracleParameterCollectionComponent GetPropertyParameterComponents()
        {
            return this.parameters;
        }

        /// <summary>
        /// Takes Object so the ISqlMapper setter can route here; a value that is not an
        /// OracleVersion throws InvalidCastException. Only a real change marks the function for
        /// rebuilding.
        /// </summary>
        private void InitDbVersion(Object version)
        {
            OracleVersion ver = (OracleVersion)version;
            if (this.dbVersion != ver)
            {
                this.dbVersion = ver;
                base.Changed = true;
            }
        }

        /// <summary>
        /// Replaces the current component of the same kind. Passing the instance already held does
        /// nothing, and any other component type throws.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is OracleParameterCollectionComponent)
            {
                if (!ReferenceEquals(this.parameters, component))
                {
                    this.parameters = component as OracleParameterCollectionComponent;
                    // The replaced component keeps its old Site; only the new one is sited here.
                    component.Site = this.CreateSqlSite(component);
                    base.Changed = true;
                }
            }
            else if (component is OracleValueComponent)
            {
                if (!ReferenceEquals(this.functionReturn, component))
                {
                    this.functionReturn = component as OracleValueComponent;
                    component.Site = this.CreateSqlSite(component);
                    base.Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponentType("component", this,
                    new Type[] { typeof(OracleParameterCollectionComponent), typeof(OracleValueComponent) });
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return (component != null) &&
                   (ReferenceEquals(component, this.parameters) || ReferenceEquals(component, this.functionReturn));
        }

        /// <summary>
        /// Matches by reference only. An unknown component returns false and leaves Changed and its
        /// Site as they were.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            Boolean result = false;
            if (ReferenceEquals(this.parameters, component))
            {
                this.parameters = null;
                result = true;
            }
            else if (ReferenceEquals(this.functionReturn, component))
            {
                this.functionReturn = null;
                result = true;
            }
            if (result)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                base.Changed = true;
            }
            return result;
        }

        /// <summary>
        /// Routes a component's SQL text to the holder matching that component's identity. Returns
        /// false for components this function does not own.
        /// </summary>
        protected override Boolean RegisterSql(ISqlComponent component, String sql)
        {
            Boolean result = false;
            if (ReferenceEquals(this.parameters, component))
            {
                this.executeScalarCommand.SqlText = sql;
                result = true;
            }
            else if (ReferenceEquals(this.functionReturn, component))
            {
                this.returnCommand.SqlText = sql;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Each registration replaces that component's previous parameters rather than appending to
        /// them.
        /// </summary>
        protected override Boolean RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            Boolean result = false;
            if (ReferenceEquals(this.parameters, component))
            {
                this.executeScalarCommand.Parameters.Clear();
                this.executeScalarCommand.Parameters.AddRange(parameters);
                result = true;
            }
            else if (ReferenceEquals(this.functionReturn, component))
            {
                this.returnCommand.Parameters.Clear();
                this.returnCommand.Parameters.AddRange(parameters);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Variant used when a container is present. It emits the return text, ":=", the function
        /// name, the parameter text and ";" in that order. The result is handed to the container,
        /// not run here. If the function has not changed, it reports success without rebuilding.
        /// </summary>
        protected override Boolean ComponentSqlBuilder()
        {
            Boolean result = false;
            if (this.Changed)
            {
                ISqlContainer site = this.GetSqlContainer();
                this.parameters.FixedName = false;
                this.commandText.Clear();
                this.commandParameters.Clear();
                // The return component builds first so returnCommand is filled before its
                // parameters are copied ahead of the others.
                result = ((ISqlComponent)this.functionReturn).SqlBuilder();
                if (result)
                {
                    result = ((ISqlComponent)this.parameters).SqlBuilder();
                }
                if (result)
                {
                    this.commandText.Add(this.returnCommand.SqlText);
                    this.commandText.Add(":=");
                    this.commandText.Add(this.GetName());
                    this.commandText.Add(this.executeScalarCommand.SqlText);
                    this.commandText.Add(";");
                    this.commandParameters.AddRange(this.returnCommand.Parameters);
                    this.commandParameters.AddRange(this.executeScalarCommand.Parameters);
                    // Without a container the text is built but stays local.
                    if (site != null)
                    {
                        site.RegisterSql(this, this.commandText.ToString());
                        site.RegisterParameter(this, this.commandParameters.ToArray());
                    }
                }
                // Changed is cleared only after a successful build, so a failed build is retried
                // on the next call.
                if (result)
                {
                    base.Changed = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Resolves the entity name from the data schema and upper-cases it; a null schema gives an
        /// empty name.
        /// </summary>
        protected override void InitDataEntityName()
        {
            if (this.dataSchema == null)
            {
                this.name = String.Empty;
            }
            else
            {
                this.name = GetDataFactory().TableFactory.GetDataEntityName(
                    this.dataSchema).ToUpper();
            }
        }

        protected override void InitInstance()
        {
            // These holders must exist before any component registers SQL or parameters into them.
            base.InitInstance();
            this.executeScalarCommand = new CommandData();
            this.returnCommand = new CommandData();
            this.commandText = new SqlTextBuilder();
            this.commandParameters = new ParameterCollection();
        }

        /// <summary>
        /// Builds the same parameter list as ComponentSqlBuilder, but the text is only the function
        /// name. The component SQL text is dropped because ExecuteScalar calls by name. Nothing is
        /// passed to a container.
        /// </summary>
        private bool SqlBuilder()
        {
            bool result = false;
            if (this.Changed)
            {
                this.parameters.FixedName = false;
                this.commandText.Clear();
                this.commandParameters.Clear();
                result = ((ISqlComponent)this.functionReturn).SqlBuilder();
                if (result)
                {
                    result = ((ISqlComponent)this.parameters).SqlBuilder();
                }
                if (result)
                {
                    this.commandText.Add(this.GetName());
                    // ToArray copies the current parameter references, so later clearing of the
                    // holders does not empty commandParameters.
                    this.commandParameters.AddRange(this.returnCommand.Parameters.ToArray());
                    this.commandParameters.AddRange(this.executeScalarCommand.Parameters.ToArray());
                }
                if (result)
                {
                    this.Changed = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// The new component is not assigned here; it reaches the parameters field through
        /// AddComponent, which the loop below depends on. Each declared function parameter is then
        /// added to it.
        /// </summary>
        private void InitialPropertyComponents()
        {
            new OracleParameterCollectionComponent(true, this);
            foreach (Parameter parameter in this.GetParameters())
            {
                this.parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Maps the declared return DbType to its default Oracle type and keeps the declared size.
        /// A standalone function uses ReturnValue, while one inside a container uses Output so the
        /// assignment form can bind it.
        /// </summary>
        private void InitialReturnComponent()
        {
            OracleDataAccess.OracleDbType type = OracleTypeMapper.Instance.GetDefaultOracleDbType(
                this.FunctionReturn.DbType);
            if (this.GetSqlContainer() == null)
            {
                new OracleValueComponent(type, this.FunctionReturn.Size, ParameterDirection.ReturnValue, true, null, this);
            }
            else
            {
                new OracleValueComponent(type, this.FunctionReturn.Size, ParameterDirection.Output, true, null, this);
            }
        }

        /// <summary>
        /// Creates a site only when none exists, so repeated calls keep the first one.
        /// </summary>
        private void InitSqlSite()
        {
            if (this.GetSqlSite() == null)
            {
                this.SetSqlSite(this.GetDataFactory().CreateSqlSite(this, null, this));
            }
        }

        ProviderName ISqlMapper.ProviderName
        {
            get { return this.GetProviderName(); }
        }

        /// <summary>
        /// The setter goes through InitDbVersion, so setting a different version marks the function
        /// for rebuilding.
        /// </summary>
        Object ISqlMapper.ProviderVersion
        {
            get { return this.GetProviderVersion(); }
            set { this.InitDbVersion(value); }
        }

        string ISqlMapper.ConnectionString
        {
            get { return this.ConnectionString; }
            set { this.ConnectionString = value; }
        }
    }
}

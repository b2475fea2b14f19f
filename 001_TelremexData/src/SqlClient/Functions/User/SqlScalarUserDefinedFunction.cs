/*
 * Builds the SQL text and parameter list for calling a scalar user-defined function on SQL Server.
 * It does so from two child components: a parameter collection and a return-value component. When
 * a child builds, its SQL and parameters come back through RegisterSql and RegisterParameter into
 * two CommandData holders. ComponentSqlBuilder then joins the return text, "=", the bracketed
 * function name and the parameter text, and passes the result to the container. InitInstance must
 * create those holders, the builder and the parameter list before any registration or build writes
 * to them, and InitDataEntityName supplies the name and schema from the function attribute found
 * for the data schema object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient.Functions.User
{
    public class SqlScalarUserDefinedFunction : Telremex.Data.Common.ScalarUserDefinedFunction
    {
        /// <summary>
        /// The single parameter child; its registered SQL and parameters are stored in
        /// functionDropCommandData, and AddComponent replaces it when a different instance is
        /// added.
        /// </summary>
        private ParameterCollectionComponent parameterCollectionComponent;
        /// <summary>
        /// Receives text and parameters registered by the parameter collection component;
        /// ComponentSqlBuilder places this text after the function name.
        /// </summary>
        private CommandData functionDropCommandData;
        /// <summary>
        /// The single return-value child; its registered output goes into functionBodyCommandData,
        /// which ComponentSqlBuilder places before "=".
        /// </summary>
        private Telremex.Data.SqlClient.Common.SqlValueComponent returnValueComponent;
        private CommandData functionBodyCommandData;
        /// <summary>
        /// Reused for every build and cleared at the start of each one, so text from earlier builds
        /// never carries over.
        /// </summary>
        private SqlTextBuilder builder;
        /// <summary>
        /// Combined parameters of both children, return-value ones first, rebuilt on each build.
        /// </summary>
        private ParameterCollection parameters;

        /// <summary>
        /// CreateReturnComponent runs only after the base constructor has finished, because it
        /// reads Return through GetReturn.
        /// </summary>
        public SqlScalarUserDefinedFunction(object dataSchema, ISqlContainer container)
            : base(dataSchema, container)
        {
            this.CreateReturnComponent();
        }

        #region Properties

        internal Return Return
        {
            get
            {
                return this.GetReturn();
            }
        }

        /// <summary>
        /// GetReturnComponent here returns the typed field, so the cast passes it through
        /// unchanged, including null when no return component is held.
        /// </summary>
        internal Telremex.Data.SqlClient.Common.SqlValueComponent ReturnValueComponent
        {
            get
            {
                return this.GetReturnComponent() as Telremex.Data.SqlClient.Common.SqlValueComponent;
            }
        }

        /// <summary>
        /// Example: schemaName "dbo" and name "GetTotal" give "[dbo].[GetTotal]"; an empty
        /// schemaName gives "[GetTotal]".
        /// </summary>
        internal string SchemaName
        {
            get
            {
                if (string.IsNullOrEmpty(this.schemaName))
                {
                    return string.Format("[{0}]", this.name);
                }
                return string.Format("[{0}].[{1}]", this.schemaName, this.name);
            }
        }

        /// <summary>
        /// Starts empty, so SchemaName uses the one-part form until InitDataEntityName assigns a
        /// schema.
        /// </summary>
        private string schemaName = string.Empty;

        #endregion

        protected override Telremex.Data.Common.DataFactory GetDataFactory()
        {
            return Telremex.Data.SqlClient.Common.SqlDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            return new SqlComponentCollection(new ISqlComponent[] { this.parameterCollectionComponent, this.returnValueComponent });
        }

        protected override IParameterComponent[] GetParameterComponents()
        {
            return this.parameterCollectionComponent.ParameterComponents;
        }

        protected override ISqlComponent GetReturnComponent()
        {
            return this.returnValueComponent;
        }

        protected virtual ParameterCollectionComponent GetParameterCollectionComponent()
        {
            return this.parameterCollectionComponent;
        }

        /// <summary>
        /// Re-adding the instance already held does nothing and leaves Changed as it was; a
        /// different instance replaces the old one, gets a site from CreateSqlSite, and sets
        /// Changed so the next build regenerates the SQL.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is ParameterCollectionComponent)
            {
                if (this.parameterCollectionComponent != component)
                {
                    this.parameterCollectionComponent = component as ParameterCollectionComponent;
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else if (component is Telremex.Data.SqlClient.Common.SqlValueComponent)
            {
                if (this.returnValueComponent != component)
                {
                    this.returnValueComponent = component as Telremex.Data.SqlClient.Common.SqlValueComponent;
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else 
            {
                // Any other component type throws, naming the two accepted types.
                ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(ParameterCollectionComponent), typeof(Telremex.Data.SqlClient.Common.SqlValueComponent) });
            }
        }

        /// <summary>
        /// A null argument never counts as contained, even when one of the slots is empty.
        /// </summary>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return ((component != null) && ((component == this.parameterCollectionComponent) || (component == this.returnValueComponent)));
        }

        /// <summary>
        /// Matches by reference; a component not held returns false and leaves Changed untouched,
        /// while a removed one loses its site and marks the function for rebuilding.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;
            if (this.parameterCollectionComponent == component)
            {
                this.parameterCollectionComponent = null;
                result = true;
            }
            else if (this.returnValueComponent == component)
            {
                this.returnValueComponent = null;
                result = true;
            }
            if (result)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                this.Changed = true;
            }
            return result;
        }

        /// <summary>
        /// Components this function does not hold are ignored and false is returned, so the caller
        /// can tell the SQL was not taken.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;
            if (this.parameterCollectionComponent == component)
            {
                this.functionDropCommandData.SqlText = sql;
                result = true;
            }
            else if (this.returnValueComponent == component)
            {
                this.functionBodyCommandData.SqlText = sql;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// The holder is cleared before adding, so repeated builds replace the parameters rather
        /// than piling them up.
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;
            if (this.parameterCollectionComponent == component)
            {
                this.functionDropCommandData.Parameters.Clear();
                this.functionDropCommandData.Parameters.AddRange(parameters);
                result = true;
            }
            else if (this.returnValueComponent == component)
            {
                this.functionBodyCommandData.Parameters.Clear();
                this.functionBodyCommandData.Parameters.AddRange(parameters);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Builds only when Changed is set; otherwise it reports success and keeps what was last
        /// published. The return component builds first, then the parameter collection, stopping at
        /// the first failure. Their results are read back from the CommandData holders, and the
        /// pieces are joined as return text, "=", SchemaName, parameter text.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                this.parameterCollectionComponent.FixedName = true;
                this.builder.Clear();
                this.parameters.Clear();
                result = ((ISqlComponent)this.returnValueComponent).SqlBuilder();
                if (result)
                {
                    result = ((ISqlComponent)this.parameterCollectionComponent).SqlBuilder();
                }
                if (result)
                {
                    this.builder.Add(this.functionBodyCommandData.SqlText);
                    this.builder.Add("=");
                    this.builder.Add(this.SchemaName);
                    this.builder.Add(this.functionDropCommandData.SqlText);
                    // Parameters follow the same order as the text: return-value parameters first,
                    // then the call's parameters.
                    this.parameters.AddRange(this.functionBodyCommandData.Parameters);
                    this.parameters.AddRange(this.functionDropCommandData.Parameters);
                    // With no container the build still succeeds and clears Changed, but the text
                    // and parameters stay only in this object.
                    if (container != null)
                    {
                        container.RegisterSql(this, this.builder.ToString());
                        container.RegisterParameter(this, this.parameters.ToArray());
                    }
                }
                // On failure Changed stays set, so the next call tries the whole build again.
                this.Changed = !result;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// A SQL-specific scalar function attribute must carry a non-empty schema or an exception
        /// is thrown; other attribute kinds leave schemaName as it was. An empty attribute name
        /// falls back to the runtime type name of dataSchema, so a schema object of class Orders
        /// yields "Orders".
        /// </summary>
        protected override void InitDataEntityName()
        {
            FunctionAttribute function = Telremex.Data.SqlClient.Common.SqlDataFactory.Instance.FunctionFactory.GetFunctionAttribute(this.dataSchema);
            if (function is Telremex.Data.SqlClient.Attributes.SqlScalarUserDefinedFunctionAttribute)
            {
                Telremex.Data.SqlClient.Attributes.SqlScalarUserDefinedFunctionAttribute attribute = function as Telremex.Data.SqlClient.Attributes.SqlScalarUserDefinedFunctionAttribute;
                this.schemaName = attribute.SchemaName;
                if (string.IsNullOrEmpty(this.schemaName))
                {
                    ExceptionHelper.ThrowInvalidPropertyValue("attribute", "SchemaName", attribute, null);
                }
            }
            this.name = function.Name;
            if (string.IsNullOrEmpty(this.name))
            {
                this.name = this.dataSchema.GetType().Name;
            }
        }

        /// <summary>
        /// Base initialisation runs first, then fresh holders, builder and parameter list are
        /// created for this instance.
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();
            this.functionDropCommandData = new CommandData();
            this.functionBodyCommandData = new CommandData();
            this.builder = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
        }

        protected override void InitParameters()
        {
            base.InitParameters();
            ParameterCollectionComponent component = new ParameterCollectionComponent(this);
            foreach(Parameter parameter in GetParameters()) 
            {
                this.parameterCollectionComponent.Add(parameter);
            }
        }

        /// <summary>
        /// Maps the return DbType to its default SqlDbType and creates an Output-direction value
        /// component with the return size, passing this function as its container.
        /// </summary>
        protected virtual void CreateReturnComponent()
        {
            SqlDbType output = Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(this.Return.DbType);
            Telremex.Data.SqlClient.Common.SqlValueComponent component = new Telremex.Data.SqlClient.Common.SqlValueComponent(output, this.Return.Size, ParameterDirection.Output, true, null, this);
        }

        /// <summary>
        /// Parameter collection restricted to input parameters, created with this function as its
        /// container.
        /// </summary>
        protected class ParameterCollectionComponent : Telremex.Data.SqlClient.Common.SqlParameterCollectionComponent
        {
            public ParameterCollectionComponent(ISqlContainer container)
                : base(false, container)
            {
            }

            public override void Add(Parameter item)
            {
                // Any direction other than Input throws, so results of the call can only come back
                // through the return-value component.
                if (item.ParameterDirection != ParameterDirection.Input)
                {
                    ExceptionHelper.ThrowArgumentOutOfRange("item", ParameterDirection.Input);
                }
                 base.Add(item);
            }
        }
    }
}

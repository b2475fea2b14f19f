/*
 * Supplies the Oracle-specific pieces behind the shared DataFactory: value, parameter, statement,
 * site and exception objects, plus the ODP.NET provider factory. The constructor is private, so
 * callers use the single Instance. The function, procedure and table factories are installed by
 * the OnCreate overrides through the base setters, and the typed properties read them back by
 * casting. CreateTableForm asks the table factory first and the function factory second.
 * Parameters are written into SQL as colon-prefixed markers, while the parameter object keeps the
 * bare name.
 */
using System;
using System.Data;
using System.Data.Common;
using Oracle.DataAccess.Client;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Functions;
using Telremex.Data.OracleClient.Functions.User;
using Telremex.Data.OracleClient.Tables;
using TableUserDefinedFunction = Telremex.Data.OracleClient.Functions.User.OracleTableUserDefinedFunction;

namespace Telremex.Data.OracleClient.Common
{
    public class OracleDataFactory : DataFactory
    {
        #region Public Static Field
        /// <summary>
        /// The only instance there can be, because the constructor is private.
        /// </summary>
        public static readonly OracleDataFactory Instance =
            new OracleDataFactory();
        #endregion

        #region Public Property
        public OracleFunctionFactory FunctionFactory
        {
            get
            {
                // The as cast yields null instead of throwing when the stored factory is not an
                // OracleFunctionFactory; the two properties below behave the same way.
                return GetFunctionFactory() as OracleFunctionFactory;
            }
            set
            {
                SetFunctionFactory(value);
            }
        }

        public OracleProcedureFactory ProcedureFactory
        {
            get
            {
                return GetProcedureFactory() as OracleProcedureFactory;
            }
            set
            {
                SetProcedureFactory(value);
            }
        }

        public OracleTableFactory TableFactory
        {
            get
            {
                return GetTableFactory() as OracleTableFactory;
            }
            set
            {
                SetTableFactory(value);
            }
        }
        #endregion

        #region Constructor and Destructor
        private OracleDataFactory()
        {
        }
        #endregion

        #region Public Method
        public override ValueComponent CreateValueComponent(
            DbType dbType, object value, ISqlContainer container)
        {
            // Turns the generic DbType into its default OracleDbType through OracleTypeMapper,
            // then calls the overload below, so an override of that overload also changes this
            // path.
            return CreateValueComponent(
                OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType),
                value,
                container);
        }

        public virtual ValueComponent CreateValueComponent(
            OracleDbType oracleDbType, object value, ISqlContainer container)
        {
            return new OracleValueComponent(oracleDbType, value, container);
        }

        public override ISqlComponent CreateTableForm(
            object dataSchema, ISqlContainer container)
        {
            ISqlComponent result = null;

            // The order matters: a schema that both the table factory and the table-valued
            // function check accept becomes an OracleSelectTable.
            if(TableFactory.IsValidType(dataSchema))
            {
                result = new OracleSelectTable(dataSchema, container);
            }
            else if(FunctionFactory.IsValidType(
                            dataSchema, FunctionType.Table))
            {
                result = new TableUserDefinedFunction(dataSchema, container);
            }
            else
            {
                // A schema that neither factory accepts throws an ArgumentException naming
                // dataSchema, so this method never returns null.
                throw new ArgumentException(
                    Properties.Resources.InvalidArgumentError(),
                    "dataSchema");
            }

            return result;
        }

        public override SqlObjectException CreateSqlObjectException(
            string message, Exception innerException)
        {
            return new OracleSqlObjectException(message, innerException);
        }

        public override ISqlSite CreateSqlSite(
            ISqlComponent component, ISqlContainer container,
            ISqlMapper mapper)
        {
            return new OracleSite(component, container, mapper);
        }

        public override SelectFrom CreateSelectFrom(object dataSchema)
        {
            return new OracleSelectFrom(dataSchema);
        }

        public override InsertInto CreateInsertInto(object dataSchema)
        {
            return new OracleInsertInto(dataSchema);
        }

        public override Update CreateUpdate(object dataSchema)
        {
            return new OracleUpdate(dataSchema);
        }

        public override DeleteFrom CreateDeleteFrom(object dataSchema)
        {
            return new OracleDeleteFrom(dataSchema);
        }

        public override ParameterComponent CreateParameterComponent(
            Parameter param, ISqlContainer container)
        {
            return new OracleParameterComponent(param, container);
        }

        public override DbTypeMapper GetDbTypeMapper()
        {
            return OracleTypeMapper.Instance;
        }
        #endregion

        #region Internal Method
        internal override string GetParameterMarker(string name)
        {
            // For example, "id" becomes ":id", which is Oracle's bind-variable syntax in SQL text.
            return ":" + name;
        }

        /// <summary>
        /// The OracleParameter takes the name exactly as given, with no prefix.
        /// </summary>
        internal override string GetParameterName(string value)
        {
            return value;
        }

        /// <summary>
        /// ADO.NET code uses this ODP.NET singleton to create the provider's connections, commands
        /// and parameters.
        /// </summary>
        internal override DbProviderFactory GetDbProviderFactory()
        {
            return OracleClientFactory.Instance;
        }
        #endregion

        #region Protected Method
        protected override void OnCreateFunctionFactory()
        {
            // This factory is the one the FunctionFactory property casts back; installing any
            // other type would make that property return null.
            SetFunctionFactory(new OracleFunctionFactory());
        }

        protected override void OnCreateProcedureFactory()
        {
            SetProcedureFactory(new OracleProcedureFactory());
        }

        protected override void OnCreateTableFactory()
        {
            SetTableFactory(new OracleTableFactory());
        }
        #endregion
    }
}

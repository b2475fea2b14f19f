/*
 * Builds the SQL Server versions of the generic data components through one shared instance.
 * Generic DbType values are mapped to SqlDbType before value components are created. Schema
 * objects become either a table select or a table-valued function call. The three sub-factory
 * hooks install SQL-specific factories, and the typed properties read them back by casting.
 */
using Telremex.Data.Common;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Telremex.Data.SqlClient.Tables;
using Telremex.Data.SqlClient.Functions.User;
namespace Telremex.Data.SqlClient.Common
{
    public class SqlDataFactory : DataFactory
    {
        /// <summary>
        /// Assigned once by the static constructor; the private constructor keeps code outside this
        /// class from creating further instances.
        /// </summary>
        public static readonly SqlDataFactory Instance;

        static SqlDataFactory()
        {
            Instance = new SqlDataFactory();
        }

        private SqlDataFactory()
        {
        }

        public override ValueComponent CreateValueComponent(DbType dbType, object value, ISqlContainer container)
        {
            // Converts the DbType to its default SqlDbType through SqlDbTypeMapper, then delegates
            // to the SqlDbType overload, so a subclass overriding that overload changes both entry
            // points.
            return CreateValueComponent(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), value, container);
        }

        public virtual ValueComponent CreateValueComponent(SqlDbType sqlDbType, object value, ISqlContainer container)
        {
            return new SqlValueComponent(sqlDbType, value, container);
        }

        public override ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
        {
            ISqlComponent sqlComponent = null;
            // Table schemas are tested first, so a schema accepted by both factories becomes a
            // SqlSelectTable; functions qualify only when they are table-valued.
            if (this.TableFactory.IsValidType(dataSchema))
            {
                sqlComponent = new SqlSelectTable(dataSchema, container);
            }
            else if (this.FunctionFactory.IsValidType(dataSchema, FunctionType.Table))
            {
                sqlComponent = new SqlTableUserDefinedFunction(dataSchema, container);
            }
            else
            {
                // sqlComponent stays null in this branch.
                ExceptionHelper.ThrowTypeMismatch("dataSchema", dataSchema);
            }
            return sqlComponent;
        }

        public override SqlObjectException CreateSqlObjectException(string message, Exception innerException)
        {
            return new SqlClientSqlObjectException(message, innerException);
        }

        public override ISqlSite CreateSqlSite(ISqlComponent component, ISqlContainer container, ISqlMapper mapper)
        {
            return new SqlClientSite(component, container, mapper);
        }

        public override SelectFrom CreateSelectFrom(object dataSchema)
        {
            return new SqlSelectFrom(dataSchema);
        }

        public override InsertInto CreateInsertInto(object dataSchema)
        {
            return new SqlInsertInto(dataSchema);
        }

        public override Update CreateUpdate(object dataSchema)
        {
            return new SqlUpdate(dataSchema);
        }

        public override DeleteFrom CreateDeleteFrom(object dataSchema)
        {
            return new SqlDeleteFrom(dataSchema);
        }

        public override ParameterComponent CreateParameterComponent(Parameter param, ISqlContainer container)
        {
            return new SqlParameterComponent(param, container);
        }

        /// <summary>
        /// The getter uses an "as" cast, so it yields null when the stored function factory is not
        /// a SqlFunctionFactory. ProcedureFactory and TableFactory below follow the same pattern.
        /// </summary>
        public new SqlFunctionFactory FunctionFactory
        {
            get
            {
                return (base.GetFunctionFactory() as SqlFunctionFactory);
            }
            set
            {
                base.SetFunctionFactory(value);
            }
        }

        public new SqlProcedureFactory ProcedureFactory
        {
            get
            {
                return (base.GetProcedureFactory() as SqlProcedureFactory);
            }
            set
            {
                base.SetProcedureFactory(value);
            }
        }

        public new SqlTableFactory TableFactory
        {
            get
            {
                return (base.GetTableFactory() as SqlTableFactory);
            }
            set
            {
                base.SetTableFactory(value);
            }
        }

        public override DbTypeMapper GetDbTypeMapper()
        {
            return SqlDbTypeMapper.Instance;
        }

        internal override string GetParameterMarker(string name)
        {
            return ("@" + name);
        }

        internal override string GetParameterName(string name)
        {
            return ("@" + name);
        }

        /// <summary>
        /// Supplies the System.Data.SqlClient provider factory for creating ADO.NET connections,
        /// commands and parameters.
        /// </summary>
        internal override DbProviderFactory GetDbProviderFactory()
        {
            return SqlClientFactory.Instance;
        }

        /// <summary>
        /// Installing SqlFunctionFactory here is what lets the casts in FunctionFactory and
        /// CreateTableForm succeed; the two hooks below do the same for procedures and tables.
        /// </summary>
        protected override void OnCreateFunctionFactory()
        {
            this.SetFunctionFactory(new SqlFunctionFactory());
        }

        protected override void OnCreateProcedureFactory()
        {
            this.SetProcedureFactory(new SqlProcedureFactory());
        }

        protected override void OnCreateTableFactory()
        {
            this.SetTableFactory(new SqlTableFactory());
        }
    }
}

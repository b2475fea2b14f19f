/*
 * Provides the SQL Server CE implementation of DataFactory as a single shared instance, built by
 * the static constructor and reachable through Instance. It maps the abstract create calls to
 * CE-specific tables, statements, values, parameters, sites and exceptions. The function,
 * procedure and table factories are installed by the On… hooks through the base setters, and the
 * typed properties read them back. Parameters are named and marked with an "@" prefix.
 */
#region using

using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Tables;
using Telremex.Data.SqlServerCe.Columns;
using Telremex.Data.SqlServerCe.Functions;
using Telremex.Data.SqlServerCe.Functions.Aggregate;

#endregion

namespace Telremex.Data.SqlServerCe.Common
{
    public class SqlCeDataFactory : DataFactory
    {
        #region Public Fields

        /// <summary>
        /// Set once in the static constructor; because the constructor is private, this is the only
        /// instance of this exact class.
        /// </summary>
        public static readonly SqlCeDataFactory Instance;

        #endregion

        #region Public Properties

        /// <summary>
        /// Each typed property casts the base-stored factory with as, so it reads null if a factory
        /// of another type was stored through the base setter.
        /// </summary>
        public SqlCeFunctionFactory FunctionFactory
        {
            get { return GetFunctionFactory() as SqlCeFunctionFactory; }
            set { SetFunctionFactory(value); }
        }

        public SqlCeProcedureFactory ProcedureFactory
        {
            get { return GetProcedureFactory() as SqlCeProcedureFactory; }
            set { SetProcedureFactory(value); }
        }

        public SqlCeTableFactory TableFactory
        {
            get { return GetTableFactory() as SqlCeTableFactory; }
            set { SetTableFactory(value); }
        }

        #endregion

        #region Constructors

        static SqlCeDataFactory()
        {
            Instance = new SqlCeDataFactory();
        }

        private SqlCeDataFactory()
        {
        }
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Converts the generic DbType to its default SqlDbType through SqlDbTypeMapper, then uses
        /// the SqlDbType overload, so both paths end in SqlCeValueComponent.
        /// </summary>
        public override ValueComponent CreateValueComponent(DbType dbType, object value,
            ISqlContainer container)
        {
            return CreateValueComponent(
                SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), value, container);
        }

        public virtual ValueComponent CreateValueComponent(SqlDbType sqlDbType, object value,
            ISqlContainer container)
        {
            return new SqlCeValueComponent(sqlDbType, value, container);
        }

        /// <summary>
        /// Never returns null: a schema that TableFactory rejects throws ArgumentException with the
        /// TableAttribute type name as the message and "dataSchema" as the parameter name.
        /// </summary>
        public override ISqlComponent CreateTableForm(object dataSchema,
            ISqlContainer container)
        {
            ISqlComponent sqlTable = null;

            if (TableFactory.IsValidType(dataSchema))
            {
                sqlTable = new SqlCeSelectTable(dataSchema, container);
            }
            else
                throw new ArgumentException(typeof(TableAttribute).Name, "dataSchema");

            return sqlTable;
        }

        public override SqlObjectException CreateSqlObjectException(string message,
            Exception innerException)
        {
            return new SqlCeSqlObjectException(message, innerException);
        }

        public override ISqlSite CreateSqlSite(ISqlComponent component,
            ISqlContainer container, ISqlMapper mapper)
        {
            return new SqlServerCeSite(component, container, mapper);
        }

        /// <summary>
        /// The statement builders wrap dataSchema without validating it here, unlike
        /// CreateTableForm.
        /// </summary>
        public override SelectFrom CreateSelectFrom(object dataSchema)
        {
            return new SqlCeSelectFrom(dataSchema);
        }

        public override InsertInto CreateInsertInto(object dataSchema)
        {
            return new SqlCeInsertInto(dataSchema);
        }

        public override Update CreateUpdate(object dataSchema)
        {
            return new SqlCeUpdate(dataSchema);
        }

        public override DeleteFrom CreateDeleteFrom(object dataSchema)
        {
            return new SqlCeDeleteFrom(dataSchema);
        }

        public override ParameterComponent CreateParameterComponent(Parameter param,
            ISqlContainer container)
        {
            return new SqlCeParameterComponent(param, container);
        }

        public override DbTypeMapper GetDbTypeMapper()
        {
            return SqlDbTypeMapper.Instance;
        }

        #endregion

        #region Internal Methods

        internal override string GetParameterName(string name)
        {
            return "@" + name;
        }

        internal override string GetParameterMarker(string name)
        {
            return "@" + name;
        }

        /// <summary>
        /// Returns the provider's shared SqlCeProviderFactory, so connections and commands come
        /// from System.Data.SqlServerCe.
        /// </summary>
        internal override DbProviderFactory GetDbProviderFactory()
        {
            return System.Data.SqlServerCe.SqlCeProviderFactory.Instance;
        }
        
        #endregion

        #region Event Handler

        /// <summary>
        /// Each hook installs a new CE factory through the base setter; the typed properties above
        /// then return it.
        /// </summary>
        protected override void OnCreateFunctionFactory()
        {
            SetFunctionFactory(new SqlCeFunctionFactory());
        }

        protected override void OnCreateProcedureFactory()
        {
            SetProcedureFactory(new SqlCeProcedureFactory());
        }

        protected override void OnCreateTableFactory()
        {
            SetTableFactory(new SqlCeTableFactory());
        }

        #endregion
    }
}

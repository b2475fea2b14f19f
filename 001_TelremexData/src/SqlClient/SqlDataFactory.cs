/*
 * Builds the SQL Server flavour of the data layer's objects: value components, table forms,
 * SELECT/INSERT/UPDATE/DELETE builders, sites and exceptions. A single shared instance is created
 * in the static constructor, and callers reach it through Instance. Parameter placeholders use the
 * "@" prefix. Provider access goes through ADO.NET's DbProviderFactories, looked up by the
 * SqlClient invariant name.
 */
namespace Telremex.Data.SqlClient {
    using System;
    using System.Data;
    using System.Data.Common;
    using Telremex.Data.Common;

    public class SqlDataFactory: DataFactory {
        /// <summary>
        /// Invariant name passed to DbProviderFactories.GetFactory. That lookup throws if the
        /// provider isn't registered.
        /// </summary>
        static readonly string INVARIANTINVARIANTPROVIDERNAME = "System.Data.SqlClient";
        /// <summary>
        /// Assigned once by the static constructor. Because the constructor is private, this is the
        /// only instance.
        /// </summary>
        public static readonly SqlDataFactory Instance;

        #region Properties

        public SqlTableFactory TableFactory {
            get {
                // Uses "as", so this yields null when the stored factory is not a SqlTableFactory.
                return GetTableFactory() as SqlTableFactory;
            }
            set {
                SetTableFactory(value);
            }
        }
        #endregion
        #region Construction

        static SqlDataFactory() {
            Instance = new SqlDataFactory();
        }

        private SqlDataFactory() {}
        #endregion
        #region Public Methods

        public override ValueComponent CreateValueComponent(DbType dbType, object value, 
                    ISqlContainer container) {
            // Maps the generic DbType to its default SqlDbType, then delegates to the virtual
            // overload, so subclasses need only override that overload.
            return CreateValueComponent(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), 
                value, container);
        }

        public virtual ValueComponent CreateValueComponent(SqlDbType sqlDbType, object value, 
                    ISqlContainer container) {
            return new SqlValueComponent(sqlDbType, value, container);
        }
        #endregion

        #region Overrided Methods

        public override ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container) {
            ISqlComponent retval = null;
            // Creates instance of target type
            if(TableFactory.IsValidType(dataSchema)) {
                retval = new SqlSelectTable(dataSchema, container);
            } else {
                throw new ArgumentException(Resources.NotSupportType);
            }
            return retval;
        }

        public override SqlObjectException CreateSqlObjectException(string message, 
            Exception innerException) {
            return new SqlClientSqlObjectException(message, innerException);
        }

        public override ISqlSite CreateSqlSite(ISqlComponent component, 
            ISqlContainer container, ISqlMapper mapper) {
            return new SqlClientSite(component, container, mapper);
        }

        public override SelectFrom CreateSelectFrom(object dataSchema) {
            return new SqlSelectFrom(dataSchema);
        }

        public override InsertInto CreateInsertInto(object dataSchema) {
            return new SqlInsertInto(dataSchema);
        }

        public override Update CreateUpdate(object dataSchema) {
            return new SqlUpdate(dataSchema);
        }

        public override DeleteFrom CreateDeleteFrom(object dataSchema) {
            return new SqlDeleteFrom(dataSchema);
        }

        protected override void OnCreateTableFactory() {
            // Installs the SqlClient table factory that the TableFactory property casts back to
            // SqlTableFactory.
            SetTableFactory(new SqlTableFactory());
        }
        internal override string GetParameterPlaceholder(string name) {
            // Turns a name such as "Id" into "@Id" for use in SQL text.
            return "@" + name;
        }

        internal override string GetCreateParameterPlaceholder(string name) {
            // Uses the same "@" form as GetParameterPlaceholder, so "Id" gives "@Id" when the
            // parameter is created too.
            return "@" + name;
        }

        internal override DbProviderFactory GetDbProviderFactory() {
            return DbProviderFactories.GetFactory(INVARIANTINVARIANTPROVIDERNAME);
        }
        #endregion
    }
}

/*
 * Supplies the OLE DB version of the shared DataFactory as one static instance. It creates OLE DB
 * value, table, site, exception and statement objects, maps DbType values through OleDbTypeMapper,
 * and installs OLE DB function, procedure and table factories through the base class's OnCreate
 * hooks. Other OLE DB classes, such as OleDbCrossJoin, reach it through Instance. Parameters are
 * written with a positional "?" marker, so their order rather than their names ties them to the
 * command text.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

namespace Telremex.Data.OleDb.Common
{
    public class OleDbDataFactory : Telremex.Data.Common.DataFactory
    {
        /// <summary>
        /// Set once by the static constructor, and the constructor is private, so this is the only
        /// instance.
        /// </summary>
        public static readonly OleDbDataFactory Instance;
        /// <summary>
        /// The getter casts with as, so it returns null if the base holds a function factory of
        /// another type. The same holds for the two properties below.
        /// </summary>
        public OleDbFunctionFactory FunctionFactory
        {
            get { return GetFunctionFactory() as OleDbFunctionFactory; }
            set { SetFunctionFactory(value); }
        }
        public OleDbProcedureFactory ProcedureFactory
        {
            get { return GetProcedureFactory() as OleDbProcedureFactory; }
            set { SetProcedureFactory(value); }
        }
        public OleDbTableFactory TableFactory
        {
            get { return GetTableFactory() as OleDbTableFactory; }
            set { SetTableFactory(value); }
        }

        static OleDbDataFactory()
        {
            Instance = new OleDbDataFactory();
        }

        private OleDbDataFactory()
        {
        }

        /// <summary>
        /// Translates the DbType to its default OleDbType and delegates to the virtual overload, so
        /// overriding that overload changes both entry points.
        /// </summary>
        public override Telremex.Data.Common.ValueComponent CreateValueComponent(DbType dbType, object value, ISqlContainer container)
        {
            return CreateValueComponent(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), value, container);
        }

        public virtual Telremex.Data.Common.ValueComponent CreateValueComponent(OleDbType oleDbType, object value, ISqlContainer container)
        {
            return new OleDbValueComponent(oleDbType, value, container);
        }

        /// <summary>
        /// Builds a table only for schemas the table factory reports as valid. Anything else goes
        /// to ExceptionHelper.ThrowTypeMismatch, and null is returned if that call comes back.
        /// </summary>
        public override ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
        {
            ISqlComponent component = null;
            if (TableFactory.IsValidType(dataSchema))
            {
                component = new Tables.OleDbSelectTable(dataSchema, container);
            }
            else
            {
                ExceptionHelper.ThrowTypeMismatch("dataSchema", dataSchema);
            }
            return component;
        }

        public override SqlObjectException CreateSqlObjectException(string message, Exception innerException)
        {
            return new OleDbSqlObjectException(message, innerException);
        }

        public override ISqlSite CreateSqlSite(ISqlComponent component, ISqlContainer container, ISqlMapper mapper)
        {
            return new OleDbSite(component, container, mapper);
        }

        public override Telremex.Data.Common.SelectFrom CreateSelectFrom(object dataSchema)
        {
            return new OleDbSelectFrom(dataSchema);
        }

        public override Telremex.Data.Common.InsertInto CreateInsertInto(object dataSchema)
        {
            return new OleDbInsertInto(dataSchema);
        }

        public override Telremex.Data.Common.Update CreateUpdate(object dataSchema)
        {
            return new OleDbUpdate(dataSchema);
        }

        public override Telremex.Data.Common.DeleteFrom CreateDeleteFrom(object dataSchema)
        {
            return new OleDbDeleteFrom(dataSchema);
        }

        public override Telremex.Data.Common.DbTypeMapper GetDbTypeMapper()
        {
            return OleDbTypeMapper.Instance;
        }

        /// <summary>
        /// Every marker is "?" whatever the name, so values must be added in the same order as
        /// their markers appear in the text.
        /// </summary>
        internal override string GetParameterMarker(string name)
        {
            return "?";
        }

        internal override string GetParameterName(string name)
        {
            return "@" + name;
        }

        internal override System.Data.Common.DbProviderFactory GetDbProviderFactory()
        {
            return OleDbFactory.Instance;
        }

        /// <summary>
        /// Same parameter as OleDbFactory.Instance.CreateParameter(); Mono's OleDbFactory.Instance is null.
        /// </summary>
        public override DbParameter CreateParameter()
        {
            return new OleDbParameter();
        }

        /// <summary>
        /// Hook called by the base class. Each call sets a new factory instance and replaces any
        /// earlier one.
        /// </summary>
        protected override void OnCreateFunctionFactory()
        {
            this.SetFunctionFactory(new OleDbFunctionFactory());
        }

        protected override void OnCreateProcedureFactory()
        {
            this.SetProcedureFactory(new OleDbProcedureFactory());
        }

        protected override void OnCreateTableFactory()
        {
            this.SetTableFactory(new OleDbTableFactory());
        }
    }
}

using System;
using System.Data;
using System.Data.OracleClient;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using DataSchemaCollection = Telremex.Data.DataSchemas.DataSchemaCollection;

namespace Telremex.Data.OracleClient {
    /// <summary>
    /// provides access to the objects that represent Sql-statement
    /// and supports Sql grammar for the Oracle DBMS.
    /// 
    /// This class cannot be inherited
    /// </summary>
    public class OracleDataFactory : DataFactory {
        
        /// <summary>
        /// Provider namespace of the System.Data.OracleClient types this factory works with.
        /// </summary>
        private const String NameSpace = "System.Data.OracleClient";
        
        /// <summary>
        /// Single shared instance set once in the static constructor; the private constructor
        /// prevents others.
        /// </summary>
        public static readonly OracleDataFactory Instance;

        /// <summary>
        /// Gets or sets the table factory object
        /// </summary>
        public OracleTableFactory TableFactory {
            get {
                return ( this.GetTableFactory() as OracleTableFactory );
            }
            set {
                this.SetTableFactory( value );
            }
        }
        
        /// <summary>
        /// The static constructor runs once before Instance is first read, so Instance is never
        /// null when accessed.
        /// </summary>
        static OracleDataFactory()
        {
            OracleDataFactory.Instance = new OracleDataFactory();
        }
        
        private OracleDataFactory() { }

        /// <summary>
        /// Creates OracleValueComponent object
        /// </summary>
        /// <param name="dbType">DbType item</param>
        /// <param name="value">value</param>
        /// <param name="container">object that supports an Sql connection</param>
        /// <returns>OracleValueComponent</returns>
        public override ValueComponent CreateValueComponent( DbType dbType,
                object value, ISqlContainer container ) {
            // The DbType is mapped to its default OracleType, then the OracleType overload builds
            // the value component.
            return CreateValueComponent( OracleTypeMapper.Instance.GetDefaultOracleType( dbType ),
                    value, container );
        }
        
        public virtual ValueComponent CreateValueComponent(
                OracleType oleDbType, object value, ISqlContainer container ) {
            return new OracleValueComponent( oleDbType, value, container );
        }

        /// <summary>
        /// Creates a new OracleSelectTable object
        /// </summary>
        /// <param name="dataSchema">represents a table in a database</param>
        /// <param name="container">object that supports an Sql connection</param>
        /// <returns>ISqlComponent</returns>
        /// <exception cref="System.ArgumentException"><c>dataSchema</c> is not a valid table type</exception>
        public override ISqlComponent CreateTableForm( Object dataSchema,
                ISqlContainer container ) {
            ISqlComponent retVal = null;
            // The table factory decides which schema objects may become tables; anything else
            // throws.
            if ( this.TableFactory.IsValidType( dataSchema ) )
            {
                retVal = new OracleSelectTable( dataSchema,
                        container );
            } else {
                // A null dataSchema fails inside IsValidType or on GetType, not with this message.
                throw new ArgumentException( String.Format( SqlResource.GetString( 
                        SqlTokens.DataTypeMismatch ),
                        SqlResource.GetString( SqlTokens.Table ),
                        dataSchema.GetType().ToString() ) );
            }
            return retVal;
        }

        public override SqlObjectException CreateSqlObjectException( string message, Exception innerException ) {
            return new OracleSqlObjectException( message, innerException );
        }

        public override ISqlSite CreateSqlSite( ISqlComponent component, ISqlContainer container, ISqlMapper mapper ) {
            return new OracleSite( component, container, mapper );
        }

        public override SelectFrom CreateSelectFrom( Object dataSchema ) {
            return new OracleSelectFrom( dataSchema );
        }

        public override InsertInto CreateInsertInto( Object dataSchema ) {
            return new OracleInsertInto( dataSchema );
        }

        public override Update CreateUpdate( Object dataSchema ) {
            return new OracleUpdate( dataSchema );
        }

        public override Common.DeleteFrom CreateDeleteFrom( Object dataSchema ) {
            return new OracleDeleteFrom( dataSchema );
        }

        /// <summary>
        /// The base calls this to create the table factory, so TableFactory returns an
        /// OracleTableFactory.
        /// </summary>
        protected override void OnCreateTableFactory() {
            SetTableFactory( new OracleTableFactory() );
        }
    }
}

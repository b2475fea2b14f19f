/*
 * Base for running a stored procedure. Subclasses supply the procedure component, the provider
 * name and version, SQL building and ExecuteScalar, which returns a DataScalar. The class itself
 * holds only the connection string. IExecuteStoredProcedure.Procedure and the explicit ISqlMapper
 * members forward to the same protected methods as the public members. Overriding those methods
 * changes what every caller sees.
 */
using System.ComponentModel;
using Telremex.Data.Common;


namespace Telremex.Data.Common
{
    public abstract class ExecuteStoredProcedure : SqlComponentContainerBase, IExecuteStoredProcedure
    {
        IStoredProcedure IExecuteStoredProcedure.Procedure
        {
            get
            {
                return GetStoredProcedureComponent();
            }
        }
        ProviderName ISqlMapper.ProviderName
        {
            get
            {
                return GetProviderName();
            }
        }
        object ISqlMapper.ProviderVersion
        {
            get
            {
                return GetProviderVersion();
            }
            set
            {
                SetProviderVersion( value );
            }
        }
        string ISqlMapper.ConnectionString
        {
            get
            {
                return GetConnectionString();
            }
            set
            {
                SetConnectionString( value );
            }
        }

        protected abstract ProviderName GetProviderName();
        /// <returns></returns>
        protected abstract object GetProviderVersion();
        /// <returns></returns>
        protected abstract IStoredProcedure GetStoredProcedureComponent();
        /// <param name="value"></param>
        protected abstract void SetProviderVersion( object value );

        /// <returns></returns>
        protected abstract bool MapperSqlBuilder();
        /// <returns></returns>
        public abstract DataScalar ExecuteScalar();

        /// <summary>
        /// Visible in editor member lists only in advanced mode. It shares its backing value with
        /// ISqlMapper.ConnectionString.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        public string ConnectionString
        {
            get
            {
                return GetConnectionString();
            }
            set
            {
                SetConnectionString( value );
            }
        }

        /// <summary>
        /// Empty until set. The setter assigns any string, including null or empty, unchecked.
        /// </summary>
        private string _ConnectionString = string.Empty;

        public ExecuteStoredProcedure()
            : base()
        {
        }

        /// <returns></returns>
        protected virtual string GetConnectionString()
        {
            return _ConnectionString;
        }
        /// <param name="value"></param>
        protected virtual void SetConnectionString( string value )
        {
            _ConnectionString = value;
        }
    }
}

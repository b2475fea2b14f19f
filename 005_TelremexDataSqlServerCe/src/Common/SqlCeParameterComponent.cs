using System;

using System.Data;
using System.Data.SqlServerCe;

using Telremex.Data;
using Telremex.Data.Common;

namespace Telremex.Data.SqlServerCe.Common
{
    /// <summary>
    /// Represents the class database parameter component for SQL Server CE data source.
    /// </summary>
    public class SqlCeParameterComponent : ParameterComponent
    {
        private bool fixedName;

        private SqlCeParameter innerParameter = null;

        private string parameterName = string.Empty;
        private string innerParameterName = string.Empty;
        private string sql = string.Empty;

        /// <summary>
        /// Gets SQL database type for the database parameter component.
        /// </summary>
        /// <value>One of the <see cref="System.Data.SqlDbType">System.Data.SqlDbType</see> values</value>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public SqlDbType SqlDbType
        {
            get {
                return GetSqlDbType();
            }
        }

        internal string SqlParameterName {
            get {
                return innerParameterName;
            }
        }
        internal SqlCeDataFactory SqlCeDataFactory {
            get {
                return GetDataFactory() as SqlCeDataFactory;
            }
        }

        /// <summary>
        /// Initializes a new instance of the SqlCeParameterComponent class.
        /// </summary>
        /// <param name="param">A <see cref="Telremex.Data.Parameter">Telremex.Data.Parameter</see>.</param>
        /// <param name="container">The container for this component.</param>
        public SqlCeParameterComponent(Parameter param, ISqlContainer container) : this(param, false, container)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SqlCeParameterComponent class.
        /// </summary>
        /// <param name="param">A <see cref="Telremex.Data.Parameter">Telremex.Data.Parameter</see>.</param>
        /// <param name="fixedName">true if force to specify the parameter name, otherwise false.</param>
        /// <param name="container">The container for this component.</param>
        public SqlCeParameterComponent(Parameter param, bool fixedName, ISqlContainer container) : base(param, container)
        {
            // The flag must be set before InitSqlParameter runs, because that method reads it to
            // choose between the caller's name and a generated one.
            SetFixedName(fixedName);
            InitSqlParameter();
        }

        /// <summary>
        /// Gets the data factory for database parameter component.
        /// </summary>
        /// <returns>A <see cref="Telremex.Data.Common.DataFactory">Telremex.Data.Common.DataFactory</see>.</returns>
        protected override DataFactory GetDataFactory()
        {
            return SqlCeDataFactory.Instance;
        }

        /// <summary>
        /// Gets the value that indicates the force to specify the parameter name.
        /// </summary>
        /// <returns>true if force to specify the parameter name, otherwise false.</returns>
        protected virtual bool GetFixedName()
        {
            return fixedName;
        }
        /// <summary>
        /// Gets a <see cref="System.Data.SqlDbType">System.Data.SqlDbType</see> for the parameter.
        /// </summary>
        /// <returns>One of the <see cref="System.Data.SqlDbType">System.Data.SqlDbType</see> values.</returns>
        protected virtual SqlDbType GetSqlDbType()
        {
            // The provider type always follows the generic DbType of the wrapped parameter through
            // the default mapping. Override this method to choose a different type.
            return SqlDbTypeMapper.Instance.GetDefaultSqlDbType(Parameter.DbType);
        }
        /// <summary>
        /// Gets the database parameter of SQL Server CE.
        /// </summary>
        /// <returns>A <see cref="System.Data.SqlServerCe.SqlCeParameter">System.Data.SqlServerCe.SqlCeParameter</see>.</returns>
        protected virtual SqlCeParameter GetSqlParameter()
        {
            return innerParameter;
        }


        /// <summary>
        /// Sets the value that indicates the force to specify the parameter name.
        /// </summary>
        /// <param name="value">true if force to specify the parameter name, otherwise false.</param>
        protected virtual void SetFixedName(bool value)
        {
            // Changed is raised only on a real change, so passing the current value does not force
            // a rebuild.
            if (fixedName != value) {
                fixedName = value;
                Changed = true;
            }
        }
        /// <summary>
        /// Sets the database parameter of SQL Server CE.
        /// </summary>
        /// <param name="param">A <see cref="System.Data.SqlServerCe.SqlCeParameter">System.Data.SqlServerCe.SqlCeParameter</see>.</param>
        protected virtual void SetSqlParameter(SqlCeParameter param)
        {
            innerParameter = param;
        }


        /// <summary>
        /// Build SQL for the database parameter component, if needed.
        /// </summary>
        /// <returns>true if successful, otherwise false.</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool built = false;

            if (Changed) {
                ISqlContainer container = GetSqlContainer();

                // A fresh provider parameter is created on every rebuild, so anything stored
                // earlier through SetSqlParameter is replaced here.
                innerParameter = new SqlCeParameter(innerParameterName, null);
                innerParameter.Direction = Parameter.ParameterDirection;
                innerParameter.SqlDbType = GetSqlDbType();
                innerParameter.Size = Parameter.Size;
                // A null value is sent as DBNull.Value, which the provider treats as SQL NULL.
                innerParameter.Value = (Parameter.Value == null ? (object)DBNull.Value : Parameter.Value);

                // Without a container the provider parameter is still rebuilt and the build still
                // counts as successful, but nothing is registered.
                if (container != null) {
                    // Output parameters get " OUT" after their name in the SQL text. Only Input
                    // and Output register SQL text; InputOutput and ReturnValue register just the
                    // parameter.
                    if (Parameter.ParameterDirection == System.Data.ParameterDirection.Output) {
                        container.RegisterSql(this, string.Format("{0} {1}", sql, "OUT"));
                    } else if (Parameter.ParameterDirection == System.Data.ParameterDirection.Input) {
                        container.RegisterSql(this, sql);
                    }

                    container.RegisterParameter(this, new IDataParameter[] { innerParameter });
                }
                built = true;

                // Clearing the flag makes later calls skip the rebuild until a setting changes
                // again. Both paths report success.
                Changed = false;
            } else {
                built = true;
            }

            return built;
        }
        /// <summary>
        /// Initializes the database parameter of SQL Server CE.
        /// </summary>
        protected virtual void InitSqlParameter()
        {
            // With a fixed name, the caller's parameter name is used as given. Otherwise a
            // generated name is used, so several components in one query do not clash.
            if (fixedName) {
                parameterName = Parameter.Name;
            } else {
                parameterName = UniqueNames.Parameter.Next();
            }
            // Two forms are kept. The formatted parameter name goes to the provider parameter
            // collection, and the name formatted by the factory is written into the SQL text.
            innerParameterName = SqlCeDataFactory.Instance.GetParameterName(parameterName);
            sql = GetDataFactory().GetParameterMarker(parameterName);
        }
    }
}

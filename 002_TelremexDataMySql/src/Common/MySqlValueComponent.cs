using System;
using System.ComponentModel;
using System.Data;
using Telremex.Data.Common;
using MySql.Data.MySqlClient;

namespace Telremex.Data.MySql.Common
{
    /// <summary>
    /// Component for MySql value.
    /// </summary>
    public class MySqlValueComponent : ValueComponent
    {
        /// <summary>
        /// Base name the parameter name and text are built from.
        /// </summary>
        private string baseName = string.Empty;
        /// <summary>
        /// Name of the MySql parameter.
        /// </summary>
        private string parameterName = string.Empty;
        /// <summary>
        /// SQL text of the parameter.
        /// </summary>
        private string parameterText = string.Empty;
        /// <summary>
        /// MySql data type.
        /// </summary>
        private MySqlDbType mySqlDbType = MySqlDbType.Blob;
        /// <summary>
        /// Instance of MySql parameter.
        /// </summary>
        private MySqlParameter instance;

        /// <summary>
        /// Gets or sets MySql data type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlDbType MySqlDbType
        {
            get
            {
                return GetMySqlDbType();
            }
        }

        #region Properties of value component

        /// <summary>
        /// Gets name of the MySql parameter.
        /// </summary>
        internal string MySqlParameterName
        {
            get
            {
                return parameterName;
            }
        }

        /// <summary>
        /// Gets data factory.
        /// </summary>
        internal new MySqlDataFactory DataFactory
        {
            get
            {
                return GetDataFactory() as MySqlDataFactory;
            }
        }

        #endregion //Properties of value component

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MySqlValueComponent"/> class with specified MySql
        /// data type, value, parent MySql SQL container.
        /// </summary>
        /// <param name="mySqlDbType">MySql data type.</param>
        /// <param name="value">Value.</param>
        /// <param name="container">Parent MySql SQL container.</param>
        public MySqlValueComponent(MySqlDbType mySqlDbType, object value,
            ISqlContainer container)
            : this(mySqlDbType, ParameterDirection.Input, value, container)
        {

        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MySqlValueComponent"/> class with specified MySql
        /// data type, parameter direction, value, container.
        /// </summary>
        /// <param name="mySqlDbType">MySql data type.</param>
        /// <param name="direction">Direction of parameter.</param>
        /// <param name="value">Value.</param>
        /// <param name="container">Parent MySql SQL container.</param>
        public MySqlValueComponent(MySqlDbType mySqlDbType,
            ParameterDirection direction, object value,
            ISqlContainer container)
            : base(DbType.Object, direction, value, container)
        {
            SetMySqlDbType(mySqlDbType);
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MySqlValueComponent"/> class with specified MySql
        /// data type, parameter size, direction, value, container.
        /// </summary>
        /// <param name="mySqlDbType">MySql data type.</param>
        /// <param name="size">Size of parameter.</param>
        /// <param name="direction">Direction of parameter.</param>
        /// <param name="value">Value.</param>
        /// <param name="container">Parent MySql SQL container.</param>
        public MySqlValueComponent(MySqlDbType mySqlDbType, int size,
            ParameterDirection direction, object value,
            ISqlContainer container)
            : base(DbType.Object, size, direction, value, container)
        {
            SetMySqlDbType(mySqlDbType);
        }
        #endregion //Constructors

        /// <summary>
        /// Gets singleton instance relatived to the component.
        /// </summary>
        /// <returns>Singleton instance relatived to the component.</returns>
        protected override DataFactory GetDataFactory()
        {
            return MySqlDataFactory.Instance;
        }

        /// <summary>
        /// Gets MySql data type.
        /// </summary>
        /// <returns>MySql data type.</returns>
        protected virtual MySqlDbType GetMySqlDbType()
        {
            return mySqlDbType;
        }

        /// <summary>
        /// Gets instance of MySql parameter.
        /// </summary>
        /// <returns>Instance of MySql parameter.</returns>
        protected virtual MySqlParameter GetMySqlParameter()
        {
            return instance;
        }

        /// <summary>
        /// Sets database type.
        /// </summary>
        /// <param name="dbType">Database type.</param>
        protected override void SetDbType(DbType dbType)
        {
            base.SetDbType(dbType);
            // Keeps the MySql type in step with the generic type, using the mapper's default MySql
            // type for the given DbType.
            this.mySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType);
        }

        /// <summary>
        /// Sets value.
        /// </summary>
        /// <param name="value">Value.</param>
        protected override void SetValue(object value)
        {
            // A parameter data schema carries a value read back from the executed parameter, so it
            // is copied into the existing parameter without marking the component changed. This
            // assumes a parameter was already built by ComponentSqlBuilder.
            if (value is IParameterDataSchema)
            {
                base._value = (value as IParameterDataSchema).Data;
                // A null value is written as DBNull, because ADO.NET parameters take DBNull, not
                // null, for SQL NULL.
                instance.Value = (base.Value != null ? base.Value : DBNull.Value);
            }
            else if (base._value != value)
            {
                base._value = value;
                Changed = true;
            }
        }

        /// <summary>
        /// Sets instance of MySql parameter.
        /// </summary>
        /// <param name="param">Instance of MySql parameter.</param>
        protected virtual void SetMySqlParameter(MySqlParameter param)
        {
            if (instance != param)
            {
                instance = param;
                Changed = true;
            }
        }

        /// <summary>
        /// Sets MySql data type.
        /// </summary>
        /// <param name="mySqlDbType">MySql data type.</param>
        protected virtual void SetMySqlDbType(MySqlDbType mySqlDbType)
        {
            // Compares before assigning, so setting the same type leaves Changed untouched. A
            // component built with Blob therefore keeps the DbType that the base constructor set.
            if (!this.mySqlDbType.Equals(mySqlDbType))
            {
                this.mySqlDbType = mySqlDbType;
                // Calls the base setter directly; the override would map back to a default MySql
                // type and overwrite the type that was just set.
                base.SetDbType(MySqlDbTypeMapper.Instance.GetDefaultDbType(mySqlDbType));
                Changed = true;
            }
        }

        /// <summary>
        /// Builds SQL string of the component.
        /// </summary>
        /// <returns>
        /// If the SQL string is built then returns true, otherwise returns
        /// false.
        /// </returns>
        protected override bool ComponentSqlBuilder()
        {
            bool b = false;
            // When nothing has changed, the SQL and parameter registered earlier stay valid and
            // the build still reports success.
            if (Changed)
            {
                ISqlContainer c = GetSqlContainer();
                // A default value emits the DEFAULT keyword and creates no parameter.
                if (base.IsDefault)
                {
                    if (c != null)
                    {
                        c.RegisterSql(this, "DEFAULT");
                    }
                }
                else
                {
                    // A new parameter is created on every rebuild, under the same name that was
                    // fixed at initialization, so the SQL text stays the same from one build to
                    // the next.
                    instance = new MySqlParameter(parameterName, null);
                    instance.Direction = Direction;
                    if (this.Value == null)
                    {
                        // For a null value the type and size are not set and the value goes out as
                        // SQL NULL.
                        instance.Value = DBNull.Value;
                    }
                    else
                    {
                        instance.MySqlDbType = MySqlDbType;
                        instance.Size = Size;
                        instance.Value = Value;
                    }
                    // With no container, the parameter is still built but nothing is registered,
                    // and the build still counts as done.
                    if (c != null)
                    {
                        c.RegisterSql(this, parameterText);
                        c.RegisterParameter(this, new IDataParameter[] { instance });
                    }
                }
                b = true;
                // Changed is cleared only after registration, so the next build reuses this
                // result.
                Changed = false;
            }
            else
            {
                b = true;
            }
            return b;
        }

        /// <summary>
        /// Initializes instance.
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();
            // Each instance gets its own unique base name, so that parameters from several value
            // components in one statement do not collide. The parameter name and its SQL text both
            // come from the same base name.
            baseName = UniqueNames.Parameter.Next();
            parameterName = DataFactory.GetParameterName(baseName);
            parameterText = DataFactory.GetParameterMarker(baseName);
        }
    }
}

using System;
using System.Collections.ObjectModel;

namespace Telremex.Data.Common
{
    /// <summary>
    /// Defines the interface and default actions of the table user-defined function.
    /// </summary>
    public abstract class TableUserDefinedFunction :
        SqlComponentContainerBase,
        ITableUserDefinedFunction,
        ITableFunction,
        IStoredFunction,
        ISqlComponent,
        ISqlContainer,
        IDisposable,
        IDataEntity
    {
        #region Private members

        private string _connectionName = string.Empty;
        private string _connectionString = string.Empty;
        private string _resolvedConnectionString = string.Empty;

        internal string       _dataEntityName;
        internal object       _dataSchema;
        private Collection<Parameter> _parameters;

        #endregion

        #region Public properties

        /// <summary>
        /// Schema of the data entity.
        /// </summary>
        public object DataSchema
        {
            get { return this.GetDataSchema(); }
        }

        #endregion

        #region Protected internal calculated properties

        internal string ConnectionName
        {
            get { return this._connectionName; }
        }

        internal string ConnectionString
        {
            get
            {
                // A connection string declared on the function takes precedence; the connection
                // name is used only when no string is declared.
                if (String.IsNullOrEmpty(this._connectionString))
                {
                    // The name is looked up once and the result is cached in
                    // _resolvedConnectionString; later reads return the cached value without a new
                    // lookup.
                    if (String.IsNullOrEmpty(this._resolvedConnectionString) &&
                        !String.IsNullOrEmpty(this._connectionName))
                    {
                        // If the lookup returns an empty value, the cache stays empty and the
                        // lookup is repeated on the next read.
                        this._resolvedConnectionString =
                            DataFactories.GetConnectionString(this._connectionName);
                    }

                    // When neither a string nor a name is declared, this returns an empty string
                    // rather than null.
                    return this._resolvedConnectionString;
                }
                else
                {
                    return this._connectionString;
                }
            }
        }

        #endregion

        #region Constructors and destructor

        /// <summary>
        /// Constructor of a table user-defined function.
        /// </summary>
        /// <param name="dataSchema">Schema of the data entity.</param>
        /// <param name="container">Command that contains the table user-defined function.</param>
        protected TableUserDefinedFunction(object dataSchema, ISqlContainer container)
        {
            // InitInstance runs first so the parameter collection exists before InitParameters
            // adds to it; the steps after it each read _dataSchema, so SetDataSchema must come
            // before them.
            this.InitInstance();

            this.SetDataSchema(dataSchema);
            this.InitDataEntityName();
            this.InitParameters();
            this.InitReturn();

            // The container is set last, after the schema, name, parameters and return have been
            // read from the schema.
            this.SetSqlContainer(container);
        }

        #endregion

        #region Abstract and virtual methods

        /// <summary>
        /// Method for getting schema of the data entity.
        /// </summary>
        /// <returns>Schema of the data entity.</returns>
        protected virtual object GetDataSchema()
        {
            return this._dataSchema;
        }

        /// <summary>
        /// Method for getting name of the table user-defined function.
        /// </summary>
        /// <returns>Name of the table user-defined function.</returns>
        protected virtual string GetName()
        {
            return this._dataEntityName;
        }

        /// <summary>
        /// Method for getting parameters of the table user-defined function.
        /// </summary>
        /// <returns>Parameters of the table user-defined function.</returns>
        protected virtual Parameter[] GetParameters()
        {
            // A copy is returned on every call, so callers can change the array without affecting
            // the stored parameters; an empty collection gives an empty array.
            var parameters = new Parameter[this._parameters.Count];

            this._parameters.CopyTo(parameters, 0);

            return parameters;
        }

        /// <summary>
        /// Method for getting parameter components of the table user-defined function.
        /// </summary>
        /// <returns>Parameter components of the table user-defined function.</returns>
        protected abstract ParameterComponent[] GetParameterComponents();

        /// <summary>
        /// Method for getting output of the table user-defined function.
        /// </summary>
        /// <returns>Output of the table user-defined function.</returns>
        protected abstract Column[] GetReturn();

        /// <summary>
        /// Method for getting output component of the table user-defined function.
        /// </summary>
        /// <returns>Output component of the table user-defined function.</returns>
        protected abstract TableComponent GetReturnComponent();

        /// <summary>
        /// Method for setting schema of the data entity.
        /// </summary>
        /// <param name="dataSchema">Schema of the data entity.</param>
        protected virtual void SetDataSchema(object dataSchema)
        {
            // The comparison is by reference, so passing the same schema object again skips
            // validation and leaves Changed untouched.
            if (this._dataSchema != dataSchema)
            {
                this._dataSchema = dataSchema;

                // Validation runs before Changed is set, so a schema that fails validation throws
                // before the instance is marked changed; _dataSchema already holds the rejected
                // value by then.
                this.ValidationDataSchema();

                this.Changed = true;
            }
        }

        /// <summary>
        /// Method for initializing instance, variables and parameters of the table user-defined function.
        /// </summary>
        protected virtual void InitInstance()
        {
            this._parameters = new Collection<Parameter>();
        }

        /// <summary>
        /// Method for initializing name of the data entity.
        /// </summary>
        protected virtual void InitDataEntityName()
        {
            this._dataEntityName = this.GetDataFactory().FunctionFactory.GetDataEntityName(this._dataSchema);
        }

        /// <summary>
        /// Method for initializing parameters of the table user-defined function in base of the metadata.
        /// </summary>
        protected virtual void InitParameters()
        {
            Parameter parameter = null;

            // Only parameter fields whose value on the schema object is a Parameter are collected;
            // fields holding null or another type are skipped, so the result can be shorter than
            // the field list.
            foreach (var item in this.GetDataFactory().FunctionFactory.GetParameterFieldInfos(this._dataSchema).Values)
            {
                parameter = item.FieldInfo.GetValue(this._dataSchema) as Parameter;
                if ((parameter != null))
                {
                    this._parameters.Add(parameter);
                }
            }
        }

        /// <summary>
        /// Method for initializing output of the table user-defined function.
        /// </summary>
        protected abstract void InitReturn();

        /// <summary>
        /// Method for validating schema of the data entity
        /// in base of the function attributes.
        /// </summary>
        protected virtual void ValidationDataSchema()
        {
            FunctionAttribute functionAttribute = null;

            bool isFunction = this.GetDataFactory().FunctionFactory.IsValidType(this._dataSchema, FunctionType.Table,
                out functionAttribute);

            // The connection settings are copied whenever an attribute is found, even when the
            // schema is not a table function and the throw below follows.
            if (functionAttribute != null)
            {
                this._connectionName = functionAttribute.ConnectionName;
                this._connectionString = functionAttribute.ConnectionString;
            }

            // Any schema that is not a table function is rejected with an out-of-range argument
            // error naming DataSchema.
            if (!isFunction)
            {
                ExceptionHelper.ThrowArgumentOutOfRange("DataSchema", this._dataSchema);
            }
        }

        #endregion

        #region ITableUserDefinedFunction explicit implementation

        Parameter[] ITableUserDefinedFunction.Parameters
        {
            get { return this.GetParameters(); }
        }

        IParameterComponent[] ITableUserDefinedFunction.ParameterComponents
        {
            get { return this.GetParameterComponents(); }
        }

        Column[] ITableUserDefinedFunction.Return
        {
            get { return this.GetReturn(); }
        }

        ITableComponent ITableUserDefinedFunction.ReturnComponent
        {
            get { return this.GetReturnComponent(); }
        }

        #endregion

        #region ITableFunction explicit implementation

        /// <summary>
        /// The typed Column array is returned through the object array members as well; with array
        /// covariance, storing a non-Column element into it will fail at run time.
        /// </summary>
        object[] ITableFunction.Return
        {
            get { return this.GetReturn(); }
        }

        ISqlComponent ITableFunction.ReturnComponent
        {
            get { return this.GetReturnComponent(); }
        }

        #endregion

        #region IStoredFunction explicit implementation

        string IStoredFunction.Name
        {
            get { return this.GetName(); }
        }

        object[] IStoredFunction.Parameters
        {
            get { return this.GetParameters(); }
        }

        ISqlComponent[] IStoredFunction.ParameterComponents
        {
            get { return this.GetParameterComponents(); }
        }

        #endregion

        #region IDataEntity explicit implementation

        object IDataEntity.DataSchema
        {
            get { return this.GetDataSchema(); }
        }

        #endregion
    }
}

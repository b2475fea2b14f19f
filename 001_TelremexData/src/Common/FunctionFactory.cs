using System;
using System.Collections.Generic;


namespace Telremex.Data.Common
{
    /// <summary>
    /// Provides a class to create function objects.
    /// </summary>
    public class FunctionFactory : DataEntityFactoryBase
    {
        /// <summary>
        /// Gets an instance value specifying whether the specified type is valid type for dynamic created functions.
        /// </summary>
        /// <param name="functionType">The type of function object.</param>
        /// <returns>True if the specified type is valid type for dynamic created functions; False otherwise.</returns>
        public virtual bool IsValidType(Type functionType)
        {
            // Starts false, so a null type, or a type with no FunctionAttribute, reports false
            // without throwing.
            bool ret = false;
            if (functionType != null)
            {
                // Get all the FunctionAttribute of the type.
                object[] attrs = functionType.GetCustomAttributes(typeof(FunctionAttribute), false);
                // Only attributes declared on the type itself count, because inherit is false. A
                // subclass of a marked type is therefore rejected unless it carries its own
                // FunctionAttribute.
                if (attrs != null && attrs.Length > 0)
                {
                    ret = true;
                }
                else
                {
                    // Get all the attributes of the type.
                    attrs = functionType.GetCustomAttributes(false);
                    foreach (object attr in attrs)
                    {
                        if (attr is FunctionAttribute)
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets an instance value specifying whether the object is valid for dynamic created functions.
        /// </summary>
        /// <param name="function">The object to be tested.</param>
        /// <returns>True if the object is valid for dynamic create functions; False otherwise.</returns>
        public virtual bool IsValidType(object function)
        {
            // A null object gives false instead of throwing, and the type check is then skipped.
            bool ret = false;
            if (function != null)
            {
                ret = this.IsValidType(function.GetType());
            }
            return ret;
        }

        /// <summary>
        /// Gets an instance value specifying whether the specified type is a valid type with the type of 
        /// <see cref="P:Telremex.Data.Common.FunctionType" />.
        /// </summary>
        /// <param name="functionType">The type of function object.</param>
        /// <param name="type">The type of function.</param>
        /// <returns>True if a valid type is found; False otherwise.</returns>
        public virtual bool IsValidType(Type functionType, FunctionType type)
        {
            // A type only passes when its attribute kind matches. A type marked Table asked about
            // Scalar returns false, the same as an unmarked type.
            bool ret = false;
            if (functionType != null)
            {
                // Get all the FunctionAttribute of the type.
                object[] attrs = functionType.GetCustomAttributes(typeof(FunctionAttribute), false);
                FunctionAttribute funcAttr = null;
                if (attrs != null && attrs.Length > 0)
                {
                    // Only the first FunctionAttribute decides the result. Any further
                    // FunctionAttribute on the type is never compared here.
                    funcAttr = attrs[0] as FunctionAttribute;
                    ret = funcAttr.FunctionType == type;
                }
                else
                {
                    // Get all the attributes of the type.
                    attrs = functionType.GetCustomAttributes(false);
                    foreach (object attr in attrs)
                    {
                        if (attr is FunctionAttribute)
                        {
                            funcAttr = attr as FunctionAttribute;
                            ret = funcAttr.FunctionType == type;
                            // The loop stops at the first match. When nothing matches, ret keeps
                            // the result of the last comparison, which is false.
                            if (ret)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets an instance value specifying whether the object is a valid type with the type of 
        /// <see cref="P:Telremex.Data.Common.FunctionType" />.
        /// </summary>
        /// <param name="function">The object to be tested.</param>
        /// <param name="type">The type of function.</param>
        /// <returns>True if a valid type is found; False otherwise.</returns>
        public virtual bool IsValidType(object function, FunctionType type)
        {
            bool ret = false;
            if (function != null)
            {
                ret = this.IsValidType(function.GetType(), type);
            }
            return ret;
        }

        /// <summary>
        /// Gets an instance value specifying whether the dynamic created functions is supported by the library.
        /// </summary>
        /// <param name="functionType">The type of function based on <see cref="T:System.Type" />.</param>
        /// <returns>True if the dynamic created function is valid; False otherwise.</returns>
        public virtual bool IsSupported(Type functionType)
        {
            return this.IsValidType(functionType);
        }

        /// <summary>
        /// Gets an instance value specifying whether the dynamic created functions is supported by the library.
        /// </summary>
        /// <param name="function">The function object.</param>
        /// <returns>True if the dynamic created function is valid; False otherwise.</returns>
        public virtual bool IsSupported(object function)
        {
            // A null function gives false here, so callers never need a separate null check.
            return this.IsValidType(function);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="T:FunctionFactory" /> class.
        /// </summary>
        public FunctionFactory() : base() { }

        #region DataEntityFactoryBase members

        /// <summary>
        /// Creates a instance of database function containing specified information.
        /// </summary>
        /// <typeparam name="T">The type of database function to be created.</typeparam>
        /// <param name="columns">The columns contained in the database function. If there's no columns, null 
        /// should be specified.</param>
        /// <param name="parameters">The parameters contained in the database function. If there's no parameters, 
        /// null should be specified.</param>
        /// <param name="returns">The return value fields contained in the database function. If there's no return 
        /// value fields, null should be specified.</param>
        /// <param name="tables">The table value fields contained in the database function. If there's no tables, 
        /// null should be specified.</param>
        /// <param name="throwErrorOnNotFound">Specifies whether to throw errors when no database fields is specified 
        /// for component.</param>
        /// <returns>A database function object.</returns>
        public override T CreateDataSchema<T>(IEnumerable<Column> columns, IEnumerable<Parameter> parameters, 
            IEnumerable<Return> returns, IEnumerable<object> tables, bool throwErrorOnNotFound)
        {
            // Get the function from specified type
            object obj = null;
            // T must have a public parameterless constructor, because CreateInstance uses the
            // default constructor lookup. Otherwise it returns null or throws.
            Type type = typeof(T);
            obj = type.Assembly.CreateInstance(type.FullName);
            // The schema is initialised before the kind test, so an object that is neither Scalar
            // nor Table is still returned initialised but unfilled.
            DataFactories.InitFunctionSchema(obj);
            // Scalar is tested before Table. An object passing both checks is filled only as a
            // scalar function.
            if (this.IsValidType(obj, FunctionType.Scalar))
            {
                this.InitScalarFunctionSchema(ref obj, columns, parameters, returns, tables, throwErrorOnNotFound);
            }
            else if (this.IsValidType(obj, FunctionType.Table))
            {
                this.SetDataSchema(ref obj, columns, parameters, returns, tables, throwErrorOnNotFound);
            }
            // The cast throws if CreateInstance returned an object that is not a T.
            return (T)obj;
        }

        #endregion

        #region Private functions

        internal override object CreateDataSchema(Type type, IEnumerable<Column> columns, IEnumerable<Parameter> parameters, 
            IEnumerable<Return> returns, IEnumerable<object> tables, ProviderName? providerName, string connectionString, 
            bool throwErrorOnNotFound)
        {
            object ret = null;
            // A null type returns null instead of throwing. The provider name and connection
            // string are not used in this body.
            if (type != null)
            {
                ret = type.Assembly.CreateInstance(type.FullName);
                // This overload calls InitDataSchema, while the generic one calls
                // DataFactories.InitFunctionSchema. Keep them in step if either changes.
                InitDataSchema(ret);
                if (this.IsValidType(ret, FunctionType.Scalar))
                {
                    this.InitScalarFunctionSchema(ref ret, columns, parameters, returns, tables, throwErrorOnNotFound);
                }
                else if (this.IsValidType(ret, FunctionType.Table))
                {
                    this.SetDataSchema(ref ret, columns, parameters, returns, tables, throwErrorOnNotFound);
                }
            }
            return ret;
        }

        internal virtual bool IsValidType(Type estimateType, out FunctionAttribute functionAttr)
        {
            bool ret = false;

            // The out value must be assigned on every path, so it is cleared before any early
            // result.
            functionAttr = null;
            if (estimateType != null)
            {
                // Get all the FunctionAttribute of the type.
                object[] attrs = estimateType.GetCustomAttributes(typeof(FunctionAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    // The first FunctionAttribute is returned. Callers read its settings from this
                    // one instance.
                    functionAttr = attrs[0] as FunctionAttribute;
                    ret = true;
                }
                else
                {
                    // Get all the attributes of the type.
                    attrs = estimateType.GetCustomAttributes(false);
                    foreach (object attr in attrs)
                    {
                        if (attr is FunctionAttribute)
                        {
                            functionAttr = attr as FunctionAttribute;
                            ret = true;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        internal virtual bool IsValidType(object estimateObj, out FunctionAttribute functionAttr)
        {
            bool ret = false;
            functionAttr = null;
            if (estimateObj != null)
            {
                ret = this.IsValidType(estimateObj.GetType(), out functionAttr);
            }
            return ret;
        }

        internal virtual bool IsValidType(Type functionType, FunctionType type, out FunctionAttribute functionAttr)
        {
            bool ret = false;

            // Even on a false result, functionAttr can hold the last attribute examined, whose
            // kind did not match. Callers should check the return value before using it.
            functionAttr = null;
            if (functionType != null)
            {
                // Get all the FunctionAttribute of the type.
                object[] attrs = functionType.GetCustomAttributes(typeof(FunctionAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    functionAttr = attrs[0] as FunctionAttribute;
                    // Unlike the fallback loop below, this branch never looks past attrs[0] for a
                    // matching kind.
                    ret = functionAttr.FunctionType == type;
                }
                else
                {
                    // Get all the attributes of the type.
                    attrs = functionType.GetCustomAttributes(false);
                    foreach (object attr in attrs)
                    {
                        if (attr is FunctionAttribute)
                        {
                            functionAttr = attr as FunctionAttribute;
                            ret = functionAttr.FunctionType == type;
                            if (ret)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        internal virtual bool IsValidType(object function, FunctionType type, out FunctionAttribute functionAttr)
        {
            bool ret = false;
            functionAttr = null;
            if (function != null)
            {
                ret = this.IsValidType(function.GetType(), type, out functionAttr);
            }
            return ret;
        }

        /// <summary>
        /// Each non-null collection is applied in turn, so null means that part is skipped, not
        /// cleared. Columns are applied before parameters, returns and tables, so a later step can
        /// overwrite members set by an earlier one.
        /// </summary>
        internal virtual void InitScalarFunctionSchema(ref object function, IEnumerable<Column> columns, 
            IEnumerable<Parameter> parameters, IEnumerable<Return> returns, IEnumerable<object> tables, 
            bool throwErrorOnNotFound)
        {
            if (columns != null)
            {
                // Columns are first applied through the table path with throwErrorOnNotFound
                // forced to false, so columns that only have return-scalar fields do not fail
                // here. Those columns are then checked in the next call.
                this.SetColumns(ref function, columns, false);
                this.InitReturnScalarColumns(ref function, columns, throwErrorOnNotFound);
            }
            if (parameters != null)
            {
                this.SetParameters(ref function, parameters, throwErrorOnNotFound);
            }
            if (returns != null)
            {
                this.SetReturns(ref function, returns, throwErrorOnNotFound);
            }
            if (tables != null)
            {
                this.SetReturnTables(ref function, tables, throwErrorOnNotFound);
            }
        }

        /// <summary>
        /// This call binds each column, by name, to the Return object held in the matching
        /// return-scalar field. Both the column and its value are copied onto that Return.
        /// </summary>
        internal virtual void InitReturnScalarColumns(ref object dataSchema, IEnumerable<Column> columns, 
            bool throwErrorOnNotFound)
        {
            if (dataSchema == null)
            {
                // The object is needed to read the fields and to get their current values.
                throw new ArgumentNullException("dataSchema");
            }
            if (columns != null)
            {
                // Get all the return scalar fields of the function.
                Dictionary<string, ReturnScalarFieldInfo> fields = this.GetReturnScalarFieldInfos(dataSchema);
                ReturnScalarFieldInfo fieldInfo = null;
                Return retField = null;
                foreach (Column column in columns)
                {
                    // The name lookup follows the dictionary's comparer, so any case rules come
                    // from GetReturnScalarFields.
                    if (!fields.ContainsKey(column.Name))
                    {
                        if (!throwErrorOnNotFound)
                        {
                            continue;
                        }
                        // This path is expected to throw. If it returns, the indexer on the next
                        // line throws KeyNotFoundException.
                        ExceptionHelper.ThrowFieldNotFound(typeof(ReturnScalarAttribute), column.Name, dataSchema);
                    }
                    fieldInfo = fields[column.Name];
                    // A field that is null, or that does not hold a Return, is skipped silently.
                    retField = fieldInfo.FieldInfo.GetValue(dataSchema) as Return;
                    if (retField != null)
                    {
                        retField.Column = column;
                        // The column is assigned before its value, so SetValue runs with the new
                        // column already attached.
                        retField.SetValue(column.Value);
                    }
                }
            }
        }

        #endregion

    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Telremex.Data.Common
{
    /// <summary>
    /// Provides a set of methods for creating data entity.
    /// </summary>
    public abstract class DataEntityFactoryBase
    {
        #region Methods

        /// <summary>
        /// Gets the name of data entity by specified schema of it.
        /// </summary>
        /// <param name="dataSchema">Specified schema of data entity.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchema"/> is null.</exception>
        /// <returns>The name of specified data entity.</returns>
        public virtual string GetDataEntityName(object dataSchema)
        {
            // A null argument is rejected before the Type check below, because GetType would fail
            // on it.
            if (dataSchema == null)
            {
                throw new ArgumentNullException("dataSchema");
            }
           
            Type dataSchemaType = null;

            // Both a Type and an instance are accepted, so a schema type can be named without
            // creating an instance of it.
            if (dataSchema is Type)
            {
                dataSchemaType = dataSchema as Type;
            }
            else
            {
                dataSchemaType = dataSchema.GetType();
            }

            // Inherited attributes are ignored because inherit is false. A derived entity class
            // therefore needs its own DataEntityAttribute, or the result is an empty string.
            object[] customAttributes = dataSchemaType.GetCustomAttributes(typeof(DataEntityAttribute), false);

            if (customAttributes != null && customAttributes.Length > 0)
            {
                DataEntityAttribute dataEntityAttribute = customAttributes[0] as DataEntityAttribute;

                // When the attribute is present but has no name, the bare class name is used, for
                // example "Order" for a class named Order.
                if (string.IsNullOrEmpty(dataEntityAttribute.Name))
                {
                    return dataSchemaType.Name;
                }
                else
                {
                    return dataEntityAttribute.Name;
                }
            }

            // An empty string means the type has no DataEntityAttribute. SetReturnTables relies on
            // this to skip such tables.
            return string.Empty;
        }

        /// <summary>
        /// Initializes schema.
        /// </summary>
        /// <param name="dataSchema">Specified schema.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchema"/> is null.</exception>
        public virtual void InitDataSchema(object dataSchema)
        {
            // With no provider and no connection string, relation fields get only what their own
            // RelationAttribute specifies.
            InitDataSchema(dataSchema, null, null);
        }

        /// <summary>
        /// Gets fields of columns in specified schema of data entity.
        /// </summary>
        /// <param name="dataSchema">Specified schema of data entity.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchema"/> is null.</exception>
        /// <returns>Collection of column that will return.</returns>
        public virtual Column[] GetColumnFields(object dataSchema)
        {
            List<Column> columns = new List<Column>();
            // Columns come back in dictionary enumeration order. Column fields that are still
            // null, for example before InitDataSchema runs, are left out of the result.
            Dictionary<string, ColumnFieldInfo> columnFieldInfos = GetColumnFieldInfos(dataSchema);
            Column columnField = null;
            
            if (columnFieldInfos != null && columnFieldInfos.Count > 0)
            {
                foreach (ColumnFieldInfo fieldInfo in columnFieldInfos.Values)
                {
                    columnField = fieldInfo.FieldInfo.GetValue(dataSchema) as Column;

                    if (columnField != null)
                    {
                        columns.Add(columnField);
                    }
                }
            }

            return columns.ToArray();
        }

        /// <summary>
        /// Gets fields of return table in specified schema of data entity.
        /// </summary>
        /// <param name="dataSchema">Specified schema of data entity.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchema"/> is null.</exception>
        /// <returns>Collection of return table fields of specified schema. </returns>
        public virtual object[] GetReturnTableFields(object dataSchema)
        {
            ArrayList returnTables = new ArrayList();
            
            // Return-table fields that are null are left out, so the array length can be smaller
            // than the number of attributed fields.
            Dictionary<string, ReturnTableFieldInfo> returnTableFieldInfos = GetReturnTableFieldInfos(dataSchema);
            object returnTableField = null;
            
            if (returnTableFieldInfos != null && returnTableFieldInfos.Count > 0)
            {
                foreach (ReturnTableFieldInfo fieldInfo in returnTableFieldInfos.Values)
                {
                    returnTableField = fieldInfo.FieldInfo.GetValue(dataSchema);
                    if (returnTableField != null)
                    {
                        returnTables.Add(returnTableField);
                    }
                }
            }

            return returnTables.ToArray();
        }

        /// <summary>
        /// Creates schema by specified information of given columns,parameters and 
        /// return request.
        /// </summary>
        /// <typeparam name="T">Specified data entity schema.</typeparam>
        /// <param name="columns">Collection of columns which will come to the client.</param>
        /// <param name="parameters">Collection of parameters for seeking return columns.</param>
        /// <param name="returns">Collection of columns that server is to return.</param>
        /// <param name="tables">Collection of data entities &amp; table-value functions
        /// need to create.</param>
        /// <param name="throwErrorOnNotFound"> if data schema specified can not be found,
        /// <value>true </value>to throw exception&amp;<value>false </value>to return null</param>
        /// <returns>Instance of specified data entity schema that is created.</returns>
        public virtual T CreateDataSchema<T>(IEnumerable<Column> columns, IEnumerable<Parameter> parameters,
            IEnumerable<Return> returns, IEnumerable<object> tables, bool throwErrorOnNotFound)
        {
            return CreateDataSchema<T>(columns, parameters, returns, tables, null, string.Empty,
                throwErrorOnNotFound);
        }

        #endregion

        #region Provider-specific Members

        /// <summary>
        /// Initializes schema.
        /// </summary>
        /// <param name="dataSchema">Specified schema.</param>
        /// <param name="providerName">Database provider's name.</param>
        /// <param name="connectionString">Connection string of specified database.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchema"/> is null.</exception>
        internal virtual void InitDataSchema(object dataSchema,
            Nullable<ProviderName> providerName, string connectionString)
        {
            Parameter parameter = null;
            Column column = null;
            Return rtnColumn = null;
            // Relation fields are created last, after parameters, columns, returns and return
            // tables are in place. A relation is handed this same schema instance as one of its
            // ends, so that instance already carries its other fields when the relation receives
            // it.
            object retTable = null;
            object usStru = null;
            
            //Parameters
            Dictionary<string, ParameterFieldInfo> parameterFieldInfos = GetParameterFieldInfos(dataSchema);
            
            if (parameterFieldInfos != null)
            {
                foreach (KeyValuePair<string, ParameterFieldInfo> kvp in parameterFieldInfos)
                {
                    parameter = CreateParameterField(dataSchema, kvp.Value);
                    // Each attributed field is overwritten with a new object. Values set on the
                    // schema before initialization are lost.
                    kvp.Value.FieldInfo.SetValue(dataSchema, parameter);
                }
            }
            
            //Columns
            Dictionary<string, ColumnFieldInfo> columnFieldInfos = GetColumnFieldInfos(dataSchema);
            
            if (columnFieldInfos != null)
            {
                foreach (KeyValuePair<string, ColumnFieldInfo> kvp in columnFieldInfos)
                {
                    column = CreateColumnField(dataSchema, kvp.Value);
                    kvp.Value.FieldInfo.SetValue(dataSchema, column);
                }
            }
            
            //Returns
            Dictionary<string, ReturnScalarFieldInfo> returnFieldInfos =
                GetReturnScalarFieldInfos(dataSchema);

            if (returnFieldInfos != null)
            {
                foreach (KeyValuePair<string, ReturnScalarFieldInfo> kvp in returnFieldInfos)
                {
                    rtnColumn = CreateReturnField(dataSchema, kvp.Value);
                    kvp.Value.FieldInfo.SetValue(dataSchema, rtnColumn);
                }
            }
            
            //Return Tables
            Dictionary<string, ReturnTableFieldInfo> returnTableFieldInfos =
                GetReturnTableFieldInfos(dataSchema);

            if (returnTableFieldInfos != null)
            {
                foreach (KeyValuePair<string, ReturnTableFieldInfo> kvp in returnTableFieldInfos)
                {
                    // The return table is created from the attribute's ReturnType, which may
                    // differ from the declared field type. SetValue throws if the created object
                    // cannot be assigned to the field. If the type cannot be found by name,
                    // CreateInstance returns null and the field is set to null.
                    retTable = CreateReturnTableField(kvp.Value);
                    kvp.Value.FieldInfo.SetValue(dataSchema, retTable);
                }
            }
            
            //Relation Fields
            Dictionary<string, RelationFieldInfo> relationFieldInfos =
                GetRelationFieldInfos(dataSchema);

            if (relationFieldInfos != null)
            {
                foreach (KeyValuePair<string, RelationFieldInfo> kvp in relationFieldInfos)
                {
                    usStru = CreateRelationField(dataSchema, kvp.Value, providerName,
                        connectionString);
                    kvp.Value.FieldInfo.SetValue(dataSchema, usStru);
                }
            }
        }

        /// <summary>
        /// Creates data entity schema of the specified type from columns, parameters,
        /// return request and return tables.
        /// </summary>
        /// <typeparam name="T">Data entity schema type which to create.</typeparam>
        /// <param name="columns">Collection of columns which will come to the client.</param>
        /// <param name="parameters">Collection of parameters for seeking return columns.</param>
        /// <param name="returns">Collection of columns for the server return.</param>
        /// <param name="tables">Collection of data entities
        /// &amp; table-value functions need to create.</param>
        /// <param name="providerName">Database provider name.</param>
        /// <param name="connectionString">Specified connection string of database.</param>
        /// <param name="throwErrorOnNotFound">Specifies whether to throw an exception 
        /// while a field can not be found in the data schema.</param>
        /// <exception cref="TypeLoadException">Failed to load specified type,
        /// typically because of invalid Constructors.</exception>
        /// <returns>Data entity schema that is created by this method.</returns>
        internal virtual T CreateDataSchema<T>(IEnumerable<Column> columns,
            IEnumerable<Parameter> parameters, IEnumerable<Return> returns, IEnumerable<object> tables,
            Nullable<ProviderName> providerName, string connectionString, bool throwErrorOnNotFound)
        {
            object dataSchema = null;
            Type dataSchemaType = typeof(T);

            // CreateInstance looks the type up by full name in its defining assembly and calls the
            // public parameterless constructor. A type without one throws from CreateInstance. The
            // null check below handles a type that cannot be found by name.
            dataSchema = dataSchemaType.Assembly.CreateInstance(dataSchemaType.FullName);

            if (dataSchema == null)
            {
                throw new TypeLoadException(
                    string.Format("CreateInstance:{0}", dataSchemaType.FullName));
            }
            // Every attributed field must be initialized before values are set. The Set methods
            // only write into field objects that already exist and skip fields that are null.
            InitDataSchema(dataSchema, providerName, connectionString);

            //Columns
            if (columns != null)
            {
                // The order is columns, parameters, returns, then tables. Each step works on the
                // fields of this same instance, so the steps do not depend on each other's
                // results.
                SetColumns(ref dataSchema, columns, throwErrorOnNotFound);
            }

            //Parameters
            if (parameters != null)
            {
                SetParameters(ref dataSchema, parameters, throwErrorOnNotFound);
            }

            //Returns
            if (returns != null)
            {
                SetReturns(ref dataSchema, returns, throwErrorOnNotFound);
            }

            //Return tables
            if (tables != null)
            {
                SetReturnTables(ref dataSchema, tables, throwErrorOnNotFound);
            }

            return (T)dataSchema;
        }

        /// <summary>
        /// Creates data entity schema from the specified data entity type,columns, parameters,
        /// return request and return tables.
        /// </summary>
        /// <param name="dataSchemaType">Data entity schema type which to create.</param>
        /// <param name="columns">Collection of columns which will come to the client.</param>
        /// <param name="parameters">Collection of parameters for seeking return columns.</param>
        /// <param name="returns">Collection of columns for the server return.</param>
        /// <param name="tables">Collection of data entities
        /// &amp; table-value functions need to create.</param>
        /// <param name="providerName">Database provider name.</param>
        /// <param name="connectionString">Specified connection string of database.</param>
        /// <param name="throwErrorOnNotFound">Specifies whether to throw an exception 
        /// while a field can not be found in the data schema.</param>
        /// <exception cref="TypeLoadException">Failed to load specified type,
        /// typically because of invalid Constructors.</exception>
        /// <returns>Data entity schema that is created by this method,
        /// or null when <paramref name="dataSchemaType"/> is null.</returns>
        internal virtual object CreateDataSchema(Type dataSchemaType, IEnumerable<Column> columns,
            IEnumerable<Parameter> parameters, IEnumerable<Return> returns, IEnumerable<object> tables,
            Nullable<ProviderName> providerName, string connectionString, bool throwErrorOnNotFound)
        {
            object dataSchema = null;

            //Data Schema
            if (dataSchemaType != null)
            {
                dataSchema = dataSchemaType.Assembly.CreateInstance(dataSchemaType.FullName);
                
                if (dataSchema == null)
                {
                    throw new TypeLoadException(
                        string.Format("CreateInstance:{0}", dataSchemaType.FullName));
                }
                InitDataSchema(dataSchema, providerName, connectionString);

                //Columns
                if (columns != null)
                {
                    SetColumns(ref dataSchema, columns, throwErrorOnNotFound);
                }

                //Parameters
                if (parameters != null)
                {
                    SetParameters(ref dataSchema, parameters, throwErrorOnNotFound);
                }

                //Returns
                if (returns != null)
                {
                    SetReturns(ref dataSchema, returns, throwErrorOnNotFound);
                }

                //Return tables
                if (tables != null)
                {
                    SetReturnTables(ref dataSchema, tables, throwErrorOnNotFound);
                }
            }

            return dataSchema;
        }

        /// <summary>
        /// Creates a new data entity schema of the same type as the original one
        /// from columns, parameters, return request and return tables.
        /// </summary>
        /// <param name="originSchema">Original data entity schema.</param>
        /// <param name="columns">Collection of columns which will come to the client.</param>
        /// <param name="parameters">Collection of parameters for seeking return columns.</param>
        /// <param name="returns">Collection of columns for the server return.</param>
        /// <param name="tables">Collection of data entities
        /// &amp; table-value functions need to create.</param>
        /// <param name="providerName">Database provider name.</param>
        /// <param name="connectionString">Connection string of specified database.</param>
        /// <param name="throwErrorOnNotFound">Specifies whether to throw an exception 
        /// while a field can not be found in the data schema.</param>
        /// <returns>The original schema when it is null or neither columns nor parameters
        /// are given, otherwise the newly created schema.</returns>
        internal virtual object CreateDataSchema(object originSchema, IEnumerable<Column> columns,
            IEnumerable<Parameter> parameters, IEnumerable<Return> returns, IEnumerable<object> tables,
            Nullable<ProviderName> providerName, string connectionString, bool throwErrorOnNotFound)
        {
            object dataSchema = null;

            // Without columns or parameters, no new schema is built and the original instance
            // itself is returned. In that case, returns and tables alone are not applied to it.
            if (originSchema == null || parameters == null && columns == null)
            {
                return originSchema;
            }
            
            dataSchema = CreateDataSchema(originSchema.GetType(), columns, parameters,
                returns, tables, providerName, connectionString, throwErrorOnNotFound);

            return dataSchema;
        }

        /// <summary>
        /// Creates parameter field from its field info.
        /// </summary>
        /// <param name="dataSchema">Specifies data entity schema.</param>
        /// <param name="fieldInfo">Parameter's field info.</param>
        /// <returns>Parameter object that has been initialized.</returns>
        internal virtual Parameter CreateParameterField(object dataSchema,
            ParameterFieldInfo fieldInfo)
        {
            // The parameter holds a reference back to the schema that owns it.
            Parameter parameter = new Parameter(dataSchema);
            parameter.SetName(fieldInfo.Name);
            parameter.SetDbType(fieldInfo.DbType);
            parameter.SetSize(fieldInfo.Size);
            // The direction is read straight from the attribute, while the name, type and size
            // come through the field info.
            parameter.SetParameterDirection(
                fieldInfo.ParameterAttribute.ParameterDirection);
            return parameter;
        }

        /// <summary>
        /// Creates return field from its field info.
        /// </summary>
        /// <param name="dataSchema">Specifies data entity schema.</param>
        /// <param name="fieldInfo">Return field's info.</param>
        /// <returns>Return instance that has been initialized.</returns>
        internal virtual Return CreateReturnField(object dataSchema,
            ReturnScalarFieldInfo fieldInfo)
        {
            Return returnField = new Return(dataSchema);
            returnField.SetName(fieldInfo.Name);
            returnField.SetDbType(fieldInfo.DbType);
            returnField.SetSize(fieldInfo.Size);
            return returnField;
        }

        /// <summary>
        /// Creates column field from its field info.
        /// </summary>
        /// <param name="dataSchema">Specifies data entity schema.</param>
        /// <param name="fieldInfo">Column's field info.</param>
        /// <returns>Column instance that has been initialized.</returns>
        internal virtual Column CreateColumnField(object dataSchema,
            ColumnFieldInfo fieldInfo)
        {
            Column column = new Column(dataSchema);
            column.SetName(fieldInfo.Name);
            column.SetDbType(fieldInfo.DbType);
            column.SetSize(fieldInfo.Size);
            column.SetReadOnly(fieldInfo.ReadOnly);
            // The alias comes from the attribute without any defaulting here, so it may be null.
            column.SetAliasName(fieldInfo.ColumnAttribute.AliasName);
            return column;
        }

        /// <summary>
        /// Initializ return table field's field info.
        /// </summary>
        /// <param name="fieldInfo">Return table field's info.</param>
        /// <returns>Return table's value that has been initialized.</returns>
        internal virtual object CreateReturnTableField(ReturnTableFieldInfo fieldInfo)
        {
            Type returnTableType = fieldInfo.ReturnType;
            // The type must have a public parameterless constructor.
            object returnTable = returnTableType.Assembly.CreateInstance(returnTableType.FullName);
            return returnTable;
        }

        /// <summary>
        /// Initializes users-created data entity's field info.
        /// </summary>
        /// <param name="dataSchema">Specifies data entity schema type.</param>
        /// <param name="fieldInfo">Users-created data entity's field info.</param>
        /// <param name="providerName">Database provider name.</param>
        /// <param name="connectionString">Specified connection string of database.</param>
        /// <exception cref="ArgumentException">The table status of
        /// <paramref name="fieldInfo"/> is not set.</exception>
        /// <returns>An instance of users-create data entity that' been initialized.</returns>
        internal virtual object CreateRelationField(object dataSchema, RelationFieldInfo fieldInfo,
            Nullable<ProviderName> providerName, string connectionString)
        {
            object relationField = null;
            Type tableGeneric = typeof(Table<>);
            Type dataType = null;
            object primaryOrUniqueObject = null;
            object foreignObject = null;
            PropertyInfo propertyInfo = null;
            
            //will creates instance of Telremex.Data::Table class by DataSchema type and status of object
            if (fieldInfo.TableStatus != null)
            {
                switch (fieldInfo.TableStatus.Value)
                {
                    case TableStatus.PrimaryOrUniqueTable:
                        // The field's rows are the primary or unique key side, so this schema is
                        // the foreign-key side of the relation. Its type must match
                        // ForeignKeyDataSchemaType exactly, because Equals is used, so a subclass
                        // does not match. The created Table<> is typed by the primary or unique
                        // key schema, and this schema becomes its foreign end.
                        if (fieldInfo.ForeignKeyDataSchemaType.Equals(dataSchema.GetType()))
                        {
                            foreignObject = dataSchema;
                            dataType = tableGeneric.MakeGenericType(
                                fieldInfo.PrimaryOrUniqueKeyDataSchemaType);
                        }
                        else
                        {
                            throw new TypeLoadException(
                                string.Format("dataSchema:{0}", dataSchema.GetType().FullName));
                        }
                        break;
                    default:
                        // ForeignTable (the attribute's default): the field's rows are the
                        // foreign-key side, so this schema is the primary or unique key side. Its
                        // type must match PrimaryOrUniqueKeyDataSchemaType exactly. The created
                        // Table<> is typed by the foreign-key schema, and
                        // this schema becomes its primary or unique end.
                        if (fieldInfo.PrimaryOrUniqueKeyDataSchemaType.Equals(dataSchema.GetType()))
                        {
                            primaryOrUniqueObject = dataSchema;
                            dataType = tableGeneric.MakeGenericType(
                                fieldInfo.ForeignKeyDataSchemaType);
                        }
                        else
                        {
                            throw new TypeLoadException(
                                string.Format("dataSchema:{0}", dataSchema.GetType().FullName));
                        }
                        break;
                }
            }
            else
            {
                // A relation with no table status cannot pick a side, so it is rejected instead of
                // building a Table<> of unknown shape.
                throw new ArgumentException(
                    string.Format("TableStatus:{0}", fieldInfo), "fieldInfo");
            }

            // Table<> members are found by name through reflection. A member missing from the
            // closed generic type is skipped without error, so renaming any of these properties on
            // Table<> makes the relation silently miss that setting.
            if ((relationField = Activator.CreateInstance(dataType)) != null)
            {
                //Initializes all attributes of data entity.
                propertyInfo = dataType.GetProperty("PrimaryOrUniqueKeyDataSchemaType");
                
                if (propertyInfo != null)
                {
                    propertyInfo.SetValue(relationField,
                        fieldInfo.PrimaryOrUniqueKeyDataSchemaType, null);
                }
                
                propertyInfo = dataType.GetProperty("ForeignKeyDataSchemaType");
                
                if (propertyInfo != null)
                {
                    propertyInfo.SetValue(relationField,
                        fieldInfo.ForeignKeyDataSchemaType, null);
                }
                
                propertyInfo = dataType.GetProperty("PrimaryOrUniqueKeyDataSchema");
                
                if (propertyInfo != null)
                {
                    // Only one of the two schema objects is non-null. The other end is left null
                    // here, and only its type is recorded.
                    propertyInfo.SetValue(relationField, primaryOrUniqueObject, null);
                }
                
                propertyInfo = dataType.GetProperty("ForeignKeyDataSchema");
                
                if (propertyInfo != null)
                {
                    propertyInfo.SetValue(relationField, foreignObject, null);
                }
                
                propertyInfo = dataType.GetProperty("PrimaryOrUniqueKeyColumns");
                
                if (propertyInfo != null)
                {
                    propertyInfo.SetValue(relationField,
                        fieldInfo.PrimaryOrUniqueKeyColumns, null);
                }
                
                propertyInfo = dataType.GetProperty("ForeignKeyColumns");
                
                if (propertyInfo != null)
                {
                    propertyInfo.SetValue(relationField, fieldInfo.ForeignKeyColumns, null);
                }
                
                propertyInfo = dataType.GetProperty("TableStatus");
                
                if (propertyInfo != null)
                {
                    if (fieldInfo.TableStatus != null)
                    {
                        propertyInfo.SetValue(relationField, fieldInfo.TableStatus.Value, null);
                    }
                }
                
                // A connection string on the relation attribute takes precedence. The caller's
                // connection string applies only when the attribute has none, and only when that
                // string is non-empty. If neither is set, the property keeps the value Table<>
                // gave it.
                if (string.IsNullOrEmpty(fieldInfo.RelationAttribute.ConnectionString))
                {
                    if (!string.IsNullOrEmpty(connectionString))
                    {
                        propertyInfo = dataType.GetProperty("ConnectionString");
                        if (propertyInfo != null)
                        {
                            propertyInfo.SetValue(relationField, connectionString, null);
                        }
                    }
                }
                else
                {
                    propertyInfo = dataType.GetProperty("ConnectionString");
                    if (propertyInfo != null)
                    {
                        propertyInfo.SetValue(relationField,
                            fieldInfo.RelationAttribute.ConnectionString, null);
                    }
                }

                // The provider works the same way. The attribute's provider wins, the caller's
                // provider is the fallback, and if both are null the property is left untouched.
                if (fieldInfo.RelationAttribute.ProviderName != null)
                {
                    propertyInfo = dataType.GetProperty("ProviderName");
                    if (propertyInfo != null)
                    {
                        propertyInfo.SetValue(relationField,
                            fieldInfo.RelationAttribute.ProviderName.Value, null);
                    }
                }
                else
                {
                    if (providerName != null)
                    {
                        propertyInfo = dataType.GetProperty("ProviderName");
                        if (propertyInfo != null)
                        {
                            propertyInfo.SetValue(relationField,
                                providerName.Value, null);
                        }
                    }
                }
            }

            return relationField;
        }

        /// <summary>
        /// Sets columns, parameters, return request and return tables of the specified
        /// data entity schema.
        /// </summary>
        /// <param name="dataSchema">Created data entity schema.</param>
        /// <param name="columns">Collection of columns which will come to the client.</param>
        /// <param name="parameters">Collection of parameters for seeking return columns.</param>
        /// <param name="returns">Collection of columns for the server return.</param>
        /// <param name="tables">Collection of data entities &amp; table-value functions need to create.</param>
        /// <param name="throwErrorOnNotFound">Specifies whether to throw an exception 
        /// while a field can not be found in the data schema.</param>
        internal virtual void SetDataSchema(ref object dataSchema, IEnumerable<Column> columns,
            IEnumerable<Parameter> parameters, IEnumerable<Return> returns, IEnumerable<object> tables,
            bool throwErrorOnNotFound)
        {
            if (columns != null)
            {
                SetColumns(ref dataSchema, columns, throwErrorOnNotFound);
            }

            if (parameters != null)
            {
                SetParameters(ref dataSchema, parameters, throwErrorOnNotFound);
            }

            if (returns != null)
            {
                SetReturns(ref dataSchema, returns, throwErrorOnNotFound);
            }

            if (tables != null)
            {
                SetReturnTables(ref dataSchema, tables, throwErrorOnNotFound);
            }
        }

        /// <summary>
        /// Sets values of column fields of data entity schema from collection of columns.
        /// </summary>
        /// <param name="dataSchema">Created data entity schema.</param>
        /// <param name="columns">Collection of columns which will come to the client.</param>
        /// <param name="throwErrorOnNotFound">Specifies whether to throw an exception 
        /// while a column field can not be found in the data schema.</param>
        internal virtual void SetColumns(ref object dataSchema, IEnumerable<Column> columns,
            bool throwErrorOnNotFound)
        {
            if (dataSchema == null)
            {
                throw new ArgumentNullException("dataSchema");
            }

            if (columns != null)
            {
                Dictionary<string, ColumnFieldInfo> columnFieldInfos = GetColumnFieldInfos(dataSchema);
                ColumnFieldInfo columnFieldInfo = null;
                Column columnField = null;
                
                foreach (Column column in columns)
                {
                    // Lookup is by the column's Name and is case-sensitive, because the dictionary
                    // uses the default string comparer. When throwErrorOnNotFound is false,
                    // unknown names are skipped.
                    if (!columnFieldInfos.ContainsKey(column.Name))
                    {
                        if (throwErrorOnNotFound)
                        {
                            throw new KeyNotFoundException(string.Format("ColumnAttribute:{0}"+
                                " Field in DataSchema:{1}.", column.Name,
                                dataSchema));
                        }
                        
                        continue;
                    }

                    columnFieldInfo = columnFieldInfos[column.Name];
                    columnField = columnFieldInfo.FieldInfo.GetValue(dataSchema)
                        as Column;
                    
                    if (columnField != null)
                    {
                        // The incoming column's UniqueID is copied along with its value. Name,
                        // type, size and alias keep the values from the attribute.
                        columnField.SetHashCode(column.UniqueID);
                        columnField.SetValue(column.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Sets values of parameter fields of data entity schema from collection of parameters.
        /// </summary>
        /// <param name="dataSchema">Created data entity schema.</param>
        /// <param name="parameters">Collection of parameters for seeking return columns.</param>
        /// <param name="throwErrorOnNotFound">Specifies whether to throw an exception 
        /// while a parameter field can not be found in the data schema.</param>
        internal virtual void SetParameters(ref object dataSchema, IEnumerable<Parameter> parameters,
            bool throwErrorOnNotFound)
        {
            if (dataSchema == null)
            {
                throw new ArgumentNullException("dataSchema");
            }

            if (parameters != null)
            {
                Dictionary<string, ParameterFieldInfo> parameterFieldInfos = GetParameterFieldInfos(dataSchema);
                ParameterFieldInfo parameterFieldInfo = null;
                Parameter parameterField = null;

                foreach (Parameter parameter in parameters)
                {
                    if (!parameterFieldInfos.ContainsKey(parameter.Name))
                    {
                        if (throwErrorOnNotFound)
                        {
                            throw new KeyNotFoundException(string.Format("ParameterAttribute:{0}" +
                                " Field in DataSchema:{1}.", parameter.Name, dataSchema));
                        }

                        continue;
                    }

                    parameterFieldInfo = parameterFieldInfos[parameter.Name];
                    parameterField = parameterFieldInfo.FieldInfo.GetValue(dataSchema)
                        as Parameter;

                    if (parameterField != null)
                    {
                        // Only the value is copied. Direction, type and size stay as declared on
                        // the schema.
                        parameterField.SetValue(parameter.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Sets values of return fields of data entity schema from collection of returns.
        /// </summary>
        /// <param name="dataSchema">Created data entity schema.</param>
        /// <param name="returns">Collection of columns for the server return.</param>
        /// <param name="throwErrorOnNotFound">Specifies whether to throw an exception 
        /// while a return field can not be found in the data schema.</param>
        internal virtual void SetReturns(ref object dataSchema, IEnumerable<Return> returns,
            bool throwErrorOnNotFound)
        {
            if (dataSchema == null)
            {
                throw new ArgumentNullException("dataSchema");
            }

            if (returns != null)
            {
                Dictionary<string, ReturnScalarFieldInfo> returnFieldInfos =
                    GetReturnScalarFieldInfos(dataSchema);
                ReturnScalarFieldInfo returnFieldInfo = null;
                Return returnField = null;
                
                foreach (Return rtnCol in returns)
                {
                    if (!returnFieldInfos.ContainsKey(rtnCol.Name))
                    {
                        if (throwErrorOnNotFound)
                        {
                            throw new KeyNotFoundException(string.Format("ReturnScalarAttribute:{0}"+
                                " Field in dataSchema:{1}.", rtnCol.Name, dataSchema));
                        }
                        continue;
                    }
                    
                    returnFieldInfo = returnFieldInfos[rtnCol.Name];
                    returnField = returnFieldInfo.FieldInfo.GetValue(dataSchema)
                        as Return;

                    if (returnField != null)
                    {
                        // The return's Column reference is copied before its value.
                        returnField.Column = rtnCol.Column;
                        returnField.SetValue(rtnCol.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Sets columns of return table fields of data entity schema from collection of tables.
        /// </summary>
        /// <param name="dataSchema">Created data entity schema.</param>
        /// <param name="tables">Collection of data entities &amp; table-value functions need to create.</param>
        /// <param name="throwErrorOnNotFound">Specifies whether to throw an exception 
        /// while a return table field can not be found in the data schema.</param>
        internal virtual void SetReturnTables(ref object dataSchema, IEnumerable<object> tables,
            bool throwErrorOnNotFound)
        {
            // The reported parameter name is "function", not "dataSchema".
            if (dataSchema == null)
            {
                throw new ArgumentNullException("function");
            }

            if (tables != null)
            {
                Dictionary<string, ReturnTableFieldInfo> tableFieldInfos =
                    GetReturnTableFieldInfos(dataSchema);
                ReturnTableFieldInfo tableFieldInfo = null;
                object returnTableField = null;
                string name = string.Empty;
                IEnumerable<Column> columns = null;
                
                // Each table is matched by its entity name, not by its type. The name comes from
                // GetDataEntityName, so a table without DataEntityAttribute yields an empty name.
                // Such a table is skipped silently, even when throwErrorOnNotFound is true.
                foreach (object table in tables)
                {
                    name = GetDataEntityName(table);
                    columns = GetColumnFields(table);
                    
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (!tableFieldInfos.ContainsKey(name))
                        {
                            if (throwErrorOnNotFound)
                            {
                                throw new KeyNotFoundException(
                                    string.Format("ReturnTableAttribute,Name:{0} Field in DataSchema:{1}.",
                                    name, dataSchema));
                            }
                            continue;
                        }
                        
                        tableFieldInfo = tableFieldInfos[name];
                        returnTableField = tableFieldInfo.FieldInfo.GetValue(dataSchema);
                        
                        if (returnTableField != null)
                        {
                            // Only the column values of the supplied table are copied into the
                            // schema's own return-table instance, through the same name lookup.
                            // Parameters, returns and nested tables of the supplied object are
                            // ignored.
                            SetDataSchema(ref returnTableField, columns, null,
                                null, null, throwErrorOnNotFound);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets collection of parameter fields from specified data entity schema type.
        /// </summary>
        /// <param name="dataSchemaType">Specified data entity schema type.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchemaType"/> is null.</exception>
        /// <returns>Collection of parameter fields <see cref="ParameterFieldInfo" /></returns>
        internal virtual Dictionary<string, ParameterFieldInfo> GetParameterFieldInfos(
            Type dataSchemaType)
        {
            if (dataSchemaType == null)
            {
                throw new ArgumentNullException("dataSchemaType");
            }

            Dictionary<string, ParameterFieldInfo> parameterFieldInfos =
                new Dictionary<string, ParameterFieldInfo>();
            // Only non-public instance fields declared on this exact type are scanned, because
            // DeclaredOnly is not needed: GetFields with NonPublic does not return private fields
            // of base classes. Public fields carrying the attribute are ignored.
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            FieldInfo[] fieldInfos = dataSchemaType.GetFields(flags);
            Type type = typeof(ParameterAttribute);
            ParameterAttribute parameterAttribute = null;
            object[] customAttributes = null;
            
            foreach (FieldInfo fieldInfo in fieldInfos)
            {
                customAttributes = fieldInfo.GetCustomAttributes(type, false);
                
                if (customAttributes.Length > 0)
                {
                    parameterAttribute = customAttributes[0] as ParameterAttribute;
                    // Names work as keys. If two fields share an attribute name, the later field
                    // in GetFields order silently replaces the earlier one, and that order is not
                    // guaranteed.
                    parameterFieldInfos[parameterAttribute.Name] =
                        new ParameterFieldInfo(fieldInfo, parameterAttribute);
                }
            }

            return parameterFieldInfos;
        }

        /// <summary>
        /// Gets collection of parameter fields from specified data entity schema.
        /// </summary>
        /// <param name="dataSchema">Specified data entity schema.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchema"/> is null.</exception>
        /// <returns>Collection of parameter fields <see cref="ParameterFieldInfo" /></returns>
        internal virtual Dictionary<string, ParameterFieldInfo> GetParameterFieldInfos(object dataSchema)
        {
            if (dataSchema == null)
            {
                throw new ArgumentNullException("dataSchema");
            }

            return GetParameterFieldInfos(dataSchema.GetType());
        }

        /// <summary>
        /// Gets collection of return column fields from specified data entity schema type.
        /// </summary>
        /// <param name="dataSchemaType">Specified data entity schema type.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchemaType"/> is null.</exception>
        /// <returns>Collection of parameter fields <see cref="ReturnScalarFieldInfo" /></returns>
        internal virtual Dictionary<string, ReturnScalarFieldInfo> GetReturnScalarFieldInfos(
            Type dataSchemaType)
        {
            if (dataSchemaType == null)
            {
                throw new ArgumentNullException("dataSchemaType");
            }

            Dictionary<string, ReturnScalarFieldInfo> returnFieldInfos = 
                new Dictionary<string, ReturnScalarFieldInfo>();
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            FieldInfo[] fieldInfos = dataSchemaType.GetFields(flags);
            Type type = typeof(ReturnScalarAttribute);
            ReturnScalarAttribute retColAttribute = null;
            object[] customAttributes = null;
            
            foreach (FieldInfo fieldInfo in fieldInfos)
            {
                customAttributes = fieldInfo.GetCustomAttributes(type, false);
                
                if (customAttributes.Length > 0)
                {
                    retColAttribute = customAttributes[0] as ReturnScalarAttribute;
                    returnFieldInfos[retColAttribute.Name] =
                        new ReturnScalarFieldInfo(fieldInfo, retColAttribute);
                }
            }

            return returnFieldInfos;
        }

        /// <summary>
        /// Gets collection of return column fields from specified data entity schema.
        /// </summary>
        /// <param name="dataSchema">Specified data entity schema type.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchema"/> is null.</exception>
        /// <returns>Collection of parameter fields <see cref="ReturnScalarFieldInfo" /></returns>
        internal virtual Dictionary<string, ReturnScalarFieldInfo> GetReturnScalarFieldInfos(
            object dataSchema)
        {
            if (dataSchema == null)
            {
                throw new ArgumentNullException("dataSchema");
            }

            return GetReturnScalarFieldInfos(dataSchema.GetType());
        }

        /// <summary>
        /// Gets collection of return table fields from specified data entity schema type.
        /// </summary>
        /// <param name="dataSchemaType">Specified data entity schema type.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchemaType"/> is null.</exception>
        /// <returns>Collection of parameter fields <see cref="ReturnTableFieldInfo" /></returns>
        internal virtual Dictionary<string, ReturnTableFieldInfo> GetReturnTableFieldInfos(
            Type dataSchemaType)
        {
            if (dataSchemaType == null)
            {
                throw new ArgumentNullException("dataSchemaType");
            }

            Dictionary<string, ReturnTableFieldInfo> returnTableFieldInfos = new Dictionary<string, ReturnTableFieldInfo>();
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            FieldInfo[] fieldInfos = dataSchemaType.GetFields(flags);
            Type type = typeof(ReturnTableAttribute);
            ReturnTableAttribute returnTableAttribute = null;
            object[] customAttributes = null;
            
            foreach (FieldInfo fieldInfo in fieldInfos)
            {
                customAttributes = fieldInfo.GetCustomAttributes(type, false);
                
                if (customAttributes.Length > 0)
                {
                    returnTableAttribute = customAttributes[0] as ReturnTableAttribute;
                    returnTableFieldInfos[returnTableAttribute.Name] =
                        new ReturnTableFieldInfo(fieldInfo, returnTableAttribute);
                }
            }

            return returnTableFieldInfos;
        }

        /// <summary>
        /// Gets collection of return table fields from specified data entity schema type.
        /// </summary>
        /// <param name="dataSchema">Specified data entity schema.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchema"/> is null.</exception>
        /// <returns>Collection of parameter fields <see cref="ReturnTableFieldInfo" /></returns>
        internal virtual Dictionary<string, ReturnTableFieldInfo> GetReturnTableFieldInfos(
            object dataSchema)
        {
            if (dataSchema == null)
            {
                throw new ArgumentNullException("dataSchema");
            }

            return GetReturnTableFieldInfos(dataSchema.GetType());
        }

        /// <summary>
        /// Gets collection of column fields from specified data entity schema type.
        /// </summary>
        /// <param name="dataSchemaType">Specified data entity schema type.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchemaType"/> is null.</exception>
        /// <returns>Collection of column fields <see cref="ColumnFieldInfo" /></returns>
        internal virtual Dictionary<string, ColumnFieldInfo> GetColumnFieldInfos(Type dataSchemaType)
        {
            if (dataSchemaType == null)
            {
                throw new ArgumentNullException("dataSchemaType");
            }

            Dictionary<string, ColumnFieldInfo> columnFieldInfos = new Dictionary<string, ColumnFieldInfo>();
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            FieldInfo[] fieldInfos = dataSchemaType.GetFields(flags);
            Type type = typeof(ColumnAttribute);
            ColumnAttribute columnAttribute = null;
            object[] customAttributes = null;
            
            foreach (FieldInfo fieldInfo in fieldInfos)
            {
                customAttributes = fieldInfo.GetCustomAttributes(type, false);
                
                if (customAttributes.Length > 0)
                {
                    columnAttribute = customAttributes[0] as ColumnAttribute;
                    columnFieldInfos[columnAttribute.Name] =
                        new ColumnFieldInfo(fieldInfo, columnAttribute);
                }
            }
            return columnFieldInfos;
        }

        /// <summary>
        /// Gets collection of column fields from specified data entity schema type.
        /// </summary>
        /// <param name="dataSchema">Specified data entity schema.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchema"/> is null.</exception>
        /// <returns>Collection of column fields <see cref="ColumnFieldInfo" /></returns>
        internal virtual Dictionary<string, ColumnFieldInfo> GetColumnFieldInfos(
            object dataSchema)
        {
            if (dataSchema == null)
            {
                throw new ArgumentNullException("dataSchema");
            }

            return GetColumnFieldInfos(dataSchema.GetType());
        }

        /// <summary>
        /// Gets collection of user-created fields from specified data entity schema type.
        /// </summary>
        /// <param name="dataSchemaType">Specified data entity schema type.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchemaType"/> is null.</exception>
        /// <returns>Collection of parameter fields <see cref="RelationFieldInfo" /></returns>
        internal virtual Dictionary<string, RelationFieldInfo> GetRelationFieldInfos(
            Type dataSchemaType)
        {
            if (dataSchemaType == null)
            {
                throw new ArgumentNullException("dataSchemaType");
            }

            Dictionary<string, RelationFieldInfo> relationFieldInfos = new Dictionary<string, RelationFieldInfo>();
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            FieldInfo[] fieldInfos = dataSchemaType.GetFields(flags);
            Type type = typeof(RelationAttribute);
            RelationAttribute relationAttribute = null;
            object[] customAttributes = null;
            
            foreach (FieldInfo fieldInfo in fieldInfos)
            {
                customAttributes = fieldInfo.GetCustomAttributes(type, false);
                
                if (customAttributes.Length > 0)
                {
                    relationAttribute = customAttributes[0] as RelationAttribute;
                    
                    // Unlike the other scans, this one checks that the cast succeeded before using
                    // the attribute.
                    if (relationAttribute != null)
                    {
                        relationFieldInfos[relationAttribute.Name] =
                            new RelationFieldInfo(fieldInfo, relationAttribute);
                    }
                }
            }
            return relationFieldInfos;
        }

        /// <summary>
        /// Gets collection of user-created fields from specified data entity schema type.
        /// </summary>
        /// <param name="dataSchema">Specified data entity schema.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataSchema"/> is null.</exception>
        /// <returns>Collection of parameter fields <see cref="RelationFieldInfo" /></returns>
        internal virtual Dictionary<string, RelationFieldInfo> GetRelationFieldInfos(object dataSchema)
        {
            if (dataSchema == null)
            {
                throw new ArgumentNullException("dataSchema");
            }

            return GetRelationFieldInfos(dataSchema.GetType());
        }

        #endregion
    }
}

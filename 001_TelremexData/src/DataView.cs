/*
 * Holds a result set as rows plus a column schema, offers it to data binding through IListSource,
 * and copies row values back into typed schema objects (tables, functions, procedures) through the
 * data factory for the current provider. Columns are grouped by the schema object they belong to,
 * in a map that is built on first use through SchemaColumns. The public GetDataSchema methods
 * check their arguments, then the Fill methods look up the schema object in that map, create fresh
 * instances of its runtime type and write each column's row value into the matching field. A
 * schema object that is not itself a key is treated as a container whose return-table fields hold
 * keyed schema objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Data.Common;

namespace Telremex.Data
{
    [Serializable]
    public class DataView : IListSource
    {
        /// <summary>
        /// Null until Pages is first read; GetDataPageCollection then builds it over Rows and keeps
        /// it for later reads.
        /// </summary>
        private DataPageCollection _pages;

        /// <summary>
        /// Maps each column's DataSchema object to the columns belonging to it, kept in the order
        /// they appear in the column schema.
        /// </summary>
        internal class SchemaColumnMap : Dictionary<object, List<Column>>
        {
            /// <summary>
            /// False on a new map; set by BuildSchemaColumns so the grouping is done only once.
            /// </summary>
            public bool IsBuilt;

            public SchemaColumnMap() : base()
            {
            }
        }

        /// <summary>
        /// The Fill methods index this field directly, but only after a SchemaColumns.ContainsKey
        /// call has already made sure the map is built.
        /// </summary>
        private SchemaColumnMap _schemaColumns;

        private DataColumnSchema _columns;

        private DataRowCollection _rows;

        public DataColumnSchema Columns
        {
            get
            {
                return _columns;
            }
        }

        public DataRowCollection Rows
        {
            get
            {
                return _rows;
            }
        }

        public Column[] Schema
        {
            get
            {
                return _columns.Schema;
            }
        }

        public DataPageCollection Pages
        {
            get
            {
                return GetDataPageCollection();
            }
        }

        internal string ConnectionString
        {
            get;
            set;
        }

        /// <summary>
        /// Builds the map on first access. Once IsBuilt is true, nothing in this class rebuilds it.
        /// </summary>
        internal SchemaColumnMap SchemaColumns
        {
            get
            {
                if (!_schemaColumns.IsBuilt)
                {
                    BuildSchemaColumns();
                }

                return _schemaColumns;
            }
        }

        public DataView(ProviderName provider)
            : this(provider, (Column[])null)
        {
        }

        /// <summary>
        /// Every constructor overwrites this default through SetProviderName, because field
        /// initializers run before the constructor body.
        /// </summary>
        private ProviderName _providerName = ProviderName.SqlClient;

        /// <summary>
        /// Rows are created first, then the provider is set, then columns; InitializeColumns also
        /// creates the empty SchemaColumnMap that SchemaColumns relies on.
        /// </summary>
        public DataView(ProviderName provider, Column[] columns)
        {
            InitializeRows();
            SetProviderName(provider);
            InitializeColumns(columns);
        }

        /// <summary>
        /// The connection string stored here is later passed to InitDataSchema and
        /// SetUpDataProvider for every entity the Fill methods create.
        /// </summary>
        internal DataView(ProviderName provider, Column[] columns, string connectionString)
        {
            InitializeRows();
            SetProviderName(provider);
            ConnectionString = connectionString;
            InitializeColumns(columns);
        }

        /// <summary>
        /// The row is built over this view's column schema so it can be indexed by the same Column
        /// objects.
        /// </summary>
        public DataRow NewRow()
        {
            return new DataRow(_columns);
        }

        protected virtual DataColumnSchema GetDataColumnSchema()
        {
            return _columns;
        }

        protected virtual DataRowCollection GetDataRowCollection()
        {
            return _rows;
        }

        protected virtual ProviderName GetProviderName()
        {
            return _providerName;
        }

        /// <summary>
        /// Created lazily and cached, so every read of Pages returns the same collection.
        /// </summary>
        protected virtual DataPageCollection GetDataPageCollection()
        {
            if (_pages == null)
            {
                _pages = new DataPageCollection(this.Rows);
            }

            return _pages;
        }

        protected virtual void SetDataRowCollection(DataRowCollection rows)
        {
            _rows = rows;
        }

        protected virtual void SetProviderName(ProviderName provider)
        {
            _providerName = provider;
        }

        /// <summary>
        /// Resolved again on each call from the current provider name, so a later SetProviderName
        /// changes which factory the Fill methods use.
        /// </summary>
        internal Telremex.Data.Common.DataFactory GetDataFactory()
        {
            return DataFactories.GetDataFactory(_providerName);
        }

        /// <summary>
        /// With paging enabled, binding sees only the rows of the current page; otherwise it sees
        /// the whole row collection.
        /// </summary>
        private IList GetBindingList()
        {
            IList list = null;

            if (Pages.EnableBindingSource)
            {
                list = GetPageList();
            }
            else
            {
                list = GetRowList();
            }

            return list;
        }

        /// <summary>
        /// Copies the rows of page Pages.Number into a new ArrayList, so the bound list does not
        /// follow later changes to that page.
        /// </summary>
        private IList GetPageList()
        {
            IList list = new ArrayList();

            foreach (DataRow row in Pages[Pages.Number].Rows)
            {
                list.Add(row);
            }

            return list;
        }

        private IList GetRowList()
        {
            return _rows;
        }

        /// <summary>
        /// If dataSchema is a key in SchemaColumns, a new instance of its runtime type is created
        /// and filled by whichever factory accepts the type: table, then function, then procedure.
        /// Otherwise the work goes to FillReturnTable. The dataSchema argument itself serves only
        /// as lookup key and field template; values are written into the new instance.
        /// </summary>
        private T FillDataSchemaObject<T>(T dataSchema, DataRow row, bool throwOnError) where T : class
        {
            T result = default(T);

            if (SchemaColumns.ContainsKey(dataSchema))
            {
                Type type = dataSchema.GetType();

                // Assembly.CreateInstance looks for a public parameterless constructor and yields
                // null if the type name is not found in that assembly.
                result = type.Assembly.CreateInstance(type.FullName) as T;

                Telremex.Data.Common.DataFactory factory = GetDataFactory();

                Telremex.Data.Common.DataEntityFactoryBase entityFactory = null;

                FunctionAttribute functionAttribute = null;

                // Only table entities are also given the provider and connection string after
                // their columns are filled.
                if (factory.TableFactory.IsValidType(type))
                {
                    entityFactory = factory.TableFactory;

                    Dictionary<string, ColumnFieldInfo> columnFields = entityFactory.GetColumnFieldInfos(dataSchema);

                    List<Column> columns = _schemaColumns[dataSchema];

                    this.FillColumns<T>(dataSchema, columnFields, columns, row, result, entityFactory, throwOnError);

                    GetDataFactory().TableFactory.SetDatabaseProvider(result, _providerName);
                    GetDataFactory().TableFactory.SetUpDataProvider(result, ConnectionString);
                }
                else if (factory.FunctionFactory.IsValidType(type, out functionAttribute))
                {
                    entityFactory = factory.FunctionFactory;

                    Dictionary<string, ColumnFieldInfo> columnFields = entityFactory.GetColumnFieldInfos(dataSchema);

                    List<Column> columns = _schemaColumns[dataSchema];

                    // For scalar functions, both columns and return scalars are filled with
                    // throwOnError false, so missing fields are skipped even when the caller asked
                    // for errors.
                    if (functionAttribute.FunctionType == FunctionType.Scalar)
                    {
                        this.FillColumns<T>(dataSchema, columnFields, columns, row, result, entityFactory, false);

                        Dictionary<string, ReturnScalarFieldInfo> returnFields = entityFactory.GetReturnScalarFieldInfos(dataSchema);

                        this.FillReturnScalars<T>(dataSchema, returnFields, columns, row, result, entityFactory, false);
                    }
                    else
                    {
                        this.FillColumns<T>(dataSchema, columnFields, columns, row, result, entityFactory, throwOnError);
                    }
                }
                else if (factory.ProcedureFactory.IsValidType(type))
                {
                    entityFactory = factory.ProcedureFactory;

                    Dictionary<string, ColumnFieldInfo> columnFields = entityFactory.GetColumnFieldInfos(dataSchema);

                    List<Column> columns = _schemaColumns[dataSchema];

                    this.FillColumns<T>(dataSchema, columnFields, columns, row, result, entityFactory, throwOnError);
                }
                else if (throwOnError)
                {
                    ExceptionHelper.ThrowTypeMismatch("dataSchema", dataSchema);
                }
            }
            else
            {
                // A null result means no return-table field held a keyed schema object, or the
                // type is neither a table function nor a procedure.
                result = this.FillReturnTable<T>(dataSchema, row, throwOnError);

                if (result == null)
                {
                    if (throwOnError)
                    {
                        ExceptionHelper.ThrowArgumentOutOfRange("dataSchema", dataSchema);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the same dispatch as FillDataSchemaObject, but tests the type once and then
        /// creates and fills one new instance per row, in row order. With no rows, the result is an
        /// empty collection.
        /// </summary>
        private DataObjectRowCollection<T> FillDataSchemaRows<T>(T dataSchema, bool throwOnError) where T : class
        {
            DataObjectRowCollection<T> result = new DataObjectRowCollection<T>();

            if (SchemaColumns.ContainsKey(dataSchema))
            {
                // Here the instance type comes from dataSchema's runtime type, as in
                // FillDataSchemaObject.
                Type type = dataSchema.GetType();

                Telremex.Data.Common.DataFactory factory = GetDataFactory();

                Telremex.Data.Common.DataEntityFactoryBase entityFactory = null;

                T item = default(T);

                FunctionAttribute functionAttribute = null;

                if (factory.TableFactory.IsValidType(type))
                {
                    entityFactory = factory.TableFactory;

                    Dictionary<string, ColumnFieldInfo> columnFields = entityFactory.GetColumnFieldInfos(dataSchema);

                    List<Column> columns = _schemaColumns[dataSchema];

                    foreach (DataRow row in _rows)
                    {
                        item = type.Assembly.CreateInstance(type.FullName) as T;

                        result.Add(item);

                        this.FillColumns<T>(dataSchema, columnFields, columns, row, item, entityFactory, throwOnError);

                        GetDataFactory().TableFactory.SetDatabaseProvider(item, _providerName);
                        GetDataFactory().TableFactory.SetUpDataProvider(item, ConnectionString);
                    }
                }
                else if (factory.FunctionFactory.IsValidType(type, out functionAttribute))
                {
                    entityFactory = factory.FunctionFactory;

                    Dictionary<string, ColumnFieldInfo> columnFields = entityFactory.GetColumnFieldInfos(dataSchema);

                    List<Column> columns = _schemaColumns[dataSchema];

                    if (functionAttribute.FunctionType == FunctionType.Scalar)
                    {
                        Dictionary<string, ReturnScalarFieldInfo> returnFields = entityFactory.GetReturnScalarFieldInfos(dataSchema);

                        foreach (DataRow row in _rows)
                        {
                            item = type.Assembly.CreateInstance(type.FullName) as T;

                            result.Add(item);

                            this.FillColumns<T>(dataSchema, columnFields, columns, row, item, entityFactory, false);

                            this.FillReturnScalars<T>(dataSchema, returnFields, columns, row, item, entityFactory, false);
                        }
                    }
                    else
                    {
                        foreach (DataRow row in _rows)
                        {
                            item = type.Assembly.CreateInstance(type.FullName) as T;

                            result.Add(item);

                            this.FillColumns<T>(dataSchema, columnFields, columns, row, item, entityFactory, throwOnError);
                        }
                    }
                }
                else if (factory.ProcedureFactory.IsValidType(type))
                {
                    entityFactory = factory.ProcedureFactory;

                    Dictionary<string, ColumnFieldInfo> columnFields = entityFactory.GetColumnFieldInfos(dataSchema);

                    List<Column> columns = _schemaColumns[dataSchema];

                    foreach (DataRow row in _rows)
                    {
                        item = type.Assembly.CreateInstance(type.FullName) as T;

                        result.Add(item);

                        this.FillColumns<T>(dataSchema, columnFields, columns, row, item, entityFactory, throwOnError);
                    }
                }
                else
                {
                    if (throwOnError)
                    {
                        ExceptionHelper.ThrowTypeMismatch("dataSchema", dataSchema);
                    }

                    return result;
                }
            }
            else
            {
                // Whether FillReturnTable returns null depends only on the schema object, not on
                // the row. A null on the first row therefore means none would succeed, and the
                // loop stops there.
                T item = default(T);

                foreach (DataRow row in _rows)
                {
                    item = this.FillReturnTable<T>(dataSchema, row, throwOnError);

                    if (item == null)
                    {
                        if (throwOnError)
                        {
                            ExceptionHelper.ThrowArgumentOutOfRange("dataSchema", dataSchema);
                        }

                        break;
                    }

                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Accepts only table-valued functions and procedures. For each return-table field of
        /// dataSchema whose value is a keyed schema object, the result is created on first need,
        /// its matching table object is made available, and that table's columns are filled from
        /// the row. Returns null when no field matched.
        /// </summary>
        private T FillReturnTable<T>(T dataSchema, DataRow row, bool throwOnError) where T : class
        {
            Type type = dataSchema.GetType();

            T result = default(T);

            Telremex.Data.Common.DataFactory factory = GetDataFactory();

            Telremex.Data.Common.DataEntityFactoryBase entityFactory = null;

            if (factory.FunctionFactory.IsValidType(type, FunctionType.Table))
            {
                entityFactory = factory.FunctionFactory;
            }
            else if (factory.ProcedureFactory.IsValidType(type))
            {
                entityFactory = factory.ProcedureFactory;
            }
            else if (throwOnError)
            {
                ExceptionHelper.ThrowTypeMismatch("dataSchema", dataSchema);
            }
            else
            {
                return result;
            }

            Dictionary<string, ReturnTableFieldInfo> returnTableFields = entityFactory.GetReturnTableFieldInfos(dataSchema);

            Dictionary<string, ColumnFieldInfo> columnFields = null;

            List<Column> columns = null;

            object table = null;

            object tableSchema = null;

            Type tableType = null;

            bool initialized = false;

            foreach (ReturnTableFieldInfo returnTableField in returnTableFields.Values)
            {
                // The field value on dataSchema names which schema object, and so which group of
                // columns, feeds this return table.
                tableSchema = returnTableField.FieldInfo.GetValue(dataSchema);

                if (tableSchema != null && SchemaColumns.ContainsKey(tableSchema))
                {
                    if (result == null)
                    {
                        result = type.Assembly.CreateInstance(type.FullName) as T;
                    }

                    table = returnTableField.FieldInfo.GetValue(result);

                    // InitDataSchema runs at most once per result. If the table field is still
                    // null after that, an instance of the schema object's own type is created and
                    // assigned to it.
                    if (table == null)
                    {
                        if (!initialized)
                        {
                            entityFactory.InitDataSchema(result, _providerName, ConnectionString);

                            initialized = true;

                            table = returnTableField.FieldInfo.GetValue(result);
                        }

                        if (table == null)
                        {
                            tableType = tableSchema.GetType();

                            table = tableType.Assembly.CreateInstance(tableType.FullName);

                            returnTableField.FieldInfo.SetValue(result, table);
                        }
                    }

                    columnFields = entityFactory.GetColumnFieldInfos(tableSchema);

                    columns = _schemaColumns[tableSchema];

                    // T is object here because the table instance is only known as object.
                    this.FillColumns<object>(tableSchema, columnFields, columns, row, table, entityFactory, throwOnError);
                }
            }

            return result;
        }

        /// <summary>
        /// For each column in the schema's group, the field is looked up by column name and read as
        /// a Column from target. The first null field triggers a single InitDataSchema and a
        /// re-read; any later null field is skipped. Example: columns A and B with both fields
        /// null; at A, init runs and A is read again; at B, if the field is still null, B is
        /// skipped.
        /// </summary>
        private void FillColumns<T>(T dataSchema, Dictionary<string, ColumnFieldInfo> columnFields, List<Column> columns, DataRow row, T target, Telremex.Data.Common.DataEntityFactoryBase entityFactory, bool throwOnError) where T : class
        {
            if (columnFields != null && columns != null)
            {
                ColumnFieldInfo columnField = null;

                Column field = null;

                bool initialized = false;

                foreach (Column column in columns)
                {
                    // A column with no matching field is skipped, or reported when throwOnError is
                    // true.
                    if (!columnFields.ContainsKey(column.Name))
                    {
                        if (!throwOnError)
                        {
                            continue;
                        }

                        ExceptionHelper.ThrowFieldNotFound(typeof(ColumnAttribute), column.Name, dataSchema);
                    }

                    columnField = columnFields[column.Name];

                    field = columnField.FieldInfo.GetValue(target) as Column;

                    if (field == null)
                    {
                        if (initialized)
                        {
                            continue;
                        }

                        entityFactory.InitDataSchema(target, _providerName, ConnectionString);

                        initialized = true;

                        field = columnField.FieldInfo.GetValue(target) as Column;
                    }

                    if (field != null)
                    {
                        // Links the entity's field to this column's UniqueID before its value is
                        // copied from the row.
                        field.SetHashCode(column.UniqueID);

                        field.SetValue(row[column]);
                    }
                }
            }
        }

        /// <summary>
        /// Has the same shape as FillColumns, but targets Return fields and gives each one the
        /// Column it was filled from.
        /// </summary>
        private void FillReturnScalars<T>(T dataSchema, Dictionary<string, ReturnScalarFieldInfo> returnFields, List<Column> columns, DataRow row, T target, Telremex.Data.Common.DataEntityFactoryBase entityFactory, bool throwOnError) where T : class
        {
            if (returnFields != null && columns != null)
            {
                ReturnScalarFieldInfo returnField = null;

                Return field = null;

                bool initialized = false;

                foreach (Column column in columns)
                {
                    if (!returnFields.ContainsKey(column.Name))
                    {
                        if (!throwOnError)
                        {
                            continue;
                        }

                        ExceptionHelper.ThrowFieldNotFound(typeof(ReturnScalarAttribute), column.Name, dataSchema);
                    }

                    returnField = returnFields[column.Name];

                    field = returnField.FieldInfo.GetValue(target) as Return;

                    if (field == null)
                    {
                        if (initialized)
                        {
                            continue;
                        }

                        entityFactory.InitDataSchema(target, _providerName, ConnectionString);

                        initialized = true;

                        field = returnField.FieldInfo.GetValue(target) as Return;
                    }

                    if (field != null)
                    {
                        field.Column = column;

                        field.SetValue(row[column]);
                    }
                }
            }
        }

        private void InitializeRows()
        {
            _rows = new DataRowCollection(this);
        }

        private void InitializeColumns(Column[] columns)
        {
            _columns = new DataColumnSchema(columns);
            _schemaColumns = new SchemaColumnMap();
        }

        /// <summary>
        /// Groups the non-null columns by their DataSchema object. Example: c1 (S), c2 (U), c3 (S)
        /// gives S: [c1, c3] and U: [c2]. A null _columns returns early with IsBuilt still false,
        /// so the next access tries again. Dictionary rejects null keys, so each non-null column
        /// needs a non-null DataSchema.
        /// </summary>
        private void BuildSchemaColumns()
        {
            if (_columns == null)
            {
                return;
            }

            // Starts from an empty map so columns are never added to a group twice.
            _schemaColumns.Clear();

            foreach (Column column in _columns)
            {
                if (column != null)
                {
                    if (!_schemaColumns.ContainsKey(column.DataSchema))
                    {
                        _schemaColumns.Add(column.DataSchema, new List<Column>());
                    }

                    _schemaColumns[column.DataSchema].Add(column);
                }
            }

            _schemaColumns.IsBuilt = true;
        }

        bool IListSource.ContainsListCollection
        {
            get
            {
                // GetList returns a flat list of rows, not a list of lists.
                return false;
            }
        }

        /// <summary>
        /// Data binding receives either the current page's rows or the full row collection,
        /// depending on Pages.EnableBindingSource.
        /// </summary>
        IList IListSource.GetList()
        {
            return GetBindingList();
        }

        /// <summary>
        /// Checks the arguments, then returns a new object filled from the given row, with
        /// throwOnError set to true. rowNumber must be in the range 0 to Rows.Count - 1.
        /// </summary>
        public object GetDataSchemaObject(object dataSchema, int rowNumber)
        {
            if (dataSchema == null)
            {
                ExceptionHelper.ThrowArgumentNull("dataSchema");
            }

            if (rowNumber < 0 || rowNumber >= _rows.Count)
            {
                ExceptionHelper.ThrowArgumentOutOfRange("rowNumber", rowNumber);
            }

            DataRow row = _rows[rowNumber];

            return this.FillDataSchemaObject<object>(dataSchema, row, true);
        }

        /// <summary>
        /// A typed version of the method above, with the same checks and the same errors.
        /// </summary>
        public T GetDataSchemaObject<T>(T dataSchema, int rowNumber) where T : class
        {
            if (dataSchema == null)
            {
                ExceptionHelper.ThrowArgumentNull("dataSchema");
            }

            if (rowNumber < 0 || rowNumber >= _rows.Count)
            {
                ExceptionHelper.ThrowArgumentOutOfRange("rowNumber", rowNumber);
            }

            DataRow row = _rows[rowNumber];

            return this.FillDataSchemaObject<T>(dataSchema, row, true);
        }

        /// <summary>
        /// Fills one new object per row of the view, with throwOnError set to true.
        /// </summary>
        public DataObjectRowCollection<T> GetDataSchemaRows<T>(T dataSchema) where T : class
        {
            if (dataSchema == null)
            {
                ExceptionHelper.ThrowArgumentNull("dataSchema");
            }

            return this.FillDataSchemaRows<T>(dataSchema, true);
        }
    }
}

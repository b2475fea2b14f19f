/*
 * Maps one database table onto a list of typed schema objects and turns changes made to those rows
 * into SQL statements run through a provider-specific factory. A Table holds two schema objects,
 * one for the primary or unique key side and one for the foreign key side, and TableStatus decides
 * which of them is its own DataSchema and which is the owner. ProviderName must be set first,
 * because setting it picks the DataFactory that builds every statement, and ConnectionString must
 * be set before Select, Insert, Update or Delete run. Each statement object is built on first use
 * and then reused, with its WHERE conditions rewritten per row for Update and Delete. Rows holds
 * the results and is also what data binding sees through IListSource.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Telremex.Data.Common;

using Telremex;

namespace Telremex.Data
{
    /// <summary>
    /// 数据表类基类。
    /// </summary>
    /// <typeparam name="T">数据表架构类。</typeparam>
    public class Table<T> : IListSource
        where T : class
    {
        /// <summary>
        /// Built on the first Select or SelectWhere access and reused afterwards, so its join and
        /// WHERE values are the ones captured at that moment.
        /// </summary>
        private SelectFrom _selectFrom;
        /// <summary>
        /// Null until the property setter runs; every statement builder checks it and does nothing
        /// or throws while it is unset.
        /// </summary>
        private ProviderName? _providerName;
        private TableRowCollection<T> _rows;
        /// <summary>
        /// Produced from the provider name; it supplies both the statement objects and the
        /// TableFactory used for reflection over schema fields and for running Insert and Update.
        /// </summary>
        private DataFactory _dataFactory;
        /// <summary>
        /// Set by the four-argument constructor from the runtime type of the schema object, or
        /// through the internal setter; used when the schema object itself must be created.
        /// </summary>
        private Type _primaryOrUniqueKeyDataSchemaType;
        private object _primaryOrUniqueKeyDataSchema;
        /// <summary>
        /// Matched by position with the foreign key column array: entry n of one pairs with entry n
        /// of the other in joins, filters and key copying.
        /// </summary>
        private string[] _primaryOrUniqueKeyColumns;
        private Type _foreignKeyDataSchemaType;
        private object _foreignKeyDataSchema;
        private string[] _foreignKeyColumns;
        private InsertInto _insertInto;
        private Update _update;
        private DeleteFrom _deleteFrom;
        /// <summary>
        /// Starts as ForeignTable, so a new table uses the foreign key schema as its own DataSchema
        /// and is allowed to Insert.
        /// </summary>
        private TableStatus _TableStatus = TableStatus.ForeignTable;
        /// <summary>
        /// Holds the WHERE conditions of the UPDATE statement, one per key column, so their right
        /// operands can be replaced with each modified row's values.
        /// </summary>
        private List<ComparisonCondition> _selectComparisonConditionList;
        /// <summary>
        /// Same role as the update list, but for the DELETE statement.
        /// </summary>
        private List<ComparisonCondition> _deleteComparisonConditionList;
        /// <summary>
        /// Cached on first read; once an array is stored, even an empty one, it is returned as is
        /// on every later read.
        /// </summary>
        private Column[] _columnSchema;

        /// <summary>
        /// 获取数据表架构对象。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public T DataSchema
        {
            // Resolves to the primary or unique key schema when the table is in
            // PrimaryOrUniqueTable status, otherwise to the foreign key schema.
            get { return GetMyDataSchema(); }
        }

        /// <summary>
        /// 获取对方方数据表的架构对象。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object OwnerDataSchema
        {
            // Always the schema opposite to DataSchema, which is the other side of the key
            // relation.
            get { return GetOwnerDataSchema(); }
        }

        /// <summary>
        /// 获取数据表列架构。
        /// </summary>
        public Column[] ColumnSchema
        {
            // Built once from the fields of DataSchema that hold Column objects, then served from
            // the cache.
            get { return GetColumnSchema(); }
        }

        /// <summary>
        /// 获取数据表行集合。
        /// </summary>
        public TableRowCollection<T> Rows
        {
            // The collection is created in InitInstance, so it is never null after construction.
            get { return GetTableRowCollection(); }
        }

        /// <summary>
        /// 获取或设置主键或唯一键的架构对象类型。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Type PrimaryOrUniqueKeyDataSchemaType
        {
            get { return GetPrimaryOrUniqueKeyDataSchemaType(); }
            internal set { SetPrimaryOrUniqueKeyDataSchemaType(value); }
        }

        /// <summary>
        /// 获取或设置主键或唯一键的架构对象。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object PrimaryOrUniqueKeyDataSchema
        {
            get { return GetPrimaryOrUniqueKeyDataSchema(); }
            internal set { SetPrimaryOrUniqueKeyDataSchema(value); }
        }

        /// <summary>
        /// 获取或设置主键或唯一键的列名集合。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] PrimaryOrUniqueKeyColumns
        {
            get { return GetPrimaryOrUniqueKeyColumns(); }
            internal set { SetPrimaryOrUniqueKeyColumns(value); }
        }

        /// <summary>
        /// 获取或设置外键的架构对象类型。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Type ForeignKeyDataSchemaType
        {
            get { return GetForeignKeyDataSchemaType(); }
            internal set { SetForeignKeyDataSchemaType(value); }
        }

        /// <summary>
        /// 获取或设置外键的架构对象。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object ForeignKeyDataSchema
        {
            get { return GetForeignKeyDataSchema(); }
            internal set { SetForeignKeyDataSchema(value); }
        }

        /// <summary>
        /// 获取或设置外键的列名集合。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] ForeignKeyColumns
        {
            get { return GetForeignKeyColumns(); }
            internal set { SetForeignKeyColumns(value); }
        }

        /// <summary>
        /// 获取当前 Table 的状态。
        /// </summary>
        /// <remarks>该属性描述当前表在数据库中为关系表还是外连接表。</remarks>
        public TableStatus TableStatus
        {
            // Chooses which schema is this table's own and whether Insert is allowed; only foreign
            // tables may insert.
            get { return GetTableStatus(); }
            internal set { SetTableStatus(value); }
        }

        /// <summary>
        /// 获取或设置数据提供程序的类型。
        /// </summary>
        public ProviderName? ProviderName
        {
            get { return GetProviderName(); }
            // The setter throws on null and rebuilds the data factory when the value changes.
            set { SetProviderName(value); }
        }

        /// <summary>
        /// 获取或设置连接字符串。
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// 获取 SELECT FROM 语句。
        /// </summary>
        /// <remarks>该属性是一个基于当前 Table 的 Select FROM 操作对象。</remarks>
        public Where SelectWhere
        {
            // The select statement is built here if needed so callers can add their own filter
            // conditions before calling Select.
            get
            {
                if (_selectFrom == null)
                {
                    InitSelectFrom();
                    InitSelectFromConditions();
                }
                // InitSelectFrom leaves the statement null when no provider is set, which is
                // reported here as a missing ProviderName.
                if (_selectFrom == null)
                {
                    throw new ArgumentNullException("ProviderName");
                }
                return _selectFrom.Where;
            }
        }

        /// <summary>
        /// 初始化 Telremex.Data.Table&lt;T&gt; 类的新实例。
        /// </summary>
        public Table()
        {
            InitInstance();
        }

        /// <summary>
        /// 使用指定参数初始化 Telremex.Data.Table&lt;T&gt; 类的新实例。
        /// </summary>
        /// <param name="primaryOrUniqueKeyDataSchema">主键或唯一键的架构对象。</param>
        /// <param name="foreignKeyDataSchema">外键的架构对象。</param>
        /// <param name="primaryOrUniqueKeyColumns">主键或唯一键的列名集合。</param>
        /// <param name="foreignKeyColumns">外键的列名集合。</param>
        public Table(object primaryOrUniqueKeyDataSchema, object foreignKeyDataSchema, string[] primaryOrUniqueKeyColumns, string[] foreignKeyColumns)
        {
            // The row collection must exist before anything else is set, because the property
            // getters read it.
            InitInstance();
            SetPrimaryOrUniqueKeyDataSchema(primaryOrUniqueKeyDataSchema);
            SetForeignKeyDataSchema(foreignKeyDataSchema);

            // Types are derived from the objects actually passed, so a null schema leaves its type
            // null and no schema can later be created for that side.
            if (PrimaryOrUniqueKeyDataSchema != null)
            {
                SetPrimaryOrUniqueKeyDataSchemaType(PrimaryOrUniqueKeyDataSchema.GetType());
            }
            if (ForeignKeyDataSchema != null)
            {
                SetForeignKeyDataSchemaType(ForeignKeyDataSchema.GetType());
            }
            SetPrimaryOrUniqueKeyColumns(primaryOrUniqueKeyColumns);
            SetForeignKeyColumns(foreignKeyColumns);
        }

        /// <summary>
        /// 在数据表中查询数据。
        /// </summary>
        public void Select()
        {
            // The provider check comes first because the select builder needs the provider to
            // reach the data factory.
            if (!ProviderName.HasValue)
            {
                throw new ArgumentNullException("ProviderName");
            }
            if (_selectFrom == null)
            {
                InitSelectFrom();
                InitSelectFromConditions();
            }
            // This check comes after the statement is built, so a missing connection string still
            // leaves a prepared statement behind.
            if (string.IsNullOrEmpty(ConnectionString))
            {
                throw new ArgumentNullException("ConnectionString");
            }
            _selectFrom.ConnectionString = ConnectionString;
            // Rows is cleared before refilling, so each Select replaces the previous result rather
            // than adding to it.
            DataView dv = _selectFrom.Execute();
            //获取数据集合后，依次填充数据表架构对象，并添加到数据表行的集合中。
            T dataItem = null;
            //清空集合中的数据。
            Rows.Clear();
            for (int index = 0; index < dv.Rows.Count; index++)
            {
                // Each result row is read into a schema object based on DataSchema, then wrapped
                // in a new TableRow so the collection tracks its state.
                dataItem = dv.GetDataSchemaObject<T>(DataSchema, index);

                //将数据表行添加到集合中。
                Rows.Add(CreateTableRow(dataItem));
            }
        }

        /// <summary>
        /// 插入数据。
        /// </summary>
        /// <param name="keyColumnsCheck">检查关系表的主键或唯一键的值是否符合外键的值，仅用于关系表和单一表。</param>
        /// <returns>返回受影响的行数。</returns>
        public int Insert(bool keyColumnsCheck)
        {
            // Only a table in ForeignTable status may insert; a primary or unique key table throws
            // before anything is sent.
            if (TableStatus != TableStatus.ForeignTable)
            {
                throw new InvalidOperationException(
                    Properties.Resources.InvalidOpSelectOnForeignTable);
            }
            if (!ProviderName.HasValue)
            {
                throw new ArgumentNullException("ProviderName");
            }
            if (string.IsNullOrEmpty(ConnectionString))
            {
                throw new ArgumentNullException("ConnectionString");
            }
            // The INSERT statement is built once and covers every column of the schema, then
            // reused for each added row.
            if (_insertInto == null)
            {
                InitInsertInto();
            }
            _insertInto.ConnectionString = ConnectionString;

            // rows counts only inserts that reported at least one affected row; r holds the count
            // for the current row.
            int rows = 0;
            int r = 0;
            // Stays false when key checking was not asked for or when either schema is still
            // missing, in which case the plain insert loop runs instead.
            bool keyColumnsOp = false;
            if (keyColumnsCheck)
            {
                //表明是关系表，检查主键和唯一键是否符合外键的值。
                if (PrimaryOrUniqueKeyDataSchema == null ||
                    ForeignKeyDataSchema == null)
                {
                    // With ForeignTable status this can only create the foreign key schema, so a
                    // missing primary or unique key schema stays missing and the plain path is
                    // taken.
                    InitTableDataSchemaObjsInstance();
                }
                if (PrimaryOrUniqueKeyDataSchema != null &&
                    ForeignKeyDataSchema != null)
                {
                    // Both dictionaries are keyed by column name, so a name in either column array
                    // that the schema lacks throws KeyNotFoundException when looked up.
                    Dictionary<string, ColumnFieldInfo> dic1 =
                        _dataFactory.TableFactory.GetColumnFieldInfos(PrimaryOrUniqueKeyDataSchema);
                    Dictionary<string, ColumnFieldInfo> dic2 =
                        _dataFactory.TableFactory.GetColumnFieldInfos(ForeignKeyDataSchema);

                    ColumnFieldInfo columnFieldInfo = null;
                    ColumnFieldInfo rightColumnFieldInfo = null;
                    Column leftColumn = null;
                    Column rightColumn = null;
                    //遍历数据表行集合操作插入到数据表的新的数据行。
                    foreach (TableRow<T> tr in Rows)
                    {
                        // Only rows flagged as Added are inserted; unchanged, modified and deleted
                        // rows are passed over.
                        if ((tr.DataRowState & DataRowState.Added) != 0)
                        {
                            // Copies key values pairwise and stops at the shorter array; for
                            // example primary columns Id and Code with a single foreign column
                            // ParentId copies only Id into ParentId.
                            for (int n = 0; n < PrimaryOrUniqueKeyColumns.Length; n++)
                            {
                                if (n >= ForeignKeyColumns.Length)
                                {
                                    break;
                                }
                                columnFieldInfo = dic1[PrimaryOrUniqueKeyColumns[n]];
                                rightColumnFieldInfo = dic2[ForeignKeyColumns[n]];
                                // The value source is the table-level primary schema, not the row,
                                // so every added row receives the same foreign key values.
                                leftColumn = columnFieldInfo.FieldInfo.GetValue(PrimaryOrUniqueKeyDataSchema) as Column;
                                rightColumn = rightColumnFieldInfo.FieldInfo.GetValue(tr.DataItem) as Column;
                                rightColumn.Value = leftColumn.Value;
                            }
                            try
                            {
                                //数据模型架构对象中的外键所对应的列已经与主键或唯一键的列的值一致。
                                r = _dataFactory.TableFactory.Insert(_insertInto, tr.DataItem);
                            }
                            catch (Exception ex)
                            {
                                // An exception ends the whole call; rows inserted earlier in this
                                // loop have already been reset and stay inserted.
                                throw ex;
                            }
                            // A row whose insert affects no rows keeps its Added flag, so a later
                            // Insert call tries it again.
                            if (r > 0)
                            {
                                tr.ResetState();
                                rows++;
                            }
                        }
                    }
                    // Marks the key-checked pass as done so the plain loop below does not insert
                    // the same rows a second time.
                    keyColumnsOp = true;
                }
            }
            if (!keyColumnsOp)
            {
                //遍历数据表行集合操作插入到数据表的新的数据行。
                foreach (TableRow<T> tr in Rows)
                {
                    // Same filtering and counting as the key-checked loop, but foreign key columns
                    // are sent with whatever values the rows already hold.
                    if ((tr.DataRowState & DataRowState.Added) != 0)
                    {
                        try
                        {
                            r = _dataFactory.TableFactory.Insert(_insertInto, tr.DataItem);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        if (r > 0)
                        {
                            tr.ResetState();
                            rows++;
                        }
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// 更新数据。
        /// </summary>
        /// <returns>返回受影响的行数。</returns>
        public int Update()
        {
            if (!ProviderName.HasValue)
            {
                throw new ArgumentNullException("ProviderName");
            }
            if (string.IsNullOrEmpty(ConnectionString))
            {
                throw new ArgumentNullException("ConnectionString");
            }
            // The WHERE conditions are prepared together with the statement because they are only
            // created once, on an empty condition list.
            if (_update == null)
            {
                InitUpdate();
                InitUpdateConditions();
            }
            _update.ConnectionString = ConnectionString;

            int rows = 0;
            int r = 0;
            //遍历数据表行集合。
            foreach (TableRow<T> tr in Rows)
            {
                // Only rows flagged as Modified are written; their state is reset only when the
                // database reports a change.
                if ((tr.DataRowState & DataRowState.Modified) != 0)
                {
                    try
                    {
                        //表明该数据需要更改WHERE子句的比较条件。
                        SetComparisonConditions(tr.DataItem);
                        // The one shared UPDATE statement is reused for every row, so its
                        // conditions must be rewritten with this row's key values right before it
                        // runs.
                        r = _dataFactory.TableFactory.Update(_update, tr.DataItem);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    if (r > 0)
                    {
                        tr.ResetState();
                        rows++;
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// 删除数据。
        /// </summary>
        /// <returns>返回受影响的行数。</returns>
        public int Delete()
        {
            if (!ProviderName.HasValue)
            {
                throw new ArgumentNullException("ProviderName");
            }
            if (string.IsNullOrEmpty(ConnectionString))
            {
                throw new ArgumentNullException("ConnectionString");
            }
            // As with Update, the DELETE statement and its placeholder conditions are built
            // together on first use.
            if (_deleteFrom == null)
            {
                InitDeleteFrom();
                InitDeleteFromConditions();
            }
            _deleteFrom.ConnectionString = ConnectionString;


            int rows = 0;
            int r = 0;
            // Successful deletions are gathered here and removed after the loop, so Rows is not
            // changed while foreach is still walking it.
            List<TableRow<T>> dlist = new List<TableRow<T>>();
            //遍历数据表行集合。
            foreach (TableRow<T> tr in Rows)
            {
                // Only rows flagged as Deleted are sent; a row whose delete affects nothing stays
                // in the collection with that flag.
                if ((tr.DataRowState & DataRowState.Deleted) != 0)
                {
                    try
                    {
                        //表明该数据需要更改WHERE子句的比较条件。
                        SetDeleteComparisonConditions(tr.DataItem);
                        // Unlike Insert and Update, the delete statement runs itself instead of
                        // going through the TableFactory with the row.
                        r = _deleteFrom.Execute();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    if (r > 0)
                    {
                        //已经成功地执行删除操作，则将数据表行对象从数据表的行集合移除。
                        dlist.Add(tr);
                        rows++;
                    }
                }
            }
            foreach (TableRow<T> tr in dlist)
            {
                //从行集合中将该行移除。
                Rows.Remove(tr);
            }
            return rows;
        }

        /// <summary>
        /// 获取数据表架构对象。
        /// </summary>
        /// <returns>返回当前 Table 对象所使用的数据表架构对象。</returns>
        protected T GetMyDataSchema()
        {
            // The cast to T presumes the schema picked for the current status is an instance of T;
            // a null schema simply returns null.
            if (_TableStatus == TableStatus.PrimaryOrUniqueTable)
            {
                return (T)PrimaryOrUniqueKeyDataSchema;
            }
            return (T)ForeignKeyDataSchema;
        }

        /// <summary>
        /// 获取对方方数据表的架构对象。
        /// </summary>
        /// <returns>返回对方数据表的架构对象。</returns>
        protected object GetOwnerDataSchema()
        {
            // Mirrors GetMyDataSchema with the sides swapped, giving the schema this table joins
            // against.
            if (_TableStatus == TableStatus.PrimaryOrUniqueTable)
            {
                return ForeignKeyDataSchema;
            }
            return PrimaryOrUniqueKeyDataSchema;
        }

        /// <summary>
        /// 获取主键或唯一键的架构对象类型。
        /// </summary>
        /// <returns>返回主键或唯一键的架构对象类型。</returns>
        protected virtual Type GetPrimaryOrUniqueKeyDataSchemaType()
        {
            return _primaryOrUniqueKeyDataSchemaType;
        }

        /// <summary>
        /// 获取主键或唯一键的架构对象。
        /// </summary>
        /// <returns>返回主键或唯一键的架构对象。</returns>
        protected virtual object GetPrimaryOrUniqueKeyDataSchema()
        {
            return _primaryOrUniqueKeyDataSchema;
        }

        /// <summary>
        /// 获取主键或唯一键的列名集合。
        /// </summary>
        /// <returns>返回主键或唯一键的列名集合。</returns>
        protected virtual string[] GetPrimaryOrUniqueKeyColumns()
        {
            return _primaryOrUniqueKeyColumns;
        }

        /// <summary>
        /// 获取外键的架构对象类型。
        /// </summary>
        /// <returns>返回外键的架构对象类型。</returns>
        protected virtual Type GetForeignKeyDataSchemaType()
        {
            return _foreignKeyDataSchemaType;
        }

        /// <summary>
        /// 获取外键的架构对象。
        /// </summary>
        /// <returns>返回外键的架构对象。</returns>
        protected virtual object GetForeignKeyDataSchema()
        {
            return _foreignKeyDataSchema;
        }

        /// <summary>
        /// 获取外键的列名集合。
        /// </summary>
        /// <returns>返回外键的列名集合。</returns>
        protected virtual string[] GetForeignKeyColumns()
        {
            return _foreignKeyColumns;
        }

        /// <summary>
        /// 获取数据提供程序的类型。
        /// </summary>
        /// <returns>返回数据提供程序的类型。</returns>
        protected virtual ProviderName? GetProviderName()
        {
            return _providerName;
        }

        /// <summary>
        /// 获取当前 Table 的状态。
        /// </summary>
        /// <returns>返回当前 Table 的状态。</returns>
        protected virtual TableStatus GetTableStatus()
        {
            return _TableStatus;
        }

        /// <summary>
        /// 获取表对象的行集合。
        /// </summary>
        /// <returns>返回行集合对象。</returns>
        protected virtual TableRowCollection<T> GetTableRowCollection()
        {
            return _rows;
        }

        /// <summary>
        /// 获取表的列架构。
        /// </summary>
        /// <returns>返回表的列架构。</returns>
        protected virtual Column[] GetColumnSchema()
        {
            // The null check makes the reflection pass run once; the result stays cached until the
            // instance is discarded.
            if (_columnSchema == null)
            {
                //获取数据表的数据模型架构对象。
                object dataSchema = DataSchema;
                List<Column> columnList = new List<Column>();
                Dictionary<string, ColumnFieldInfo> dic = null;
                // A missing schema is created from its stored type; if no type is known either, an
                // empty column array is cached.
                if (dataSchema == null)
                {
                    InitTableDataSchemaObjsInstance();
                    dataSchema = DataSchema;
                }
                if (dataSchema != null)
                {
                    // Only fields that currently hold a Column object are included; fields holding
                    // null are skipped.
                    dic = _dataFactory.TableFactory.GetColumnFieldInfos(dataSchema);
                    Column column = null;
                    foreach (ColumnFieldInfo columnFieldInfo in dic.Values)
                    {
                        column = columnFieldInfo.FieldInfo.GetValue(dataSchema) as Column;
                        if (column != null)
                        {
                            columnList.Add(column);
                        }
                    }
                }
                _columnSchema = columnList.ToArray();
            }
            return _columnSchema;
        }

        /// <summary>
        /// 设置主键或唯一键的架构对象类型。
        /// </summary>
        /// <param name="primaryOrUniqueKeyDataSchemaType">主键或唯一键的架构对象类型。</param>
        protected virtual void SetPrimaryOrUniqueKeyDataSchemaType(Type primaryOrUniqueKeyDataSchemaType)
        {
            // The setters assign only on change; with plain reference or type comparison this
            // makes a repeated set of the same value a no-op.
            if (_primaryOrUniqueKeyDataSchemaType != primaryOrUniqueKeyDataSchemaType)
            {
                _primaryOrUniqueKeyDataSchemaType = primaryOrUniqueKeyDataSchemaType;
            }
        }

        /// <summary>
        /// 设置主键或唯一键的架构对象。
        /// </summary>
        /// <param name="primaryOrUniqueKeyDataSchema">主键或唯一键的架构对象。</param>
        protected virtual void SetPrimaryOrUniqueKeyDataSchema(object primaryOrUniqueKeyDataSchema)
        {
            if (_primaryOrUniqueKeyDataSchema != primaryOrUniqueKeyDataSchema)
            {
                _primaryOrUniqueKeyDataSchema = primaryOrUniqueKeyDataSchema;
            }
        }

        /// <summary>
        /// 设置主键或唯一键的列名集合。
        /// </summary>
        /// <param name="primaryOrUniqueKeyColumns">主键或唯一键的列名集合。</param>
        protected virtual void SetPrimaryOrUniqueKeyColumns(string[] primaryOrUniqueKeyColumns)
        {
            if (_primaryOrUniqueKeyColumns != primaryOrUniqueKeyColumns)
            {
                _primaryOrUniqueKeyColumns = primaryOrUniqueKeyColumns;
            }
        }

        /// <summary>
        /// 设置外键的架构对象类型。
        /// </summary>
        /// <param name="foreignKeyDataSchemaType">外键的架构对象类型。</param>
        protected virtual void SetForeignKeyDataSchemaType(Type foreignKeyDataSchemaType)
        {
            if (_foreignKeyDataSchemaType != foreignKeyDataSchemaType)
            {
                _foreignKeyDataSchemaType = foreignKeyDataSchemaType;
            }
        }

        /// <summary>
        /// 设置外键的架构对象。
        /// </summary>
        /// <param name="foreignKeyDataSchema">外键的架构对象。</param>
        protected virtual void SetForeignKeyDataSchema(object foreignKeyDataSchema)
        {
            if (_foreignKeyDataSchema != foreignKeyDataSchema)
            {
                _foreignKeyDataSchema = foreignKeyDataSchema;
            }
        }

        /// <summary>
        /// 设置外键的列名集合。
        /// </summary>
        /// <param name="foreignKeyColumns">外键的列名集合。</param>
        protected virtual void SetForeignKeyColumns(string[] foreignKeyColumns)
        {
            if (_foreignKeyColumns != foreignKeyColumns)
            {
                _foreignKeyColumns = foreignKeyColumns;
            }
        }

        /// <summary>
        /// 设置当前 Table 的状态。
        /// </summary>
        /// <param name="tableStatus">Table 的状态。</param>
        protected virtual void SetTableStatus(TableStatus tableStatus)
        {
            if (_TableStatus != tableStatus)
            {
                _TableStatus = tableStatus;
            }
        }

        /// <summary>
        /// 设置数据提供程序的类型。
        /// </summary>
        /// <param name="providerName">数据提供程序的类型。</param>
        protected virtual void SetProviderName(ProviderName? providerName)
        {
            // Clearing the provider is refused, so once set it can only be changed to another
            // provider.
            if (!providerName.HasValue)
            {
                throw new ArgumentNullException("ProviderName");
            }
            // The factory is looked up again only when the provider is new or different, so
            // setting the same value twice costs nothing.
            if (!_providerName.HasValue ||
                _providerName.Value != providerName.Value)
            {
                _providerName = providerName.Value;
                _dataFactory = DataFactories.GetDataFactory(_providerName.Value);
            }
        }

        /// <summary>
        /// 初始化类的实例。
        /// </summary>
        protected virtual void InitInstance()
        {
            // The collection receives this table as its owner.
            _rows = new TableRowCollection<T>(this);
        }

        /// <summary>
        /// Creates a row with no schema object attached.
        /// </summary>
        internal TableRow<T> CreateTableRow()
        {
            return new TableRow<T>();
        }


        /// <summary>
        /// Wraps an already filled schema object, as Select does for each result row.
        /// </summary>
        internal TableRow<T> CreateTableRow(T tableDataSchema)
        {
            return new TableRow<T>(tableDataSchema);
        }

        #region 私有方法
        /// <summary>
        /// 初始化数据表的数据模型架构对象实例。
        /// </summary>
        private void InitTableDataSchemaObjsInstance()
        {
            // A primary or unique key table with a known type gets its own schema created and
            // returns; every other case, including such a table whose type is null, creates the
            // foreign key schema when its type is known.
            if (_TableStatus == TableStatus.PrimaryOrUniqueTable &&
                PrimaryOrUniqueKeyDataSchemaType != null)
            {
                //创建架构对象。
                PrimaryOrUniqueKeyDataSchema =
                    Activator.CreateInstance(PrimaryOrUniqueKeyDataSchemaType);
                return;
            }
            else if (ForeignKeyDataSchemaType != null)
            {
                ForeignKeyDataSchema =
                    Activator.CreateInstance(ForeignKeyDataSchemaType);
            }
        }

        /// <summary>
        /// 初始化 SelectFrom 类的实例。
        /// </summary>
        private void InitSelectFrom()
        {
            // Without a provider nothing is built and the field stays null, which callers detect
            // afterwards.
            if (_providerName.HasValue)
            {
                if (_dataFactory == null)
                {
                    _dataFactory = DataFactories.GetDataFactory(_providerName.Value);
                }
                // The select statement is created with no schema; its tables, join and columns are
                // filled in by InitSelectFromConditions.
                _selectFrom = _dataFactory.CreateSelectFrom(null);
            }
        }

        /// <summary>
        /// 初始化 InsertInto 类的实例。
        /// </summary>
        private void InitInsertInto()
        {
            if (_providerName.HasValue)
            {
                if (_dataFactory == null)
                {
                    _dataFactory = DataFactories.GetDataFactory(_providerName.Value);
                }
                // The insert statement is bound to the schema this table calls its own, so the
                // status decides which table is written.
                object dataSchema = DataSchema;
                if (dataSchema == null)
                {
                    InitTableDataSchemaObjsInstance();
                    dataSchema = DataSchema;
                }
                // If neither a schema object nor its type is available the statement cannot be
                // built, and the call ends here.
                if(dataSchema == null)
                {
                    throw new ArgumentNullException(
                        Properties.Resources.UndefinedDataSchemaObjs);
                }
                _insertInto = _dataFactory.CreateInsertInto(dataSchema);
                if (_insertInto != null)
                {
                    // All schema columns are selected, so inserted rows supply every column value.
                    _insertInto.Columns.All();
                }
            }
        }

        /// <summary>
        /// 初始化 Update 类的实例。
        /// </summary>
        private void InitUpdate()
        {
            if (_providerName.HasValue)
            {
                if (_dataFactory == null)
                {
                    _dataFactory = DataFactories.GetDataFactory(_providerName.Value);
                }
                // Same schema resolution as for inserts: create from the stored type when missing,
                // otherwise throw.
                object dataSchema = DataSchema;
                if (dataSchema == null)
                {
                    InitTableDataSchemaObjsInstance();
                    dataSchema = DataSchema;
                }
                if (dataSchema == null)
                {
                    throw new ArgumentNullException(
                        Properties.Resources.UndefinedDataSchemaObjs);
                }
                _update = _dataFactory.CreateUpdate(dataSchema);
                if (_update != null)
                {
                    // Every column is placed in the SET list, so an update writes back all values
                    // of the row, not just the changed ones.
                    _update.Columns.All();
                }
            }
        }

        /// <summary>
        /// 初始化 DeleteFrom 类的实例。
        /// </summary>
        private void InitDeleteFrom()
        {
            if (_providerName.HasValue)
            {
                if (_dataFactory == null)
                {
                    _dataFactory = DataFactories.GetDataFactory(_providerName.Value);
                }
                object dataSchema = DataSchema;
                if (dataSchema == null)
                {
                    InitTableDataSchemaObjsInstance();
                    dataSchema = DataSchema;
                }
                if (dataSchema == null)
                {
                    throw new ArgumentNullException(
                        Properties.Resources.UndefinedDataSchemaObjs);
                }
                // No column list is needed for a delete; rows are chosen only by the WHERE
                // conditions added in InitDeleteFromConditions.
                _deleteFrom = _dataFactory.CreateDeleteFrom(dataSchema);
            }
        }

        /// <summary>
        /// 对 SelectFrom 的比较条件进行一些初始化。
        /// </summary>
        /// <remarks>
        /// 主要是将主键或唯一键的列与SelectFrom中的外键的列建立起关系。
        /// 作为查询条件的依据。
        /// </remarks>
        private void InitSelectFromConditions()
        {
            if (_selectFrom != null)
            {
                // Reaching here implies InitSelectFrom found a provider, so reading the provider
                // value cannot fail at this point.
                if (_dataFactory == null)
                {
                    _dataFactory = DataFactories.GetDataFactory(_providerName.Value);
                }
                //根据对象的架构初始化一些关系表对象的属性。
                object dataSchema1 = DataSchema;
                object dataSchema2 = OwnerDataSchema;
                // The field dictionaries are looked up by schema type, so both key schema types
                // must be known even before the schema objects exist.
                Dictionary<string, ColumnFieldInfo> dic1 =
                    _dataFactory.TableFactory.GetColumnFieldInfos(PrimaryOrUniqueKeyDataSchemaType);
                Dictionary<string, ColumnFieldInfo> dic2 =
                    _dataFactory.TableFactory.GetColumnFieldInfos(ForeignKeyDataSchemaType);
                Dictionary<string, ColumnFieldInfo> columnDic = null;
                Column leftColumn = null;
                Column rightColumn = null;
                string columnName1 = string.Empty;
                string columnName2 = string.Empty;

                // The own side picks which dictionary supplies the projected columns; the primary
                // or unique side also asks for DISTINCT results.
                if (_TableStatus == TableStatus.PrimaryOrUniqueTable)
                {
                    if (_selectFrom != null)
                    {
                        _selectFrom.Distinct();
                    }
                    columnDic = dic1;
                }
                else
                {
                    columnDic = dic2;
                }

                if (dataSchema1 == null)
                {
                    InitTableDataSchemaObjsInstance();
                    dataSchema1 = DataSchema;
                }

                //获取关系表对象。
                Telremex.Data.Common.RelationTableCollection relationTableCollection =
                    ((ISelectFrom)_selectFrom).Tables as Telremex.Data.Common.RelationTableCollection;
                if (relationTableCollection != null)
                {
                    relationTableCollection.FirstDataSchema = dataSchema1;
                    InnerJoin innerJoin = relationTableCollection.InnerJoin(dataSchema2);
                    Where whereCondition = _selectFrom.Where;
                    // Indexes the foreign column array with the primary array's positions, so it
                    // must be at least as long as the primary one.
                    for (int i = 0; i < _primaryOrUniqueKeyColumns.Length; i++)
                    {
                        columnName1 = _primaryOrUniqueKeyColumns[i];
                        columnName2 = _foreignKeyColumns[i];
                        if (dic1.ContainsKey(columnName1))
                        {
                            leftColumn = dic1[columnName1].FieldInfo.GetValue(PrimaryOrUniqueKeyDataSchema) as Column;
                        }
                        else
                        {
                            throw new Exception(
                                string.Format(Properties.Resources.UndefinedColumnInDataSchema,
                                columnName1, PrimaryOrUniqueKeyDataSchemaType.FullName));
                        }
                        if (dic2.ContainsKey(columnName2))
                        {
                            rightColumn = dic2[columnName2].FieldInfo.GetValue(ForeignKeyDataSchema) as Column;
                        }
                        else
                        {
                            throw new Exception(
                                string.Format(Properties.Resources.UndefinedColumnInDataSchema,
                                columnName2, ForeignKeyDataSchemaType.FullName));
                        }
                        // Each key pair after the first is joined with AND in both the ON clause
                        // and the WHERE clause.
                        if (i > 0)
                        {
                            innerJoin.On.And();
                            whereCondition.And();
                        }
                        // The ON clause compares the two columns themselves, giving the join
                        // condition rather than a fixed value.
                        innerJoin.On.Compare(leftColumn, ComparisonOperator.Equal, (object)rightColumn);
                        // The WHERE clause filters this table's key column by the other side's
                        // current key value; for example a foreign table with Id = 5 on the owner
                        // side and key pair Id and OwnerId gives ON Id = OwnerId and WHERE OwnerId
                        // = 5.
                        if (_TableStatus == TableStatus.PrimaryOrUniqueTable)
                        {
                            whereCondition.Compare(leftColumn, ComparisonOperator.Equal, rightColumn.Value);
                        }
                        else
                        {
                            whereCondition.Compare(rightColumn, ComparisonOperator.Equal, leftColumn.Value);
                        }
                    }
                    //用于获取表中的列。
                    Column column = null;
                    // Every column field of this table's own schema is added to the select list,
                    // in dictionary order.
                    foreach (ColumnFieldInfo cfi in columnDic.Values)
                    {
                        column = cfi.FieldInfo.GetValue(dataSchema1) as Column;
                        if (column != null)
                        {
                            _selectFrom.Columns.Add(column);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 对 Update 的比较条件进行一些初始化。
        /// </summary>
        /// <remarks>
        /// 主要是更改UPDATE语句中的数据表架构类型。
        /// </remarks>
        private void InitUpdateConditions()
        {
            if (_update == null)
            {
                return;
            }
            // Runs only while the list is null, so the WHERE clause is filled once and then reused
            // for the life of the statement.
            if (_selectComparisonConditionList == null)
            {
                _selectComparisonConditionList = new List<ComparisonCondition>();
                object dataSchema = _update.Table.DataSchema;
                //获取WHERE子句对象。
                Where where = _update.Where;
                //获取比较条件对象。
                ComparisonCondition cc = null;

                Column column = null;
                //缓存架构对象的信息。
                Dictionary<string, ColumnFieldInfo> tableDataSchemaFieldInfoDic =
                    _dataFactory.TableFactory.GetColumnFieldInfos(dataSchema);

                //获取主键或唯一键的列字段信息。
                ColumnFieldInfo[] cfis =
                    _dataFactory.TableFactory.GetTableColumns(tableDataSchemaFieldInfoDic);

                if (cfis != null && cfis.Length > 0)
                {
                    foreach (ColumnFieldInfo cfi in cfis)
                    {
                        column = cfi.FieldInfo.GetValue(dataSchema) as Column;
                        if (column != null)
                        {
                            // AND is inserted only when a condition already exists, so the first
                            // condition has no leading connector.
                            if (where.Count > 0)
                            {
                                where.And();
                            }
                            where.Compare(column, ComparisonOperator.Equal, (object)null, out cc);
                            _selectComparisonConditionList.Add(cc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 对 DeleteFrom 的比较条件进行一些初始化。
        /// </summary>
        /// <remarks>
        /// 主要是更改DELETE FROM语句中的数据表架构类型。
        /// </remarks>
        private void InitDeleteFromConditions()
        {
            if (_deleteFrom == null)
            {
                return;
            }
            // Same one-time construction as the update conditions, stored in the delete list.
            if (_deleteComparisonConditionList == null)
            {
                _deleteComparisonConditionList = new List<ComparisonCondition>();
                object dataSchema = _deleteFrom.Table.DataSchema;
                //获取WHERE子句对象。
                Where where = _deleteFrom.Where;
                //获取比较条件对象。
                ComparisonCondition cc = null;

                Column column = null;
                //缓存架构对象的信息。
                Dictionary<string, ColumnFieldInfo> tableDataSchemaFieldInfoDic =
                    _dataFactory.TableFactory.GetColumnFieldInfos(dataSchema);

                //获取主键或唯一键的列字段信息。
                ColumnFieldInfo[] cfis =
                    _dataFactory.TableFactory.GetTableColumns(tableDataSchemaFieldInfoDic);

                if (cfis != null && cfis.Length > 0)
                {
                    foreach (ColumnFieldInfo cfi in cfis)
                    {
                        column = cfi.FieldInfo.GetValue(dataSchema) as Column;
                        if (column != null)
                        {
                            // Conditions are chained with AND, so a row is deleted only when every
                            // listed column matches.
                            if (where.Count > 0)
                            {
                                where.And();
                            }
                            where.Compare(column, ComparisonOperator.Equal, (object)null, out cc);
                            _deleteComparisonConditionList.Add(cc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设置比较条件的参数。
        /// </summary>
        /// <param name="dataSchema">数据模型架构对象</param>
        private void SetComparisonConditions(object dataSchema)
        {
            if (dataSchema == null)
            {
                throw new ArgumentNullException("data");
            }
            if (_update != null && _selectComparisonConditionList != null)
            {
                object tableDataSchema = _update.Table.DataSchema;
                if (tableDataSchema == null)
                {
                    throw new ArgumentNullException(
                        Properties.Resources.UndefinedDataSchemaObjs);
                }
                // The row must be of exactly the same runtime type as the statement's schema,
                // since its fields are read with that schema's field info.
                if (!tableDataSchema.GetType().Equals(dataSchema.GetType()))
                {
                    throw new ArgumentException(
                        Properties.Resources.InvalidType, "data");
                }
                Dictionary<string, ColumnFieldInfo> dic =
                    _dataFactory.TableFactory.GetColumnFieldInfos(tableDataSchema);
                Column column = null;
                ColumnFieldInfo cfi;
                foreach (ComparisonCondition cc in _selectComparisonConditionList)
                {
                    // A condition whose left side is not a column of this schema gets the column
                    // itself as its right operand, so it compares the column with itself.
                    column = cc.LeftOperand as Column;
                    if (column == null || !dic.ContainsKey(column.Name))
                    {
                        cc.RightOperand = cc.LeftOperand;
                        continue;
                    }
                    cfi = dic[column.Name];
                    // The same field is read from the row object, giving that row's column and so
                    // its current value.
                    column = cfi.FieldInfo.GetValue(dataSchema) as Column;
                    if (column == null)
                    {
                        cc.RightOperand = cc.LeftOperand;
                        continue;
                    }
                    // When the right side is a value component, both the stored operand and the
                    // component's value are written directly; otherwise the property setter is
                    // used. For example a condition Id = null becomes Id = 7 for a row whose Id is
                    // 7.
                    if ((object)cc.rightOperandComponent is ValueComponent)
                    {
                        cc.rightOperand = column.Value;
                        ((ValueComponent)(object)cc.rightOperandComponent).Value = column.Value;
                    }
                    else
                    {
                        cc.RightOperand = column.Value;
                    }
                }
            }
        }

        /// <summary>
        /// 设置比较条件的参数。
        /// </summary>
        /// <param name="dataSchema">数据模型架构对象</param>
        private void SetDeleteComparisonConditions(object dataSchema)
        {
            if (dataSchema == null)
            {
                throw new ArgumentNullException("data");
            }
            // Works like SetComparisonConditions but on the DELETE statement and its condition
            // list.
            if (_deleteFrom != null && _deleteComparisonConditionList != null)
            {
                object tableDataSchema = _deleteFrom.Table.DataSchema;
                if (tableDataSchema == null)
                {
                    throw new ArgumentNullException(
                        Properties.Resources.UndefinedDataSchemaObjs);
                }
                // A row of another runtime type is refused, because the field lookups below belong
                // to the statement's schema type.
                if (!tableDataSchema.GetType().Equals(dataSchema.GetType()))
                {
                    throw new ArgumentException(
                        Properties.Resources.InvalidType, "data");
                }
                Dictionary<string, ColumnFieldInfo> dic =
                    _dataFactory.TableFactory.GetColumnFieldInfos(tableDataSchema);
                Column column = null;
                ColumnFieldInfo cfi;
                foreach (ComparisonCondition cc in _deleteComparisonConditionList)
                {
                    // Conditions whose column is not found fall back to comparing the column with
                    // itself, as in the update version.
                    column = cc.LeftOperand as Column;
                    if (column == null || !dic.ContainsKey(column.Name))
                    {
                        cc.RightOperand = cc.LeftOperand;
                        continue;
                    }
                    cfi = dic[column.Name];
                    column = cfi.FieldInfo.GetValue(dataSchema) as Column;
                    if (column == null)
                    {
                        cc.RightOperand = cc.LeftOperand;
                        continue;
                    }
                    // The row's value replaces the placeholder, so each execution deletes the
                    // record whose key columns match this row.
                    if ((object)cc.rightOperandComponent is ValueComponent)
                    {
                        cc.rightOperand = column.Value;
                        ((ValueComponent)(object)cc.rightOperandComponent).Value = column.Value;
                    }
                    else
                    {
                        cc.RightOperand = column.Value;
                    }
                }
            }
        }
        #endregion

        #region IListSource 成员

        bool IListSource.ContainsListCollection
        {
            // The bound list is the row collection's flat list of records, not a list of lists.
            get { return false; }
        }

        /// <summary>
        /// Binding reads straight through to the row collection's own list, so grids show the
        /// current TableRow objects.
        /// </summary>
        System.Collections.IList IListSource.GetList()
        {
            return ((IListSource)_rows).GetList();
        }

        #endregion
    }
}

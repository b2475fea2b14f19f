namespace Telremex.Data.MySql.Orders
{
    using Telremex.Data.Common;    
    using Telremex.Data.MySql.Functions.User;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Telremex.Data.MySql.Columns;
    using Telremex.Data.MySql.Tables;
    using Telremex.Collections;
    using Telremex.Collections.Generic;

    /// <summary>
    /// Sort order for SELECT … FROM: it keeps the query's column and table collections and hands
    /// them to its ColumnCollection, which builds one ORDER BY entry per sort column.
    /// </summary>
    public sealed class MySqlSelectFromOrderBy : MySqlOrderBy
    {
        private MySqlSelectColumnCollection columns;
        private MySqlSelectTableCollection tables;

        /// <summary>Очередь столбцов сортировки данных</summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public MySqlSelectFromOrderBy.ColumnCollection Columns
        {
            // Returns null if the base holds a collection of another type.
            get { return this.GetColumns() as MySqlSelectFromOrderBy.ColumnCollection; }
        }

        /// <summary>Создает объект класса <see cref="MySqlSelectFromOrderBy"/>.</summary>
        /// <param name="columns">Столбцы SQL-выражения SELECT ... FROM</param>
        /// <param name="tables">Таблицы SQL-выражения SELECT ... FROM</param>
        /// <param name="container">Контейнер SQL-выражений</param>
        public MySqlSelectFromOrderBy(MySqlSelectColumnCollection columns, MySqlSelectTableCollection tables, ISqlContainer container)
            : base(container, new object[] { columns, tables })
        {
        }

        /// <summary>Добавляет скалярную функцию сортировки данных.</summary>
        /// <param name="scalarFunction">Объект, определяющий скалярную функцию</param>
        /// <returns>Добавленный элемент сортировки данных</returns>
        public MySqlSelectFromOrderBy ByUserScalarFunction(object scalarFunction)
        {
            return this.ByUserScalarFunction(scalarFunction, SortOrder.Ascending);
        }
        /// <summary>Добавляет скалярную функцию сортировки данных.</summary>
        /// <param name="scalarFunction">Объект, определяющий скалярную функцию</param>
        /// <param name="order">Направление сортировки данных</param>
        /// <returns>Добавленный элемент сортировки данных</returns>
        public MySqlSelectFromOrderBy ByUserScalarFunction(object scalarFunction, SortOrder order)
        {
            // The function column is created by the query's column collection; a null result makes
            // the collection throw ArgumentEqualNullException.
            this.Columns.AddUserScalarFunction(scalarFunction, order);

            return this;
        }

        /// <summary>Инициализация столбцов SQL-выражения SELECT ... FROM переданными значениями.</summary>
        /// <param name="columns">Столбцы SQL-выражения SELECT ... FROM</param>
        private void AssignColumns(MySqlSelectColumnCollection columns)
        {
            // Reassigning the same instance is a no-op, which keeps the queue from being cleared
            // needlessly.
            if (!object.ReferenceEquals(this.columns, columns))
            {
                this.columns = columns;
                // Проверка инициализации объекта
                if (!object.ReferenceEquals(this.Columns, null))
                {
                    this.Columns.Columns = columns;
                }
            }
        }
        /// <summary>Инициализация таблиц SQL-выражения SELECT ... FROM переданными значениями.</summary>
        /// <param name="tables">Таблицы SQL-выражения SELECT ... FROM</param>
        private void AssignTables(MySqlSelectTableCollection tables)
        {
            if (!object.ReferenceEquals(this.tables, tables))
            {
                this.tables = tables;
                // Проверка инициализации объекта
                if (!object.ReferenceEquals(this.Columns, null))
                {
                    this.Columns.Tables = tables;
                }
            }
        }
        /// <summary>Выполняет добавление в коллекцию компонента SQL-выражения.</summary>
        /// <param name="component">Компонент SQL-выражения</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only a ColumnCollection is accepted, and only once: adding the same instance again
            // does nothing, while a second, different instance throws.
            if (component is ColumnCollection)
            {
                if (!object.ReferenceEquals(this.cols, component))
                {
                    if (!object.ReferenceEquals(this.cols, null))
                    {
                        throw new ArgumentException("Компонент уже был добавлен в коллекцию", "component");
                    }

                    this.cols = component as ColumnCollection;
                    // Инициализация ссылки на контейнер SQL-выражений
                    component.Site = this.CreateSqlSite(component);
                    // Изменение состояния объекта
                    this.Changed = true;
                }
            }
            else
            {
                throw new ArgumentException("Компонент не может иметь переданный тип", "component");
            }
        }

        /// <summary>
        /// Values arrive in the order given by the constructor: index 0 is the column collection,
        /// index 1 the table collection; entries of another type or a short array are ignored.
        /// </summary>
        protected override void InitInstance(object[] values)
        {
            base.InitInstance(values);

            if (values != null)
            {
                if (values.Length > 0 && values[0] is MySqlSelectColumnCollection)
                {
                    this.AssignColumns(values[0] as MySqlSelectColumnCollection);
                }
                if (values.Length > 1 && values[1] is MySqlSelectTableCollection)
                {
                    this.AssignTables(values[1] as MySqlSelectTableCollection);
                }
            }
        }
        protected override void CreateColumnCollection()
        {
            // The new collection is not stored here; its base constructor receives this object as
            // container, which is expected to route it back through AddComponent to set
            // columnCollection.
            new ColumnCollection(this.columns, this.tables, this);
        }

        /// <summary>Определяет компонент столбца для сортировки данных SQL-выражения SELECT ... FROM.</summary>
        /// <remarks>Копирование, переименование, изменение направления сортировки данных</remarks>
        public sealed class ColumnComponent : MySqlSelectColumn
        {
            private SortOrder sortOrder;
            private string asKeyword = string.Empty;

            /// <summary>Направление сортировки данных компонента столбца</summary>
            public SortOrder SortOrder
            {
                get { return this.sortOrder; }
                set
                {
                    // Setting the same direction leaves Changed untouched, so no rebuild is
                    // triggered.
                    if (this.sortOrder != value)
                    {
                        this.sortOrder = value;
                        // Изменение состояния объекта
                        this.Changed = true;
                    }
                }
            }

            /// <summary>Создает объект, определяющий SQL-выражение столбца для сортировки данных SQL-выражения SELECT ... FROM.</summary>
            /// <param name="columnSchema">Схема столбца SQL-выражения SELECT ... FROM</param>
            /// <param name="tableSchema">Схема таблицы SQL-выражения SELECT ... FROM</param>
            /// <param name="container">Контейнер SQL-выражений столбца</param>
            internal ColumnComponent(Column columnSchema, MySqlSelectTable tableSchema, ISqlContainer container)
                : this(columnSchema, tableSchema, SortOrder.Ascending, container)
            {
            }
            /// <summary>Создает объект, определяющий SQL-выражение столбца для сортировки данных SQL-выражения SELECT ... FROM.</summary>
            /// <param name="columnSchema">Схема столбца SQL-выражения SELECT ... FROM</param>
            /// <param name="tableSchema">Схема таблицы SQL-выражения SELECT ... FROM</param>
            /// <param name="order">Направление сортировки данных</param>
            /// <param name="container">Контейнер SQL-выражений столбца</param>
            internal ColumnComponent(Column columnSchema, MySqlSelectTable tableSchema, SortOrder order, ISqlContainer container)
                : base(columnSchema, tableSchema, container)
            {
                this.SortOrder = order;
            }
            /// <summary>Создает объект, определяющий SQL-выражение столбца для сортировки данных SQL-выражения SELECT ... FROM.</summary>
            /// <param name="column">Компонент столбца SQL-выражения SELECT ... FROM</param>
            /// <param name="container">Контейнер SQL-выражений столбца</param>
            internal ColumnComponent(MySqlSelectColumn column, ISqlContainer container)
                : this(column, SortOrder.Ascending, container)
            {
            }
            /// <summary>Создает объект, определяющий SQL-выражение столбца для сортировки данных SQL-выражения SELECT ... FROM.</summary>
            /// <param name="column">Компонент столбца SQL-выражения SELECT ... FROM</param>
            /// <param name="order">Направление сортировки данных</param>
            /// <param name="container">Контейнер SQL-выражений столбца</param>
            internal ColumnComponent(MySqlSelectColumn column, SortOrder order, ISqlContainer container)
                : base(column, container)
            {
                this.SortOrder = order;
            }

            /// <summary>Выполняет копирование переданного объекта.</summary>
            /// <param name="obj">Объект, копирование которого будет выполняться</param>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override void Copy(object obj)
            {
                base.Copy(obj);

                // Besides base copying, the source's alias is taken over so the sort entry refers
                // to the column by its AS name.
                if (obj is Telremex.Data.MySql.Columns.MySqlSelectColumn)
                {
                    this.CopyAsKeyword((obj as MySqlSelectColumn).CommandText);
                }
            }

            /// <summary>Создает строку, содержащую компонент столбца для SQL-выражения сортировки данных SQL-выражения SELECT ... FROM.</summary>
            /// <returns>Строка, содержащая компонент столбца SQL-выражения сортировки данных SQL-выражения SELECT ... FROM</returns>
            internal string CreateSqlColumn()
            {
                // An aliased column is sorted by its alias; otherwise the base column expression
                // is used.
                if (string.IsNullOrEmpty(this.asKeyword))
                {
                    return this.HostName;
                }

                return this.asKeyword;
            }
            /// <summary>
            /// Any value other than Asc renders as DESC.
            /// </summary>
            private string CreateSqlSort()
            {
                if (this.sortOrder == SortOrder.Ascending)
                {
                    return "ASC";
                }

                return "DESC";
            }
            private void CopyAsKeyword(string asKeyword)
            {
                // Changed is raised only when the alias really differs.
                if (this.asKeyword != asKeyword)
                {
                    this.asKeyword = asKeyword;

                    // Изменение состояния объекта
                    this.Changed = true;
                }
            }

            /// <summary>Создает SQL-выражение сортировки данных SQL-выражения SELECT ... FROM.</summary>
            /// <returns>Тип значения <see cref="System.Boolean"/>, определяющий результат создания SQL-выражения сортировки данных SQL-выражения SELECT ... FROM</returns>
            protected override bool ComponentSqlBuilder()
            {
                // Rebuilding happens only when the state changed; an unchanged component reports
                // success without registering again.
                bool result = false;

                if (this.Changed)
                {
                    // Инициализация базовой сложностной структуры данных SQL-выражения и получение SQL-выражения
                    SqlTextBuilder sqlBuilder = this.selectStatement;
                    // The builder is reset so repeated builds do not append duplicate parts; the
                    // result is the column text followed by its direction, for example a column
                    // and "DESC".
                    sqlBuilder.Clear();
                    sqlBuilder.Add(this.CreateSqlColumn());
                    sqlBuilder.Add(this.CreateSqlSort());
                    

                    // Регистрация SQL-выражения
                    ISqlContainer container = this.GetSqlContainer();
                    // Without a container the text is built but not registered, and the call still
                    // succeeds.
                    if (!object.ReferenceEquals(container, null))
                    {
                        container.RegisterSql(this, sqlBuilder.ToString());
                    }
                    // Успешное создание SQL-выражения
                    result = true;
                    // Очистка абстрактного свойства-индикатора изменения внутреннего состояния объекта
                    this.Changed = false;
                }
                else
                {
                    // Объект не был изменен
                    result = true;
                }

                return result;
            }
        }

        /// <summary>Определяет очередь столбцов сортировки данных SQL-выражения SELECT ... FROM.</summary>
        /// <remarks>Добавление, удаление и замена столбцов сортировки данных SQL-выражения SELECT ... FROM</remarks>
        public sealed class ColumnCollection : MySqlOrderBy.ColumnCollection
        {
            private MySqlSelectColumnCollection columns;
            private MySqlSelectTableCollection tables;

            /// <summary>Схемы столбца сортировки данных</summary>
            /// <param name="column">Схема столбца сортировки данных</param>
            /// <returns>Компонент сортировки результатов запроса</returns>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public new MySqlSelectFromOrderBy.ColumnComponent this[Column column]
            {
                get { return this.GetColumnComponent(column) as MySqlSelectFromOrderBy.ColumnComponent; }
            }

            internal MySqlSelectColumnCollection Columns
            {
                get
                {
                    return this.columns;
                }
                set
                {
                    if (!ReferenceEquals(this.columns, value))
                    {
                        // Replacing an already-set column collection clears every sort entry,
                        // because those entries were resolved against the previous collection.
                        if (!ReferenceEquals(this.columns, null))
                        {
                            this.Clear();
                        }

                        this.columns = value;
                        // Изменение состояния объекта
                        this.Changed = true;
                    }
                }
            }
            internal MySqlSelectTableCollection Tables
            {
                get
                {
                    return this.tables;
                }
                set
                {
                    if (!ReferenceEquals(this.tables, value))
                    {
                        // Existing sort columns are cleared only when a table collection was
                        // already set; the first assignment from the constructor finds nothing to
                        // clear.
                        if (!ReferenceEquals(this.tables, null))
                        {
                            this.Clear();

                            // The handler is detached from the old table collection before the new
                            // one is attached, so a replaced collection no longer removes sort
                            // columns from this queue.
                            this.tables.FirstDataSchemaChanged -= new NotifyCollectionChangedEventHandler(this.Tables_CollectionChanged);
                        }
                        this.tables = value;

                        // The new value is dereferenced here, so assigning null throws a
                        // NullReferenceException after the old handler has already been detached
                        // and the field overwritten.
                        this.tables.FirstDataSchemaChanged += new NotifyCollectionChangedEventHandler(this.Tables_CollectionChanged);
                        // Изменение состояния объекта
                        this.Changed = true;
                    }
                }
            }

            internal ColumnCollection(MySqlSelectColumnCollection columns, MySqlSelectTableCollection tables, ISqlContainer container) : base(container)
            {
                // Columns is assigned before Tables; both setters mark the queue as changed, and
                // Tables attaches the removal handler.
                this.Columns = columns;
                this.Tables = tables;
            }

            #region Инициализация и добавление столбцов в сложностную структуру данных
            /// <summary>Добавляет столбец в сложностную структуру данных на основе переданных параметров.</summary>
            /// <param name="column">Схема столбца</param>
            /// <param name="order">Направление сортировки данных</param>
            public override void Add(Column column, SortOrder order)
            {
                // Add rejects a column already present, whereas AddRange silently skips
                // duplicates.
                if (base.Contains(column))
                {
                    throw new ArgumentException("Объект с тем же ключом уже существует", "column");
                }

                // The component is created with this queue as container, and its construction is
                // expected to register it through AddComponent; the reference is not kept here.
                new ColumnComponent(column, this.GetTable(column), order, this);
            }

            /// <summary>Добавляет столбцы в сложностную структуру данных.</summary>
            /// <param name="columns">Массив схем таблиц запроса</param>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public override void AddRange(Column[] columns)
            {
                // A null array throws on enumeration, and the table lookup for each column can
                // throw partway, leaving the earlier columns added.
                foreach (Column column in columns)
                {
                    if (!base.Contains(column))
                    {
                        new ColumnComponent(column, this.GetTable(column), this);
                    }
                }
            }

            /// <summary>Выполняет добавление в очередь компонента SQL-выражения.</summary>
            /// <param name="component">Компонент SQL-выражения</param>
            protected override void AddComponent(ISqlComponent component)
            {
                Column columnSchema = null;
                Telremex.Data.Common.ContainerItem item = null;

                if (component is ColumnComponent)
                {
                    ColumnComponent columnComponent = component as ColumnComponent;
                    columnSchema = columnComponent.ColumnSchema;
                    item = new Telremex.Data.Common.ContainerItem();
                    item.SqlComponent = component;
                }
                else
                {
                    throw new ArgumentException("Отсутствует объект, определяющий компонент столбца SQL-выражения", "component");
                }

                // A component with no column schema cannot be keyed, so it is rejected before
                // anything is stored.
                if (object.ReferenceEquals(columnSchema, null))
                {
                    throw new ArgumentException("Отсутствует схема столбца компонента SQL-выражения", "component");
                }

                // The item is added to Source before its Site is created, and the reference key is
                // recorded afterwards; on a duplicate nothing is stored.
                if (!base.Contains(columnSchema))
                {
                    // Добавление элемента SQL-выражения
                    this.items.Add(columnSchema, item);
                    // Инициализация ссылки на контейнер SQL-выражений
                    component.Site = this.CreateSqlSite(component);
                    // Обновление глобальной структуры данных
                    this.items.AddRefKey(columnSchema, component);
                    // Изменение состояния объекта
                    this.Changed = true;
                }
                else
                {
                    throw new ArgumentException("Объект с тем же ключом уже существует", "columnSchema");
                }
            }

            /// <summary>Добавляет скалярную функцию для сортировки данных.</summary>
            /// <param name="scalarFunction">Объект, определяющая скалярную функцию</param>
            /// <exception cref="T:Telremex.ArgumentEqualNullException"></exception>
            public void AddUserScalarFunction(object scalarFunction)
            {
                this.AddUserScalarFunction(scalarFunction, SortOrder.Ascending);
            }
            /// <summary>Добавляет скалярную функцию для сортировки данных.</summary>
            /// <param name="scalarFunction">Объект, определяющая скалярную функцию</param>
            /// <param name="order">Направление сортировки данных</param>
            /// <exception cref="T:Telremex.ArgumentEqualNullException"></exception>
            public void AddUserScalarFunction(object scalarFunction, SortOrder order)
            {
                // Function columns come from the query's column collection, so Columns must be set
                // before this is called.
                MySqlScalarUserDefinedFunctionColumn softColumn = this.Columns.CreateUserScalarFunctionColumn(scalarFunction);
                if (object.ReferenceEquals(softColumn, null))
                {
                    ExceptionHelper.ThrowArgumentNull("scalarFunction");
                }

                // Добавление компонента SQL-выражения для пользовательской скалярной функции
                new ColumnComponent(softColumn.ReturnColumn, order, this);
            }
            #endregion

            /// <summary>Возвращает таблицу запроса, которой принадлежит переданный столбец.</summary>
            /// <param name="column">Схема столбца</param>
            /// <returns>Таблица SQL-выражения SELECT ... FROM</returns>
            private MySqlSelectTable GetTable(Column column)
            {
                MySqlSelectTable table = null;

                // Any lookup failure, including a missing table or a null table collection, is
                // reported as an ArgumentException naming the column.
                try
                {
                    table = this.tables[(object)column.DataSchema];
                }
                catch
                {
                    throw new ArgumentException(string.Format("Таблица для столбца '{0}' отсутствует", column.Name), "column");
                }

                return table;
            }

            #region Обработчик события CollectionChanged для очереди таблиц запроса
            private void Tables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    // Создание ссылок на ключи, используемые для регистрации SQL-выражения, и их значения
                    List<Column> oldColumns = new List<Column>();
                    List<Column> removeColumns = new List<Column>();

                    // Only removals trigger cleanup; additions and other actions leave the sort
                    // columns untouched. Each removed entry carries its table, whose column
                    // schemas are collected so that sort columns built on them can be found.
                    foreach (KeyValuePair<object, MySqlSelectTableCollection.SelectTableData> item in e.OldItems)
                    {
                        foreach (Column column in item.Value.TableComponent.Columns.Schema)
                        {
                            oldColumns.Add(column);
                        }
                    }
                    // When the removed tables have no columns, the key scan is skipped entirely.
                    if (oldColumns.Count > 0)
                    {
                        // Выборка ссылок на схемы столбцов очереди столбцов запроса
                        foreach (Column column in this.items.Keys)
                        {
                            // Sort keys are compared by SourceColumn, so a sort column is dropped
                            // when the column it was built from belongs to a removed table.
                            if (oldColumns.Contains(column.SourceColumn))
                            {
                                removeColumns.Add(column);
                            }
                        }
                        // Удаление компонентов SQL-выражения на основе выбранных схем удаленных таблиц
                        foreach (Column column in removeColumns)
                        {
                            Remove(column);
                        }
                    }
                }
            }
            #endregion
        }
    }
}

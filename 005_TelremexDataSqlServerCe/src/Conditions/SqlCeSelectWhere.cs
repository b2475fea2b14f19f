using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Collections;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Data.SqlServerCe.Columns;
using Telremex.Data.SqlServerCe.Tables;

namespace Telremex.Data.SqlServerCe.Conditions
{
	/// <summary>
	/// Представляет типизированное условие фильтрации в запросе выборки для базы SQLServerCE.
	/// </summary>
	public sealed class SqlCeSelectWhere : SqlCeWhere
	{
		#region Закрытые поля

		/// <summary>
		/// Объект коллекции таблиц запроса выборки, связанных с текущим условием фильтрации.
		/// </summary>
		private SqlCeSelectTableCollection _tables = null;
		
		#endregion

		#region Внутренние свойства

		/// <summary>
		/// Получает или задает объект коллекции таблиц запроса выборки, связанных с текущим условием фильтрации.
		/// </summary>
		internal SqlCeSelectTableCollection Tables
		{
			get { return this._tables; }

			set
			{
				// Assigning the same collection again is a no-op, so the nested condition is
				// neither cleared nor resubscribed.
				if (this._tables != value)
				{
					this._tables = value;
					// The nested condition may not exist yet; when it is created later it takes
					// _tables through its constructor instead.
					if ((this.ComplexCondition == null) == false)
					{
						this.ComplexCondition.Tables = value;
					}
				}
			}
		}

		/// <summary>
		/// Получает вторичный корневой элемент дерева условий.
		/// </summary>
		private new SelectComplexCondition ComplexCondition
		{
			get { return this.complexCondition as SelectComplexCondition; }
		}
		#endregion
		#region Конструктор

		/// <summary>
		/// Создает новый экземпляр класса SqlCeSelectWhere с указанными внутренними параметрами.
		/// </summary>
		/// <param name="tables">Объект коллекции таблиц запроса выборки.</param>
		/// <param name="container">Объект контейнера SQL.</param>
		public SqlCeSelectWhere(SqlCeSelectTableCollection tables, ISqlContainer container)
			: base(container)
		{
			this.Tables = tables;
		}

		#endregion

		#region Защишенные методы

		protected override void CreateComplexCondition()
		{
			// The new condition is not stored here; it is expected to attach itself to this
			// container through its constructor, and ComplexCondition then reads it back as
			// _complexCondition.
			new SelectComplexCondition(this._tables, this);
		}

		#endregion

		#region Вложенные классы

        #region Класс SelectComplexCondition

        /// <summary>
		/// Представляет словесное условие фильтрации для запроса выборки.
		/// </summary>
		internal sealed class SelectComplexCondition : SqlCeWhere.ComplexCondition
		{
			#region Закрытые поля

			/// <summary>
			/// Объект коллекции таблиц запроса выборки, связанных с текущим условием фильтрации.
			/// </summary>
			private SqlCeSelectTableCollection _tables = null;

			#endregion

			#region Внутренние свойства

			/// <summary>
			/// Получает или задает объект коллекции таблиц запроса выборки, связанных с текущим условием фильтрации.
			/// </summary>
			internal SqlCeSelectTableCollection Tables
			{
				get { return this._tables; }
				set
				{
					if (this._tables != value)
					{
						if (this._tables != null)
						{
							// Conditions built against the old table collection are cleared before
							// it is swapped, since their column operands were resolved from that
							// collection and would no longer match the new one.
							this.Clear();
							// Unsubscribing keeps a replaced collection from pruning conditions of
							// a query that no longer uses it.
							this._tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(Tables_OnCollectionChanged);
						}
						this._tables = value;
                        if (this._tables != null)
                        {
                            this._tables.CollectionChanged += new NotifyCollectionChangedEventHandler(Tables_OnCollectionChanged);
                        }
						// Changed is set even when the new collection is null, so a cached SQL
						// text is rebuilt after any reassignment.
						base.Changed = true;
					}
				}
			}

			#endregion

			#region Конструктор

			/// <summary>
			/// Создает новый экземпляр класса SelectComplexCondition с указанными внутренними параметрами.
			/// </summary>
			/// <param name="tables">Объект коллекции таблиц запроса выборки.</param>
			/// <param name="container">Объект контейнера SQL.</param>
			public SelectComplexCondition(SqlCeSelectTableCollection tables, ISqlContainer container)
				: base(container)
			{
				this.Tables = tables;
			}

			#endregion

			#region Открытые методы
			
			/// <summary>
			/// Добавляет в словесное условие фильтрации элемент типа BETWEEN с указанными параметрами.
			/// </summary>
			/// <param name="leftValue">Значение левого операнда в сравнении BETWEEN.</param>
			/// <param name="minValue">Нижняя граница сравнения BETWEEN.</param>
			/// <param name="maxValue">Верхняя граница сравнения BETWEEN.</param>
			/// <returns>Ссылка на словесное условие фильтрации, которое вызвало данный метод.</returns>
			public override SqlCeWhere.ComplexCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)
			{
                // The condition attaches itself to this container in its constructor; operands are
                // assigned after SqlDbType so values are typed from the given type until an
                // operand overrides it.
                BetweenCondition cond = new BetweenCondition(this._tables, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
			}

            public override SqlCeWhere.ComplexCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out SqlCeWhere.BetweenCondition cond)
            {
                cond = new BetweenCondition(this._tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
			/// Добавляет в словесное условие фильтрации элемент сравнения с указанными параметрами.
			/// </summary>
			/// <param name="leftValue">Значение левого операнда в сравнении.</param>
			/// <param name="op">Оператор сравнения.</param>
			/// <param name="rightValue">Значение правого операнда в сравнении.</param>
			/// <returns>Ссылка на словесное условие фильтрации, которое вызвало данный метод.</returns>
			public override SqlCeWhere.ComplexCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue)
			{
                ComparisonCondition cond = new ComparisonCondition(op, this._tables, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
			}

            public override SqlCeWhere.ComplexCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue, out SqlCeWhere.ComparisonCondition cond)
            {
                cond = new ComparisonCondition(op, this._tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

			/// <summary>
			/// Добавляет в словесное условие фильтрации элемент вхождения значения в набор с указанными параметрами.
			/// </summary>
			/// <param name="leftValue">Значение левого операнда во вхождении значения в набор.</param>
			/// <param name="rightValues">Набор значений для вхождения.</param>
			/// <returns>Ссылка на словесное условие фильтрации, которое вызвало данный метод.</returns>
			public override SqlCeWhere.ComplexCondition In(SqlDbType sqlDbType, object leftValue, params object[] rightValues)
			{
                InCondition cond = new InCondition(this._tables, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
                // A params call with no values leaves the set empty; a null array passed
                // explicitly is handed to AddRange as is.
                cond.RightOperands.AddRange(rightValues);
                return this;
			}

            public override SqlCeWhere.ComplexCondition In(out SqlCeWhere.InCondition cond, SqlDbType sqlDbType, object leftValue, params object[] rightValues)
            {
                cond = new InCondition(this._tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
			/// Добавляет в словесное условие фильтрации элемент вхождения шаблона с указанными параметрами.
			/// </summary>
			/// <param name="leftValue">Значение левого операнда во вхождении шаблона.</param>
			/// <param name="rightValue">Информация о шаблоне вхождения.</param>
			/// <returns>Ссылка на словесное условие фильтрации, которое вызвало данный метод.</returns>
			public override SqlCeWhere.ComplexCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue)
			{
                LikeCondition cond = new LikeCondition(this._tables, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
			}

            public override SqlCeWhere.ComplexCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue, out SqlCeWhere.LikeCondition cond)
            {
                cond = new LikeCondition(this._tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
            {
                SqlCeWhere.BetweenCondition cond = null;
                // The generic DbType is translated to the default SqlDbType first, and the typed
                // overload with an out parameter is reused so the created condition can be
                // returned.
                this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out cond);
                return cond;
            }

            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                SqlCeWhere.ComparisonCondition cond = null;
                this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out cond);
                return cond;
            }

            protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
            {
                SqlCeWhere.InCondition cond = null;
                this.In(out cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
                return cond;
            }

            protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
            {
                SqlCeWhere.LikeCondition cond = null;
                this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out cond);
                return cond;
            }

            #endregion

            #region Закрытые методы

            /// <summary>
            /// Метод обратного вызова. Вызывается при добавлении или удалении таблиц запроса выборки.
            /// </summary>
            /// <param name="sender">Объект, вызвавший событие.</param>
            /// <param name="e">Аргументы события.</param>
            private void Tables_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Only removals and replacements can orphan a condition's column operand;
                // additions leave every existing operand resolvable, so they are ignored here.
                if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
                {
                    // Collects the schema columns of every removed table, so a condition can be
                    // matched by comparing its column operands' SchemaColumn against this list.
                    List<Column> columns = new List<Column>();
                    // Matching components are gathered first and removed only after the scan,
                    // because removing them from _components while enumerating its Keys would
                    // invalidate the enumerator.
                    List<ISqlComponent> components = new List<ISqlComponent>();
                    // OldItems holds key/value pairs whose value wraps the removed query table; an
                    // item of any other shape makes this cast throw.
                    foreach (KeyValuePair<object, SqlCeSelectTableCollection.SqlCeSelectTableItem> item in e.OldItems)
                    {
                        foreach (Column column in item.Value.Table.Columns.Schema)
                        {
                            columns.Add(column);
                        }
                    }
                    if (columns.Count > 0)
                    {
                        if (this.components.Count > 0)
                        {
                            ICondition cond = null;
                            Column column = null;
                            foreach (ISqlComponent component in this.components.Keys)
                            {
                                if (component is ICondition)
                                {
                                    cond = component as ICondition;
                                    // A condition is dropped as soon as any one of its operands
                                    // refers to a removed table, so the break stops after the
                                    // first match and a condition is never added twice.
                                    foreach (object operand in (object[])cond.Operands)
                                    {
                                        if (operand is Column)
                                        {
                                            column = operand as Column;
                                            if (columns.Contains(column.SourceColumn))
                                            {
                                                components.Add(component);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            foreach (ISqlComponent component in components)
                            {
                                base.RemoveComponent(component);
                            }
                            // Listeners are notified only when something was actually removed;
                            // removing a table that no condition refers to leaves the SQL
                            // unchanged and raises nothing.
                            if (components.Count > 0)
                            {
                                this.Changed = true;
                            }
                        }
                    }
                }
            }

			#endregion
		}

        #endregion
        #region Класс BetweenCondition

        /// <summary>
        /// Представляет компонент диапазона BETWEEN для запроса выборки.
        /// </summary>
        public sealed new class BetweenCondition : SqlCeWhere.BetweenCondition
        {
            #region Закрытые поля

            /// <summary>
            /// Объект коллекции таблиц запроса выборки, связанных с текущим компонентом диапазона BETWEEN.
            /// </summary>
            private SqlCeSelectTableCollection _tables = null;

            #endregion
            #region Конструктор

            /// <summary>
            /// Создает новый экземпляр класса BetweenCondition с указанными внутренними параметрами.
            /// </summary>
            /// <param name="tables">Объект коллекции таблиц запроса выборки.</param>
            /// <param name="container">Объект контейнера SQL.</param>
            public BetweenCondition(SqlCeSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this._tables = tables;
            }

            #endregion

            #region Защищенные методы

            /// <summary>
            /// Добавляет указанный компонент в качестве операнда к текущему компоненту SQL и отменяет ранее кэшированный результат построения команды SQL.
            /// </summary>
            /// <param name="component">Компонент, для добавления к текущему компоненту SQL.</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Column and value operands fill fixed slots in the order left, min, max; a fourth
                // operand throws ThrowTooManyOperands.
                if (component is SqlCeSelectColumn || component is SqlCeValueComponent)
                {
                    // An operand already assigned to a slot is attached again only when it has no
                    // site or sits in another container, so adding it twice does not register it
                    // twice.
                    if (component == this.leftComponent)
                    {
                        if ((this.leftComponent.Site == null) || (this.leftComponent.Site.Container != this))
                        {
                            base.AddComponent(component);
                        }
                        return;
                    }
                    else if (component == this.minComponent)
                    {
                        if ((this.minComponent.Site == null) || (this.minComponent.Site.Container != this))
                        {
                            base.AddComponent(component);
                        }
                        return;
                    }
                    else if (component == this.maxComponent)
                    {
                        if ((this.maxComponent.Site == null) || (this.maxComponent.Site.Container != this))
                        {
                            base.AddComponent(component);
                        }
                        return;
                    }
                    else
                    {
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            base.AddComponent(component);
                            return;
                        }
                        else if (this.minComponent == null)
                        {
                            this.minComponent = component;
                            base.AddComponent(component);
                            return;
                        }
                        else if (this.maxComponent == null)
                        {
                            this.maxComponent = component;
                            base.AddComponent(component);
                            return;
                        }
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                        return;
                    }
                }
                else if (component is SqlComponent)
                {
                    base.AddComponent(component);
                    return;
                }
                // Anything that is neither an operand nor a plain SqlComponent is rejected, and
                // the error lists the three accepted types.
                ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(SqlCeSelectColumn), typeof(SqlCeValueComponent), typeof(SqlComponent));
            }

            /// <summary>
            /// Создает компонент выражения SQL для указанного значения.
            /// </summary>
            /// <returns>Компонент SQL, сонтентом которого является компонент выражения SQL.</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    SqlCeSelectColumn sqlColumn = null;
                    try
                    {
                        // A column that is in no query table, or is missing from its table, is
                        // reported as ThrowColumnNotFound whether the lookup returns null or
                        // throws.
                        sqlColumn = this._tables[column.DataSchema].Columns[column];
                        if (sqlColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    // The operand wraps the query column in LocalSqlCeSelectColumn, so it
                    // registers its SQL in this condition's container rather than the select
                    // list's.
                    component = new LocalSqlCeSelectColumn(sqlColumn, this);
                    // The condition's SqlDbType follows the last operand created; for example, a
                    // BETWEEN over an int column with string bounds ends with the type mapped from
                    // string.
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is ISelect)
                {
                    ExceptionHelper.ThrowInvalidComponent("value", value);
                }
                else
                {
                    if (value != null)
                    {
                        this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                        component = new SqlCeValueComponent(this.SqlDbType, value, this);
                    }
                    else
                    {
                        // A null value carries no CLR type to map, so NVarChar is used as the
                        // fallback parameter type.
                        this.SqlDbType = SqlDbType.NVarChar;
                        component = new SqlCeValueComponent(this.SqlDbType, value, this);
                    }
                }
                return component;
            }

            #endregion
        }

        #endregion
        #region Класс LocalSqlCeSelectColumn

        /// <summary>
        /// Представляет колонку таблицы в запросе выборки для компонентов условия фильтрации.
        /// </summary>
        private sealed class LocalSqlCeSelectColumn : SqlCeSelectColumn
        {
            #region Конструктор
            /// <summary>
            /// Создает новый экземпляр класса LocalSqlCeSelectColumn с указанными внутренними параметрами.
            /// </summary>
            /// <param name="column">Выходная колонка, которая связывается с этой колонкой таблицы запроса выборки.</param>
            /// <param name="container">Объект контейнера SQL.</param>
            internal LocalSqlCeSelectColumn(SqlCeSelectColumn column, ISqlContainer container)
                : base(column, container)
            {
            }

            /// <summary>
            /// Создает новый экземпляр класса LocalSqlCeSelectColumn с указанными внутренними параметрами.
            /// </summary>
            /// <param name="column">Колонка в схеме данных.</param>
            /// <param name="parent">Родительская таблица запроса выборки.</param>
            /// <param name="container">Объект контейнера SQL.</param>
            internal LocalSqlCeSelectColumn(Column column, SqlCeSelectTable parent, ISqlContainer container)
                : base(column, parent, container)
            {
            }

            #endregion

            #region Защищенные методы

            /// <summary>
            /// Создает компонент SQL для этого объекта и регистрирует его в контейнере SQL.
            /// </summary>
            /// <returns>Если компонент SQL для этого объекта создать удалось, функция возвращает значение true, в противном случае - false.</returns>
            protected override bool ComponentSqlBuilder()
            {
                // The SQL is registered only when Changed is set; otherwise the earlier
                // registration stands, and true is returned in both cases.
                bool flag = false;
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        // With no container the column is still marked built, so a later container
                        // will not receive this column until it changes again.
                        container.RegisterSql(this, SqlOrderName);
                    }
                    flag = true;
                    this.Changed = false;
                }
                else
                {
                    flag = true;
                }
                return flag;
            }

            #endregion
        }

        #endregion
        #region Класс ComparisonCondition

        /// <summary>
        /// Представляет компонент сравнения в запросе выборки.
        /// </summary>
        public sealed new class ComparisonCondition : SqlCeWhere.ComparisonCondition
        {
            #region Закрытые поля

            /// <summary>
            /// Объект коллекции таблиц запроса выборки, связанных с текущим компонентом сравнения.
            /// </summary>
            private SqlCeSelectTableCollection _tables = null;

            #endregion
            #region Конструкторы

            /// <summary>
            /// Создает новый экземпляр класса ComparisonCondition с указанными внутренними параметрами.
            /// </summary>
            /// <param name="tables">Объект коллекции таблиц запроса выборки.</param>
            /// <param name="container">Объект контейнера SQL.</param>
            public ComparisonCondition(SqlCeSelectTableCollection tables, ISqlContainer container)
                : base(ComparisonOperator.Equal, container)
            {
                this._tables = tables;
            }

            /// <summary>
            /// Создает новый экземпляр класса ComparisonCondition с указанными внутренними параметрами.
            /// </summary>
            /// <param name="op">Оператор сравнения.</param>
            /// <param name="tables">Объект коллекции таблиц запроса выборки.</param>
            /// <param name="container">Объект контейнера SQL.</param>
            public ComparisonCondition(ComparisonOperator op, SqlCeSelectTableCollection tables, ISqlContainer container)
                : base(op, container)
            {
                this._tables = tables;
            }

            #endregion

            #region Защищенные методы

            /// <summary>
            /// Добавляет указанный компонент в качестве операнда к текущему компоненту SQL и отменяет ранее кэшированный результат построения команды SQL.
            /// </summary>
            /// <param name="component">Компонент, для добавления к текущему компоненту SQL.</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // A comparison holds exactly two operand slots, left then right; any further
                // column or value operand throws ThrowTooManyOperands.
                if (component is SqlCeSelectColumn || component is SqlCeValueComponent)
                {
                    if (component == this.leftOperandComponent)
                    {
                        if ((this.leftOperandComponent.Site == null) || (this.leftOperandComponent.Site.Container != this))
                        {
                            base.AddComponent(component);
                        }
                        return;
                    }
                    else if (component == this.rightOperandComponent)
                    {
                        if ((this.rightOperandComponent.Site == null) || (this.rightOperandComponent.Site.Container != this))
                        {
                            base.AddComponent(component);
                        }
                        return;
                    }
                    else
                    {
                        if (this.leftOperandComponent == null)
                        {
                            this.leftOperandComponent = component;
                            base.AddComponent(component);
                            return;
                        }
                        else if (this.rightOperandComponent == null)
                        {
                            this.rightOperandComponent = component;
                            base.AddComponent(component);
                            return;
                        }
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                        return;
                    }
                }
                else if (component is ComparisonOperatorComponent)
                {
                    // The operator itself is accepted as a ComparisonOperatorComponent; other
                    // SqlComponent types are rejected here, unlike in BETWEEN and LIKE.
                    base.AddComponent(component);
                    return;
                }
                ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(SqlCeSelectColumn), typeof(SqlCeValueComponent), typeof(ComparisonOperatorComponent));
            }

            /// <summary>
            /// Создает компонент выражения SQL для указанного значения.
            /// </summary>
            /// <returns>Компонент SQL, сонтентом которого является компонент выражения SQL.</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    SqlCeSelectColumn sqlColumn = null;
                    try
                    {
                        sqlColumn = this._tables[column.DataSchema].Columns[column];
                        if (sqlColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    component = new LocalSqlCeSelectColumn(sqlColumn, this);
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is ISelect)
                {
                    ExceptionHelper.ThrowInvalidComponent("value", value);
                }
                else
                {
                    if (value != null)
                    {
                        this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                        component = new SqlCeValueComponent(this.SqlDbType, value, this);
                    }
                    else
                    {
                        this.SqlDbType = SqlDbType.NVarChar;
                        component = new SqlCeValueComponent(this.SqlDbType, value, this);
                    }
                }
                return component;
            }

            #endregion
		}

		#endregion
		#region Класс InCondition

		/// <summary>
		/// Представляет компонент вхождения в набор для запроса выборки.
		/// </summary>
		public sealed new class InCondition : SqlCeWhere.InCondition
		{
			#region Закрытые поля

			/// <summary>
			/// Объект коллекции таблиц запроса выборки, связанных с текущим компонентом вхождения.
			/// </summary>
			private SqlCeSelectTableCollection _tables = null;

			#endregion
			#region Конструктор
			
			/// <summary>
			/// Создает новый экземпляр класса InCondition с указанными внутренними параметрами.
			/// </summary>
			/// <param name="tables">Объект коллекции таблиц запроса выборки.</param>
			/// <param name="container">Объект контейнера SQL.</param>
			public InCondition(SqlCeSelectTableCollection tables, ISqlContainer container)
				: base(container)
			{
				this._tables = tables;
			}
			#endregion

			#region Защищенные методы

			/// <summary>
			/// Добавляет указанный компонент в качестве операнда к текущему компоненту SQL и отменяет ранее кэшированный результат построения команды SQL.
			/// </summary>
			/// <param name="component">Компонент, для добавления к текущему компоненту SQL.</param>
			protected override void AddComponent(ISqlComponent component)
			{
				if (component is SqlCeSelectColumn || component is SqlCeValueComponent)
				{
					if (component == this.leftComponent)
					{
						if ((this.leftComponent.Site == null) || (this.leftComponent.Site.Container != this))
						{
							base.AddComponent(component);
						}
						return;
					}
					else
					{
						// Only the left operand goes through this path; the set members arrive
						// inside an SqlContainer handled by the base class.
						if (this.leftComponent == null)
						{
							this.leftComponent = component;
							base.AddComponent(component);
							return;
						}
						ExceptionHelper.ThrowComponentExists("component", component, this);
						return;
					}
				}
				else if (component is SqlComponent || component is SqlContainer)
				{
					base.AddComponent(component);
					return;
				}
				ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(SqlCeSelectColumn), typeof(SqlCeValueComponent), typeof(SqlComponent), typeof(SqlContainer));
			}

			/// <summary>
			/// Создает компонент выражения SQL для указанного значения.
			/// </summary>
			/// <returns>Компонент SQL, сонтентом которого является компонент выражения SQL.</returns>
			protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value)
			{
				// Unlike the other conditions, components are created in the container passed in,
				// so set members can belong to the operand collection rather than to this
				// condition.
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = value as Column;
					SqlCeSelectColumn sqlColumn = null;
					try
					{
						sqlColumn = this._tables[column.DataSchema].Columns[column];
						if (sqlColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					component = new LocalSqlCeSelectColumn(sqlColumn, container);
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				}
				else if (value is ISelect)
				{
					ExceptionHelper.ThrowInvalidComponent("value", value);
				}
				else
				{
					if (value != null)
					{
						this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
						component = new SqlCeValueComponent(this.SqlDbType, value, container);
					}
					else
					{
						this.SqlDbType = SqlDbType.NVarChar;
						component = new SqlCeValueComponent(this.SqlDbType, value, container);
					}
				}
				return component;
			}

			#endregion
		}

		#endregion
		#region Класс LikeCondition

		/// <summary>
		/// Представляет компонент вхождения шаблона в запросе выборки.
		/// </summary>
		public sealed new class LikeCondition : SqlCeWhere.LikeCondition
		{
			#region Закрытые поля

			/// <summary>
			/// Объект коллекции таблиц запроса выборки, связанных с текущим компонентом вхождения шаблона.
			/// </summary>
			private SqlCeSelectTableCollection _tables = null;

			#endregion
			#region Конструктор

			/// <summary>
			/// Создает новый экземпляр класса LikeCondition с указанными внутренними параметрами.
			/// </summary>
			/// <param name="tables">Объект коллекции таблиц запроса выборки.</param>
			/// <param name="container">Объект контейнера SQL.</param>
			public LikeCondition(SqlCeSelectTableCollection tables, ISqlContainer container)
				: base(container)
			{
				this._tables = tables;
			}
			#endregion

			#region Защищенные методы

			/// <summary>
			/// Добавляет указанный компонент в качестве операнда к текущему компоненту SQL и отменяет ранее кэшированный результат построения команды SQL.
			/// </summary>
			/// <param name="component">Компонент, для добавления к текущему компоненту SQL.</param>
			protected override void AddComponent(ISqlComponent component)
			{
				// LIKE keeps two slots, the tested value and then the pattern; a third column or
				// value operand throws ThrowTooManyOperands.
				if (component is SqlCeSelectColumn || component is SqlCeValueComponent)
				{
					if (component == this.leftComponent)
					{
						if ((this.leftComponent.Site == null) || (this.leftComponent.Site.Container != this))
						{
							base.AddComponent(component);
						}
						return;
					}
					else if (component == this.rightComponent)
					{
						if ((this.rightComponent.Site == null) || (this.rightComponent.Site.Container != this))
						{
							base.AddComponent(component);
						}
						return;
					}
					else
					{
						if (this.leftComponent == null)
						{
							this.leftComponent = component;
							base.AddComponent(component);
							return;
						}
						else if (this.rightComponent == null)
						{
							this.rightComponent = component;
							base.AddComponent(component);
							return;
						}
						ExceptionHelper.ThrowComponentExists("component", component, this);
						return;
					}
				}
				else if (component is SqlComponent)
				{
					base.AddComponent(component);
					return;
				}
				ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(SqlCeSelectColumn), typeof(SqlCeValueComponent), typeof(SqlComponent));
			}

			/// <summary>
			/// Создает компонент выражения SQL для указанного значения.
			/// </summary>
			/// <returns>Компонент SQL, сонтентом которого является компонент выражения SQL.</returns>
			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = value as Column;
					SqlCeSelectColumn sqlColumn = null;
					try
					{
						sqlColumn = this._tables[column.DataSchema].Columns[column];
						if (sqlColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					component = new LocalSqlCeSelectColumn(sqlColumn, this);
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				}
				else if (value is ISelect)
				{
					ExceptionHelper.ThrowInvalidComponent("value", value);
				}
				else
				{
					if (value != null)
					{
						this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
						component = new SqlCeValueComponent(this.SqlDbType, value, this);
					}
					else
					{
						this.SqlDbType = SqlDbType.NVarChar;
						component = new SqlCeValueComponent(this.SqlDbType, value, this);
					}
				}
				return component;
			}

			#endregion
		}

        #endregion
        #endregion
    }
}

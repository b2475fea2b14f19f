using System;
using System.Collections.Generic;
using System.Data;

using Telremex.Data.Common;
using Telremex.Collections.Generic;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// Specifies a cross join, which creates a set that has the same number of rows as the first input table,
    /// multiplied by the number of rows that the second input table has - 指定一個交叉聯結產生的集合，彼集合具有與第一輸入的資料表相同的行數，彼行數乘以第二輸入的資料表具有的行數
    /// </summary>
    public class OracleCrossJoin : CrossJoin
    {
        private ISqlComponent _component;
        private TableComponent _tableComponent;
        private Object _dataSchema;
        private CommandData _commandData;
        private SqlTextList _sqlList;
        private ParameterCollection _parameters;
        /// <summary>
        /// Gets schema of data source object - 取得資料來源物件的架構
        /// </summary>
        public Object DataSchema {
            get { return GetDataSchema(); }
        }
        /// <summary>
        /// Gets table component <see cref="OracleSelectTable"/> of cross join - 取得交叉聯結的資料表元件<see cref="OracleSelectTable"/>
        /// </summary>
        public OracleSelectTable TableComponent {
            get { return GetTableComponent() as OracleSelectTable; }
        }

        /// <summary>
        /// Constructor of OracleCrossJoin - OracleCrossJoin的建構式
        /// </summary>
        public OracleCrossJoin(Object dataSchema, ISqlContainer container)
        {
            // Collections must exist before SetDataSchema, because creating the table form can
            // register SQL and parameters into _commandData straight away.
            InitInstance();
            // The schema is set before the container, so the table form is created with this join
            // as its container while the join is not yet attached to an outer statement.
            SetDataSchema(dataSchema);
            SetSqlContainer(container);
        }

        /// <summary>
        /// Adds a specified component into cross join - 加入指定元件到交叉聯結中
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            // Re-adding the component already held is ignored, so no change event fires and
            // Changed is left alone.
            if (component != null && !component.Equals(_component)) {
                if (component is OracleSelectTable) {
                    SqlComponentChangedEventArgs ue = new SqlComponentChangedEventArgs(this);
                    ue.PropertyName = @"TableComponent";
                    // On the first assignment there is no old component, so the event carries only
                    // the new values.
                    if (_component != null) {
                        ue.OldChildComponent = _component;
                        ue.OldValue = _tableComponent.DataSchema;
                    }
                    _component = component;
                    // The site is created before the component is stored as the table, so the new
                    // table can find this join when it registers its SQL.
                    component.Site = CreateSqlSite(component);
                    _tableComponent = component as OracleSelectTable;
                    ue.NewChildComponent = _component;
                    ue.NewValue = _tableComponent.DataSchema;
                    SetChanged(true, ue);
                } else {
                    // Only one OracleSelectTable can be joined; any other component type fails
                    // with an exception instead of being ignored.
                    throw GetDataFactory().CreateSqlObjectException(@"Attempt to assign a table component to other object - 試圖分配資料表物件到其它物件", null);
                }
            }
        }
        /// <summary>
        /// Checks the cross join contains specified component - 檢查交叉聯結是否包含指定的元件
        /// </summary>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return (component != null) && (_component == component);
        }
        /// <summary>
        /// Removes a specified component from cross join - 移除交叉聯結中的指定元件
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool _ret = false;
            // Only the held component can be removed; any other argument returns false with no
            // event.
            if (component != null && _component == component) {
                SqlComponentChangedEventArgs ue = new SqlComponentChangedEventArgs(this);
                ue.PropertyName = @"TableComponent";
                ue.OldChildComponent = _component;
                ue.OldValue = _tableComponent.DataSchema;
                _component = null;
                _tableComponent = null;
                if (component.Site != null) {
                    component.Site = null;
                }
                _ret = true;
                SetChanged(true, ue);
            }
            return _ret;
        }

        /// <summary>
        /// Registers SQL text of specified component to cross join - 註冊指定元件的SQL陳述內文到交叉聯結
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool _ret = false;
            // SQL from anything but the current table is rejected, so a component that has been
            // removed cannot overwrite the join text.
            if (_component == component) {
                _commandData.SqlText = sql;
                _ret = true;
            }
            return _ret;
        }
        /// <summary>
        /// Register parameters of specified component to cross join - 註冊指定元件的參數集到交叉聯結
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool _ret = false;
            if (_component == component) {
                // Parameters are replaced rather than appended, so rebuilding the table never
                // leaves duplicate parameters.
                _commandData.Parameters.Clear();
                _commandData.Parameters.AddRange(parameters);
                _ret = true;
            }
            return _ret;
        }
        /// <summary>
        /// Processes command data of components then registers them into SQL container
        /// or cross join itself - 處理元件們的命令資料，接著向SQL容器或自己註冊它們
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool _ret = false;
            if (Changed) {
                ISqlContainer container = GetSqlContainer();
                // The lists are cleared before the build, so a failed table build leaves empty
                // text and nothing is registered.
                _sqlList.Clear();
                _parameters.Clear();
                if (_component != null) {
                    _ret = _component.SqlBuilder();
                }
                if (_ret) {
                    // The keyword is added before the table text, giving for example "CROSS JOIN"
                    // followed by the table's SQL, joined by SqlTextList.
                    _sqlList.Add(@"CROSS JOIN");
                    _sqlList.Add(_commandData.SqlText);
                    _parameters.AddRange(_commandData.Parameters);
                    if (container != null) {
                        container.RegisterSql(this, _sqlList.ToString());
                        container.RegisterParameter(this, _parameters.ToArray());
                    }
                }
                // Changed is reset even when the build fails, so the next call returns true
                // without rebuilding until something changes again.
                Changed = false;
            } else {
                // With nothing changed, the last registered text is treated as still valid.
                _ret = true;
            }
            return _ret;
        }

        /// <summary>
        /// When overridden in a derived class, creates and returns a table form
        /// using a specified schema of data source object and a SQL container - 當被繼承時，使用指定的資料來源物件架構以及SQL容器來建立並傳回一個資料表表單
        /// </summary>
        protected virtual ISqlComponent CreateTableForm(Object dataSchema, ISqlContainer container)
        {
            return GetDataFactory().CreateTableForm(dataSchema, container);
        }
        /// <summary>
        /// When overridden in a derived class, gets collection of <see cref="SqlComponentCollection"/>
        /// provided in cross join - 當被繼承時，取得交叉聯結中提供的<see cref="SqlComponentCollection"/>元件的集合
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // With no table set, the collection holds one null entry.
            return new SqlComponentCollection(new ISqlComponent[] {
                _component
            });
        }
        /// <summary>
        /// Gets schema of data source object - 取得資料來源物件的架構
        /// </summary>
        protected virtual Object GetDataSchema()
        {
            return _dataSchema;
        }
        /// <summary>
        /// Gets table component from cross join - 取得交叉聯結的資料表元件
        /// </summary>
        protected override TableComponent GetTableComponent()
        {
            return _tableComponent;
        }
        /// <summary>
        /// Gets owner data factory of components - 取得元件們的擁有者資料工廠
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// Sets schema of data source object - 設定資料來源物件的架構
        /// </summary>
        protected virtual void SetDataSchema(Object dataSchema)
        {
            // Setting the same schema again does nothing, so no table form is rebuilt and no event
            // fires.
            if (_dataSchema != dataSchema) {
                _dataSchema = dataSchema;
                if (_dataSchema != null) {
                    CreateTableForm(_dataSchema, this);
                } else {
                    // Clearing the schema detaches the current table; when none is held this
                    // passes null and does nothing.
                    RemoveComponent(_component);
                }
            }
        }
        /// <summary>
        /// Initializes instance of some properties - 初始化某些屬性的實體
        /// </summary>
        protected virtual void InitInstance()
        {
            _commandData = new CommandData();
            _sqlList = new SqlTextList();
            _parameters = new ParameterCollection();
        }
    }
}

using System;
using System.Collections.Generic;

using Telremex.Data.Common;
using Telremex.Collections.Generic;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// Serves Oracle , and specify a set of values - Oracle使用
    /// </summary>
    public partial class OracleInsertValues : InsertValuesComponent
    {
        private OracleInsertColumnCollection _columns;
        private Dictionary<ISqlComponent, CommandData> _commandDataMap;
        private SqlTextList _sqlList;
        private ParameterCollection _parameters;
        /// <summary>
        /// Gets collection of <see cref="OracleInsertColumn"/> currently selected by insert values - 取得目前插入值所選擇的<see cref="OracleInsertColumn"/>集合
        /// </summary>
        public OracleInsertColumnCollection Columns {
            get { return GetSelectedColumns() as OracleInsertColumnCollection; }
        }
        /// <summary>
        /// Gets data factory of components - 取得元件們的資料工廠
        /// </summary>
        internal OracleDataFactory DataFactory {
            get { return GetDataFactory() as OracleDataFactory; }
        }

        /// <summary>
        /// Constructor of OracleInsertValues - OracleInsertValues建構式
        /// </summary>
        public OracleInsertValues(OracleInsertColumnCollection columns, ISqlContainer container)
        {
            InitInstance();
            SetInsertColumns(columns);
            SetSqlContainer(container);
        }

        /// <summary>
        /// Processes command data of components or itself contents then registers them into SQL container - 處理元件們或本身的命令資料內容資料，接著向SQL容器註冊它
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool _ret = false;
            if (Changed) {
                _commandDataMap.Clear();
                _sqlList.Clear();
                _parameters.Clear();
                // With no columns, nothing is registered and false is returned, so no "VALUES ()"
                // clause is ever produced.
                if (((IColumnCollection)_columns).Count > 0) {
                    SqlTextList columnList = new SqlTextList(@",");
                    CommandData commandData = null;
                    // The map is filled in column order, and the values are read back in the same
                    // insertion order to match the column list.
                    foreach (OracleInsertColumn column in _columns.InnerList) {
                        commandData = CreateColumnCommandData(column, column.InsertValue);
                        // Add throws on a duplicate key, so the same column appearing twice in the
                        // collection makes the build fail.
                        _commandDataMap.Add(column, commandData);
                    }
                    foreach (KeyValuePair<ISqlComponent, CommandData> _pair in _commandDataMap) {
                        // Columns with empty SQL text are skipped, so they add no empty slot
                        // between commas.
                        if (String.IsNullOrEmpty(_pair.Value.SqlText) == false) {
                            columnList.Add(_pair.Value.SqlText);
                        }
                        if (_pair.Value.Parameters != null) {
                            _parameters.AddRange(_pair.Value.Parameters);
                        }
                    }
                    // For two columns giving ":a" and ":b", this produces "VALUES" "(" ":a,:b"
                    // ")", joined by SqlTextList.
                    _sqlList.Add(@"VALUES");
                    _sqlList.Add(@"(");
                    _sqlList.Add(columnList.ToString());
                    _sqlList.Add(@")");
                    if (GetSqlContainer() != null) {
                        GetSqlContainer().RegisterSql(this, _sqlList.ToString());
                        GetSqlContainer().RegisterParameter(this, _parameters.ToArray());
                    }
                    _ret = true;
                }
                // Changed is reset even when there are no columns, so adding columns later must
                // set Changed again before a rebuild happens.
                Changed = false;
            } else {
                _ret = true;
            }
            return _ret;
        }
        /// <summary>
        /// When overridden in a derived class, gets owner data factory of components - 當被繼承時，取得元件們的擁有者資料工廠
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }
        /// <summary>
        /// When overridden in a derived class, gets collection of <see cref="InsertColumn"/> currently selected by insert values - 當被繼承時，取得目前插入值所選擇的<see cref="InsertColumn"/>集合
        /// </summary>
        protected override InsertColumnCollection GetSelectedColumns()
        {
            return _columns;
        }

        /// <summary>
        /// Sets collection of <see cref="OracleInsertColumn"/> will be selected by insert values - 設定插入值將要選擇的<see cref="OracleInsertColumn"/>集合
        /// </summary>
        protected virtual void SetInsertColumns(OracleInsertColumnCollection columns)
        {
            if (_columns != columns) {
                _columns = columns;
                // Only a different collection instance marks a rebuild; changes inside the same
                // collection are picked up through ColumnsComponentChanged.
                Changed = true;
            }
        }
        /// <summary>
        /// Sets SQL container - 設定SQL容器
        /// </summary>
        protected override void SetSqlContainer(ISqlContainer container)
        {
            base.SetSqlContainer(container);
            ISqlSite site = GetSqlSite();
            // The handler is attached each time a site container broadcasts changes; it is never
            // detached here, so setting the container again can subscribe twice.
            if (site != null && site.Container is IBroadcastSqlContainerChanged) {
                ((IBroadcastSqlContainerChanged)site.Container).SqlComponentChanged += new SqlComponentChangedEventHandler(ColumnsComponentChanged);
            }
        }
        /// <summary>
        /// When columns changed then response - 被欄位有改變時有所反應
        /// </summary>
        protected virtual void ColumnsComponentChanged(ISqlContainer sender, SqlComponentChangedEventArgs e)
        {
            // Only changes raised by a column collection force a rebuild; other component changes
            // in the container are ignored.
            if (e != null && e.SqlComponent is OracleInsertColumnCollection) {
                Changed = true;
            }
        }
        /// <summary>
        /// Initializes instance of some properties - 初始化某些屬性的實體
        /// </summary>
        protected virtual void InitInstance()
        {
            _commandDataMap = new Dictionary<ISqlComponent, CommandData>();
            _sqlList = new SqlTextList();
            _parameters = new ParameterCollection();
        }
    }
}

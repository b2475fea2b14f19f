/*
 * Defines an abstract UPDATE operation. Its public properties and its explicit IUpdate and
 * ISqlMapper members all forward to protected methods, so a subclass supplies the columns, table,
 * WHERE clause, provider name and version, SQL building and execution. Because of that, the
 * interface views and the public properties return whatever the same overrides produce. The only
 * state held here is the connection string, which is filled from the table component's mapped
 * connection string when nothing has been set.
 */
namespace Telremex.Data.Common
{
    /// <summary>
    /// æ•°æ®æ›´æ–°æŽ¥å£ã€‚
    /// </summary>
    public abstract class Update : SqlComponentContainerBase, IUpdate
    {
        #region IUpdate Members

        /// <summary>
        /// èŽ·å–è¦æ›´æ–°çš„åˆ—ã€‚
        /// </summary>
        public UpdateColumnCollection Columns
        {
            get
            {
                // Each read calls GetColumns again and nothing is cached here, so the subclass
                // decides whether repeated reads return the same collection.
                return GetColumns();
            }
        }


        /// <summary>
        /// èŽ·å–è¦æ›´æ–°çš„è¡¨ã€‚
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public TableComponent Table
        {
            get
            {
                return GetTableComponent();
            }
        }


        /// <summary>
        /// èŽ·å–æ›´æ–°æ¡ä»¶ï¼Œå³<c>WHERE</c>å­å¥ã€‚
        /// </summary>
        public Where Where
        {
            get
            {
                return GetWhere();
            }
        }


        /// <summary>
        /// èŽ·å–æˆ–è®¾ç½®æ•°æ®åº“è¿žæŽ¥å­—ç¬¦ä¸²ã€‚
        /// </summary>
        /// <value>æ•°æ®åº“è¿žæŽ¥å­—ç¬¦ä¸²ã€‚</value>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string ConnectionString
        {
            get
            {
                return GetConnectionString();
            }
            set
            {
                SetConnectionString(value);
            }
        }

        #endregion
        

        #region Members

        /// <summary>
        /// Empty means no connection string has been chosen yet, and so does null after a set. In
        /// both cases GetConnectionString falls back to the table's mapped value.
        /// </summary>
        private string connectionString = string.Empty;

        #endregion


        #region Methods

        /// <summary>
        /// åˆå§‹åŒ–<see cref="Update"/>ç±»çš„æ–°å®žä¾‹ã€‚
        /// </summary>
        public Update()
            : base()
        {
        }

        
        /// <summary>
        /// èŽ·å–æ•°æ®åº“è¿žæŽ¥å­—ç¬¦ä¸²ã€‚
        /// </summary>
        /// <returns>æ•°æ®åº“è¿žæŽ¥å­—ç¬¦ä¸²ã€‚</returns>
        protected virtual string GetConnectionString()
        {
            // The fallback runs only while the field is null or empty, and it copies the table's
            // value into the field. Later changes to the table's mapped connection string are
            // therefore not seen until the setter clears the field again.
            if (string.IsNullOrEmpty(connectionString))
            {
                TableComponent table = GetTableComponent();
                // When there is no table, or the table has no mapped string, the field is returned
                // unchanged and may still be empty or null.
                if (table != null
                    && !string.IsNullOrEmpty(table.MappedConnectionString))
                {
                    connectionString = table.MappedConnectionString;
                }
            }
            return connectionString; 
        }


        /// <summary>
        /// è®¾ç½®æ•°æ®åº“è¿žæŽ¥å­—ç¬¦ä¸²ã€‚
        /// </summary>
        protected virtual void SetConnectionString(string value)
        {
            // Stores the value as given, with no checks. Setting null or empty turns the fallback
            // back on: for example, setting an empty string after a read makes the next read copy
            // the table's string again.
            connectionString = value; 
        }
        #endregion


        #region Functions

        /// <summary>
        /// èŽ·å–æ›´æ–°æ—¶çš„æ•°æ®åº“æä¾›ç¨‹åºåç§°ã€‚
        /// </summary>
        /// <returns>æ›´æ–°æ—¶çš„<see cref="ProviderName"/>å€¼ã€‚</returns>
        protected abstract ProviderName GetProviderName();


        /// <summary>
        /// èŽ·å–æ›´æ–°ç‰ˆæœ¬å·ã€‚
        /// </summary>
        /// <returns>æ›´æ–°ç‰ˆæœ¬å·ã€‚</returns>
        protected abstract object GetProviderVersion();


        /// <summary>
        /// èŽ·å–è¦æ›´æ–°çš„åˆ—ã€‚
        /// </summary>
        /// <returns>æ›´æ–°åˆ—ã€‚</returns>
        protected abstract UpdateColumnCollection GetColumns();


        /// <summary>
        /// èŽ·å–è¦æ›´æ–°çš„è¡¨ã€‚
        /// </summary>
        /// <returns>æ•°æ®è¡¨ã€‚</returns>
        protected abstract TableComponent GetTableComponent();


        /// <summary>
        /// èŽ·å–æ›´æ–°æ¡ä»¶ã€‚
        /// </summary>
        /// <returns>æ›´æ–°æ¡ä»¶ã€‚</returns>
        protected abstract Where GetWhere();


        /// <summary>
        /// è®¾ç½®æ›´æ–°ç‰ˆæœ¬å·ã€‚
        /// </summary>
        /// <param name="value">æ•°æ®åº“æä¾›ç¨‹åºç‰ˆæœ¬å·ã€‚</param>
        protected abstract void SetProviderVersion(object value);


        /// <summary>
        /// æ˜ å°„å¹¶æž„é€ SQLè¯­å¥ã€‚
        /// </summary>
        /// <returns>ä¸€ä¸ªå¸ƒå°”å€¼ï¼Œè¯¥å€¼æŒ‡ç¤ºæˆåŠŸä¸Žå¦ã€‚</returns>
        protected abstract bool MapperSqlBuilder();

        /// <summary>
        /// æ‰§è¡Œæ•°æ®æ›´æ–°ã€‚
        /// </summary>
        /// <returns><c>UPDATE</c>è¯­å¥æ‰§è¡Œè¿”å›žå€¼ã€‚</returns>
        public abstract int Execute();

        #endregion


        #region IUpdate Members

        /// <summary>
        /// These explicit interface members call the same protected methods as the public
        /// properties, so one override changes both views at once.
        /// </summary>
        IColumnCollection IUpdate.Columns
        {
            get
            {
                return GetColumns();
            }
        }


        ITableComponent IUpdate.Table
        {
            get
            {
                return GetTableComponent();
            }
        }


        IWhere IUpdate.Where
        {
            get
            {
                return GetWhere();
            }
        }

        #endregion

        #region ISqlMapper Members

        /// <summary>
        /// ProviderName and ProviderVersion are reachable only through ISqlMapper or the protected
        /// methods, because the class has no public properties for them.
        /// </summary>
        ProviderName ISqlMapper.ProviderName
        {
            get 
            {
                return GetProviderName();
            }
        }


        object ISqlMapper.ProviderVersion
        {
            get
            {
                return GetProviderVersion();
            }
            set
            {
                SetProviderVersion(value);
            }
        }


        /// <summary>
        /// Shares the connection string field with the public ConnectionString property, so a value
        /// set through either one is read back by both.
        /// </summary>
        string ISqlMapper.ConnectionString
        {
            get
            {
                return GetConnectionString();
            }
            set
            {
                SetConnectionString(value);
            }
        }

        #endregion
    }
}

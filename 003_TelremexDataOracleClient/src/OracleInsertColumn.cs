/*
 * Represents one column of an Oracle insert statement. Every constructor reads the casting
 * modifier name from DataFactories. When the column is marked changed, ComponentSqlBuilder reports
 * its name to the enclosing container, or an empty string when no OracleInsertTable is attached.
 */
using System.Data.OracleClient;

using Telremex.Data.Common;
using Telremex.Data.OracleClient.Sql;

namespace Telremex.Data.OracleClient
{
    public class OracleInsertColumn : ColumnComponent
    {
        #region 字段成员

        #region castingModifierName
        /// <summary>
        /// Set by InitInstance during construction; empty before that.
        /// </summary>
        private string castingModifierName = string.Empty;
        #endregion

        #endregion

        #region 构造函数

        protected internal OracleInsertColumn(OracleInsertColumn column,
                                              ISqlContainer container)
            : base(column, container)
        {
            InitInstance();
        }

        protected internal OracleInsertColumn(OracleInsertColumn column,
                                              ISqlContainer container,
                                              bool isTablePrefix)
            : base(column, container, isTablePrefix)
        {
            InitInstance();
        }

        protected internal OracleInsertColumn(Column column,
                                              OracleInsertTable table,
                                              ISqlContainer container)
            : base(column, table, container)
        {
            InitInstance();
        }

        protected internal OracleInsertColumn(Column column,
                                              OracleInsertTable table,
                                              ISqlContainer container,
                                              bool isTablePrefix)
            : base(column, table, container, isTablePrefix)
        {
            InitInstance();
        }
        #endregion


        #region 属性

        #region Table
        public OracleInsertTable Table
        {
            get
            {
                // Null when the attached table is not an OracleInsertTable.
                return GetTable() as OracleInsertTable;
            }
            internal set
            {
                SetTable(value);
            }
        }
        #endregion

        #region CastingModifierName
        internal string CastingModifierName
        {
            get
            {
                return castingModifierName;
            }
        }
        #endregion

        #region ModifierName
        internal string ModifierName
        {
            get
            {
                // Goes through the virtual GetName, so an override there changes what gets
                // registered.
                return GetName();
            }
        }
        #endregion

        #endregion


        #region SqlBuilder

        #region GetName
        internal virtual string GetName()
        {
            // The name is returned only while a table is attached. For example, a column "ID" on
            // an OracleInsertTable yields "ID", and a detached one yields "".
            if (null != Table)
            {
                return this.Name;
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion

        #region ComponentSqlBuilder
        protected override bool ComponentSqlBuilder()
        {
            bool isSucceed = false;

            // An unchanged column returns true without registering again.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                // Without a container nothing is registered, yet Changed is still cleared below.
                // The name is then sent only after the next change.
                if (null != container)
                {
                    container.RegisterSql(this, this.ModifierName);
                }

                // This build cannot fail, so it always returns true.
                isSucceed = true;
                Changed = false;
            }
            else
            {
                isSucceed = true;
            }

            return isSucceed;
        }
        #endregion

        #endregion

        protected virtual void InitInstance()
        {
            // Every constructor runs this, so each column reads the name once, when it is created.
            castingModifierName = DataFactories.GetCastingModifierName();
        }
    }
}

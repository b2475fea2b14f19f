/*
 * Represents one INNER JOIN clause of an Oracle query as a container with two children: a joined
 * table built from a data schema and an ON condition. The children report their SQL text and
 * parameters back through RegisterSql and RegisterParameter, which store them in tableCommands and
 * onCommands. When Changed is set, ComponentSqlBuilder builds the table first and then the
 * condition. It puts their text after "INNER JOIN", appends their parameters in the same order and
 * passes both to the enclosing container. Adding or removing either child, or a change broadcast
 * from one, sets Changed so that the next build runs again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OracleClient;
using System.Linq;

using Telremex.Data.Common;
using Telremex.Data.OracleClient.Sql;

namespace Telremex.Data.OracleClient
{
    public class OracleInnerJoin : InnerJoin
    {
        #region 字段成员

        #region schema
        /// <summary>
        /// The current data schema. SetDataSchema compares it by reference, so only a different
        /// object recreates the table.
        /// </summary>
        private object schema = null;
        #endregion

        #region tableForm
        /// <summary>
        /// Holds the same child as tableComponent, typed as ISqlComponent. AddComponent and
        /// RemoveComponent set and clear both fields together, and the other methods compare
        /// against this one.
        /// </summary>
        private ISqlComponent tableForm = null;
        #endregion

        #region tableComponent
        private TableComponent tableComponent = null;
        #endregion

        #region tableCommands
        /// <summary>
        /// The SQL text and parameters that the table child last reported through RegisterSql and
        /// RegisterParameter. ComponentSqlBuilder reads them when it assembles the clause.
        /// </summary>
        private CommandData tableCommands = null;
        #endregion

        #region onCondition
        /// <summary>
        /// The ON child. It stays null when the container is not an OracleSelectTableCollection,
        /// and while it is null every build fails.
        /// </summary>
        private Telremex.Data.Common.On onCondition = null;
        #endregion

        #region onCommands
        /// <summary>
        /// The SQL text and parameters that the ON child last reported.
        /// </summary>
        private CommandData onCommands = null;
        #endregion

        #region parameters
        /// <summary>
        /// The parameters of the assembled clause. They are cleared at the start of each dirty
        /// build, so they are empty after a build that fails.
        /// </summary>
        private ParameterCollection parameters = null;
        #endregion

        #region sqlText
        /// <summary>
        /// The text fragments of the assembled clause. Like parameters, they are cleared at the
        /// start of each dirty build.
        /// </summary>
        private SqlText sqlText = null;
        #endregion
        #endregion

        #region 属性

        #region DataSchema
        public object DataSchema
        {
            get
            {
                return GetDataSchema();
            }
            set
            {
                SetDataSchema(value);
            }
        }
        #endregion

        #region TableComponent
        public OracleSelectTable TableComponent
        {
            get
            {
                // Null when no table is attached. AddComponent only ever stores an
                // OracleSelectTable here.
                return GetTableComponent() as OracleSelectTable;
            }
        }
        #endregion

        #region On
        public OracleJoinOn On
        {
            get
            {
                // Null until an OracleJoinOn has been added.
                return GetOnCondition() as OracleJoinOn;
            }
        }
        #endregion

        #endregion

        #region 构造函数

        public OracleInnerJoin(object dataSchema,
                               ISqlContainer container)
        {
            // The order matters here. InitInstance creates the command holders before
            // SetDataSchema starts creating the table. CreateOnComponent reads the container, so
            // it has to come after SetSqlContainer.
            InitInstance();
            SetDataSchema(dataSchema);
            SetSqlContainer(container);

            // The returned condition is discarded here. OracleJoinOn receives this join as its
            // second argument.
            CreateOnComponent();
        }
        #endregion

        #region 方法

        #region Component manage
        #region AddComponent
        protected override void AddComponent(ISqlComponent component)
        {
            // The table is replaced only when a different OracleSelectTable is given. Re-adding
            // the current table skips this branch and, unless it is also an OracleJoinOn, reaches
            // the exception.
            if ((component is OracleSelectTable) && (!component.Equals(tableForm)))
            {
                SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                arg.PropertyName = "TableComponent";
                // On the first add there is no old table, so the event's old fields stay unset.
                // The old schema is read before tableComponent is overwritten.
                if (null != tableForm)
                {
                    arg.OldChildComponent = tableForm;
                    arg.OldValue = tableComponent.DataSchema;
                }

                tableForm = component;
                component.Site = CreateSqlSite(component);
                tableComponent = component as OracleSelectTable;

                arg.NewChildComponent = tableForm;
                arg.NewValue = tableComponent.DataSchema;

                // A table swap raises a "TableComponent" change carrying the old and new schemas.
                // A new condition below only sets Changed, with no event data.
                SetChanged(true, arg);
            }
            else if (component is OracleJoinOn)
            {
                onCondition = component as OracleJoinOn;
                component.Site = CreateSqlSite(component);

                Changed = true;
            }
            else
            {
                // Any other type, including null (the "is" checks fail for null), is rejected with
                // an exception.
                throw GetDataFactory().CreateSqlObjectException(SqlComponentName.On,
                                                                                SqlObjectState.Exclude,
                                                                                "[OracleInnerJoin] AddComponent(component : ISqlComponent) type error.");
            }
        }
        #endregion

        #region ContainsComponent
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Null never counts as contained, even while one of the slots is empty and holds null.
            if ((null != component)
                && ((component == tableForm)
                    || (component == onCondition)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region RemoveComponent
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool succeed = false;

            if (null != component)
            {
                // Removing the table clears both typed references and raises a "TableComponent"
                // change with the old schema and no new child.
                if (tableForm == component)
                {
                    SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "TableComponent";
                    arg.OldChildComponent = tableForm;
                    arg.OldValue = tableComponent.DataSchema;

                    tableForm = null;
                    tableComponent = null;

                    if (null != component.Site)
                    {
                        component.Site = null;
                    }

                    succeed = true;
                    SetChanged(true, arg);
                }
                else if (onCondition == component)
                {
                    onCondition = null;
                    succeed = true;
                    Changed = true;
                }

                // A component that is neither child gives false and leaves Changed untouched.
                if (succeed)
                {
                    if (null != component.Site)
                    {
                        component.Site = null;
                    }

                    Changed = true;
                }
            }

            return succeed;
        }
        #endregion
        #endregion

        #region ComponentContainerManager
        #region RegisterSql
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool succeed = false;
            // Called with a child's SQL. The text is stored only for the matching child; any other
            // component gets false and nothing is stored.
            if (tableForm == component)
            {
                tableCommands.SqlText = sql;

                succeed = true;
            }
            else if (onCondition == component)
            {
                onCommands.SqlText = sql;

                succeed = true;
            }

            return succeed;
        }
        #endregion

        #region RegisterParameter
        protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters)
        {
            bool succeed = false;
            if (tableForm == component)
            {
                // Clear runs before AddRange so that each report replaces the previous set instead
                // of accumulating across builds.
                tableCommands.Parameters.Clear();
                tableCommands.Parameters.AddRange(parameters);

                succeed = true;
            }
            else if (onCondition == component)
            {
                onCommands.Parameters.Clear();
                onCommands.Parameters.AddRange(parameters);

                succeed = true;
            }

            return succeed;
        }
        #endregion

        #region BroadcastComponentChanged
        /// <summary>
        /// 当容器内任一元素发生变化时, 容器将给所有元素发送此消息.
        /// </summary>
        /// <param name="component">发生了变化的元素.</param>
        /// <param name="arg">元素的变化内容.</param>
        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
        {
            // A change in either child only marks this join dirty, and the rebuild waits for the
            // next ComponentSqlBuilder. Changes from other components are ignored.
            if (tableForm == component)
            {
                Changed = true;
            }
            else if (onCondition == component)
            {
                Changed = true;
            }
        }
        #endregion

        #region ComponentSqlBuilder
        protected override bool ComponentSqlBuilder()
        {
            bool isSucceed = false;

            // When nothing has changed, it returns true without rebuilding or registering again,
            // so the container keeps what was last registered.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                sqlText.Clear();
                parameters.Clear();

                // Without both table and condition nothing is registered and the result is false,
                // and Changed stays set, so later builds try again.
                if ((null != tableForm)
                    && (null != onCondition))
                {
                    // The condition is built only if the table built successfully.
                    isSucceed = tableForm.SqlBuilder();
                    if (isSucceed)
                    {
                        isSucceed = ((ISqlComponent)onCondition).SqlBuilder();
                    }

                    if (isSucceed)
                    {
                        // For table text A and condition text B, the fragments are "INNER JOIN", A
                        // and B, in that order. How they are joined depends on SqlText.ToString.
                        sqlText.Add("INNER JOIN");
                        sqlText.Add(tableCommands.SqlText);
                        sqlText.Add(onCommands.SqlText);

                        // The parameters follow the same order as the text: the table's first,
                        // then the condition's.
                        parameters.AddRange(tableCommands.Parameters);
                        parameters.AddRange(onCommands.Parameters);

                        // Without a container the build still succeeds and Changed is cleared, but
                        // nothing is passed on.
                        if (null != container)
                        {
                            container.RegisterSql(this, sqlText.ToString());
                            container.RegisterParameter(this, parameters.ToArray());
                        }
                    }
                }

                // Cleared only after a successful build, so every failed build is reported.
                if (isSucceed)
                {
                    Changed = false;
                }
            }
            else
            {
                isSucceed = true;
            }

            return isSucceed;
        }
        #endregion
        #endregion

        #region CreateTableForm
        protected virtual ISqlComponent CreateTableForm(object dataSchema,
                                                    ISqlContainer container)
        {
            // Delegates to the Oracle factory, with this join as the container. SetDataSchema
            // ignores the returned component.
            return GetDataFactory().CreateTableForm(dataSchema, container);
        }
        #endregion

        #region GetSqlComponentCollection
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // There are always two slots, table first, and either one may be null when that child
            // is missing.
            ISqlComponent[] components = new ISqlComponent[] { tableForm, onCondition };

            return new SqlComponentCollection(components);
        }
        #endregion

        #region GetDataSchema
        protected virtual object GetDataSchema()
        {
            return schema;
        }
        #endregion

        #region GetOnCondition
        protected override Telremex.Data.Common.On GetOnCondition()
        {
            return onCondition;
        }
        #endregion

        #region GetTableComponent
        protected override Telremex.Data.Common.TableComponent GetTableComponent()
        {
            return tableComponent;
        }
        #endregion

        #region GetDataFactory
        protected override DataFactory GetDataFactory()
        {
            // Every exception and table form this class creates comes from
            // OracleDataFactory.Instance.
            return OracleDataFactory.Instance;
        }
        #endregion

        #region SetDataSchema
        protected virtual void SetDataSchema(object dataSchema)
        {
            // The same object is a no-op. A non-null schema builds a new table through
            // CreateTableForm. Null removes the current table, and RemoveComponent returns false
            // if there is none.
            if (schema != dataSchema)
            {
                schema = dataSchema;

                if (null != schema)
                {
                    CreateTableForm(schema, this);
                }
                else
                {
                    RemoveComponent(tableForm);
                }
            }
        }
        #endregion

        #region CreateOnComponent
        protected virtual Telremex.Data.Common.On CreateOnComponent()
        {
            Telremex.Data.Common.On condition = null;

            // The condition needs the surrounding collection of joined tables. Any other container
            // type leaves the result null.
            OracleSelectTableCollection joins = GetSqlContainer() as OracleSelectTableCollection;
            if (null != joins)
            {
                condition = new OracleJoinOn(joins, this);
            }

            return condition;
        }
        #endregion

        #region InitInstance
        protected virtual void InitInstance()
        {
            // Creates one holder per child plus the clause buffers. They must exist before
            // RegisterSql, RegisterParameter or ComponentSqlBuilder use them.
            tableCommands = new CommandData();
            onCommands = new CommandData();
            sqlText = new SqlText();

            parameters = new ParameterCollection();
        }
        #endregion
        #endregion
    }
}

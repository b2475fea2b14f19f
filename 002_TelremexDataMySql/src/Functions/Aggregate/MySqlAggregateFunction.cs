/*
 * Builds the SQL for a MySQL aggregate call of the form NAME(argument) AS return-column and hands
 * the text and its parameters to an enclosing container. The constructors run a fixed sequence:
 * allocate buffers, store the name and argument, create the argument component, derive a return
 * column, create its component, then attach to the container. Child components report their SQL
 * and parameters back through RegisterSql and RegisterParameter, which store them in two
 * CommandData slots. ComponentSqlBuilder then rebuilds the children, joins their stored text, and
 * passes the result upward. The Changed flag decides whether any rebuilding happens at all.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.MySql.Columns;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Expressions;
using Telremex.Data.MySql.Tables;
using MySql.Data.MySqlClient;

namespace Telremex.Data.MySql.Functions.Aggregate
{
    public abstract class MySqlAggregateFunction : AggregateFunction
    {
        /// <summary>
        /// Column component used for the AS part of the aggregate; it reports its own CommandText
        /// to the container instead of composing it from parts.
        /// </summary>
        protected class ReturnColumnComponent : MySqlSelectColumn
        {
            #region Constructors

            public ReturnColumnComponent(Column schema, MySqlSelectTable table, ISqlContainer container) :
                base(schema, table, container)
            { }

            #endregion // Constructors

            #region Methods

            /// <summary>
            /// Build sql.
            /// </summary>    
            protected override bool ComponentSqlBuilder()
            {
                // When Changed is set, the current CommandText is pushed to the container before
                // the flag is cleared. Both branches return true, so this component never makes
                // its parent's build fail.
                bool result = false;

                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();

                    if (container != null)
                    {
                        container.RegisterSql(this, this.CommandText);
                    }

                    result = true;
                    this.Changed = false;
                }
                else
                {
                    result = true;
                }

                return result;
            }

            /* internal override methods */

            internal override string GetAliasName()
            {
                // The alias takes the form prefix.Name.UniqueID. For example, a container named
                // SUM, a column Name of price and UniqueID 7 give "SUM.price.7". Without a prefix
                // the result is "price.7".
                string tableName = this.GetTableName();

                if (string.IsNullOrEmpty(tableName))
                {
                    return String.Format("{0}.{1}", this.Name, this.ColumnSchema.UniqueID);
                }

                return String.Format("{0}.{1}.{2}", tableName, this.Name, this.ColumnSchema.UniqueID);
            }

            /* internal virtual methods */

            internal virtual string GetTableName()
            {
                // Returns the enclosing aggregate's name, not a table name, or an empty string
                // when the container is not a MySqlAggregateFunction.
                string name = string.Empty;

                MySqlAggregateFunction function = this.GetSqlContainer() as MySqlAggregateFunction;

                if (function != null)
                {
                    name = function.GetName();
                }

                return name;
            }

            #endregion // Methods
        }

        #region Fields

        /// <summary>
        /// Holds the SQL text and parameters that the argument component registers through
        /// RegisterSql and RegisterParameter.
        /// </summary>
        private CommandData m_paramData = null;        
        private ISqlComponent m_paramComponent = null;
        private object m_param = null;
        
        /// <summary>
        /// Same as above, but for the return column component.
        /// </summary>
        private CommandData m_returnData = null;
        private ColumnComponent m_returnComponent = null;
        /// <summary>
        /// Column schema for the result: either a clone of the argument column or a generated
        /// RETURN column, set by InitReturn.
        /// </summary>
        private object m_tmpReturn = null;

        private MySqlSelectTableCollection m_tables = null;

        private string m_name = String.Empty;

        /// <summary>
        /// Scratch buffers that are cleared and refilled on each build of this function.
        /// </summary>
        private SqlTextBuilder m_sqlTexts = null;
        private ParameterCollection m_parameters = null;

        internal bool HasParameter
        {
            get
            {
                // Returns true unconditionally, whatever the argument is.
                return true;
            }
        }

        internal object TMPParameter
        {
            get
            {
                return m_param;
            }
        }

        internal object TMPReturn
        {
            get
            {
                return m_tmpReturn;
            }
        }

        internal MySqlSelectTableCollection Tables
        {
            get
            {
                return m_tables;
            }
            set
            {
                // Only a different collection triggers work. For a column argument, the old
                // argument component is detached (Site set to null) before a new one is created
                // against the new tables.
                if (m_tables != value)
                {
                    m_tables = value;

                    if (m_param is Column)
                    {
                        ISqlComponent previous = m_paramComponent;
                        m_paramComponent = null;

                        if (previous != null)
                        {
                            previous.Site = null;
                        }

                        this.CreateParameterComponents();
                    }
                }
            }
        }

        #endregion // Fields

        #region Constructors

        public MySqlAggregateFunction(string name, object param, ISqlContainer container)
        {
            // The order matters. InitInstance must run first because the registration callbacks
            // write into m_paramData and m_returnData. InitReturn must run before
            // CreateReturnComponent, which reads m_tmpReturn. The container is attached last.
            this.InitInstance();
            this.SetName(name);
            this.SetParameters(param);
            this.CreateParameterComponents();
            this.InitReturn();
            this.CreateReturnComponent();
            this.SetSqlContainer(container);
        }

        public MySqlAggregateFunction(string name, Column param, MySqlSelectTableCollection tables, ISqlContainer container)
        {
            this.InitInstance();
            this.SetName(name);
            // Stores the tables along with the column, so CreateParameterComponents can resolve
            // the column's source table.
            this.SetParameters(param, tables);
            this.CreateParameterComponents();
            this.InitReturn();
            this.CreateReturnComponent();
            this.SetSqlContainer(container);
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Returns MySqlDataFactory.Instance.
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            return MySqlDataFactory.Instance;
        }
                
        /// <summary>
        /// Return all the sql components objects.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Includes only the slots that are filled, so the collection may hold zero, one or two
            // components.
            List<ISqlComponent> list = new List<ISqlComponent>();

            if (m_paramComponent != null)
            {
                list.Add(m_paramComponent);
            }

            if (m_returnComponent != null)
            {
                list.Add(m_returnComponent);
            }

            return new SqlComponentCollection(list.ToArray());
        }

        protected override string GetName()
        {
            return m_name;
        }

        protected override object[] GetParameters()
        {
            return new object[] { m_param };
        }

        protected override ISqlComponent[] GetParameterComponents()
        {
            // Unlike GetSqlComponentCollection, this returns a one-element array even when the
            // slot is null.
            return new ISqlComponent[] { m_paramComponent };
        }

        protected override object GetReturn()
        {
            return m_tmpReturn;
        }

        protected override ColumnComponent GetReturnComponent()
        {
            return m_returnComponent;
        }

        /* protected virtual methods */

        protected virtual void SetName(string name)
        {
            // Marks the function for rebuild only when the name actually changes.
            if (m_name != name)
            {
                m_name = name;
                this.Changed = true;
            }
        }

        protected virtual void SetParameters(object param)
        {            
            // The != here compares object references. A value type passed twice as separate boxes
            // therefore still counts as a change and sets Changed.
            if (m_param != param)
            {
                m_param = param;
                this.Changed = true;
            }
        }

        protected virtual void SetParameters(Column param, MySqlSelectTableCollection tables)
        {
            // When the column is the same reference, the tables are left untouched and Changed
            // stays as it is.
            if (m_param != param)
            {
                m_param = param;
                m_tables = tables;
                this.Changed = true;
            }
        }
        
        protected override void AddComponent(ISqlComponent component)
        {
            ISqlComponent insert = null;

            // There are two slots. Column expression and value components fill the argument slot,
            // and ReturnColumnComponent fills the return slot. Adding the component already held
            // in a slot only re-sites it when its Site is missing or belongs to another container.
            // Offering a different component for an occupied slot throws, and any other type
            // throws an invalid-type error.
            if (component is MySqlColumnExpressionComponent || component is MySqlValueComponent)
            {
                if (m_paramComponent == component)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                }
                else
                {
                    if (m_paramComponent != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    m_paramComponent = component;
                    component.Site = this.CreateSqlSite(component);

                    this.Changed = true;
                }
            }
            else if (component is ReturnColumnComponent)
            {
                if (m_returnComponent == component)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                }
                else
                {
                    if (m_returnComponent != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    m_returnComponent = component as ReturnColumnComponent;
                    component.Site = this.CreateSqlSite(component);

                    this.Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponentType("component", this,
                    typeof(MySqlColumnExpressionComponent), typeof(MySqlValueComponent),
                    typeof(ReturnColumnComponent));
            }

            component.Site = this.CreateSqlSite(component);

            if (insert != null)
            {
                insert.Site = null;
            }
            
            this.Changed = true;
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Null is never contained; otherwise this checks membership by reference against the
            // two slots only.
            return (component != null) && (m_paramComponent == component || m_returnComponent == component);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;

            if (component != null)
            {
                // A component held in either slot cannot be removed this way; asking to remove it
                // throws.
                if (m_paramComponent == component || m_returnComponent == component)
                {
                    ExceptionHelper.ThrowComponentExists("component", component, this);
                }

                if (result)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }

                    this.Changed = true;
                }
            }

            return result;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;

            if (component != null)
            {
                // Stores text only for the two known slots by reference; any other component is
                // ignored and false is returned.
                if (m_paramComponent == component)
                {
                    m_paramData.SqlText = sql;

                    result = true;
                }
                else if (m_returnComponent == component)
                {
                    m_returnData.SqlText = sql;

                    result = true;
                }
            }

            return result;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;

            if (component != null)
            {
                if (m_paramComponent == component)
                {
                    // The slot's parameters are replaced, not appended, so repeated builds do not
                    // collect duplicates.
                    m_paramData.Parameters.Clear();
                    m_paramData.Parameters.AddRange(parameters);

                    result = true;
                }
                else if (m_returnComponent == component)
                {
                    m_returnData.Parameters.Clear();
                    m_returnData.Parameters.AddRange(parameters);

                    result = true;
                }
            }

            return result;
        }
        
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                // The buffers are emptied first so output from an earlier build is not repeated in
                // this one.
                m_sqlTexts.Clear();
                m_parameters.Clear();

                /* sql builder parameter */
                if (m_paramComponent == null)
                {
                    // A column argument gets no component while the tables are null. This retries
                    // creation, and if it still fails, the method returns false and leaves Changed
                    // set.
                    this.CreateParameterComponents();

                    if (m_paramComponent == null)
                    {
                        return result;
                    }
                }

                // Each child's build triggers its RegisterSql callback, which fills m_paramData or
                // m_returnData before the text is read below.
                result = m_paramComponent.SqlBuilder();
                
                /* return create */
                if (result)
                {
                    result = ((ISqlComponent)m_returnComponent).SqlBuilder();
                }

                if (result)
                {
                    // For example, a name of SUM with argument text t.amount adds the parts
                    // "SUM(t.amount)", "AS" and then the return column's text. Parameters follow
                    // the same order: the argument's first, then the return column's.
                    m_sqlTexts.Add(GetName() + "(" + m_paramData.SqlText + ")");
                    m_sqlTexts.Add("AS");
                    m_sqlTexts.Add(m_returnData.SqlText);

                    m_parameters.AddRange(m_paramData.Parameters);
                    m_parameters.AddRange(m_returnData.Parameters);

                    if (container != null)
                    {
                        container.RegisterSql(this, m_sqlTexts.ToString());
                        container.RegisterParameter(this, m_parameters.ToArray());
                    }
                }

                // A failed build leaves Changed set, so the next call tries again instead of
                // reporting stale output.
                this.Changed = !result;
            }
            else
            {
                result = true;
            }

            return result;
        }

        protected virtual void CreateParameterComponents()
        {
            // The column's DataSchema selects an entry in the tables dictionary. Its component
            // must be a SelectExpression or a TableComponent; any other kind is rejected as a
            // multipart identifier.
            if (m_param is Column)
            {
                if (m_tables == null)
                {
                    return;
                }

                Column column = m_param as Column;
                ISqlComponent component = m_tables.dataSchemaTableDictionary[column.DataSchema].Component;

                if (component is SelectExpression)
                {
                    // The new component is not kept in a local field here; it receives this
                    // function as its container.
                    MySqlColumnExpressionComponent parameter = new MySqlColumnExpressionComponent(component as SelectExpression,
                        column, this);
                }
                else if (component is Telremex.Data.Common.TableComponent)
                {
                    MySqlColumnExpressionComponent parameter = new MySqlColumnExpressionComponent(component as TableComponent,
                        column, this);
                }
                else
                {
                    throw new ArgumentException("Column name " + column.Name + " is multipart identifier.");
                }
            }
            else
            {
                // The MySQL type comes from the argument's runtime CLR type, so a non-column
                // argument must be non-null here.
                MySqlDbType mySqlVarType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(m_param.GetType());
                MySqlValueComponent parameter = new MySqlValueComponent(mySqlVarType, m_param, this);
            }
        }

        protected virtual void CreateReturnComponent()
        {
            // After InitReturn, m_tmpReturn is a Column unless the clone cast produced something
            // else, in which case this throws an invalid-return error.
            if (m_tmpReturn is Column)
            {
                ReturnColumnComponent component = new ReturnColumnComponent(m_tmpReturn as Column, null, this);
            }
            else
            {
                ExceptionHelper.ThrowInvalidReturn();
            }
        }

        protected virtual void InitInstance()
        {
            m_paramData = new CommandData();
            m_returnData = new CommandData();

            m_sqlTexts = new SqlTextBuilder();
            m_parameters = new ParameterCollection();
        }

        protected virtual void InitReturn()
        {
            if (m_param is Column)
            {
                // A column argument's return schema is a clone of that column; any other argument
                // gets a new column named RETURN typed VarNumeric.
                Column col = (m_param as ICloneable).Clone() as Column;
                
                m_tmpReturn = col;
                return;
            }

            Column ret = new Column();
            ret.SetName("RETURN");
            ret.SetDbType(DbType.VarNumeric);
            
            m_tmpReturn = ret;
        }
        
        #endregion // Methods
    }
}

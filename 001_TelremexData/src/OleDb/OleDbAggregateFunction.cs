/*
 * Generates the SQL fragment for an OLE DB aggregate function: the function name, the argument SQL
 * in parentheses, then AS and the return column SQL. Construction stores the name and argument,
 * builds an argument component (a column or a typed literal), derives a return column and wraps it
 * in a return component, then attaches to the outer container. On a rebuild the function asks each
 * child to build; the children call back RegisterSql and RegisterParameter, which store text and
 * parameters in two CommandData holders. The function then joins both parts and registers the
 * combined text and parameters with its own container.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Telremex.Data.OleDb
{
    /// <summary>
    /// Builds "NAME(param) AS return" SQL for an aggregate such as SUM or COUNT. It holds one
    /// parameter component (parameterComponent) and one return column component (component), and merges their
    /// SQL and parameters.
    /// </summary>
    public abstract class OleDbAggregateFunction : Telremex.Data.Common.AggregateFunction
    {
        /// <summary>
        /// Child that renders the result alias; on a rebuild it hands ReturnColumnName to its
        /// container, which for children made here is the owning aggregate, storing it in
        /// returnCommand.
        /// </summary>
        protected class ReturnColumnComponent : OleDbSelectColumn
        {
            public ReturnColumnComponent(Column schema, OleDbSelectTable table, ISqlContainer container)
                : base(schema, table, container)
            {
            }

            protected override bool ComponentSqlBuilder()
            {
                bool result = false;
                // Only a changed component re-registers; an unchanged one reports success without
                // resending, so the container keeps the text from the last build.
                if (Changed)
                {
                    var container = GetSqlContainer();
                    if (container != null)
                    {
                        container.RegisterSql(this, ReturnColumnName);
                    }
                    result = true;
                    Changed = false;
                }
                else
                {
                    result = true;
                }

                return result;
            }

            /// <summary>
            /// Prefixes the aggregate name when there is one; for example, function SUM, column
            /// Name Price and UniqueID 7 give SUM_Price_7, and with no function name it is Price_7.
            /// </summary>
            internal override string GetUniqueName()
            {
                var prefix = GetFunctionName();
                if (string.IsNullOrEmpty(prefix))
                {
                    return string.Format("{0}_{1}", Name, ColumnSchema.UniqueID);
                }
                else
                {
                    return string.Format("{0}_{1}_{2}", prefix, Name, ColumnSchema.UniqueID);
                }
            }

            internal virtual string GetFunctionName()
            {
                // Gives an empty name when the container is not an aggregate function, which sends
                // GetUniqueName to the two-part form.
                var container = GetSqlContainer() as OleDbAggregateFunction;
                var name = (null != container ? container.GetName() : string.Empty);
                return name;
            }
        }

        /// <summary>
        /// Child that renders the aggregated argument column; it registers ParameterColumnName,
        /// which the owning aggregate stores in command.
        /// </summary>
        protected class ParameterColumnComponent : OleDbSelectColumn
        {
            public ParameterColumnComponent(Column schema, OleDbSelectTable table, ISqlContainer container)
                : base(schema, table, container)
            {
            }

            protected override bool ComponentSqlBuilder()
            {
                bool result = false;
                if (Changed)
                {
                    var container = GetSqlContainer();
                    if (container != null)
                    {
                        container.RegisterSql(this, ParameterColumnName);
                    }
                    result = true;
                    Changed = false;
                }
                else
                {
                    result = true;
                }

                return result;
            }
        }

        private string name = string.Empty;
        /// <summary>
        /// Argument as given: a Column becomes a column component, and any other value becomes a
        /// literal value component.
        /// </summary>
        private object func_para = null;
        /// <summary>
        /// Used to find the select table of a column argument; stays null when the value
        /// constructor is used.
        /// </summary>
        private OleDbSelectTableCollection tables = null;
        /// <summary>
        /// Receives the argument child's SQL and parameters through the RegisterSql and
        /// RegisterParameter callbacks.
        /// </summary>
        private CommandData command = null;
        /// <summary>
        /// Return slot; AddComponent stores only a ReturnColumnComponent here.
        /// </summary>
        private Telremex.Data.Common.ColumnComponent component = null;
        /// <summary>
        /// Column describing the result: a clone of a column argument, or a new column named
        /// RETURN.
        /// </summary>
        private object func_return = null;
        private ISqlComponent parameterComponent = null;
        /// <summary>
        /// Merged parameters for this function, cleared and refilled on each rebuild, like
        /// commandText.
        /// </summary>
        private ParameterCollection parameter = null;
        private CommandData returnCommand = null;
        private SqlTextBuilder commandText = null;

        internal bool PointedOut
        {
            get{
                return true;}
        }

        internal object FuncPara
        {
            get
            {
                return func_para;
            }
        }

        /// <summary>
        /// Order matters: InitReturn reads func_para, so it must follow SetParameters, and
        /// CreateReturnComponent needs the func_return that InitReturn sets; the container is
        /// attached only after both children exist.
        /// </summary>
        public OleDbAggregateFunction(string name, object param, ISqlContainer container)
        {
            InitInstance();
            SetName(name);
            SetParameters(param);
            CreateParameterComponents();

            InitReturn();
            CreateReturnComponent();

            SetSqlContainer(container);
        }

        /// <summary>
        /// Column variant: it also keeps tables, so the argument component can be bound to the
        /// select table that owns the column's DataSchema.
        /// </summary>
        public OleDbAggregateFunction(string name, Column param, OleDbSelectTableCollection tables, ISqlContainer container)
        {
            InitInstance();
            SetName(name);
            SetParameters(param, tables);
            CreateParameterComponents();

            InitReturn();
            CreateReturnComponent();

            SetSqlContainer(container);
        }

        /// <summary>
        /// Rebuilds only when Changed; the children build first so their callbacks fill command and
        /// returnCommand before the text is assembled. For example, name SUM, argument SQL Price
        /// and return SQL Total give "SUM(Price) AS Total".
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (Changed)
            {
                var container = GetSqlContainer();

                // Clearing first stops text and parameters from an earlier build from being
                // appended a second time.
                commandText.Clear();
                parameter.Clear();
                result = parameterComponent.SqlBuilder();
                // The return child is built only if the argument child succeeded, and on failure
                // nothing is registered with the container.
                if (result)
                {
                    result = ((ISqlComponent)component).SqlBuilder();
                }
                if (result)
                {
                    commandText.Add(name);
                    commandText.Add("(");
                    commandText.Add(this.command.SqlText);
                    commandText.Add(")");
                    commandText.Add(" ");
                    commandText.Add("AS");
                    commandText.Add(" ");
                    commandText.Add(returnCommand.SqlText);

                    // Parameters follow the order of the text: argument ones first, then return
                    // ones.
                    parameter.AddRange(this.command.Parameters);
                    parameter.AddRange(returnCommand.Parameters);

                    if (null != container)
                    {
                        container.RegisterSql(this, commandText.ToString());
                        container.RegisterParameter(this, parameter.ToArray());
                    }
                }
                Changed = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Fills the matching slot: ParameterColumnComponent or OleDbValueComponent go to
        /// parameterComponent, and ReturnColumnComponent goes to component. Adding the child
        /// already in its slot, or any other type, throws.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            ISqlComponent ori_component = null;
            if (component is OleDbAggregateFunction.ParameterColumnComponent && this.parameterComponent != component)
            {
                if (null != this.parameterComponent)
                {
                    ori_component = this.parameterComponent;
                }
                this.parameterComponent = component;
            }
            else if ((component is OleDbValueComponent) && this.parameterComponent != component)
            {
                if (null != this.parameterComponent)
                {
                    ori_component = this.parameterComponent;
                }
                this.parameterComponent = component;
            }
            else if (component is OleDbAggregateFunction.ReturnColumnComponent && this.component != component)
            {
                if (null != this.component)
                {
                    ori_component = this.component;
                }
                this.component = component as OleDbAggregateFunction.ReturnColumnComponent;
            }
            else
            {
                throw GetDataFactory().CreateSqlObjectException(Resources.OleDbAggregateFunction.ADDCOMPONENT_FAILED, null);
            }

            // The new child gets a site from this function, and the displaced child loses its
            // site, which detaches it.
            component.Site = CreateSqlSite(component);
            if (null != ori_component)
            {
                ori_component.Site = null;
            }
            Changed = true;
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return (this.parameterComponent == component || this.component == component);
        }

        /// <summary>
        /// Clears whichever slot holds the component and detaches its site; a null or unknown
        /// component returns false and leaves Changed untouched.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;
            if (null != component)
            {
                if (this.parameterComponent == component)
                {
                    this.parameterComponent = null;
                    result = true;
                }
                else if (this.component == component)
                {
                    this.component = null;
                    result = true;
                }

                if (result)
                {
                    if (null != component.Site)
                    {
                        component.Site = null;
                    }

                    Changed = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Callback for children: routes SQL to command or returnCommand by the slot the caller
        /// occupies; a caller in neither slot is ignored and false is returned.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;
            if (null != component)
            {
                if (this.parameterComponent == component)
                {
                    this.command.SqlText = sql;
                    result = true;
                }
                else if (this.component == component)
                {
                    this.returnCommand.SqlText = sql;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces rather than appends the stored parameters for that slot, so repeated builds do
        /// not pile them up.
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;
            if (null != component)
            {
                if (this.parameterComponent == component)
                {
                    this.command.Parameters.Clear();
                    this.command.Parameters.AddRange(parameters);
                    result = true;
                }
                else if (this.component == component)
                {
                    this.returnCommand.Parameters.Clear();
                    this.returnCommand.Parameters.AddRange(parameters);
                    result = true;
                }
            }

            return result;
        }

        protected override Telremex.Data.Common.DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        /// <summary>
        /// Lists only the children that are not null, argument first, so the collection holds zero,
        /// one or two items.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> comps = new List<ISqlComponent>();
            if (null != this.parameterComponent)
            {
                comps.Add(this.parameterComponent);
            }
            if (null != this.component)
            {
                comps.Add((ISqlComponent)this.component);
            }
            return new SqlComponentCollection(comps.ToArray());
        }

        protected override string GetName()
        {
            return name;
        }

        protected override object[] GetParameters()
        {
            return new object[] { FuncPara };
        }

        /// <summary>
        /// Unlike GetSqlComponentCollection, this returns a one-element array even when
        /// parameterComponent is null.
        /// </summary>
        protected override ISqlComponent[] GetParameterComponents()
        {
            return new ISqlComponent[] { parameterComponent };
        }

        protected override object GetReturn()
        {
            return func_return;
        }

        protected override Telremex.Data.Common.ColumnComponent GetReturnComponent()
        {
            return component;
        }

        /// <summary>
        /// Sets Changed only on a real change, so assigning the same name does not force a rebuild.
        /// </summary>
        protected virtual void SetName(string name)
        {
            if (this.name != name)
            {
                this.name = name;
                Changed = true;
            }
        }

        /// <summary>
        /// The check is a reference comparison on object, so two separately boxed equal values,
        /// such as two boxed 5s, still count as a change.
        /// </summary>
        protected virtual void SetParameters(object param)
        {
            if (func_para != param)
            {
                func_para = param;
                Changed = true;
            }
        }

        /// <summary>
        /// tables is replaced only together with a column that differs by reference.
        /// </summary>
        protected virtual void SetParameters(Column param, OleDbSelectTableCollection tables)
        {
            if (this.func_para != (object)param)
            {
                this.func_para = param;
                this.tables = tables;
                Changed = true;
            }
        }

        /// <summary>
        /// A Column argument is bound to tables[col.DataSchema], or to no table when tables is
        /// null; any other value becomes a literal whose OLE DB type comes from its runtime type
        /// through GetDefaultOleDbType.
        /// </summary>
        protected virtual void CreateParameterComponents()
        {
            if (this.func_para is Column)
            {
                var col = this.func_para as Column;
                parameterComponent = new OleDbAggregateFunction.ParameterColumnComponent(col, (null != tables ? tables[col.DataSchema] : null), this);
                return;
            }
            var type = OleDbTypeMapper.Instance.GetDefaultOleDbType(this.func_para.GetType());
            parameterComponent = new OleDbValueComponent(type, this.func_para, this);
        }

        /// <summary>
        /// The return component gets no table; a func_return that is not a Column throws and ends
        /// construction.
        /// </summary>
        protected virtual void CreateReturnComponent()
        {
            if (this.func_return is Column)
            {
                component = new OleDbAggregateFunction.ReturnColumnComponent(this.func_return as Column, null, this);
            }
            else
            {
                throw new Exception(Resources.OleDbAggregateFunction.RETURN_INVALID);
            }
        }

        protected virtual void InitInstance()
        {
            command = new CommandData();
            returnCommand = new CommandData();
            commandText = new SqlTextBuilder();
            parameter = new ParameterCollection();
        }

        /// <summary>
        /// A cloned argument column keeps the result described by the argument's schema; a value
        /// argument instead gets a new VarNumeric column named RETURN on fresh DB info.
        /// </summary>
        protected virtual void InitReturn()
        {
            if (this.func_para is Column)
            {
                var ret = (this.func_para as ICloneable).Clone() as Column;
                this.func_return = ret;
                return;
            }
            var schema = DataFactories.CreateDBInfo();
            var col = new Column(schema);
            col.SetName("RETURN");
            col.SetDbType(System.Data.DbType.VarNumeric);
            this.func_return = col;
        }
    }
}

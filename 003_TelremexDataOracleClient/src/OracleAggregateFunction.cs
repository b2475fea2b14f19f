/*
 * Builds the Oracle SQL fragment for an aggregate call of the form NAME(argument) AS alias, and
 * supplies that fragment and its parameters to an enclosing container. The constructors store the
 * name and argument, create one argument component (a column or a literal value) and one result
 * column, and then attach the container. Each child component builds its own SQL and hands it back
 * through RegisterSql and RegisterParameter, which store it in one of two CommandData buffers.
 * ComponentSqlBuilder then joins both buffers into the final text. The base Changed flag limits
 * rebuilding to times when something has changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OracleClient;
using Telremex.Data;
using Telremex.Collections.Generic;
using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// Represents an Oracle aggregate function.
    /// </summary>
    public abstract class OracleAggregateFunction : AggregateFunction
    {
        #region Nonpublic Members

        /// <summary>
        /// Holds the SQL text and parameters that the argument component passes back through
        /// RegisterSql and RegisterParameter.
        /// </summary>
        private CommandData _paramCmd;
        /// <summary>
        /// The argument slot: either a ParameterColumnComponent for a column argument or an
        /// OracleValueComponent for a literal value.
        /// </summary>
        private ISqlComponent _paramC;
        private ColumnComponent _returnC;
        /// <summary>
        /// Holds the SQL text and parameters that the result column passes back, which is its
        /// alias.
        /// </summary>
        private CommandData _returnCmd;
        /// <summary>
        /// Table lookup used only when the argument is a Column; only the column-and-tables
        /// constructor sets it.
        /// </summary>
        private OracleSelectTableCollection _tables;
        /// <summary>
        /// Holds the pieces of the composed fragment; they are cleared and refilled on each
        /// rebuild.
        /// </summary>
        private SqlTextList _sqlText;
        private ParameterCollection _params;

        /// <summary>
        /// Whether to perform sql inserting command.
        /// </summary>
        internal bool InsertEnabled
        {
            // Returns true in every case.
            get {
                return true;
            }
        }

        /// <summary>
        /// Checks whether the specified SQL component exist.
        /// </summary>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Matches by reference identity against the two slots only, so an equal but separate
            // component object does not count.
            return (component == this._paramC || component == this._returnC);
        }

        /// <summary>
        /// Exposes the raw argument as given to the constructor, which is either a Column or a
        /// literal value.
        /// </summary>
        internal object Param
        {
            get { return this._param; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the OracleAggregateFunction class with the specified name and parameter.
        /// </summary>
        public OracleAggregateFunction(string name, object param, ISqlContainer container)
        {
            // The buffers must exist before any child component can register SQL into them.
            this.InitInstance();

            this.SetName(name);
            this.SetParameters(param);
            // This relies on SetParameters having already stored _param, and for a column argument
            // also _tables, because the column is looked up in that table collection.
            this.CreateParameterComponents();

            // InitReturn must run before CreateReturnComponent, which throws unless _return holds
            // a Column.
            this.InitReturn();
            this.CreateReturnComponent();

            this.SetSqlContainer(container);
        }

        /// <summary>
        /// Initializes a new instance of the OracleAggregateFunction class with the specified name and a specified column as parameter.
        /// </summary>
        public OracleAggregateFunction(string name, Column param, OracleSelectTableCollection tables,
            ISqlContainer container)
        {
            this.InitInstance();

            this.SetName(name);
            // Stores the tables together with the column so that CreateParameterComponents can
            // find the owning select table.
            this.SetParameters(param, tables);
            this.CreateParameterComponents();

            this.InitReturn();
            this.CreateReturnComponent();

            this.SetSqlContainer(container);
        }

        #region SqlBuilder

        /// <summary>
        /// Compose the SQL statements.
        /// </summary>
        /// <returns>Returns whether compose the SQL statements sucessfully.</returns>
        protected override bool ComponentSqlBuilder()
        {
            // Starts out false so that a failed child build leaves the result false.
            bool k = false;
            if (base.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                // Both lists are cleared so that a rebuild replaces the earlier output instead of
                // adding to it.
                this._sqlText.Clear();
                this._params.Clear();

                // The child writes its SQL back through RegisterSql, which fills _paramCmd; the
                // return column is built only when this step succeeds.
                k = this._paramC.SqlBuilder();

                if (k)
                {
                    k = this._returnC.SqlBuilder();
                }

                // AS ...
                if (k)
                {
                    // For example, with the name COUNT, argument SQL T.AMOUNT and return alias
                    // COUNT_AMOUNT_7, the pieces become COUNT(T.AMOUNT), AS and COUNT_AMOUNT_7.
                    this._sqlText.Add(this._name + "(" + this._paramCmd.SqlText + ")");
                    this._sqlText.Add("AS");
                    this._sqlText.Add(this._returnCmd.SqlText);

                    // Argument parameters come first and return parameters second, which matches
                    // their order in the text.
                    this._params.AddRange(this._paramCmd.Parameters);
                    this._params.AddRange(this._returnCmd.Parameters);

                    if (container != null)
                    {
                        container.RegisterSql(this, this._sqlText.ToString());
                        container.RegisterParameter(this, this._params.ToArray());
                    }
                }

                // Changed is reset whether or not the build succeeded, so a later call takes the
                // unchanged branch and returns true.
                base.Changed = false;
            }
            else
            {
                k = true;
            }

            return k;
        }

        #endregion

        #region SqlComponent

        #region COMPONENTS
        protected override void AddComponent(ISqlComponent component)
        {
            ISqlComponent remComp = null;

            // A component goes into a slot only when it differs from the one already there.
            // Re-adding the current component matches no branch and throws.
            if (component is OracleAggregateFunction.ParameterColumnComponent && this._paramC != component)
            {
                if (this._paramC != null)
                {
                    remComp = this._paramC;
                }

                this._paramC = component as OracleAggregateFunction.ParameterColumnComponent;
            }
            else if (component is OracleValueComponent && this._paramC != component)
            {
                if (this._paramC != null)
                {
                    remComp = this._paramC;
                }

                this._paramC = component;
            }
            else if (component is OracleAggregateFunction.ReturnColumnComponent && this._returnC != component)
            {
                if (this._returnC != null)
                {
                    remComp = this._returnC;
                }

                this._returnC = component as OracleAggregateFunction.ReturnColumnComponent;
            }
            else
            {
                // Any other component type is rejected, so the function holds at most one argument
                // and one result.
                throw this.GetDataFactory().CreateSqlObjectException(RDBMsgs.AggregateFunction_AddComponentInvalid_1, null);
            }

            // The new component gets a site from this function, and the component it replaced has
            // its site detached.
            component.Site = this.CreateSqlSite(component);
            if (remComp != null)
            {
                remComp.Site = null;
            }
            base.Changed = true;
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool b = false;

            if (component != null)
            {
                // Only the slot that holds this exact reference is cleared; an unknown component
                // gives false and leaves Changed untouched.
                if (this._paramC == component)
                {
                    this._paramC = null;
                    b = true;
                }
                else if (this._returnC == component)
                {
                    this._returnC = null;
                    b = true;
                }

                if (b)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    base.Changed = true;
                }
            }

            return b;
        }
        #endregion

        #region REGISTERATION
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool b = false;

            if (component != null)
            {
                // The component is routed by reference to its own buffer. SQL from a component
                // that is not in either slot is ignored and false is returned.
                if (this._paramC == component)
                {
                    this._paramCmd.SqlText = sql;
                    b = true;
                }
                else if (this._returnC == component)
                {
                    this._returnCmd.SqlText = sql;
                    b = true;
                }
            }

            return b;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool b = false;

            if (component != null)
            {
                if (this._paramC == component)
                {
                    // Parameters are replaced rather than appended, so a child that registers
                    // again does not create duplicates.
                    this._paramCmd.Parameters.Clear();
                    this._paramCmd.Parameters.AddRange(parameters);
                    b = true;
                }
                else if (this._returnC == component)
                {
                    this._returnCmd.Parameters.Clear();
                    this._returnCmd.Parameters.AddRange(parameters);
                    b = true;
                }
            }

            return b;
        }
        #endregion

        #endregion

        #region Properties

        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The collection has zero to two entries, with the argument first and the result
            // second, and skips any empty slot.
            List<ISqlComponent> comps = new List<ISqlComponent>();

            if (this._paramC != null)
                comps.Add(this._paramC);

            if (this._returnC != null)
                comps.Add(this._returnC);

            return new SqlComponentCollection(comps.ToArray());
        }

        private string _name = String.Empty;
        private object _param;

        protected override string GetName()
        {
            return _name;
        }

        protected override object[] GetParameters()
        {
            // There is always exactly one element, and it may be null.
            object[] re = new object[1];
            re[0] = this._param;

            return re;
        }

        protected override ISqlComponent[] GetParameterComponents()
        {
            ISqlComponent[] re = new ISqlComponent[1];
            re[0] = this._paramC;

            return re;
        }

        private object _return;
        
        protected override object GetReturn()
        {
            return this._return;
        }

        protected override ColumnComponent GetReturnComponent()
        {
            return this._returnC;
        }

        #region PRELOADs

        protected virtual void SetName(string name)
        {
            // Changed is set only on a real change, so setting the same name again does not
            // trigger a rebuild.
            if (this._name != name)
            {
                this._name = name;
                base.Changed = true;
            }
        }

        protected virtual void SetParameters(object param)
        {
            // The comparison is by reference, so a different but equal value still marks the
            // function as changed.
            if (this._param != param)
            {
                this._param = param;
                base.Changed = true;
            }
        }

        protected virtual void SetParameters(Column param, OracleSelectTableCollection tables)
        {
            // When the same column reference is passed again, the new tables argument is ignored.
            if (this._param != param)
            {
                this._param = param;
                this._tables = tables;
                base.Changed = true;
            }
        }

        protected virtual void CreateParameterComponents()
        {
            if (this._param is Column)
            {
                Column c = this._param as Column;
                // The argument column becomes a child whose container is this function, and its
                // select table is found by the column's DataSchema in _tables.
                this._paramC = new ParameterColumnComponent(c, this._tables[c.DataSchema], this);
            }
            else
            {
                // A literal value is typed by its runtime CLR type, so _param must not be null
                // here.
                OracleType t = OracleTypeMapper.Instance.GetDefaultOracleType(this._param.GetType());

                this._paramC = new OracleValueComponent(t, this._param, this);
            }
        }

        protected virtual void CreateReturnComponent()
        {
            if (this._return is Column)
            {
                // The result column has no table (null is passed), because it names the computed
                // value and not a stored column.
                this._returnC = new ReturnColumnComponent(this._return as Column, null, this);
            }
            else
            {
                throw new Exception(RDBMsgs.AggregateFunction_ParamInvalid_0);
            }
        }

        protected virtual void InitInstance()
        {
            _paramCmd = new CommandData();
            _returnCmd = new CommandData();
            _sqlText = new SqlTextList();
            _params = new ParameterCollection();
        }

        protected virtual void InitReturn()
        {
            if (_param is Column)
            {
                // The column argument is cloned, so the result column is a separate object and
                // renaming or aliasing it does not affect the argument.
                Column c = ((ICloneable)_param).Clone() as Column;
                this._return = c;
            }
            else
            {
                // When the argument is not a column, the result is a column named RETURN with type
                // VarNumeric.
                Column c = new Column("RETURN", DbType.VarNumeric,
                      DataFactories.GetColumnFactory());
                this._return = c;
            }
        }
        #endregion

        #endregion

        #region Nested Components

        /// <summary>
        /// Represents the result column of an aggregate function.
        /// </summary>
        protected class ReturnColumnComponent : OracleSelectColumn
        {
            public ReturnColumnComponent(Column schema, OracleSelectTable table, ISqlContainer container)
                : base(schema, table, container)
            {
            }

            protected override bool ComponentSqlBuilder()
            {
                bool b = false;
                if (base.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        // The result component contributes only its alias name, which follows the
                        // AS keyword.
                        container.RegisterSql(this, this.AliasName);
                    }
                    b = true;
                    base.Changed = false;
                }
                else
                {
                    b = true;
                }
                return b;
            }

            internal override string CreateAliasName()
            {
                string functionName = this.GetFunctionName();
                if (string.IsNullOrEmpty(functionName))
                {
                    // Without a function name the alias is Name_UniqueID, for example AMOUNT_7.
                    return string.Format("{0}_{1}", base.Name, base.ColumnSchema.UniqueID);
                }
                // With a function name the alias is, for example, COUNT_AMOUNT_7, so each
                // aggregate over the same column gets a different alias.
                return string.Format("{0}_{1}_{2}", functionName, base.Name, base.ColumnSchema.UniqueID);
            }

            internal virtual string GetFunctionName()
            {
                string name = string.Empty;
                // The name is found only when the container is an OracleAggregateFunction; for any
                // other container the result is an empty string.
                OracleAggregateFunction function = this.GetSqlContainer() as OracleAggregateFunction;
                if (function != null)
                {
                    name = function.GetName();
                }
                return name;
            }
        }

        /// <summary>
        /// Represents the column passed as parameter to an aggregate function.
        /// </summary>
        protected class ParameterColumnComponent : OracleSelectColumn
        {
            public ParameterColumnComponent(Column schema, OracleSelectTable table, ISqlContainer container)
                : base(schema, table, container)
            {
            }

            protected override bool ComponentSqlBuilder()
            {
                bool b = false;
                if (base.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        // The argument column contributes its qualified name, which goes inside
                        // the function's parentheses.
                        container.RegisterSql(this, this.QualifiedName);
                    }
                    b = true;
                    base.Changed = false;
                }
                else
                {
                    b = true;
                }
                return b;
            }
        }

        #endregion
	}
}

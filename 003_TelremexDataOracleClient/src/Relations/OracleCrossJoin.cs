/*
 * Builds one CROSS JOIN clause for the Oracle client around a single child, which is either an
 * OracleSelectTable or an OracleTableUserDefinedFunction. The constructor prepares the buffers,
 * asks the data factory for a table form for the given schema with this join as its container, and
 * then attaches the join to its own container. During a build the child reports its SQL and
 * parameters back through RegisterSql and RegisterParameter. ComponentSqlBuilder prefixes that
 * text with CROSS JOIN and registers the result with the outer container. Adding, replacing or
 * removing the child raises a DataSchema change event and marks the join changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Tables;
using Telremex.Data.OracleClient.Functions.User;

namespace Telremex.Data.OracleClient.Relations
{
    public class OracleCrossJoin : CrossJoin
    {
        protected virtual object GetDataSchema() { return dataSchema; }
        /// <summary>
        /// The form returned by CreateTableForm is not kept here; the child is stored only when it
        /// reaches AddComponent. A null schema removes the current child, and setting the same
        /// schema again does nothing.
        /// </summary>
        protected virtual void SetDataSchema(object dataSchema)
        {
            if (this.dataSchema != dataSchema)
            {
                this.dataSchema = dataSchema;
                if (dataSchema != null)
                {
                    CreateTableForm(dataSchema, this);
                }
                else { RemoveComponent(component); }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object DataSchema { get { return GetDataSchema(); } }

        protected override TableComponent GetTableComponent() { return table; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleSelectTable TableComponent
        {
            get { return GetTableComponent() as OracleSelectTable; }
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            return new SqlComponentCollection(new ISqlComponent[] { component });
        }

        protected override DataFactory GetDataFactory() { return OracleDataFactory.Instance; }

        /// <summary>
        /// Runs after the base so that the container is already set. AnalyticItemColumn is called
        /// on a table-valued function child only when the join sits in an
        /// OracleSelectTableCollection.
        /// </summary>
        protected override void SetSqlContainer(ISqlContainer container)
        {
            base.SetSqlContainer(container);

            if (container is OracleSelectTableCollection && component is OracleTableUserDefinedFunction)
            {
                ((OracleTableUserDefinedFunction)component).AnalyticItemColumn();
            }
        }

        /// <summary>
        /// The cast is cached once it yields a non-null collection and is not checked again
        /// afterward.
        /// </summary>
        internal OracleSelectTableCollection InternalTables
        {
            get
            {
                if (tables == null) { tables = GetSqlContainer() as OracleSelectTableCollection; }
                return tables;
            }
        }

        /// <summary>
        /// The order matters: the buffers must exist before a child can register, and the child is
        /// created before SetSqlContainer so that the function check there can see it.
        /// </summary>
        public OracleCrossJoin(object dataSchema, ISqlContainer container) { InitInstance(); SetDataSchema(dataSchema); SetSqlContainer(container); }

        /// <summary>
        /// Null and the current child are ignored. For a select table the table view is the
        /// component itself. For a function it is PlaceHold_Table, which may be null, so the new
        /// DataSchema is read with a null check. Any other type is rejected through
        /// ExceptionHelper.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component != null && !component.Equals(this.component))
            {
                if (component is OracleSelectTable)
                {
                    SqlComponentChangedEventArgs cea = new SqlComponentChangedEventArgs(this);
                    cea.PropertyName = "DataSchema";
                    if (this.component != null)
                    {
                        cea.OldChildComponent = this.component;
                        cea.OldValue = (table == null ? null : table.DataSchema);
                    }
                    this.component = component;
                    component.Site = CreateSqlSite(component);
                    table = component as OracleSelectTable;
                    cea.NewChildComponent = this.component;
                    cea.NewValue = table.DataSchema;
                    SetChanged(true, cea);
                }
                else if (component is OracleTableUserDefinedFunction)
                {
                    OracleTableUserDefinedFunction function = component as OracleTableUserDefinedFunction;
                    SqlComponentChangedEventArgs cea = new SqlComponentChangedEventArgs(this);
                    cea.PropertyName = "DataSchema";
                    if (this.component != null)
                    {
                        cea.OldChildComponent = this.component;
                        cea.OldValue = (table == null ? null : table.DataSchema);
                    }
                    this.component = component;
                    component.Site = CreateSqlSite(component);
                    table = function.PlaceHold_Table;
                    cea.NewChildComponent = this.component;
                    cea.NewValue = (table == null ? null : table.DataSchema);
                    SetChanged(true, cea);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(OracleSelectTable), typeof(OracleTableUserDefinedFunction) });
                }
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return component != null && component == this.component;
        }

        /// <summary>
        /// Only the current child can be removed. Its site is cleared and a change event carrying
        /// the old DataSchema is raised; false is returned for any other component.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;

            if (component != null && this.component == component)
            {
                SqlComponentChangedEventArgs cea = new SqlComponentChangedEventArgs(this);
                cea.PropertyName = "DataSchema";
                cea.OldChildComponent = this.component;
                cea.OldValue = (table == null ? null : table.DataSchema);
                this.component = null;
                table = null;
                if (component.Site != null) { component.Site = null; }
                result = true;
                SetChanged(true, cea);
            }

            return result;
        }

        /// <summary>
        /// Accepts SQL only from the current child, so registrations from any other component
        /// return false and leave commandData untouched.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;

            if (this.component == component)
            {
                commandData.SqlText = sql;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Replaces the stored parameters rather than appending to them, so each child build
        /// reports its full set.
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;

            if (this.component == component)
            {
                commandData.Parameters.Clear();
                commandData.Parameters.AddRange(parameters);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Rebuilds only when the join has changed; otherwise it returns true without registering
        /// anything again. For example, if the child registers EMP, the text is built from CROSS
        /// JOIN followed by EMP, and the child's parameters are forwarded with it.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();
                builder.Clear();
                paramBuilder.Clear();
                // With no child, result stays false, nothing is registered and Changed stays set.
                if (this.component != null) { result = this.component.SqlBuilder(); }
                if (result)
                {
                    builder.Add("CROSS JOIN");
                    builder.Add(commandData.SqlText);
                    paramBuilder.AddRange(commandData.Parameters);
                    if (container != null)
                    {
                        container.RegisterSql(this, builder.ToString());
                        container.RegisterParameter(this, paramBuilder.ToArray());
                    }
                }
                // Changed is cleared only after a successful build, so the next call retries a
                // failed one.
                if (result)
                {
                    Changed = false;
                }
            }
            else { result = true; }

            return result;
        }

        protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
        {
            return GetDataFactory().CreateTableForm(dataSchema, container);
        }

        protected virtual void InitInstance()
        {
            commandData = new CommandData();
            builder = new SqlTextBuilder();
            paramBuilder = new ParameterCollection();
        }

        private object dataSchema;
        /// <summary>
        /// Table view of the child, used to read DataSchema for change events; for a function child
        /// it can be null.
        /// </summary>
        private TableComponent table;
        private ISqlComponent component;
        private CommandData commandData;
        private SqlTextBuilder builder;
        private ParameterCollection paramBuilder;

        private OracleSelectTableCollection tables;
    }
}

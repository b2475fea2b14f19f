/*
 * Builds the INNER JOIN part of an OleDb SELECT statement from two child components: a table form
 * created from a data schema and an On condition. AddComponent and RemoveComponent keep each child
 * in its own field and give it a site bound to this join. RegisterSql and RegisterParameter store
 * each child's text and parameters in a separate buffer chosen by which child is passed. When the
 * join is marked changed, ComponentSqlBuilder builds the table child and then the On child, joins
 * their buffered output after "INNER JOIN", merges their parameters and hands the result to the
 * container. Both constructors call InitInstance first so the buffers exist before any child is
 * created.
 */
using System;
using System.Data;

using Telremex.Data.Common;

namespace Telremex.Data.OleDb
{
    /// <summary>
    /// Defines InnerJoin structure clause.
    /// </summary>
    public class OleDbInnerJoin : InnerJoin
    {
        /// <summary>
        /// Schema the table form is created from; changing it to a non-null value creates a new
        /// form, and changing it to null removes the current table.
        /// </summary>
        private object m_schema;
        /// <summary>
        /// Optional collection passed to the On component; when null, CreateOnComponent tries the
        /// container instead.
        /// </summary>
        private OleDbSelectTableCollection m_tables;
        /// <summary>
        /// The same table object is held here as ISqlComponent for identity checks and in
        /// m_tableComponent for DataSchema access; both are always set and cleared together.
        /// </summary>
        private ISqlComponent m_table;
        private TableComponent m_tableComponent;
        private On m_on;

        /// <summary>
        /// Per-child buffers written only by RegisterSql and RegisterParameter and read by
        /// ComponentSqlBuilder.
        /// </summary>
        private CommandData m_tableSql;
        private CommandData m_onSql;
        /// <summary>
        /// Output buffers reused on every rebuild; they are cleared before each build.
        /// </summary>
        private SqlTextBuilder m_sqlTextBuilder;
        private ParameterCollection m_sqlParameters;

        /// <summary>
        /// Gets or sets the schema used to create SQL data form.
        /// </summary>
        public object DataSchema
        {
            get { return this.GetDataSchema(); }
            set { this.SetDataSchema(value); }
        }

        /// <summary>
        /// Gets the OleDbSelectTable object.
        /// </summary>
        public OleDbSelectTable TableComponent
        {
            get { return this.GetTableComponent() as OleDbSelectTable; }
        }

        /// <summary>
        /// Gets the OleDbJoinOn object.
        /// </summary>
        public OleDbJoinOn On
        {
            get { return this.GetOnCondition() as OleDbJoinOn; }
        }

        /// <summary>
        /// Creates an instance of the OleDbInnerJoin class with schema and container.
        /// </summary>
        public OleDbInnerJoin(object dataSchema, ISqlContainer container)
        {
            this.InitInstance();
            this.SetDataSchema(dataSchema);

            this.SetSqlContainer(container);
            this.CreateOnComponent();
        }

        /// <summary>
        /// Creates an instance of the OleDbInnerJoin class with schema, collection and container.
        /// </summary>
        public OleDbInnerJoin(object dataSchema, OleDbSelectTableCollection tables,
            ISqlContainer container)
        {
            this.InitInstance();
            this.SetDataSchema(dataSchema);
            this.SetSqlContainer(container);

            // The collection must be set before CreateOnComponent so the On component uses it
            // rather than the container.
            this.SetTableCollection(tables);
            this.CreateOnComponent();
        }

        /// <summary>
        /// Registers the specified ISqlComponent object.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            // A table equal to the current one fails this test and also is not an OleDbJoinOn, so
            // re-adding the current table reaches the exception below.
            if ((component is OleDbSelectTable) && !component.Equals(this.m_table))
            {
                SqlComponentChangedEventArgs arg = 
                    new SqlComponentChangedEventArgs(this);
                arg.PropertyName = "TableComponent";

                // maintains site and table
                if (this.m_table != null)
                {
                    arg.OldChildComponent = this.m_table;
                    arg.OldValue = this.m_tableComponent.DataSchema;
                }

                this.m_table = component;
                component.Site = this.CreateSqlSite(component);
                this.m_tableComponent = component as OleDbSelectTable;

                arg.NewChildComponent = this.m_table;
                arg.NewValue = this.m_tableComponent.DataSchema;

                // A table change passes the event arguments with the changed flag, while an On
                // change below only sets Changed.
                this.SetChanged(true, arg);
            }
            else if ((component is OleDbJoinOn) && (this.m_on != component))
            {
                this.m_on = component as OleDbJoinOn;
                ((ISqlComponent)this.m_on).Site = this.CreateSqlSite(this.m_on);

                this.Changed = true;
            }
            else
            {
                // Any other component, including null, is rejected.
                throw this.GetDataFactory().CreateSqlObjectException(
                    "The component is incorrect for InnerJoin.", null);
            }
        }

        /// <summary>
        /// Determines whether the specified ISqlComponent object is registered.
        /// </summary>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // A null argument never matches, even when one of the children is null.
            return (component != null) &&
                ((component == this.m_table) || (component == this.m_on));
        }

        /// <summary>
        /// Removes the specified ISqlComponent object.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool ret = false;

            if (component != null)
            {
                if (this.m_table == component)
                {
                    SqlComponentChangedEventArgs arg =
                        new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "TableComponent";
                    arg.OldChildComponent = this.m_table;
                    arg.OldValue = this.m_tableComponent.DataSchema;

                    this.m_table = null;
                    this.m_tableComponent = null;
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }

                    ret = true;

                    this.SetChanged(true, arg);
                }
                else if (this.m_on == component)
                {
                    this.m_on = null;
                    ret = true;

                    this.Changed = true;
                }

                // Shared cleanup for either branch: the removed child loses its site and the join
                // is marked for rebuild.
                if (ret)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }

                    this.Changed = true;
                }
            }

            // Returns false for null or for a component that is not a current child.
            return ret;
        }

        /// <summary>
        /// Registers the specified SQL data for the specified ISqlComponent object.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool ret = false;

            // The caller's identity picks the buffer; text from an unknown component is dropped
            // and false is returned.
            if (this.m_table == component)
            {
                this.m_tableSql.SqlText = sql;
                ret = true;
            }
            else if (this.m_on == component)
            {
                this.m_onSql.SqlText = sql;
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Registers the specified parameters for the specified ISqlComponent object.
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component,
            IDataParameter[] parameters)
        {
            bool ret = false;

            if (this.m_table == component)
            {
                // Clearing before AddRange makes each registration replace the previous parameters
                // instead of adding to them.
                this.m_tableSql.Parameters.Clear();
                this.m_tableSql.Parameters.AddRange(parameters);
                ret = true;
            }
            else if (this.m_on == component)
            {
                this.m_onSql.Parameters.Clear();
                this.m_onSql.Parameters.AddRange(parameters);
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Broadcasts Changed event to notify this object is changed.
        /// </summary>
        protected override void BroadcastComponentChanged(ISqlComponent component,
            SqlComponentChangedEventArgs arg)
        {
            // A table change only marks the join dirty; an On change is forwarded to the container
            // when the join is already dirty, otherwise it marks the join dirty.
            if (this.m_table == component)
            {
                this.Changed = true;
            }
            else if (this.m_on == component)
            {
                bool changed = this.Changed;
                if (changed)
                {
                    ((IBroadcastSqlContainerChanged)this.GetSqlContainer()).BroadcastChanged(
                        this, arg);
                }
                else
                {
                    this.Changed = true;
                }
            }
        }

        /// <summary>
        /// Builds SQL within this component.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool ret = false;

            // When nothing changed, nothing is rebuilt and the SQL last handed to the container
            // stays in use; the method reports success.
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                this.m_sqlTextBuilder.Clear();
                this.m_sqlParameters.Clear();

                // Both children are required; if either is missing, ret stays false, yet Changed
                // is still reset below, so the next call returns true without building.
                if ((this.m_table != null) && (this.m_on != null))
                {
                    // continues to build table and on component
                    ret = this.m_table.SqlBuilder();

                    if (ret)
                    {
                        ret = ((ISqlComponent)this.m_on).SqlBuilder();
                    }

                    if (ret)
                    {
                        // Example: with two On parameters and none for the table, the result is
                        // the three text pieces in this order plus two parameters, table
                        // parameters first.
                        this.m_sqlTextBuilder.Add("INNER JOIN");
                        this.m_sqlTextBuilder.Add(this.m_tableSql.SqlText);
                        this.m_sqlTextBuilder.Add(this.m_onSql.SqlText);

                        this.m_sqlParameters.AddRange(this.m_tableSql.Parameters);
                        this.m_sqlParameters.AddRange(this.m_onSql.Parameters);

                        // Without a container the SQL is assembled but not handed on, and the
                        // method still returns true.
                        if (container != null)
                        {
                            container.RegisterSql(this, this.m_sqlTextBuilder.ToString());
                            container.RegisterParameter(this, this.m_sqlParameters.ToArray());
                        }
                    }
                }

                this.Changed = false;
            }
            else
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Creates a ISqlComponent object to show table.
        /// </summary>
        protected virtual ISqlComponent CreateTableForm(object dataSchema,
            ISqlContainer container)
        {
            return this.GetDataFactory().CreateTableForm(dataSchema, container);
        }

        /// <summary>
        /// Gets a DataFactory object.
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            // All data objects for this join come from the OleDb factory singleton.
            return OleDbDataFactory.Instance;
        }

        /// <summary>
        /// Gets the SqlComponentCollection object.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Either slot may be null when a child has not been added or was removed.
            return new SqlComponentCollection(new ISqlComponent[] {this.m_table, this.m_on});
        }

        /// <summary>
        /// Gets the schema used to create SQL data form.
        /// </summary>
        protected virtual object GetDataSchema()
        {
            return this.m_schema;
        }

        /// <summary>
        /// Gets the On clause component.
        /// </summary>
        protected override On GetOnCondition()
        {
            return this.m_on;
        }

        /// <summary>
        /// Gets the table component of this object is.
        /// </summary>
        protected override TableComponent GetTableComponent()
        {
            return this.m_tableComponent;
        }

        /// <summary>
        /// Sets the schema used to specified SQL data form.
        /// </summary>
        protected virtual void SetDataSchema(object dataSchema)
        {
            // References are compared, so setting the same schema object again does nothing.
            if (this.m_schema != dataSchema)
            {
                this.m_schema = dataSchema;

                if (this.m_schema != null)
                {
                    // created instance
                    this.CreateTableForm(this.m_schema, this);
                }
                else
                {
                    // A null schema removes the current table; with no table, RemoveComponent
                    // receives null and returns false.
                    this.RemoveComponent(this.m_table);
                }
            }
        }

        /// <summary>
        /// Sets a OleDbSelectTableCollection object.
        /// </summary>
        protected virtual void SetTableCollection(OleDbSelectTableCollection tables)
        {
            if (this.m_tables != tables)
            {
                this.m_tables = tables;
            }
        }

        /// <summary>
        /// Creates a IOn component instance.
        /// </summary>
        protected virtual IOn CreateOnComponent()
        {
            IOn ret = null;

            // An explicit collection takes precedence; otherwise the container is used only if it
            // is an OleDbSelectTableCollection, and if neither exists no On component is created,
            // so ComponentSqlBuilder cannot succeed until one is added.
            if (this.m_tables != null)
            {
                ret = new OleDbJoinOn(this.m_tables, this);
            }
            else
            {
                OleDbSelectTableCollection tables = this.GetSqlContainer() as OleDbSelectTableCollection;

                if (tables != null)
                {
                    ret = new OleDbJoinOn(tables, this);
                }
            }

            return ret;
        }

        /// <summary>
        /// Initializes elements.
        /// </summary>
        protected virtual void InitInstance()
        {
            // Fresh buffers are allocated, so any SQL and parameters registered earlier are
            // discarded.
            this.m_tableSql = new CommandData();
            this.m_onSql = new CommandData();
            this.m_sqlTextBuilder = new SqlTextBuilder();
            this.m_sqlParameters = new ParameterCollection();
        }
    }
}

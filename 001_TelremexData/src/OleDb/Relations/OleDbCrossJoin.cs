/*
 * Represents one table in a cross join. A data schema given to the constructor becomes an
 * OleDbSelectTable child through the factory. The child's SQL and parameters are captured by
 * RegisterSql and RegisterParameter into commandData. ComponentSqlBuilder then builds the child,
 * puts "CROSS JOIN" in front unless IsFirst is set, and passes the text and parameters up to the
 * container. The Changed flag is set when the child is added, removed or changed, and a rebuild
 * happens only while it is set. Only one child is held at a time, and it must be an
 * OleDbSelectTable.
 */
using System;
using System.Data;
using System.ComponentModel;

using Telremex.Data.Common;

namespace Telremex.Data.OleDb.Relations
{
    public class OleDbCrossJoin : CrossJoin
    {
        /// <summary>
        /// When true, ComponentSqlBuilder leaves out the CROSS JOIN keyword, so the table text
        /// stands alone.
        /// </summary>
        private bool isFirst;
        private object schema;
        private ISqlComponent tableComponent;
        private TableComponent selectTable;
        /// <summary>
        /// Holds the SQL and parameters last registered by the child table. ComponentSqlBuilder
        /// reads them after calling the child's SqlBuilder.
        /// </summary>
        private CommandData commandData;
        /// <summary>
        /// Scratch buffers that are cleared on each rebuild and then filled with the joined text
        /// and parameters sent to the container.
        /// </summary>
        private ParameterCollection joinParameters;
        private SqlTextBuilder joinOnLink;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public object DataSchema
        {
            get { return GetDataSchema(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Tables.OleDbSelectTable TableComponent
        {
            get { return GetTableComponent() as Tables.OleDbSelectTable; }
        }

        internal bool IsFirst
        {
            get { return isFirst; }
            set { isFirst = value; }
        }

        /// <summary>
        /// InitInstance runs before SetDataSchema, so commandData and the builders exist before any
        /// child table is created.
        /// </summary>
        public OleDbCrossJoin(object dataSchema, ISqlContainer container)
        {
            InitInstance();
            SetDataSchema(dataSchema);
            SetSqlContainer(container);
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            return new SqlComponentCollection(new ISqlComponent[] { this.tableComponent });
        }

        protected virtual object GetDataSchema()
        {
            return this.schema;
        }

        protected override TableComponent GetTableComponent()
        {
            return this.selectTable;
        }

        protected override DataFactory GetDataFactory()
        {
            return Common.OleDbDataFactory.Instance;
        }

        /// <summary>
        /// Does nothing when the same schema is passed again. A non-null schema goes to
        /// CreateTableForm with this join as its container, and the return value is not kept here,
        /// because tableComponent is assigned only in AddComponent. A null schema removes the
        /// current child.
        /// </summary>
        protected virtual void SetDataSchema(object dataSchema)
        {
            if (this.schema != dataSchema)
            {
                this.schema = dataSchema;
                if (this.schema != null)
                {
                    CreateTableForm(this.schema, this);
                }
                else
                {
                    RemoveComponent(this.tableComponent);
                }
            }
        }

        /// <summary>
        /// Rejects anything other than an OleDbSelectTable, and adding the current child again does
        /// nothing. The change event records the old child and schema, if there are any, and then
        /// the new ones.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is Tables.OleDbSelectTable)
            {
                if (component != this.tableComponent)
                {
                    SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "DataSchema";
                    if (this.tableComponent != null)
                    {
                        arg.OldChildComponent = this.tableComponent;
                        arg.OldValue = this.selectTable.DataSchema;
                    }
                    this.tableComponent = component;
                    component.Site = CreateSqlSite(component);
                    this.selectTable = component as Tables.OleDbSelectTable;
                    // A mapper is available only when a site exists. In that case the new table's
                    // schema gets the mapper's provider name and connection string.
                    if (GetSqlSite() != null)
                    {
                        ISqlMapper mapper = GetSqlSite().Mapper;
                        GetDataFactory().TableFactory.SetDatabaseProvider(this.selectTable.DataSchema, mapper.ProviderName);
                        GetDataFactory().TableFactory.SetUpDataProvider(this.selectTable.DataSchema, mapper.ConnectionString);
                    }
                    arg.NewChildComponent = this.tableComponent;
                    arg.NewValue = this.selectTable.DataSchema;
                    SetChanged(true, arg);
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(Tables.OleDbSelectTable) });
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return component != null && component == this.tableComponent;
        }

        /// <summary>
        /// Returns false for null or for any component other than the current child. Otherwise it
        /// clears both references, detaches the site and raises a DataSchema change.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;
            if (component != null && this.tableComponent == component)
            {
                SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                arg.PropertyName = "DataSchema";
                arg.OldChildComponent = this.tableComponent;
                arg.OldValue = this.selectTable.DataSchema;
                this.tableComponent = null;
                this.selectTable = null;
                if (component.Site != null)
                {
                    component.Site = null;
                }
                result = true;
                SetChanged(true, arg);
            }
            return result;
        }

        /// <summary>
        /// Stores SQL only from the current child. From any other component it returns false and
        /// stores nothing.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;
            if (this.tableComponent == component)
            {
                this.commandData.SqlText = sql;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Replaces the stored parameters rather than appending to them, so they always match the
        /// child's latest build.
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;
            if (this.tableComponent == component)
            {
                this.commandData.Parameters.Clear();
                this.commandData.Parameters.AddRange(parameters);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// A change in the child marks this join dirty, so the next ComponentSqlBuilder call
        /// rebuilds. Changes from other components are ignored.
        /// </summary>
        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
        {
            if (this.tableComponent == component)
            {
                Changed = true;
            }
        }

        /// <summary>
        /// When Changed is not set, this returns true without touching the container. Example: with
        /// IsFirst false, the container receives text built from "CROSS JOIN" followed by the
        /// child's registered SQL, together with the child's parameters.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();
                // Cleared first so that text and parameters from an earlier build are not
                // repeated.
                this.joinOnLink.Clear();
                this.joinParameters.Clear();
                if (this.tableComponent != null)
                {
                    result = this.tableComponent.SqlBuilder();
                }
                // With no table or a failed table build nothing is sent to the container, and
                // Changed stays set.
                if (result)
                {
                    if (!IsFirst)
                    {
                        this.joinOnLink.Add("CROSS JOIN");
                    }
                    this.joinOnLink.Add(this.commandData.SqlText);
                    this.joinParameters.AddRange(this.commandData.Parameters);
                    // Without a container the text is built but sent nowhere, yet Changed is still
                    // cleared below.
                    if (container != null)
                    {
                        container.RegisterSql(this, this.joinOnLink.ToString());
                        container.RegisterParameter(this, this.joinParameters.ToArray());
                    }
                }
                if (result)
                {
                    Changed = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
        {
            return GetDataFactory().CreateTableForm(dataSchema, container);
        }

        protected virtual void InitInstance()
        {
            this.commandData = new CommandData();
            this.joinOnLink = new SqlTextBuilder();
            this.joinParameters = new ParameterCollection();
        }
    }
}

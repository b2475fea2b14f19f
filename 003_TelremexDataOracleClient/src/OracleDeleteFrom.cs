/*
 * Builds and runs an Oracle DELETE statement from an ordered list of SQL components, each paired
 * with the CommandData (SQL text and parameters) that component registers. AddComponent places the
 * delete, from, table and where components in that fixed order and appends any other component at
 * the end, and each of those four slots accepts one instance. A build asks every component to
 * produce its SQL, then joins the registered texts and parameters in list order. The Changed flag
 * lets an unchanged object skip rebuilding, and Execute builds through MapperSqlBuilder and runs
 * the result as a non-query on a new OracleConnection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using Oracle.DataAccess.Client;

using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Tables;
using Telremex.Data.OracleClient.Conditions;

using Telremex.Collections.Generic;
using System.ComponentModel.Design;
using Telremex.Data.OracleClient.Common;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// Provides a data access method for delete operation using Oracle as the database.
    /// </summary>
    public sealed class OracleDeleteFrom : DeleteFrom
    {
        #region Fields

        /// <summary>
        /// Components in statement order, keyed by the component instance; each value holds the SQL
        /// text and parameters that component registered through RegisterSql and RegisterParameter.
        /// </summary>
        private KeyedLinkedList<ISqlComponent, CommandData> sqlList;
        /// <summary>
        /// The four basic components; AddComponent uses them as ordering anchors, and
        /// RemoveComponent refuses to remove them.
        /// </summary>
        private DeleteComponent deleteComponent;
        private FromComponent fromComponent;
        private OracleDeleteTable table;
        private OracleDeleteWhere where;
        /// <summary>
        /// Joined output of the last successful build, in list order; both this and sql are cleared
        /// and refilled on every rebuild.
        /// </summary>
        private ParameterCollection parameters;
        private SqlTextBuilder sql;

        /// <summary>
        /// Default used by the single-argument constructor; because SetProviderVersion marks
        /// Changed only when the value differs, passing Oracle9 leaves Changed untouched.
        /// </summary>
        private OracleVersion version = OracleVersion.Oracle9;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the first OracleDeleteTable object in the OracleDeleteFrom object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new OracleDeleteTable Table
        {
            // Returns the table field typed as OracleDeleteTable; it stays null until a table
            // component has been added through AddComponent.
            get { return this.GetTableComponent() as OracleDeleteTable; }
        }

        /// <summary>
        /// Gets the OracleDeleteWhere object contained in the OracleDeleteFrom object.
        /// </summary>
        public new OracleDeleteWhere Where
        {
            get { return this.GetWhere() as OracleDeleteWhere; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the OracleDeleteFrom class with default data source.
        /// </summary>
        public OracleDeleteFrom(object dataSchema)
            : this(dataSchema, OracleVersion.Oracle9)
        {
        }

        /// <summary>
        /// Initializes a new instance of the OracleDeleteFrom class with specified Oracle data source.
        /// </summary>
        /// <param name="version">A value that specifies the OracleVersion value.</param>
        /// <seealso cref="OracleVersion"/>
        public OracleDeleteFrom(object dataSchema, OracleVersion version)
        {
            // Common initialize.
            this.Initialize();

            // Initialize sql data source.
            this.SetProviderVersion(version);

            // Initialize sql site.
            this.InitializeSqlSite();

            // Initialize components.
            this.InitializeComponents(dataSchema);
        }

        /// <summary>
        /// Initializes a new instance of the OracleDeleteFrom class with specified Sql data source object and connection string.
        /// </summary>
        /// <param name="version">A value that specifies the OracleVersion value.</param>
        /// <param name="connectionString">The database connection string.</param>
        /// <seealso cref="OracleVersion"/>
        public OracleDeleteFrom(object dataSchema, OracleVersion version, string connectionString)
        {
            // Common initialize.
            this.Initialize();

            // Initialize sql data source.
            this.SetProviderVersion(version);
            // Neither of the other constructors sets a connection string, and Execute throws while
            // ConnectionString is null or empty.
            this.SetConnectionString(connectionString);

            // Initialize sql site.
            this.InitializeSqlSite();

            // Initialize components.
            this.InitializeComponents(dataSchema);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Executes the query and returns the number of rows affected.
        /// </summary>
        /// <returns>The number of rows affected.</returns>
        public override int Execute()
        {
            // The connection string is checked before any SQL is built, so a missing one fails at
            // once with the property name as the message.
            if (string.IsNullOrEmpty(this.ConnectionString))
            {
                throw new SqlObjectException("ConnectionString");
            }

            int rowsAffected = -1;
            // MapperSqlBuilder rebuilds only when Changed is set; otherwise the text and
            // parameters from the previous build are used as they stand.
            if (this.MapperSqlBuilder())
            {
                using (OracleConnection cn = new OracleConnection(this.ConnectionString))
                {
                    using (OracleCommand cmd = new OracleCommand(this.sql.ToString(), cn))
                    {
                        try
                        {
                            // The command receives the same parameter objects held in
                            // this.parameters, not copies of them.
                            foreach (IDataParameter parameter in this.parameters)
                            {
                                cmd.Parameters.Add(parameter);
                            }

                            if (cn.State == ConnectionState.Closed)
                            {
                                cn.Open();
                            }

                            rowsAffected = cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            // Any failure while adding parameters, opening the connection or
                            // executing is wrapped, with the original exception kept as the inner
                            // exception.
                            throw new SqlObjectException("Unable to execute the query.", ex);
                        }
                        finally
                        {
                            // Clearing in finally, on success or failure, leaves the command
                            // holding none of the shared parameter objects before it is disposed,
                            // so the next call can add them to a new command.
                            cmd.Parameters.Clear();
                        }
                    }
                }
            }
            else
            {
                // Reached when the build failed; MapperSqlBuilder has then cleared sql without
                // refilling it, so the message shows empty text.
                throw new SqlObjectException(string.Format("Unable to build sql mapper; sql = '{0}'",
                    this.sql));
            }
            return rowsAffected;
        }
        #endregion

        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Keys are copied in list order, so the collection follows statement order: delete,
            // from, table, where, then any extra components.
            ISqlComponent[] components = new ISqlComponent[this.sqlList.Count];
            this.sqlList.Keys.CopyTo(components, 0);
            return new SqlComponentCollection(components);
        }

        protected override ProviderName GetProviderName()
        {
            return ProviderName.OracleClient;
        }

        protected override object GetProviderVersion()
        {
            return this.version;
        }

        protected override Telremex.Data.Common.TableComponent GetTableComponent()
        {
            return this.table;
        }

        protected override Where GetWhere()
        {
            return this.where;
        }

        protected override void SetProviderVersion(object value)
        {
            // The unboxing cast throws if value is not an OracleVersion. Changed is raised only on
            // a real change, so setting the same version again does not force a rebuild.
            OracleVersion version = (OracleVersion)value;
            if (this.version != version)
            {
                this.version = version;
                this.Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            // Each of the four basic component types fills one slot. Re-adding the instance
            // already in a slot only re-inserts it when it has no site or its site belongs to
            // another container; a different instance for a filled slot throws.
            if (component is DeleteComponent)
            {
                DeleteComponent deleteComponent = component as DeleteComponent;
                if (this.deleteComponent == deleteComponent)
                {
                    if (((ISqlComponent)deleteComponent).Site == null || ((ISqlComponent)deleteComponent).Site.Container != this)
                    {
                        // The delete component always goes to the head of the list.
                        this.AddFirstSqlComponent(component);
                    }
                }
                else
                {
                    if (this.deleteComponent != null)
                    {
                        throw new SqlObjectException(string.Format("Cannot add component '{0}' because it existed in this Sql container; component", deleteComponent));
                    }
                    this.deleteComponent = deleteComponent;
                    this.AddFirstSqlComponent(component);
                }
            }
            else if (component is FromComponent)
            {
                FromComponent fromComponent = component as FromComponent;
                if (this.fromComponent == fromComponent)
                {
                    if (((ISqlComponent)fromComponent).Site == null || ((ISqlComponent)fromComponent).Site.Container != this)
                    {
                        // Placed directly after delete, or at the head when no delete component is
                        // present.
                        this.AddAfterDeleteComponent(component);
                    }
                }
                else
                {
                    if (this.fromComponent != null)
                    {
                        throw new SqlObjectException(string.Format("Cannot add component '{0}' because it existed in this Sql container; component", fromComponent));
                    }
                    this.fromComponent = fromComponent;
                    this.AddAfterDeleteComponent(component);
                }
            }
            else if (component is OracleDeleteTable)
            {
                OracleDeleteTable table = component as OracleDeleteTable;
                if (this.table == table)
                {
                    if (((ISqlComponent)table).Site == null || ((ISqlComponent)table).Site.Container != this)
                    {
                        this.AddAfterFromComponent(component);
                        // When the table is re-inserted, the where component is pointed at it
                        // again so the where keeps the table held by this container.
                        if (this.where != null
                            && this.where.Table != this.table)
                        {
                            this.where.Table = this.table;
                        }
                    }
                }
                else
                {
                    if (this.table != null)
                    {
                        throw new SqlObjectException(string.Format("Cannot add component '{0}' because it existed in this Sql container; component", table));
                    }
                    this.table = table;
                    this.AddAfterFromComponent(component);
                    // A where added before the table gets its Table set here; one added later
                    // receives this.Table as a constructor argument in InitializeComponents.
                    if (this.where != null)
                    {
                        this.where.Table = this.table;
                    }
                }
            }
            else if (component is OracleDeleteWhere)
            {
                OracleDeleteWhere where = component as OracleDeleteWhere;
                if (this.where == where)
                {
                    if (((ISqlComponent)where).Site == null || ((ISqlComponent)where).Site.Container != this)
                    {
                        // Placed after the table; if the table or from component is absent, the
                        // AddAfter helpers fall back to the next earlier anchor.
                        this.AddAfterTable(component);
                    }
                }
                else
                {
                    if (this.where != null)
                    {
                        throw new SqlObjectException(string.Format("Cannot add component '{0}' because it existed in this SqlSelect container; component", where));
                    }
                    this.where = where;
                    this.AddAfterTable(component);
                }
            }
            else
            {
                // Any other component is appended, so its text follows the where component in the
                // built statement.
                this.AddLastSqlComponent(component);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Membership is decided by key lookup in sqlList, that is, by the component instance.
            return this.sqlList.ContainsKey(component);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool removed = false;
            // The four basic components belong to every statement and cannot be removed; an
            // attempt throws before the list is touched.
            if (component != null
                && (component == this.deleteComponent
                    || component == this.fromComponent
                    || component == this.table
                    || component == this.where))
            {
                throw new SqlObjectException(string.Format("Cannot remove component '{0}' because it is basic SqlSelect component; component", component));
            }
            // Only a successful removal clears the component's site and marks the object changed;
            // removing an absent component returns false and changes nothing.
            removed = this.sqlList.Remove(component);
            if (removed)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                this.Changed = true;
            }
            return removed;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool registered = false;
            // Returns false when the component is not in this container, so only listed components
            // can contribute SQL text.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlList.FindKey(component);
            if (node != null)
            {
                // The Add and Insert helpers give every node a CommandData; this check covers a
                // node that has no value.
                if (node.Value == null)
                {
                    node.Value = new CommandData();
                }
                node.Value.SqlText = sql;
                registered = true;
            }
            return registered;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool registered = false;
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlList.FindKey(component);
            if (node != null)
            {
                if (node.Value == null)
                {
                    node.Value = new CommandData();
                }
                // Parameters are replaced, not appended, so repeated registration by the same
                // component leaves only its latest set.
                node.Value.Parameters.Clear();
                node.Value.Parameters.AddRange(parameters);
                registered = true;
            }
            return registered;
        }

        private void InitializeComponents(object dataSchema)
        {
            // These instances are not kept here; the slot fields, and so this.Table read below,
            // are set only through AddComponent, so these constructors are relied on to register
            // each component with this container in this order.
            new DeleteComponent(this);
            new FromComponent(this);
            new OracleDeleteTable(dataSchema, this);
            new OracleDeleteWhere(this.Table, this);
            // With a site present, the related tables' status is refreshed using the mapper's
            // provider name and connection string.
            if (this.GetSqlSite() != null)
            {
                ISqlMapper mapper = this.GetSqlSite().Mapper;
                this.GetDataFactory().TableFactory.UpdateRelatedTablesStatus(
                    dataSchema, mapper.ProviderName, mapper.ConnectionString);
            }
        }

        /// <summary>
        /// Builds like MapperSqlBuilder, but after success it also passes the joined text and
        /// parameters to an enclosing container, so this delete can serve as a component of another
        /// statement.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            // An unchanged object returns true at once and keeps the text and parameters of the
            // previous build.
            if (this.Changed)
            {
                // Clear.
                this.sql.Clear();
                this.parameters.Clear();

                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlList)
                {
                    // Every component builds before any text is joined; the loop stops at the
                    // first failure, and with an empty list result stays false, so the build
                    // fails.
                    result = node.Key.SqlBuilder();
                    if (!result)
                    {
                        break;
                    }
                }

                if (result)
                {
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlList)
                    {
                        // Texts and parameters are joined in list order and empty texts are
                        // skipped. For example, with nodes delete, from, table and where, the text
                        // holds their four registered pieces in that order, and a where with two
                        // parameters adds those two after any earlier ones.
                        if (!string.IsNullOrEmpty(node.Value.SqlText))
                        {
                            this.sql.Add(node.Value.SqlText);
                        }
                        if (node.Value.Parameters != null)
                        {
                            this.parameters.AddRange(node.Value.Parameters);
                        }
                    }

                    ISqlContainer sqlContainer = this.GetSqlContainer();
                    // When GetSqlContainer returns null, nothing is reported upward and the result
                    // stays local.
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, this.sql.ToString());
                        sqlContainer.RegisterParameter(this, this.parameters.ToArray());
                    }
                }
                // Changed is reset only after a successful build, so a repeated call after a
                // failure builds again.
                if (result)
                {
                    this.Changed = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Used by Execute; it builds the same way as ComponentSqlBuilder but keeps the result
        /// local instead of registering it with an enclosing container.
        /// </summary>
        protected override bool MapperSqlBuilder()
        {
            bool result = false;
            if (this.Changed)
            {
                // Clear.
                this.sql.Clear();
                this.parameters.Clear();

                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlList)
                {
                    // Stops at the first component whose build fails; an empty list leaves result
                    // false.
                    result = node.Key.SqlBuilder();
                    if (!result)
                    {
                        break;
                    }
                }

                if (result)
                {
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlList)
                    {
                        if (!string.IsNullOrEmpty(node.Value.SqlText))
                        {
                            this.sql.Add(node.Value.SqlText);
                        }
                        if (node.Value.Parameters != null)
                        {
                            this.parameters.AddRange(node.Value.Parameters);
                        }
                    }
                }
                // Changed is reset only after a successful build, so every failed attempt reports
                // the failure.
                if (result)
                {
                    this.Changed = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }


        #region Private methods

        private void AddAfterDeleteComponent(ISqlComponent component)
        {
            // Without a delete component the new component goes to the head instead.
            if (this.deleteComponent == null)
            {
                this.AddFirstSqlComponent(component);
            }
            else
            {
                this.InsertAfterSqlComponent(this.deleteComponent, component);
            }
        }

        private void AddAfterFromComponent(ISqlComponent component)
        {
            // Falls back to the delete position when there is no from component. Example: with
            // only delete in the list, a table is inserted directly after delete.
            if (this.fromComponent == null)
            {
                this.AddAfterDeleteComponent(component);
            }
            else
            {
                this.InsertAfterSqlComponent(this.fromComponent, component);
            }
        }

        private void AddAfterTable(ISqlComponent component)
        {
            // Falls back through from and then delete, so a where added while table and from are
            // missing still lands right after delete, or at the head.
            if (this.table == null)
            {
                this.AddAfterFromComponent(component);
            }
            else
            {
                this.InsertAfterSqlComponent(this.table, component);
            }
        }

        private void Initialize()
        {
            // Must run first in each constructor: the component registration that follows inserts
            // into sqlList, and every build uses sql and parameters.
            this.sqlList = new KeyedLinkedList<ISqlComponent, CommandData>();
            this.sql = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
        }

        private void InitializeSqlSite()
        {
            // The site is created by the Oracle data factory from this object and its current
            // container; InitializeComponents reads it through GetSqlSite to refresh related table
            // status.
            this.SetSqlSite(this.GetDataFactory().CreateSqlSite(
                this, this.GetSqlContainer(), this));
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> FindSqlComponent(
            ISqlComponent component)
        {
            // Looks the node up by component instance; the other helpers treat a null result as
            // not found.
            return this.sqlList.FindKey(component);
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> AddFirstSqlComponent(
            ISqlComponent component)
        {
            // Each new node starts with an empty CommandData; the component gets a site from this
            // container and Changed is set so the next build regenerates the text.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlList.AddFirst(component, new CommandData());
            if (node != null)
            {
                component.Site = base.CreateSqlSite(component);
                this.Changed = true;
            }
            return node;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> AddLastSqlComponent(
            ISqlComponent component)
        {
            // Same as AddFirstSqlComponent, but the node goes to the tail of the list.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlList.AddLast(component, new CommandData());
            if (node != null)
            {
                component.Site = base.CreateSqlSite(component);
                this.Changed = true;
            }
            return node;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> InsertBeforeSqlComponent(
            ISqlComponent reference, ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlList.FindKey(reference);
            // Throws when the reference component is not in the list.
            if (node == null)
            {
                throw new SqlObjectException(string.Format("The reference SqlComponent containing the '{0}' does not exist; reference",
                    reference, this));
            }
            node = this.sqlList.AddBefore(node, component, new CommandData());
            if (node != null)
            {
                component.Site = base.CreateSqlSite(component);
                this.Changed = true;
            }
            return node;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> InsertAfterSqlComponent(
            ISqlComponent reference, ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlList.FindKey(reference);
            // Throws when the anchor is missing; the AddAfter helpers call this only after
            // checking that the anchor field is set.
            if (node == null)
            {
                throw new SqlObjectException(string.Format("The reference SqlComponent containing the '{0}' does not exist; reference",
                    reference, this));
            }
            // The new node sits directly after the reference, which keeps the anchor order set by
            // AddComponent.
            node = this.sqlList.AddAfter(node, component, new CommandData());
            if (node != null)
            {
                component.Site = base.CreateSqlSite(component);
                this.Changed = true;
            }
            return node;
        }


        #endregion
    }
}

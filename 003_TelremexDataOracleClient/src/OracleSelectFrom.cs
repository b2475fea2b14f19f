/*
 * Builds and runs an Oracle SELECT. The statement keeps its parts in a keyed linked list in
 * statement order: the SELECT keyword, an optional DISTINCT, the columns, FROM, the tables, WHERE,
 * GROUP BY and ORDER BY. Each part attaches itself through AddComponent when it is constructed.
 * When built, each part pushes its text and parameters through RegisterSql and RegisterParameter
 * into its list node. BuildSql builds every part and joins the results. ComponentSqlBuilder passes
 * the result on to an outer container when there is one, while MapperSqlBuilder keeps it for
 * Execute. Execute runs the statement with OracleCommand and copies every row into a DataView. The
 * Changed flag, raised by version changes and by adding or removing parts, decides whether a build
 * is redone.
 */
using System;
using System.Data;
using System.ComponentModel;
using Oracle.DataAccess.Client;

using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Conditions;
using Telremex.Data.OracleClient.Groups;
using Telremex.Data.OracleClient.Orders;
using Telremex.Data.OracleClient.Tables;

using Telremex.Collections.Generic;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// The Oracle SELECT statement:
    /// SELECT [DISTINCT] columns FROM tables [WHERE ...] [GROUP BY ... [HAVING ...]] [ORDER BY ...].
    /// With <see cref="OracleDualDataSchema"/> as its data schema it selects functions FROM DUAL.
    /// </summary>
    public sealed class OracleSelectFrom : SelectFrom
    {
        #region Fields

        /// <summary>
        /// The keys are the parts and the values are the text and parameters each part registered
        /// last. List order is statement order, which BuildSql follows when joining.
        /// </summary>
        private KeyedLinkedList<ISqlComponent, CommandData> sqlList;
        /// <summary>
        /// Each of these fields refers to the same object as a key in sqlList. GetRank and
        /// RemoveComponent recognise the parts by comparing references to these fields.
        /// </summary>
        private SelectComponent selectComponent;
        private DistinctComponent distinctComponent;
        private SelectColumnCollection columns;
        private FromComponent fromComponent;
        private OracleSelectTableCollection tables;
        private OracleSelectWhere where;
        private OracleGroupBy group;
        private OracleSelectFromOrderBy order;
        private ParameterCollection parameters;
        private SqlTextBuilder sql;

        /// <summary>
        /// SetProviderVersion compares against this value, so setting the same version leaves
        /// Changed alone.
        /// </summary>
        private OracleVersion version = OracleVersion.Oracle9;

        #endregion

        #region Properties

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new OracleSelectFromColumnCollection Columns
        {
            // Null for a FROM DUAL statement, because there the column collection is the dual type
            // and the as cast yields null.
            get { return this.GetColumns() as OracleSelectFromColumnCollection; }
        }

        /// <summary>
        /// The columns of a SELECT ... FROM DUAL statement (null for any other data schema).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleSelectFromDualColumnCollection DualColumns
        {
            get { return this.GetColumns() as OracleSelectFromDualColumnCollection; }
        }

        public new OracleSelectTableCollection Tables
        {
            get { return this.GetTables() as OracleSelectTableCollection; }
        }

        public new OracleSelectWhere Where
        {
            get { return this.GetWhere() as OracleSelectWhere; }
        }

        public new OracleGroupBy Group
        {
            get { return this.GetGroupBy() as OracleGroupBy; }
        }

        public new OracleSelectFromOrderBy Order
        {
            get { return this.GetOrderBy() as OracleSelectFromOrderBy; }
        }
        #endregion

        #region Constructors

        public OracleSelectFrom(object dataSchema)
            : this(dataSchema, OracleVersion.Oracle9)
        {
        }

        public OracleSelectFrom(object dataSchema, OracleVersion version)
        {
            // Must run first: it creates sqlList, which every part needs when InitializeComponents
            // attaches it through AddComponent and Insert.
            this.Initialize();
            this.SetProviderVersion(version);
            this.InitializeSqlSite();
            this.InitializeComponents(dataSchema);
        }

        public OracleSelectFrom(object dataSchema, OracleVersion version, string connectionString)
        {
            this.Initialize();
            this.SetProviderVersion(version);
            this.SetConnectionString(connectionString);
            this.InitializeSqlSite();
            this.InitializeComponents(dataSchema);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Removes DISTINCT: every row is returned.
        /// </summary>
        public OracleSelectFrom All()
        {
            // With no DISTINCT held, null is passed; RemoveComponent then neither throws nor
            // changes anything.
            this.RemoveComponent(this.distinctComponent);
            return this;
        }

        public new OracleSelectFrom Distinct()
        {
            // Calling Distinct twice keeps a single DISTINCT, since SetDistinctComponent creates
            // one only while the field is null.
            this.SetDistinctComponent();
            return this;
        }

        public override DataView Execute()
        {
            // A missing or empty connection string goes to ExceptionHelper before any SQL is
            // built.
            if (string.IsNullOrEmpty(this.ConnectionString))
            {
                ExceptionHelper.ThrowArgumentNullOrEmpty("ConnectionString");
            }

            // The view is shaped from the column collection's Schema, and values are copied by
            // position: reader field i fills column i of the row. The SELECT list order and the
            // schema's column order must therefore agree.
            DataView view = new DataView(ProviderName.OracleClient, this.columns.Schema);
            // Builds without notifying any outer container. If the statement is unchanged since
            // its last build, the stored sql and parameters are reused.
            if (this.MapperSqlBuilder())
            {
                using (OracleConnection cn = new OracleConnection(this.ConnectionString))
                {
                    using (OracleCommand cmd = new OracleCommand(this.sql.ToString(), cn))
                    {
                        try
                        {
                            // The parameter objects are the same ones held in this.parameters. The
                            // finally block clears them from the command whether reading succeeds
                            // or fails.
                            foreach (IDataParameter parameter in this.parameters)
                            {
                                cmd.Parameters.Add(parameter);
                            }
                            if (cn.State == ConnectionState.Closed)
                            {
                                cn.Open();
                            }
                            using (IDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    DataRow row = view.NewRow();
                                    view.Rows.Add(row);
                                    for (int i = 0; i < reader.FieldCount; i++)
                                    {
                                        row[i] = reader.GetValue(i);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while adding parameters, opening the connection or
                            // reading goes to ExceptionHelper together with the original
                            // exception.
                            ExceptionHelper.ThrowExecuteFailed(ex);
                        }
                        finally
                        {
                            cmd.Parameters.Clear();
                        }
                    }
                }
            }
            else
            {
                ExceptionHelper.ThrowSqlBuildFailed();
            }
            return view;
        }
        #endregion

        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The keys are copied in list order, so the children are listed in statement order.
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

        protected override SelectColumnCollection GetColumns()
        {
            return this.columns;
        }

        protected override RelationTableCollection GetTables()
        {
            return this.tables;
        }

        protected override Where GetWhere()
        {
            return this.where;
        }

        protected override GroupBy GetGroupBy()
        {
            return this.group;
        }

        protected override OrderBy GetOrderBy()
        {
            return this.order;
        }

        protected override void SetProviderVersion(object value)
        {
            // Unboxes the value, so it must be a boxed OracleVersion; a null value throws here.
            OracleVersion version = (OracleVersion)value;
            if (this.version != version)
            {
                this.version = version;
                this.Changed = true;
            }
        }

        protected override void SetDistinctComponent()
        {
            if (this.distinctComponent == null)
            {
                // The new part sets distinctComponent through its callback into AddComponent, not
                // through an assignment here.
                new DistinctComponent(this);
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            // Each basic part is held once; Insert keeps the parts in statement order.
            if (component is SelectComponent)
            {
                this.selectComponent = this.Hold(this.selectComponent, component as SelectComponent);
            }
            else if (component is DistinctComponent)
            {
                this.distinctComponent = this.Hold(this.distinctComponent, component as DistinctComponent);
            }
            else if (component is OracleSelectFromColumnCollection || component is OracleSelectFromDualColumnCollection)
            {
                // Both column collection types fill the single columns slot, so a statement holds
                // either ordinary or dual columns, never both.
                this.columns = this.Hold(this.columns, component as SelectColumnCollection);
            }
            else if (component is FromComponent)
            {
                this.fromComponent = this.Hold(this.fromComponent, component as FromComponent);
            }
            else if (component is OracleSelectTableCollection)
            {
                this.tables = this.Hold(this.tables, component as OracleSelectTableCollection);
            }
            else if (component is OracleSelectWhere)
            {
                this.where = this.Hold(this.where, component as OracleSelectWhere);
            }
            else if (component is OracleGroupBy)
            {
                this.group = this.Hold(this.group, component as OracleGroupBy);
            }
            else if (component is OracleSelectFromOrderBy)
            {
                this.order = this.Hold(this.order, component as OracleSelectFromOrderBy);
            }
            // Runs after the field is set, because GetRank finds a part by comparing it with these
            // fields. Inserted before the assignment, a basic part would get rank 8 and go to the
            // end. Parts of any other type keep rank 8 and are placed after all basic parts.
            this.Insert(component);
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return this.sqlList.ContainsKey(component);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool removed = false;
            // Only DISTINCT (and parts added after the basic ones) can be removed.
            if (component != null
                && (component == this.selectComponent
                    || component == this.columns
                    || component == this.fromComponent
                    || component == this.tables
                    || component == this.where
                    || component == this.group
                    || component == this.order))
            {
                throw new SqlObjectException(string.Format("Cannot remove component '{0}' because it is basic SqlSelect component; component", component));
            }
            if (component != null)
            {
                // A component that is not in the list returns false and changes nothing.
                removed = this.sqlList.Remove(component);
            }
            if (removed)
            {
                if (component == this.distinctComponent)
                {
                    // Clearing the field lets a later Distinct call create a fresh DISTINCT part.
                    this.distinctComponent = null;
                }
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
            // A component outside the list returns false; a node without data gets a new
            // CommandData before the text is stored.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlList.FindKey(component);
            if (node != null)
            {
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
                // Replaces the node's parameters instead of adding to those of an earlier build.
                node.Value.Parameters.Clear();
                node.Value.Parameters.AddRange(parameters);
                registered = true;
            }
            return registered;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool result = true;
            if (this.Changed)
            {
                // Unlike MapperSqlBuilder, this also hands the joined text and parameters to the
                // outer container. Either builder clears Changed, so after one runs the other
                // reuses the stored result.
                result = this.BuildSql();
                ISqlContainer sqlContainer = this.GetSqlContainer();
                if (result && sqlContainer != null)
                {
                    sqlContainer.RegisterSql(this, this.sql.ToString());
                    sqlContainer.RegisterParameter(this, this.parameters.ToArray());
                }
                // Cleared only after a successful build, so a failed build is tried again.
                if (result)
                {
                    this.Changed = false;
                }
            }
            return result;
        }

        protected override bool MapperSqlBuilder()
        {
            bool result = true;
            if (this.Changed)
            {
                result = this.BuildSql();
                if (result)
                {
                    this.Changed = false;
                }
            }
            return result;
        }

        #region Private methods

        /// <summary>
        /// Builds every part first, then joins their text and parameters in statement order.
        /// </summary>
        private bool BuildSql()
        {
            bool result = true;
            this.sql.Clear();
            this.parameters.Clear();
            // A failing part stops the loop. The second loop is then skipped, so sql and
            // parameters stay cleared instead of holding partial text.
            foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlList)
            {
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
                    // Parts with null or empty text add nothing, so an empty part leaves no gap in
                    // the statement.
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
            return result;
        }

        private void InitializeComponents(object dataSchema)
        {
            // Each part adds itself through AddComponent; the table collection comes before the
            // parts that are created with it.
            new SelectComponent(this);
            new OracleSelectTableCollection(this);
            if (dataSchema is OracleDualDataSchema)
            {
                new OracleSelectFromDualColumnCollection(this);
            }
            else
            {
                // this.Tables reads the tables field, which the previous line's callback has just
                // set.
                new OracleSelectFromColumnCollection(this.Tables, this);
            }
            new FromComponent(this);
            new OracleSelectWhere(this.Tables, this);
            new OracleGroupBy(this.Tables, this);
            // For a dual schema this.Columns is null, so ORDER BY receives no column collection
            // there.
            new OracleSelectFromOrderBy(this.Columns, this.Tables, this);
            if (dataSchema != null)
            {
                // Set last, once every part exists. A null schema leaves the table collection
                // without a first schema.
                this.Tables.FirstDataSchema = dataSchema;
            }
        }

        private void Initialize()
        {
            this.sqlList = new KeyedLinkedList<ISqlComponent, CommandData>();
            this.sql = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
        }

        private void InitializeSqlSite()
        {
            this.SetSqlSite(this.GetDataFactory().CreateSqlSite(this, this.GetSqlContainer(), this));
        }

        /// <summary>
        /// Returns the new part when the slot is empty or already holds that same instance;
        /// otherwise it throws. For example, adding a second OracleSelectWhere while one is held
        /// throws, but re-adding the held one passes.
        /// </summary>
        private T Hold<T>(T current, T component) where T : class, ISqlComponent
        {
            if (current != null && current != component)
            {
                throw new SqlObjectException(string.Format("Cannot add component '{0}' because it existed in this Sql container; component", component));
            }
            return component;
        }

        /// <summary>
        /// Position of a part in the statement: SELECT, DISTINCT, columns, FROM, tables, WHERE,
        /// GROUP BY, ORDER BY, then any other part.
        /// </summary>
        private int GetRank(ISqlComponent component)
        {
            // Matching is by reference against the fields, so a part must be stored in its field
            // before it is ranked.
            if (component == this.selectComponent) return 0;
            if (component == this.distinctComponent) return 1;
            if (component == this.columns) return 2;
            if (component == this.fromComponent) return 3;
            if (component == this.tables) return 4;
            if (component == this.where) return 5;
            if (component == this.group) return 6;
            if (component == this.order) return 7;
            return 8;
        }

        /// <summary>
        /// A part already in the list only gets its site renewed when that site is missing or
        /// belongs to another container. A new part goes before the first node of higher rank, so
        /// parts of equal rank keep their adding order. For example, during construction the
        /// columns (rank 2) arrive after the tables (rank 4) and are placed before them. Later,
        /// DISTINCT (rank 1) lands between SELECT and the columns.
        /// </summary>
        private void Insert(ISqlComponent component)
        {
            if (this.sqlList.ContainsKey(component))
            {
                if (component.Site == null || component.Site.Container != this)
                {
                    component.Site = base.CreateSqlSite(component);
                }
                return;
            }
            int rank = this.GetRank(component);
            KeyedLinkedListNode<ISqlComponent, CommandData> next = null;
            foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlList)
            {
                if (this.GetRank(node.Key) > rank)
                {
                    next = node;
                    break;
                }
            }
            KeyedLinkedListNode<ISqlComponent, CommandData> added = next == null
                ? this.sqlList.AddLast(component, new CommandData())
                : this.sqlList.AddBefore(next, component, new CommandData());
            if (added != null)
            {
                component.Site = base.CreateSqlSite(component);
                this.Changed = true;
            }
        }
        #endregion
    }
}

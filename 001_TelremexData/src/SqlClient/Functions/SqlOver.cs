/*
 * Builds the SQL OVER clause of a window function from an optional partitioning child and an
 * optional ordering child. Each child is attached through AddComponent, builds its own text, and
 * hands that text back through RegisterSql and RegisterParameter, which store it in one of two
 * CommandData slots. ComponentSqlBuilder runs only while Changed is set. It asks each enabled
 * child to build, wraps the stored texts as OVER ( partition ordering ), and forwards the text and
 * combined parameters to the owning container. Attaching or removing a child, switching tables or
 * toggling a build flag sets Changed, so the next build call regenerates the clause.
 */
namespace Telremex.Data.SqlClient.Functions
{
    using Telremex.Data.Common;
    using Telremex.Data.SqlClient.Common;
    using Telremex.Data.SqlClient.Tables;
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Holds at most one partition child and one ordering child at a time.
    /// </summary>
    public sealed class SqlOver : Over
    {
        /// <summary>
        /// Holds the last SQL text and parameters registered by the partition child, which stay
        /// here between builds.
        /// </summary>
        private CommandData commandData;
        private SqlOverPartitionBy partitionBy;
        private SqlOverOrderBy orderBy;
        /// <summary>
        /// Holds the same data for the ordering child, kept apart so the two parts can be emitted
        /// in a fixed order.
        /// </summary>
        private CommandData orderCommandData;
        /// <summary>
        /// Both build flags start true; when one is false, its child is not rebuilt and its
        /// previously stored text is emitted again.
        /// </summary>
        private bool partitionByBuildStatus = true;
        private bool orderByBuildStatus = true;
        private SqlSelectTableCollection tables;
        /// <summary>
        /// Collects the parameters of the whole clause and is emptied at the start of every
        /// rebuild.
        /// </summary>
        private ParameterCollection overParameters;
        private SqlTextBuilder builder;

        public SqlOverPartitionBy Partition
        {
            get
            {
                return GetPartitionBy() as SqlOverPartitionBy;
            }
        }

        public SqlOverOrderBy Order
        {
            get
            {
                return GetOrderBy() as SqlOverOrderBy;
            }
        }

        protected internal bool OrderByBuildStatus
        {
            get
            {
                return this.orderByBuildStatus;
            }
            set
            {
                // Assigning the current value leaves Changed alone, so repeated assignment does
                // not force a rebuild.
                if (this.orderByBuildStatus != value)
                {
                    this.orderByBuildStatus = value;
                    Changed = true;
                }
            }
        }

        protected internal bool PartitionByBuildStatus
        {
            get
            {
                return this.partitionByBuildStatus;
            }
            set
            {
                if (this.partitionByBuildStatus != value)
                {
                    this.partitionByBuildStatus = value;
                    Changed = true;
                }
            }
        }

        #region Internal Properties

        /// <summary>
        /// When this is false, ComponentSqlBuilder registers empty text and no parameters with the
        /// container.
        /// </summary>
        internal bool IsBuildOver
        {
            get
            {
                return OrderByCondition || PartitionByCondition;
            }
        }

        internal bool PartitionByCondition
        {
            get
            {
                return this.partitionBy != null && this.partitionBy.HasExpression;
            }
        }

        internal bool OrderByCondition
        {
            get
            {
                return this.orderBy != null && this.orderBy.HasColumns;
            }
        }

        #endregion Internal Properties

        public SqlOver(SqlSelectTableCollection tables, ISqlContainer container)
        {
            // Must run first so the command data, builder and parameter collection exist before
            // anything can register text.
            InitializeClass();

            // The tables field starts unset, so any non-null collection differs from it and sets
            // Changed, which makes the first build produce output.
            InitializeTables(tables);

            SetSqlContainer(container);
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        protected override PartitionBy GetPartitionBy()
        {
            // The new object is not assigned here; the field is set only through AddComponent, so
            // the returned value depends on the child adding itself to this container.
            if (this.partitionBy == null)
            {
                new SqlOverPartitionBy(this.tables, this);
            }

            return this.partitionBy;
        }

        protected override OrderBy GetOrderBy()
        {
            if (this.orderBy == null)
            {
                new SqlOverOrderBy(this.tables, this);
            }

            return this.orderBy;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Lists the partition child before the ordering child, which is the same order they
            // take in the emitted clause.
            List<ISqlComponent> collection = new List<ISqlComponent>();

            if (this.partitionBy != null)
            {
                collection.Add(this.partitionBy);
            }

            if (this.orderBy != null)
            {
                collection.Add(this.orderBy);
            }

            return new SqlComponentCollection(collection.ToArray());
        }

        private void InitializeTables(SqlSelectTableCollection tables)
        {
            if (this.tables != tables)
            {
                this.tables = tables;
                Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            if (component is SqlOverPartitionBy)
            {
                // Re-adding the current child only gives it a new site when it has none or its
                // site belongs to another container, and this does not set Changed.
                if (component == this.partitionBy)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = CreateSqlSite(component);
                    }
                }
                else
                {
                    if (this.partitionBy != null)
                    {
                        component.Site = null;
                    }

                    // A different partition child replaces the stored one and marks the clause for
                    // rebuilding.
                    this.partitionBy = component as SqlOverPartitionBy;
                    component.Site = CreateSqlSite(component);

                    Changed = true;
                }
            }
            else if (component is SqlOverOrderBy)
            {
                if (component == this.orderBy)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = CreateSqlSite(component);
                    }
                }
                else
                {
                    if (this.orderBy != null)
                    {
                        component.Site = null;
                    }

                    this.orderBy = component as SqlOverOrderBy;
                    component.Site = CreateSqlSite(component);

                    Changed = true;
                }
            }
            else
            {
                // Any component other than the two child types causes a throw.
                ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[]
                {
                    typeof(SqlOverPartitionBy),
                    typeof(SqlOverOrderBy)
                });
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return component != null && (component == this.partitionBy || component == this.orderBy);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool removeSuccess = false;

            if (component != null)
            {
                if (component == this.partitionBy)
                {
                    // Only the reference is cleared; the text already stored in commandData is
                    // left as it is.
                    this.partitionBy = null;

                    removeSuccess = true;
                }
                else if (component == this.orderBy)
                {
                    this.orderBy = null;

                    removeSuccess = true;
                }
            }

            // The component is known to be non-null here, because removeSuccess is set only inside
            // the null check.
            if (removeSuccess)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }

                Changed = true;
            }

            return removeSuccess;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool success = false;

            // Matching uses reference equality, so text from any component that is neither child
            // is refused and false is returned.
            if (this.partitionBy == component)
            {
                this.commandData.SqlText = sql;

                success = true;
            }
            else if (this.orderBy == component)
            {
                this.orderCommandData.SqlText = sql;

                success = true;
            }

            return success;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool success = false;

            if (this.partitionBy == component)
            {
                // The parameters are replaced rather than appended, so repeated builds do not
                // collect duplicates.
                this.commandData.Parameters.Clear();
                this.commandData.Parameters.AddRange(parameters);

                success = true;
            }
            else if (this.orderBy == component)
            {
                this.orderCommandData.Parameters.Clear();
                this.orderCommandData.Parameters.AddRange(parameters);

                success = true;
            }

            return success;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool flags = false;

            // When nothing has changed, the method returns true without registering anything with
            // the container again.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                builder.Clear();
                this.overParameters.Clear();

                if (this.IsBuildOver)
                {
                    // Example: with no partition child and an ordering child that has columns,
                    // IsBuildOver is true, the partition step yields true, and the ordering child
                    // then builds.
                    if (this.PartitionByBuildStatus)
                    {
                        // The partition child may be absent, since IsBuildOver may be true
                        // because of the ordering part alone.
                        flags = this.partitionBy == null || ((ISqlComponent)this.partitionBy).SqlBuilder();
                    }
                    else
                    {
                        // The partition build is disabled here, so the text last stored in
                        // commandData is used unchanged.
                        flags = true;
                    }

                    // The ordering part is only built after a successful partition build; a
                    // failed partition build leaves flags false.
                    if (this.OrderByBuildStatus && flags != false)
                    {
                        flags = this.orderBy == null || ((ISqlComponent)this.orderBy).SqlBuilder();
                    }
                    else if (flags != false)
                    {
                        flags = true;
                    }

                    if (flags)
                    {
                        // An empty stored text from either child adds nothing, so with only
                        // ordering set the clause holds just the ordering part.
                        this.builder.Add("OVER");
                        this.builder.Add("(");
                        this.builder.Add(this.commandData.SqlText);
                        this.builder.Add(this.orderCommandData.SqlText);
                        this.builder.Add(")");

                        this.overParameters.AddRange(this.commandData.Parameters);
                        this.overParameters.AddRange(this.orderCommandData.Parameters);
                    }
                }
                else
                {
                    flags = true;
                }

                // Without a container the text is still built but not passed on, and Changed is
                // still cleared below.
                if (flags && container != null)
                {
                    container.RegisterSql(this, this.builder.ToString());
                    container.RegisterParameter(this, this.overParameters.ToArray());
                }

                // Changed is reset only when flags is true, so a failed build is retried on the
                // next call.
                Changed = !flags;
            }
            else
            {
                // An unchanged clause counts as already built.
                flags = true;
            }

            return flags;
        }

        private void InitializeClass()
        {
            // Two separate CommandData objects let each child register its own text and parameters
            // without overwriting the other's.
            this.commandData = new CommandData();
            this.orderCommandData = new CommandData();
            this.builder = new SqlTextBuilder();
            this.overParameters = new ParameterCollection();
        }
    }
}

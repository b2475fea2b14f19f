/*
 * Builds the GROUP BY clause of a select, together with its parameters, from two child components:
 * a group-by column collection and a Having. Each child is created with this object as its
 * container and reports its SQL text and parameters back through RegisterSql and
 * RegisterParameter, which cache them in sqlData and havingData. ComponentSqlBuilder asks the
 * children to build, joins "GROUP BY" with the cached column text and having text, and passes the
 * result to the outer container. The Changed flag marks when a rebuild is needed and is cleared
 * only after a successful build.
 */
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// SQL GROUP BY clause builder
    /// </summary>
    public sealed class SqlGroupBy : GroupBy
    {
        #region Private Fields

        // Sql text and parameters of the GroupBy columns
        private CommandData sqlData;
        // Sql text and parameters of the Having
        private CommandData havingData;
        // GroupBy by specified columns
        private SqlGroupByColumnCollection columns;
        // Source tables
        private SqlSelectTableCollection tables;
        // Having for grouped result
        private Having having;
        // Parameters of the built sql
        private ParameterCollection sqlParamsBuilder;
        // Text of the built sql
        private SqlTextBuilder sqlTextBuilder;

        #endregion

        #region Public Properties

        /// <summary>
        /// Get the Having object appended to the GroupBy
        /// </summary>
        public SqlHaving Having
        {
            // The cast yields null if the held Having is not a SqlHaving or has been removed.
            get { return this.GetHaving() as SqlHaving; }
        }

        #endregion

        #region Component Properties

        /// <summary>
        /// Get the column gourps specified by user
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public SqlGroupByColumnCollection Columns
        {
            get { return this.columns; }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Get whether any GroupBy column is specified
        /// </summary>
        internal bool HasColumns
        {
            // True only when a column collection is held and it has at least one column.
            get { return this.HasValidComponents(); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public SqlGroupBy(SqlSelectTableCollection tables, ISqlContainer container)
        {
            // The order matters: the builders must exist before anything is registered, and tables
            // must be set before CreateComponents hands them to the new column collection.
            this.InitComponents();
            this.SetComponents(tables);
            this.SetSqlContainer(container);
            this.CreateComponents();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Specify GroupBy columns
        /// </summary>
        public override void By(Column column)
        {
            // Marking the builder as changed makes the next ComponentSqlBuilder call rebuild
            // rather than reuse the text already registered.
            this.columns.Add(column);
            this.Changed = true;
        }

        #endregion

        #region Protected Methods

        protected override void AddComponent(ISqlComponent component)
        {
            // The instance already held takes the else branch, as does any other type, and so
            // raises the exception.
            if (component is SqlGroupByColumnCollection && component != this.columns)
            {
                this.columns = component as SqlGroupByColumnCollection;
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }
            else if (component is SqlHaving && component != this.having)
            {
                this.having = component as SqlHaving;
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }
            else
            {
                throw this.GetDataFactory().CreateSqlObjectException(
                    string.Format("Add component failure! Component should be the instance of '{0}' or '{1}'.",
                    typeof(SqlGroupByColumnCollection).Name, typeof(SqlHaving).Name), null);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            bool found = false;

            if (component != null)
            {
                if (component == this.columns || component == this.having)
                {
                    found = true;
                }
            }

            return found;
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool removed = false;

            if (component == this.columns)
            {
                this.columns = null;
                // The cached text and parameters are cleared so that a later build cannot emit SQL
                // from the removed collection.
                this.sqlData.SqlText = string.Empty;
                this.sqlData.Parameters.Clear();
                removed = true;
            }
            else if (component == this.having)
            {
                this.having = null;
                // The having text is emptied as well, because ComponentSqlBuilder appends
                // havingData even when no Having is held.
                this.havingData.SqlText = string.Empty;
                this.havingData.Parameters.Clear();
                removed = true;
            }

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

            // Only the two held children are accepted; SQL from any other component is ignored and
            // false is returned.
            if (component == this.columns)
            {
                this.sqlData.SqlText = sql;
                registered = true;
            }
            else if (component == this.having)
            {
                this.havingData.SqlText = sql;
                registered = true;
            }

            return registered;
        }

        protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters)
        {
            bool registered = false;

            if (component == this.columns)
            {
                // The list is cleared before adding, so each registration replaces the earlier set
                // and repeated builds never duplicate parameters.
                this.sqlData.Parameters.Clear();
                this.sqlData.Parameters.AddRange(parameters);
                registered = true;
            }
            else if (component == this.having)
            {
                this.havingData.Parameters.Clear();
                this.havingData.Parameters.AddRange(parameters);
                registered = true;
            }

            return registered;
        }

        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
        {
            // A change in either child marks this builder as changed; notices from other
            // components have no effect.
            if (component == this.columns)
            {
                this.Changed = true;
            }
            else if (component == this.having)
            {
                this.Changed = true;
            }
        }

        protected override bool ComponentSqlBuilder()
        {
            bool success = false;

            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                // The builders are reset on every rebuild, so text from an earlier build is never
                // carried over.
                this.sqlTextBuilder.Clear();
                this.sqlParamsBuilder.Clear();

                if (this.HasValidComponents())
                {
                    // Building the child is expected to call RegisterSql and RegisterParameter,
                    // which fills sqlData and havingData before they are read below.
                    success = ((ISqlComponent)this.columns).SqlBuilder();

                    if (success && this.having != null)
                    {
                        // The Having is built only when present; RemoveComponent can set it to null
                        // while columns remain.
                        success = ((ISqlComponent)this.having).SqlBuilder();
                    }

                    if (success)
                    {
                        // If the columns register text C and the Having registers text H, the
                        // clause is "GROUP BY", then C, then H, with the column parameters placed
                        // before the having parameters.
                        this.sqlTextBuilder.Add("GROUP BY");
                        this.sqlTextBuilder.Add(this.sqlData.SqlText);
                        this.sqlTextBuilder.Add(this.havingData.SqlText);
                        this.sqlParamsBuilder.AddRange(this.sqlData.Parameters);
                        this.sqlParamsBuilder.AddRange(this.havingData.Parameters);
                    }
                }
                else
                {
                    // With no columns, the build counts as successful and leaves the builders
                    // empty, so empty text is registered and any earlier GROUP BY is cleared from
                    // the container.
                    success = true;
                }

                if (success && container != null)
                {
                    // Without a container the build still succeeds, but the result stays only in
                    // the local builders.
                    container.RegisterSql(this, this.sqlTextBuilder.ToString());
                    container.RegisterParameter(this, this.sqlParamsBuilder.ToArray());
                }

                // Changed is reset only after success, so a failed build is retried on the next
                // call.
                if (success)
                {
                    this.Changed = false;
                }
            }
            else
            {
                success = true;
            }

            return success;
        }

        protected override GroupByColumnCollection GetColumns()
        {
            return this.columns;
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        protected override Having GetHaving()
        {
            return this.having;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // A new collection is built on each call, and an entry may be null if its child has
            // been removed.
            return new SqlComponentCollection(new ISqlComponent[] { this.columns, this.having });
        }

        #endregion

        #region Private Methods

        private SqlSelectTableCollection GetTables()
        {
            return this.tables;
        }

        private void SetComponents(SqlSelectTableCollection tables)
        {
            // Changed is set only when a different table collection is passed; passing the same
            // one keeps the current state.
            if (this.tables != tables)
            {
                this.tables = tables;
                this.Changed = true;
            }
        }

        private void InitComponents()
        {
            this.sqlData = new CommandData();
            this.havingData = new CommandData();
            this.sqlTextBuilder = new SqlTextBuilder();
            this.sqlParamsBuilder = new ParameterCollection();
        }

        private void CreateComponents()
        {
            // The column collection gets the source tables, and the Having gets the column
            // collection, so the columns must be created first.
            this.columns = new SqlGroupByColumnCollection(this.GetTables(), this);
            this.having = new SqlHaving(this.columns, this);
        }

        private bool HasValidComponents()
        {
            bool valid = false;

            // A missing or empty column collection is invalid; a Having with no columns is never emitted.
            if (this.columns != null && ((IColumnCollection)this.columns).Count > 0)
            {
                valid = true;
            }

            return valid;
        }

        #endregion
    }
}

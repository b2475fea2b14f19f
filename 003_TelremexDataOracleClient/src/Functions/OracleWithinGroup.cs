using System.Data;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Functions
{
    /// <summary>
    /// The OracleWithinGroup class specifies a WITHIN GROUP condition of a function.
    /// </summary>
    public sealed class OracleWithinGroup : SqlComponentContainerBase
    {
        private ParameterCollection parameters;

        private SqlTextBuilder sqlComponents;

        private OracleWithinGroupOrderBy order;
        private CommandData withinGroupCommand;

        private OracleSelectTableCollection tables;

        /// <summary>
        /// Gets an OracleWithinGroupOrderBy instance to specify ORDER BY condition.
        /// </summary>
        public OracleWithinGroupOrderBy Order
        {
            // Order goes through GetOrderBy so it always reflects the component currently held,
            // including one swapped in by AddComponent.
            get { return GetOrderBy() as OracleWithinGroupOrderBy; }
        }

        internal bool HasParameter
        {
            get { return order.IsBuilded; }
        }
        
        /// <summary>
        /// Constructs the OracleWithinGroup object.
        /// </summary>
        /// <param name="tables">The source tables for select command.</param>
        /// <param name="container">The owner of the condition.</param>
        public OracleWithinGroup(OracleSelectTableCollection tables, ISqlContainer container)
        {
            // Initialize must run first because the order by built below registers itself through
            // AddComponent, and the command data and collections it feeds must already exist.
            Initialize();
            SetTables(tables);
            // Creating the order by passes this object as its owner, which is expected to call
            // AddComponent and so set the order field; the tables must be set before it.
            InitializeOrderBy();
            SetSqlContainer(container);
        }

        /// <summary>
        /// Gets a data factory provider for the SqlComponent object.
        /// </summary>
        /// <returns>The data factory object that provides the correct functionality.</returns>
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// Gets a sql component factory that creates the initial sql components
        /// when the initialization of the object.
        /// </summary>
        /// <returns>The sql component collection object created.</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The order by is the only component, so the SQL built here never contains anything
            // else.
            return new SqlComponentCollection(new ISqlComponent[] { order });
        }

        protected OrderBy GetOrderBy()
        {
            return order;
        }

        private void SetTables(OracleSelectTableCollection tables)
        {
            if(this.tables != tables)
            {
                this.tables = tables;
                // Marks the condition as dirty so the next ComponentSqlBuilder call regenerates
                // the SQL.
                Changed = true;
            }
        }
        
        /// <summary>
        /// Appends a clause.
        /// </summary>
        /// <param name="component">The clause to append.</param>
        protected override void AddComponent(ISqlComponent component)
        {
            if(component is OracleWithinGroupOrderBy)
            {
                // Adding the current order by again only repairs its site when it is missing or
                // points at another container; nothing is marked as changed.
                if(component == order)
                {
                    if(component.Site == null || component.Site.Container != this)
                    {
                        component.Site = CreateSqlSite(component);
                    }
                }
                else
                {
                    // A different order by replaces the current one, and the SQL must be rebuilt
                    // afterwards.
                    if(order != null)
                    {
                        component.Site = null;
                    }

                    order = component as OracleWithinGroupOrderBy;
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
            }
            else
            {
                // Any component other than an OracleWithinGroupOrderBy is rejected.
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        /// <summary>
        /// Determines whether the specified clause is in the WITHIN GROUP condition.
        /// </summary>
        /// <param name="component">The clause to seek.</param>
        /// <returns>True if the component exists; otherwise, false.</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return component != null && component == order;
        }

        /// <summary>
        /// Completely deletes the specified clause.
        /// </summary>
        /// <param name="component">The clause to delete.</param>
        /// <returns>True if the component has actually been deleted; otherwise, false.</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool done = false;

            // The order by is a fixed member of this condition, so asking to remove it always
            // throws.
            if(component != null && component == order)
            {
                ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
            }

            // No path here sets done, so this method never removes anything and returns false for
            // every other component.
            if(done)
            {
                if(component.Site != null)
                {
                    component.Site = null;
                }
                Changed = true;
            }

            return done;
        }

        /// <summary>
        /// Sets the sql text of the specified component in the WITHIN GROUP condition
        /// and registers in the owner of the condition.
        /// </summary>
        /// <param name="component">The recognized component owned by the component.</param>
        /// <param name="sql">Sql text for setting.</param>
        /// <returns>True if the sql text is set; otherwise, false.</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool done = false;

            // Only the owned order by may register SQL; a call from any other component is ignored
            // and returns false.
            if(order == component)
            {
                withinGroupCommand.SqlText = sql;
                done = true;
            }

            return done;
        }

        /// <summary>
        /// Sets the parameters of the specified component in the WITHIN GROUP condition
        /// and registers in the owner of the condition.
        /// </summary>
        /// <param name="component">The recognized component owned by the component.</param>
        /// <param name="parameters">Parameters for setting.</param>
        /// <returns>True if the parameters are set; otherwise, false.</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool done = false;

            if(order == component)
            {
                // The parameters are cleared first so that repeated registrations replace the
                // earlier set instead of adding to it.
                withinGroupCommand.Parameters.Clear();
                withinGroupCommand.Parameters.AddRange(parameters);
                done = true;
            }

            return done;
        }
        
        /// <summary>
        /// Generates the sql components collection for each components in the WITHIN GROUP condition
        /// to executes.
        /// </summary>
        /// <returns>True if the collection is generated; otherwise, false.</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool done = false;

            // When nothing has changed, the output registered last time is still valid and the
            // call counts as a success.
            if(Changed)
            {
                ISqlContainer container = GetSqlContainer();
                // Both collections are rebuilt from scratch on every regeneration, so stale text
                // and parameters never carry over.
                sqlComponents.Clear();
                parameters.Clear();

                // The order by fills withinGroupCommand through RegisterSql and RegisterParameter
                // during this call, so the command must be read only after it returns.
                done = ((ISqlComponent)order).SqlBuilder();

                if(done)
                {
                    // These parts produce text of the form WITHIN GROUP ( order by text ).
                    sqlComponents.Add("WITHIN GROUP");
                    sqlComponents.Add("(");
                    sqlComponents.Add(withinGroupCommand.SqlText);
                    sqlComponents.Add(")");
                    parameters.AddRange(withinGroupCommand.Parameters);
                }

                if(done)
                {
                    // Without an owner the result is built but registered nowhere.
                    if(container != null)
                    {
                        container.RegisterSql(this, sqlComponents.ToString());
                        container.RegisterParameter(this, parameters.ToArray());
                    }
                }

                // Changed is cleared only when the build succeeded, so a failed build is retried.
                if(done)
                {
                    Changed = false;
                }
            }
            else
            {
                done = true;
            }

            return done;
        }

        /// <summary>
        /// Creates the order by of the condition for the source tables.
        /// </summary>
        private void InitializeOrderBy()
        {
            new OracleWithinGroupOrderBy(tables, this);
        }
        
        /// <summary>
        /// Initializes each initial strings collections, parameters collection
        /// and sql components collection.
        /// </summary>
        private void Initialize()
        {
            sqlComponents = new SqlTextBuilder();
            parameters = new ParameterCollection();
            withinGroupCommand = new CommandData();
        }
    }
}

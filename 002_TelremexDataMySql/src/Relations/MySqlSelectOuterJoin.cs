/*
 * Builds the outer-join element of a select statement for a given OuterJoinType, and accepts only
 * a select table and a select join-on as child components. The table child lives in the base-class
 * fields tableSqlComponent and tableComponent. AddComponent and RemoveComponent keep both fields
 * in step, site or unsite the child, and raise SetChanged with the old and new DataSchema. The
 * join-on child held in onComponent can be added but not removed. CreateOnComponent relies only on
 * the collection captured by InitInstance.
 */
using System;
using System.ComponentModel;
using Telremex.Data.MySql.Tables;
using Telremex.Data.MySql.Conditions;

namespace Telremex.Data.MySql.Relations
{

    /// <summary>
    /// MySQL outer join for SqlSelect.
    /// </summary>
    public class MySqlSelectOuterJoin : MySqlOuterJoin
    {
        //
        // Data Member
        //

        private MySqlSelectTableCollection vTables;


        //
        // Public Properties
        //

        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlSelectTable TableComponent
        {
            // Yields null if the base returns a table component of another type, since the as cast
            // does not throw.
            get { return GetTableComponent() as MySqlSelectTable; }
        }


        //
        // Constructors
        //

        public MySqlSelectOuterJoin(OuterJoinType joinType, object dataSchema,
                                    MySqlSelectTableCollection tables, ISqlContainer container)
            : base(joinType, dataSchema, container, new object[] { tables })
        {
        }


        //
        // Protected Methods: Overriding 
        //

        protected override void AddComponent(ISqlComponent component)
        {
            if (component is MySqlSelectTable) {
                // Passing in the table already held is a no-op, so no new site and no change
                // notification.
                if (component != tableSqlComponent) {
                    SqlComponentChangedEventArgs e =
                        new SqlComponentChangedEventArgs(this);
                    e.PropertyName = "DataSchema";
                    // On the first assignment there is no previous table, so the event carries
                    // only the new child and schema.
                    if (tableSqlComponent != null) {
                        e.OldChildComponent = tableSqlComponent;
                        e.OldValue = tableComponent.DataSchema;
                    }
                    tableSqlComponent = component;
                    component.Site = CreateSqlSite(component);
                    tableComponent = component as MySqlSelectTable;
                    // The mapper's provider name and connection string are needed to refresh
                    // related-table status, so this step runs only when the join itself is sited.
                    if (GetSqlSite() != null) {
                        ISqlMapper mapper = GetSqlSite().Mapper;
                        GetDataFactory().TableFactory.UpdateRelatedTablesStatus(tableComponent.DataSchema,
                                                                    mapper.ProviderName,
                                                                    mapper.ConnectionString);
                    }
                    e.NewChildComponent = tableSqlComponent;
                    e.NewValue = tableComponent.DataSchema;
                    SetChanged(true, e);
                }
            } else if (component is MySqlSelectJoinOn) {
                // The old join-on loses its site before the replacement is stored and given a site
                // created by this join; Changed is set with no event arguments.
                if (component != onComponent) {
                    if (onComponent != null) {
                        ((ISqlComponent) onComponent).Site = null;
                    }
                    onComponent = component as MySqlSelectJoinOn;
                    ((ISqlComponent) onComponent).Site = CreateSqlSite((ISqlComponent) onComponent);
                    Changed = true;
                }
            } else {
                // Every other component type ends here, and the two accepted types are listed for
                // the error.
                ExceptionHelper.ThrowInvalidComponentType("component", this,
                                                      new Type[] {
                    typeof(MySqlSelectTable),
                    typeof(MySqlSelectJoinOn)
                });
            }
        }

        /// <summary>
        /// Succeeds only for the current table; a null, unrelated or already removed component
        /// returns false without side effects.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool success = false;
            if (component != null) {
                if (tableSqlComponent == component) {
                    SqlComponentChangedEventArgs e =
                        new SqlComponentChangedEventArgs(this);
                    e.PropertyName = "DataSchema";
                    e.OldChildComponent = tableSqlComponent;
                    // Read the old schema before tableComponent is cleared below.
                    e.OldValue = tableComponent.DataSchema;
                    tableSqlComponent = null;
                    tableComponent = null;
                    // The removed table's site is cleared only if one is set, detaching it from
                    // this join.
                    if (component.Site != null) {
                        component.Site = null;
                    }
                    success = true;
                    SetChanged(true, e);
                } else if (onComponent == component) {
                    // Removing the join-on is refused through ThrowComponentExists rather than
                    // reported as a false result.
                    ExceptionHelper.ThrowComponentExists("component", component, this);
                }
            }
            return success;
        }

        protected override ISqlComponent CreateTableForm(object dataSchema)
        {
            return GetDataFactory().CreateTableForm(dataSchema, this);
        }

        /// <summary>
        /// Unlike the inner join, there is no fallback to the container: without a stored
        /// collection this returns null.
        /// </summary>
        protected override MySqlJoinOn CreateOnComponent()
        {
            MySqlJoinOn jonComponent = null;
            if (vTables != null) {
                jonComponent = new MySqlSelectJoinOn(vTables, this);
            }
            return jonComponent;
        }

        protected override void InitInstance(object[] values)
        {
            base.InitInstance(values);
            // vTables is set only when the first element is a MySqlSelectTableCollection, the
            // shape the constructor passes to the base; otherwise it stays null.
            if (values != null && values.Length > 0 && values[0] is
                                                           MySqlSelectTableCollection) {
                vTables = values[0] as MySqlSelectTableCollection;
            }
        }
    }
}

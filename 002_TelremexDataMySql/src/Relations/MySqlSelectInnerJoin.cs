/*
 * Builds the inner-join element of a select statement, which accepts only a select table and a
 * select join-on as child components. AddComponent and RemoveComponent swap the table child held
 * in the base-class fields mTable and mTableNode. They set or clear that child's site and report
 * the old and new DataSchema through SetChanged, so listeners see the change. The join-on child
 * can be attached through AddComponent but is refused by RemoveComponent. CreateOnComponent builds
 * the join-on from the table collection stored by InitInstance, and falls back to the container
 * when none was stored.
 */
using System;
using System.ComponentModel;
using Telremex.Data.MySql.Tables;
using Telremex.Data.MySql.Conditions;

namespace Telremex.Data.MySql.Relations
{

    /// <summary>
    /// MySQL inner join for SqlSelect.
    /// </summary>
    public class MySqlSelectInnerJoin : MySqlInnerJoin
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
            // Returns null when the underlying table component is not a MySqlSelectTable, because
            // the as cast yields null instead of throwing.
            get { return GetTableComponent() as MySqlSelectTable; }
        }


        //
        // Constructors
        //

        public MySqlSelectInnerJoin(object dataSchema, MySqlSelectTableCollection tables,
                                    ISqlContainer container)
            : base(dataSchema, container, new object[] { tables })
        {
        }


        //
        // Protected Methods: Overriding 
        //

        protected override void AddComponent(ISqlComponent component)
        {
            // Adding the table that is already held does nothing: no site is created and no change
            // is raised.
            if (component is MySqlSelectTable) {
                if (component != mTable) {
                    SqlComponentChangedEventArgs e =
                        new SqlComponentChangedEventArgs(this);
                    e.PropertyName = "DataSchema";
                    // For the first table there is no previous child, so only the new side of the
                    // event is filled and OldChildComponent and OldValue stay unset.
                    if (mTable != null) {
                        e.OldChildComponent = mTable;
                        e.OldValue = mTableNode.DataSchema;
                    }
                    mTable = component;
                    component.Site = CreateSqlSite(component);
                    mTableNode = component as MySqlSelectTable;
                    // The related-tables status is refreshed only when this join itself has a
                    // site, because the mapper that supplies the provider name and connection
                    // string comes from that site.
                    if (GetSqlSite() != null) {
                        ISqlMapper mapper = GetSqlSite().Mapper;
                        GetDataFactory().TableFactory.UpdateRelatedTablesStatus(mTableNode.DataSchema,
                                                                    mapper.ProviderName,
                                                                    mapper.ConnectionString);
                    }
                    e.NewChildComponent = mTable;
                    e.NewValue = mTableNode.DataSchema;
                    SetChanged(true, e);
                }
            } else if (component is MySqlSelectJoinOn) {
                // The previous join-on is detached by nulling its site before the new one is
                // stored and sited; unlike the table branch, this only sets Changed and carries no
                // event data.
                if (component != mOn) {
                    if (mOn != null) {
                        ((ISqlComponent) mOn).Site = null;
                    }
                    mOn = component as MySqlSelectJoinOn;
                    ((ISqlComponent) mOn).Site = CreateSqlSite((ISqlComponent) mOn);
                    Changed = true;
                }
            } else {
                // Any other component type is rejected, and the two accepted types are passed
                // along for the error.
                ExceptionHelper.ThrowInvalidComponentType("component", this,
                                                      new Type[] {
                    typeof(MySqlSelectTable),
                    typeof(MySqlSelectJoinOn)
                });
            }
        }

        /// <summary>
        /// Returns true only when the argument is the current table; null or an unrelated component
        /// returns false and leaves state untouched.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool success = false;
            if (component != null) {
                if (mTable == component) {
                    SqlComponentChangedEventArgs e =
                        new SqlComponentChangedEventArgs(this);
                    e.PropertyName = "DataSchema";
                    e.OldChildComponent = mTable;
                    // Captured before mTableNode is set to null.
                    e.OldValue = mTableNode.DataSchema;
                    mTable = null;
                    mTableNode = null;
                    // The removed table's site is cleared only if one is set, which detaches it
                    // from this join.
                    if (component.Site != null) {
                        component.Site = null;
                    }
                    success = true;
                    SetChanged(true, e);
                } else if (mOn == component) {
                    // The join-on cannot be removed this way: asking to remove it goes to
                    // ThrowComponentExists instead of returning false.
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
        /// Prefers the collection stored by InitInstance; otherwise it uses the container when that
        /// is a MySqlSelectTableCollection, and returns null if neither is available.
        /// </summary>
        protected override MySqlJoinOn CreateOnComponent()
        {
            MySqlJoinOn jonComponent = null;
            if (vTables == null) {
                MySqlSelectTableCollection tables =
                    GetSqlContainer() as MySqlSelectTableCollection;
                if (tables != null) {
                    jonComponent = new MySqlSelectJoinOn(tables, this);
                }
            } else {
                jonComponent = new MySqlSelectJoinOn(vTables, this);
            }
            return jonComponent;
        }

        protected override void InitInstance(object[] values)
        {
            base.InitInstance(values);
            // Only a MySqlSelectTableCollection in the first slot is kept, which matches the array
            // the constructor hands to the base; anything else leaves vTables null.
            if (values != null && values.Length > 0 && values[0] is
                                                           MySqlSelectTableCollection) {
                vTables = values[0] as MySqlSelectTableCollection;
            }
        }
    }
}

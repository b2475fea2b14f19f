/*
 * Builds a cross join inside a MySql select statement, holding one joined select table and one
 * join-on condition as child components. The select table collection handed to the constructor
 * travels through the base constructor's values array, is picked up by InitInstance and is later
 * used by CreateOnComponent to build the join-on condition. AddComponent replaces the table or the
 * condition, siting each new child under this join, and RemoveComponent can detach the table but
 * refuses to remove the condition.
 */
using System;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.MySql.Conditions;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Relations
{
    /// <summary>
    /// Select cross join.
    /// </summary>
    public class MySqlSelectCrossJoin : MySqlCrossJoin
    {
        /// <summary>
        /// Table collection.
        /// </summary>
        private MySqlSelectTableCollection tableCollection;

        /// <summary>
        /// Gets table component.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new MySqlSelectTable TableComponent
        {
            get
            {
                // The "as" cast gives null when the stored table component is not a
                // MySqlSelectTable.
                return GetTableComponent() as MySqlSelectTable;
            }
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MySqlSelectCrossJoin"/> class with specified data
        /// schema, table collection, container.
        /// </summary>
        /// <param name="dataSchema">Data schema.</param>
        /// <param name="tables">Table collection.</param>
        /// <param name="container">Parent container.</param>
        public MySqlSelectCrossJoin(object dataSchema,
            MySqlSelectTableCollection tables,
            ISqlContainer container)
            : base(dataSchema, container, new object[] { tables })
        {
        }

        /// <summary>
        /// Add component.
        /// </summary>
        /// <param name="component">Component.</param>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is MySqlSelectTable)
            {
                // Adding the table that is already set changes nothing and raises no event.
                if (component != this.tableComponent)
                {
                    SqlComponentChangedEventArgs e = new SqlComponentChangedEventArgs(this);
                    e.PropertyName = "DataSchema";
                    // For the first table added, OldChildComponent and OldValue stay unset in the
                    // event, because there is no previous table to report.
                    if (this.tableComponent != null)
                    {
                        e.OldChildComponent = this.tableComponent;
                        e.OldValue = this.joinTable.DataSchema;
                    }
                    this.tableComponent = component;
                    component.Site = this.CreateSqlSite(component);
                    this.joinTable = component as MySqlSelectTable;
                    // The related-table status is only refreshed when this join is sited, since
                    // the provider name and connection string come from the site's mapper.
                    if (this.GetSqlSite() != null)
                    {
                        ISqlMapper provider = this.GetSqlSite().Mapper;
                        this.GetDataFactory().TableFactory.UpdateRelatedTablesStatus(this.joinTable.DataSchema, provider.ProviderName, provider.ConnectionString);
                    }
                    e.NewChildComponent = this.tableComponent;
                    e.NewValue = this.joinTable.DataSchema;
                    // Unlike the join-on branch, this passes event arguments, so listeners learn
                    // the old and new data schema.
                    SetChanged(true, e);
                }
            }
            else if (component is MySqlSelectJoinOn)
            {
                if (component != this.onComponent)
                {
                    // The previous condition is detached by clearing its site before the new one
                    // replaces it.
                    if (this.onComponent != null)
                    {
                        ((ISqlComponent)this.onComponent).Site = null;
                    }
                    this.onComponent = component as MySqlSelectJoinOn;
                    ((ISqlComponent)this.onComponent).Site = this.CreateSqlSite(this.onComponent);
                    Changed = true;
                }
            }
            else
            {
                // Any other component type throws, naming the two accepted types.
                ExceptionHelper.ThrowInvalidComponentType("component", this,
                    new Type[] { typeof(MySqlSelectTable), typeof(MySqlSelectJoinOn) });
            }
        }

        /// <summary>
        /// Remove the specified component.
        /// </summary>
        /// <param name="component">Component that will be removed.</param>
        /// <returns>
        /// If the removement is succeeded then returns true, otherwise returns
        /// false.
        /// </returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool b = false;
            // A null component, or one that is neither child of this join, leaves b false.
            if (component != null)
            {
                if (this.tableComponent == component)
                {
                    SqlComponentChangedEventArgs e = new SqlComponentChangedEventArgs(this);
                    e.PropertyName = "DataSchema";
                    e.OldChildComponent = this.tableComponent;
                    e.OldValue = this.joinTable.DataSchema;
                    this.tableComponent = null;
                    this.joinTable = null;
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    b = true;
                    // Removing the table clears tableComponent and joinTable together and reports
                    // the old data schema through the change event.
                    SetChanged(true, e);
                }
                else if (this.onComponent == component)
                {
                    // The join-on condition cannot be removed and throws instead of returning
                    // false.
                    ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
                }
            }
            return b;
        }

        /// <summary>
        /// Create table component for data schema.
        /// </summary>
        /// <param name="dataSchema">Data schema.</param>
        /// <returns>Table component.</returns>
        protected override ISqlComponent CreateTableForm(object dataSchema)
        {
            // The factory receives this join as the container of the new table component.
            return GetDataFactory().CreateTableForm(dataSchema, this);
        }

        /// <summary>
        /// Create join on component.
        /// </summary>
        /// <returns>Join on component.</returns>
        protected override MySqlJoinOn CreateOnComponent()
        {
            MySqlJoinOn x = null;
            // Without a table collection no condition is built, so this returns null, for example
            // if it runs before InitInstance has stored the collection.
            if (tableCollection != null)
            {
                x = new MySqlSelectJoinOn(tableCollection, this);
            }

            return x;
        }

        /// <summary>
        /// Initializes instance with specified values.
        /// </summary>
        /// <param name="values">Values.</param>
        protected override void InitInstance(object[] values)
        {
            base.InitInstance(values);
            if (values != null)
            {
                // Only the first value is examined; if it is not a MySqlSelectTableCollection,
                // tableCollection keeps its current value.
                if (values.Length > 0)
                {
                    if (values[0] is MySqlSelectTableCollection)
                    {
                        tableCollection = values[0] as MySqlSelectTableCollection;
                    }
                }
            }
        }
    }
}

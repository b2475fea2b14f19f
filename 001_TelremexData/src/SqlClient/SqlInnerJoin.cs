/*
 * Models an INNER JOIN clause made of two child parts, a selected table and its ON condition, and
 * turns them into SQL text with parameters. RegisterSql and RegisterParameter store the text and
 * parameters given for each child in that child's own buffer. ComponentSqlBuilder builds the
 * children, joins the two buffers behind the keywords and hands the result to the join's own
 * container. A Changed flag, set whenever a child is added, removed or reports a change, decides
 * whether a rebuild happens at all. Setting the data schema asks the data factory for the table
 * part, with this join as its container.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient {
    public class SqlInnerJoin : InnerJoin {
        /// <summary>
        /// Schema object the table part is built from; setting it to null removes the table part.
        /// </summary>
        private object dataSchema;
        private ISqlComponent tableComponent;
        /// <summary>
        /// Same object as tableComponent, held as a table so its DataSchema can go into change
        /// events.
        /// </summary>
        private Common.TableComponent table;
        /// <summary>
        /// Text and parameters registered for the table part; onCommand does the same for the ON
        /// part.
        /// </summary>
        private CommandData tableCommand;
        private Common.On onComponent;
        private CommandData onCommand;
        /// <summary>
        /// Output buffers for the join's own text and parameters, cleared at the start of each
        /// rebuild.
        /// </summary>
        private ParameterCollection parameters;
        private SqlTextBuilder sqlBuilder;

        public object DataSchema {
            get { return GetDataSchema(); }
            set { SetDataSchema(value); }
        }

        public new SqlSelectTable TableComponent {
            get { return GetTableComponent() as SqlSelectTable; }
        }

        public new SqlJoinOn On {
            get { return GetOnCondition() as SqlJoinOn; }
        }

        public SqlInnerJoin(object dataSchema, ISqlContainer container) {
            // The buffers are created first because SetDataSchema may already create the table
            // part, and the container is set before CreateOnComponent, which reads it.
            InitInstance();
            SetDataSchema(dataSchema);
            SetSqlContainer(container);
            CreateOnComponent();
        }

        protected override void AddComponent(ISqlComponent component) {
            // Equals, not identity, decides whether this is the table already held; a different
            // table replaces the old one, and the event carries both the old and the new schema.
            if (component is SqlSelectTable && !component.Equals(tableComponent)) {
                SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                arg.PropertyName = "TableComponent";
                if (tableComponent != null) {
                    arg.OldChildComponent = tableComponent;
                    arg.OldValue = table.DataSchema;
                }
                tableComponent = component;
                component.Site = CreateSqlSite(component);
                table = component as SqlSelectTable;
                arg.NewChildComponent = tableComponent;
                arg.NewValue = table.DataSchema;
                SetChanged(true, arg);
            } else if (component is SqlSelectTable) {
                // The table that is already held was added again, so nothing changes.
            } else if (component is SqlJoinOn) {
                onComponent = component as SqlJoinOn;
                ((ISqlComponent)onComponent).Site = CreateSqlSite(onComponent);
                Changed = true;
            } else {
                // Any other component type is refused with an exception built by the data factory.
                throw GetDataFactory().CreateSqlObjectException("可通过当前对象的私有方法AddComponent(...)添加的SQL语句模块必须为SqlTable或SqlJoinOn类型的实例。", null);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component) {
            // Only identity counts here, unlike the Equals check in AddComponent.
            return component != null && ((object)component == (object)tableComponent || (object)component == (object)onComponent);
        }

        /// <summary>
        /// Returns false for null or for a component that is neither child; removing the table
        /// raises a TableComponent change event carrying the old schema.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component) {
            bool retValue = false;
            if (component != null) {
                if ((object)tableComponent == (object)component) {
                    SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "TableComponent";
                    arg.OldChildComponent = tableComponent;
                    arg.OldValue = table.DataSchema;
                    tableComponent = null;
                    table = null;
                    if (component.Site != null) {
                        component.Site = null;
                    }
                    retValue = true;
                    SetChanged(true, arg);
                } else if ((object)onComponent == (object)component) {
                    onComponent = null;
                    retValue = true;
                    Changed = true;
                }
                if (retValue) {
                    if (component.Site != null) {
                        component.Site = null;
                    }
                    Changed = true;
                }
            }
            return retValue;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql) {
            bool retValue = false;
            // A component that is neither child is not stored, and false is returned.
            if ((object)tableComponent == (object)component) {
                tableCommand.SqlText = sql;
                retValue = true;
            } else if ((object)onComponent == (object)component) {
                onCommand.SqlText = sql;
                retValue = true;
            }
            return retValue;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
            bool retValue = false;
            if ((object)tableComponent == (object)component) {
                // Clearing first makes each registration replace the previous set, so repeated
                // rebuilds do not pile up parameters.
                tableCommand.Parameters.Clear();
                tableCommand.Parameters.AddRange(parameters);
                retValue = true;
            } else if ((object)onComponent == (object)component) {
                onCommand.Parameters.Clear();
                onCommand.Parameters.AddRange(parameters);
                retValue = true;
            }
            return retValue;
        }

        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg) {
            // A change in either child marks the join for a rebuild on the next
            // ComponentSqlBuilder call; changes from other components are ignored.
            if ((object)tableComponent == (object)component) {
                Changed = true;
            } else if ((object)onComponent == (object)component) {
                Changed = true;
            }
        }

        /// <summary>
        /// Without changes the last output stands and true is returned. After a rebuild, Changed is
        /// cleared only when the build succeeded, so a missing or failing part is retried on the
        /// next call.
        /// </summary>
        protected override bool ComponentSqlBuilder() {
            bool retValue = false;
            if (Changed) {
                ISqlContainer container = GetSqlContainer();
                sqlBuilder.Clear();
                parameters.Clear();
                // Both parts must exist; with either one missing, retValue stays false and Changed
                // stays set.
                if (tableComponent != null && onComponent != null) {
                    retValue = tableComponent.SqlBuilder();
                    if (retValue) {
                        // The ON part is built only if the table part built.
                        retValue = ((ISqlComponent)onComponent).SqlBuilder();
                    }
                    if (retValue) {
                        // The output is INNER JOIN, then the table text, then the ON text, with
                        // the table's parameters ahead of the ON's.
                        sqlBuilder.Add("INNER JOIN");
                        sqlBuilder.Add(tableCommand.SqlText);
                        sqlBuilder.Add(onCommand.SqlText);
                        parameters.AddRange(tableCommand.Parameters);
                        parameters.AddRange(onCommand.Parameters);
                        // With no container the text is still built but not handed on.
                        if (container != null) {
                            container.RegisterSql(this, sqlBuilder.ToString());
                            container.RegisterParameter(this, parameters.ToArray());
                        }
                    }
                }
                Changed = !retValue;
            } else {
                retValue = true;
            }
            return retValue;
        }

        protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container) {
            return GetDataFactory().CreateTableForm(dataSchema, container);
        }
        protected override SqlComponentCollection GetSqlComponentCollection() {
            // Either entry may be null when that part is not set.
            return new SqlComponentCollection(new ISqlComponent[] { tableComponent, onComponent });
        }

        protected virtual object GetDataSchema() {
            return dataSchema;
        }

        protected override Common.On GetOnCondition() {
            return onComponent;
        }

        protected override Common.TableComponent GetTableComponent() {
            return table;
        }

        protected override DataFactory GetDataFactory() {
            return SqlDataFactory.Instance;
        }

        protected virtual IOn CreateOnComponent() {
            IOn retValue = null;
            // The ON part is created only when the container is a SqlSelectTableCollection;
            // otherwise null is returned.
            SqlSelectTableCollection container = GetSqlContainer() as SqlSelectTableCollection;
            if (container != null) {
                retValue = new SqlJoinOn(container, this);
            }
            return retValue;
        }

        protected virtual void SetDataSchema(object dataSchema) {
            // Setting the same schema again does nothing; a new non-null schema asks the factory
            // for a table part with this join as its container.
            if (this.dataSchema != dataSchema) {
                this.dataSchema = dataSchema;
                if (this.dataSchema != null) {
                    CreateTableForm(this.dataSchema, this);
                } else {
                    RemoveComponent(tableComponent);
                }
            }
        }

        protected virtual void InitInstance() {
            tableCommand = new CommandData();
            onCommand = new CommandData();
            sqlBuilder = new SqlTextBuilder();
            parameters = new ParameterCollection();
        }
    }
}

/*
 * Builds the Oracle "VALUES ( ... )" clause of an INSERT from an OracleInsertColumnCollection and
 * registers its SQL text and parameters with the owning ISqlContainer. The constructor creates the
 * caches, stores the columns and joins the container, which also subscribes to change broadcasts
 * when the container offers them. Assigning a different column collection, or a broadcast about
 * any OracleInsertColumnCollection, sets Changed. ComponentSqlBuilder then rebuilds everything
 * from scratch; while Changed is false it reports success without rebuilding.
 */
using System.Collections.Generic;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Columns;

namespace Telremex.Data.OracleClient.Insert
{
    public class OracleInsertValues : InsertValuesComponent
    {
        Dictionary<ISqlComponent, CommandData> comp_commandDataMap;
        OracleInsertColumnCollection comp_columns;
        ParameterCollection parameters;
        SqlTextBuilder generatedSqlTextList;

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public OracleInsertColumnCollection Columns
        {
            // The as cast yields null if an override of GetSelectedColumns returns some other
            // InsertColumnCollection type.
            get { return GetSelectedColumns() as OracleInsertColumnCollection; }
        }

        public OracleInsertValues(OracleInsertColumnCollection columns, ISqlContainer container)
        {
            // Runs first so the map, text builder and parameter list exist before any build clears
            // them.
            InitInstance();
            SetInsertColumns(columns);
            SetSqlContainer(container);
        }

        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        protected override InsertColumnCollection GetSelectedColumns()
        {
            return comp_columns;
        }

        protected virtual void SetInsertColumns(OracleInsertColumnCollection columns)
        {
            // Reassigning the same instance leaves Changed as it is, so no rebuild is forced.
            if (comp_columns != columns)
            {
                comp_columns = columns;
                Changed = true;
            }
        }

        protected override void SetSqlContainer(ISqlContainer container)
        {
            base.SetSqlContainer(container);

            ISqlSite site = GetSqlSite();
            // Subscription happens only when a site exists and its container can broadcast
            // changes; otherwise only the setters mark this component dirty.
            if (site != null
                && site.Container is IBroadcastSqlContainerChanged)
            {
                ((IBroadcastSqlContainerChanged)site.Container).SqlComponentChanged 
                    += new SqlComponentChangedEventHandler(OracleInsertValues_SqlComponentChanged);
            }
        }

        private void OracleInsertValues_SqlComponentChanged(ISqlContainer sender, SqlComponentChangedEventArgs e)
        {
            // Any OracleInsertColumnCollection change marks this dirty, not only the one held in
            // comp_columns.
            if (e != null 
                && e.SqlComponent is OracleInsertColumnCollection)
            {
                Changed = true;
            }
        }

        protected override bool ComponentSqlBuilder()
        {
            bool isValid = false;
            if (Changed)
            {
                // Stale entries must go first, because Dictionary.Add throws when a column key is
                // already present.
                comp_commandDataMap.Clear();
                generatedSqlTextList.Clear();
                parameters.Clear();
                if (((IColumnCollection)comp_columns).Count > 0)
                {
                    SqlTextBuilder sqlBuilder = new SqlTextBuilder(",");
                    CommandData commandData = null;

                    foreach (OracleInsertColumn column in comp_columns.Columns)
                    {
                        commandData = BuildValues(column, column._ColumnExpr);
                        comp_commandDataMap.Add(column, commandData);
                    }

                    foreach (KeyValuePair<ISqlComponent, CommandData> pair in comp_commandDataMap)
                    {
                        // Empty fragments are skipped so the joined list has no stray commas;
                        // fragments ":p1" and ":p2" join as ":p1,:p2".
                        if (!string.IsNullOrEmpty(pair.Value.SqlText))
                        {
                            sqlBuilder.Add(pair.Value.SqlText);
                        }
                        if (pair.Value.Parameters != null)
                        {
                            parameters.AddRange(pair.Value.Parameters);
                        }
                    }
                    generatedSqlTextList.Add("VALUES");
                    generatedSqlTextList.Add("(");
                    generatedSqlTextList.Add(sqlBuilder.ToString());
                    generatedSqlTextList.Add(")");

                    // Without a container the clause is still built and counted as valid, but
                    // nothing is registered.
                    if (GetSqlContainer() != null)
                    {
                        GetSqlContainer().RegisterSql(this, generatedSqlTextList.ToString());
                        GetSqlContainer().RegisterParameter(this, parameters.ToArray());
                    }

                    isValid = true;
                }
                // Changed is reset only when values were built, so an empty set returns false on
                // every call.
                if (isValid)
                {
                    Changed = false;
                }
            }
            else
            {
                // An unchanged component is valid, and the text and parameters registered earlier
                // stay in force.
                isValid = true;
            }

            return isValid;
        }

        protected virtual void InitInstance()
        {
            comp_commandDataMap = new Dictionary<ISqlComponent, CommandData>();
            generatedSqlTextList = new SqlTextBuilder();
            parameters = new ParameterCollection();
        }
    }
}

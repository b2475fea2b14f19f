using System;
using System.ComponentModel;
using Telremex.Collections.Generic;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Columns
{
    /// <summary>
    /// Represents an Oracle update column.
    /// </summary>
    public class OracleUpdateColumn : ColumnComponent
    {
        #region Fields
        /// <summary>
        /// Holds the SQL fragments for this column's assignment and is rebuilt from empty on each
        /// build, so earlier text never carries over.
        /// </summary>
        internal SqlTextBuilder queryText;
        #endregion

        #region Properties
        [EditorBrowsable(EditorBrowsableState.Never)]
		public new OracleUpdateTable Table
        {
            get {
				return GetTable() as OracleUpdateTable;
			}
			internal set {
				SetTable(value);
			}
        }
        /// <summary>
        /// Name wrapped in double quotes, fixed when the instance is initialised; it is passed as
        /// the lookup key when fetching the assigned value.
        /// </summary>
        internal string QueryName
        {
            get { return queryNameAsString; }
        }
        internal string VariableText
        {
            // Quoted identifier built from the current Name on each read, so it follows later
            // renames, unlike QueryName.
            get { return string.Format("\"{0}\"", Name); }
        }
        /// <summary>
        /// Null when the owning container is not an update column collection; then no "=value" part
        /// is produced.
        /// </summary>
        internal OracleUpdateColumnCollection ColumnCollection
        {
            get {
				return GetSqlContainer() as OracleUpdateColumnCollection;
			}
        }
        private string queryNameAsString = string.Empty;
        #endregion

        #region Protected & Internal Constructor
        /// <summary>
        /// Initializes a new instance of the OracleUpdateColumn class with the OracleUpdateColumn object specified as reference.
        /// </summary>
        /// <param name="column">The update column object to be copied.</param>
        protected internal OracleUpdateColumn(OracleUpdateColumn column, ISqlContainer container)
            : base(column, container)
        {
            InitInstance();
        }
        
        /// <summary>
        /// Initializes a new instance of the OracleUpdateColumn class with the OracleUpdateColumn object specified as reference
        /// and specifies whether this object is teporary.
        /// </summary>
        /// <param name="column">The update column object to be copied.</param>
        /// <param name="isTemporary">Whether this object is temporary.</param>
        protected internal OracleUpdateColumn(OracleUpdateColumn column, ISqlContainer container, bool isTemporary)
            : base(column, container, isTemporary)
        {
            InitInstance();
        }

        /// <summary>
        /// Initializes a new instance of the OracleUpdateColumn class with the DataClient.Column object
        /// and the OracleUpdateTable object specified as reference.
        /// </summary>
        /// <param name="column">The DataClient.Column object to be copied.</param>
        /// <param name="table">The update table object to be copied.</param>
        protected internal OracleUpdateColumn(Column column, OracleUpdateTable table, ISqlContainer container)
            : base(column, table, container)
        {
            InitInstance();
        }

        /// <summary>
        /// Initializes a new instance of the OracleUpdateColumn class with the DataClient.Column object
        /// and the OracleUpdateTable object specified as reference and whether this column is temporary.
        /// </summary>
        /// <param name="column">The DataClient.Column object to be copied.</param>
        /// <param name="table">The update table object to be copied.</param>
        /// <param name="isTemporary">Whether this object is temporary.</param>
        protected internal OracleUpdateColumn(Column column, OracleUpdateTable table, ISqlContainer container, bool isTemporary)
            : base(column, table, container, isTemporary)
        {
            InitInstance();
        }
        #endregion

        #region Implements ColumnComponent
        /// <summary>
        /// Rebuilds only when Changed is set; an unchanged column still reports success without
        /// touching its registered SQL.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (Changed) {
                ISqlContainer container = GetSqlContainer();
                CommandData commandData = null;
				// Cleared first so a rebuild replaces the previous assignment instead of appending
				// to it.
				queryText.Clear();
                queryText.Add(VariableText);

                if (ColumnCollection != null) {
                    // Example: for column NAME this asks the collection for the value under a
                    // fresh parameter name, giving text such as "NAME"=:p1.
                    commandData = ColumnCollection.GetChildSqlData(this, null);

                    // Add "=" here
                    queryText.Add("=");
                    queryText.Add(commandData.SqlText);
                }

                // Without a container the text is built but never registered, yet the column is
                // still marked unchanged.
                if (container != null) {
                    container.RegisterSql(this, queryText.ToString());
                    if (commandData != null) {
                        container.RegisterParameter(this, commandData.Parameters.ToArray());
                    }
                    else {
                        // Registers null parameters so any parameters from an earlier build are
                        // replaced for this column.
                        container.RegisterParameter(this, null);
                    }
                }
                result = true;
                // Cleared only after registration, so the next call skips rebuilding until
                // something changes again.
                Changed = false;
            }
            else {
                result = true;
            }
            return result;
        }

        protected override void InitFromColumnSchema()
        {
            if (ColumnSchema != null)
            {
                // Schema names are kept in upper case.
                _name = ((FieldBase)ColumnSchema).Name.ToUpper();
            }
            else
            {
                // No schema means an empty schema name, not null.
                _name = string.Empty;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initializes this instance.
        /// </summary>
		protected virtual void InitInstance()
        {
			queryText = new SqlTextBuilder();
			// Set once here from the name known at this point; a later SetName does not update it.
			queryNameAsString = "\"" + Name + "\"";
        }
        #endregion
    }
}

namespace Telremex.Data.OracleClient {
    using System.ComponentModel;
	using Telremex.Collections.Generic;
	using Telremex.Data.Common;

    /// <summary>
    /// Represents the <c>'ORDER BY'</c> part of the SQL statement.
    /// </summary>
    public sealed class OracleOrderBy : OrderBy {
        #region Private Fields

        private CommandData commandData;
        private OracleOrderByColumnCollection orderByColumns;
        private OracleSelectFromColumnCollection selectColumns;
        private OracleSelectTableCollection tables;
        private ParameterCollection sqlParameters;
        private NotifyList<string> sqlParts;

        #endregion

        /// <summary>
        /// Gets a collection of the <see cref="OrderByColumn"/> in the <see cref="OracleOrderBy"/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new OracleOrderByColumnCollection Columns {
            get {
                return this.GetColumns() as OracleOrderByColumnCollection;
            }
        } // end-Columns

        //	@param columns columns.
        //	@param tables a collection of the <see cref="OracleSelectTable"/> in the <see cref="OracleSelectView"/>.
        //	@param container -
        public OracleOrderBy(OracleSelectFromColumnCollection columns, OracleSelectTableCollection tables, ISqlContainer container) {
            this.commandData = new CommandData();
            this.sqlParts = new NotifyList<string>();
            this.sqlParameters = new ParameterCollection();
            this.SetColumnCollection(columns);
            this.SetTableCollection(tables);
            this.SetSqlContainer(container);
            // The column collection is built from the fields the two setters have just assigned,
            // so it must come after them; built earlier, it would receive null columns and tables.
            this.orderByColumns = new OracleOrderByColumnCollection(this.selectColumns, this.tables, this);
        } // end-OracleOrderBy

        #region Methods

        /// <summary>
        /// Indicates that the <see cref="OracleOrderBy"/> contains the bigger '<see cref="Column.Name"/>'
        /// of a '<see cref="Column"/>' in the ascending order.
        /// <note type="implementnotes">
        ///		Parameter types added as another specification since empty does not exist in the .NET Framework data provider.
        /// </note>
        /// </summary>
        //	@param column a column in the ascending order.
        //	@throws SqlException Throws the exception when the type of '<paramref name="column"/>' is unknown or
        //					the schema of '<paramref name="column"/>' haven't been initialized.
        public override void By(Column column) {
			// A column given without an order is added with SortOrder.Default, which need not be
			// ascending.
			this.By(column, SortOrder.Default);
        } // end-By
		
        /// <summary>
        /// Indicates that the <see cref="OracleOrderBy"/> contains the bigger '<see cref="Column.Name"/>'
        /// of a '<see cref="Column"/>' in '<paramref name="order"/>' order.
        /// <note type="implementnotes">
        ///		Parameter types added as another specification since empty does not exist in the .NET Framework data provider.
        /// </note>
        /// </summary>
        //	@param column a column.
        //	@param order type '<see cref="SortOrder.Ascending"/>' or '<see cref="SortOrder.Descending"/>'.
        //	@throws SqlException Throws the exception when the type of '<paramref name="column"/>' is unknown or
        //					the schema of '<paramref name="column"/>' haven't been initialized.
        public void By(Column column, SortOrder order) {
			this.orderByColumns.Add(column, order);
			// Every added sort column marks the clause dirty, so the next build regenerates the
			// text and parameters.
			base.Changed = true;
        } // end-By
        #endregion

        #region Virtual Methods
        /// <summary>
        /// Appends an <see cref="ISqlComponent"/> to the end of the '<see cref="SqlComponentContainerBase">base</see>'
        /// object.
        /// </summary>
        //	@param component SQL object.
        //	@throws SqlObjectException The type of '<paramref name="component"/>' is incompatible with that of the
        //					'<see cref="OracleOrderBy.GetSqlComponentCollection">collection</see>'.
        protected override void AddComponent(ISqlComponent component) {
            // Only a different OracleOrderByColumnCollection is accepted; adding the one already
            // held, or any other component type, throws.
            if (component is OracleOrderByColumnCollection && this.orderByColumns != component) {
                this.orderByColumns = component as OracleOrderByColumnCollection;
                component.Site = CreateSqlSite(component);
                base.Changed = true;
            } else {
                throw this.GetDataFactory().CreateSqlObjectException(Text.IncompatiblePassInObject, null);
            }
        }

        /// <summary>
        /// Determines whether the '<see cref="SqlComponentContainerBase">base</see>' object
        /// contains a specific component of the '<see cref="ISqlComponent">SQL component</see>'.
        /// </summary>
        //	@param component SQL object.
        //	@return <c>true</c> if component is found in the '<see cref="SqlComponentContainerBase">base</see>'
        //			object; otherwise, <c>false</c>.
        protected override bool ContainsComponent(ISqlComponent component) {
            return (this.orderByColumns == component);
        }

        /// <summary>
        /// Removes a component of the '<see cref="ISqlComponent">SQL component</see>' from the
        /// '<see cref="SqlComponentContainerBase">base</see>' object.
        /// </summary>
        //	@param component SQL object.
        //	@return <c>true</c> if component is removed successfully;
        //			otherwise, <c>false</c>.
        protected override bool RemoveComponent(ISqlComponent component) {
            bool result = false;
            if (this.orderByColumns == component) {
                // After removal the field is null, so HasColumns and the next build will fail
                // until a collection is added again.
                this.orderByColumns = null;
                result = true;
            }
            if (result) {
                if (component.Site != null) {
                    component.Site = null;
                }
                base.Changed = true;
            }
            return result;
        }

		/// <summary>
		/// Registers the SQL statement to the component of the '<see cref="ISqlComponent"/>'.
		/// </summary>
		//	@param component SQL object.
		//	@param sql SQL statement that is to be executed against a relational database.
		protected override bool RegisterSql(ISqlComponent component, string sql) {
			bool result = false;
			// Only the owned column collection may register text; any other component gets false
			// and commandData stays unchanged.
			if (this.orderByColumns == component) {
				this.commandData.SqlText = sql;
				result = true;
			}
			return result;
		} // end-RegisterSql
		
		/// <summary>
		/// Clear the collection of an array of the System.Data.IDataParameter and register the '<paramref name="parameters"/>' to
		/// the component of the '<see cref="ISqlComponent"/>'.
		/// </summary>
		//	@param component SQL object.
		//	@param parameters System.Data.IDataParameter[].
		protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters) {
			bool result = false;
			if (this.orderByColumns == component) {
				// Parameters are replaced rather than merged, so each build of the column
				// collection leaves exactly its own set.
				this.commandData.Parameters.Clear();
				this.commandData.Parameters.AddRange(parameters);
				result = true;
			}
			return result;
		} // end-RegisterParameter
		
		/// <summary>
		/// Generates and registers the SQL statement and parameter of the <see cref="SqlComponentContainerBase"/> object.
		/// </summary>
		/// <returns><c>true</c> if building was successful; otherwise, <c>false</c>.</returns>
		protected override bool ComponentSqlBuilder() {
			bool result = false;
			if (base.Changed) {
				ISqlContainer container = this.GetSqlContainer();
				// Both buffers are emptied before every rebuild so that text and parameters from a
				// previous build are never appended twice.
				this.sqlParts.Clear();
				this.sqlParameters.Clear();
				if (this.HasColumns()) {
					// The column collection reports its text and parameters back through
					// RegisterSql and RegisterParameter, which fill commandData; only after that
					// can they be copied here.
					result = (this.orderByColumns as ISqlComponent).SqlBuilder();
					if (result) {
						this.sqlParts.Add("ORDER BY");
						this.sqlParts.Add(this.commandData.SqlText);
						this.sqlParameters.AddRange(this.commandData.Parameters);
					}
				} else {
					result = true;
				}
				if (result && container != null) {
					// The sort text is the parts list joined by ToString, so "ORDER BY" goes
					// before the registered column text. When there are no sort columns the list
					// is empty, and an empty clause is still registered so the container drops an
					// earlier one.
					container.RegisterSql(this, this.sqlParts.ToString());
					container.RegisterParameter(this, this.sqlParameters.ToArray());
				}
				// The flag is cleared only when the build succeeds, so a failed build is
				// attempted again on the next call.
				if (result) {
					base.Changed = false;
				}
			} else {
				// Nothing changed since the last build, so the text already registered with the
				// container still holds.
				result = true;
			}
			return result;
		} // end-ComponentSqlBuilder
		
        protected override Telremex.Data.Common.DataFactory GetDataFactory() {
            return OracleDataFactory.Instance;
        } // end-GetDataFactory
		
        /// <summary>
        /// Returns the collection of the <see cref="ISqlComponent"/> included by the
        /// <see cref="SqlComponentContainerBase">base</see> object.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection() {
            // The component list always has one entry, which is null after the column collection
            // has been removed.
            return new SqlComponentCollection(new ISqlComponent[] { this.orderByColumns });
        } // end-GetSqlComponentCollection
		
        protected override OrderByColumnCollection GetColumns() {
            return this.orderByColumns;
        } // end-GetColumns
        #endregion
		
		private void SetColumnCollection(OracleSelectFromColumnCollection value) {
			// Assigning the same reference again leaves Changed unset, so no rebuild is forced.
			if (this.selectColumns != value) {
				this.selectColumns = value;
				base.Changed = true;
			}
		} // end-SetColumnCollection
		
		private void SetTableCollection(OracleSelectTableCollection value) {
			if (this.tables != value) {
				this.tables = value;
				base.Changed = true;
			}
		} // end-SetTableCollection
		
		private bool HasColumns() {
			// The cast reaches the Count of the column collection's IColumnCollection
			// implementation.
			return ((IColumnCollection)this.orderByColumns).Count > 0;
		} // end-HasColumns
    } // end-OracleOrderBy
} // end-Telremex.Data.OracleClient

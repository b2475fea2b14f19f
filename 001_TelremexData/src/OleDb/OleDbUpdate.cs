using System;
using System.Data.OleDb;
using System.Collections.Generic;
using System.ComponentModel;

using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Columns;
using Telremex.Data.OleDb.Common;
using Telremex.Data.OleDb.Conditions;

namespace Telremex.Data.OleDb
{
    /// <summary>
    /// Represents an update statement.
    /// </summary>
    public sealed class OleDbUpdate : Update
    {
        #region Private Fields

        private KeyedLinkedList<ISqlComponent, CommandData> components;
        private DbProviderVersion version;
        private UpdateComponent update;
        private OleDbUpdateTable updateTable;
        private SetComponent set;
        private OleDbUpdateColumnCollection updateColumns;
        private OleDbUpdateWhere updateWhere;
        private ParameterCollection parameters;
        private SqlTextBuilder commandText;
        #endregion
        #region Public Properties
        /// <summary>
        /// Gets the <see cref="T:OleDbUpdateTable"/> object associated to the current update.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbUpdateTable Table
        {
            // as yields null if the table component is not an OleDbUpdateTable.
            get
            {
                return GetTableComponent() as OleDbUpdateTable;
            }
        }
        /// <summary>
        /// Gets the <see cref="OleDbUpdateColumnCollection"/> object associated to the current update.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbUpdateColumnCollection Columns
        {
            get
            {
                return GetColumns() as OleDbUpdateColumnCollection;
            }
        }

        /// <summary>
        /// Gets the <see cref="OleDbUpdateWhere"/> object associated to the current update.
        /// </summary>
        public OleDbUpdateWhere Where
        {
            get
            {
                return GetWhere() as OleDbUpdateWhere;
            }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the OleDbUpdate class.
        /// </summary>
        /// <param name="dataSchema">Tabel structure.</param>
        public OleDbUpdate(object dataSchema)
            : this(dataSchema, DbProviderVersion.Common)
        {
        }

        /// <summary>
        /// Initializes a new instance of the OleDbUpdate class with version.
        /// </summary>
        /// <param name="dataSchema">Tabel structure.</param>
        /// <param name="version">OleDb database provider version.</param>
        public OleDbUpdate(object dataSchema, DbProviderVersion version)
            :base()
        {
            // Initialize must run first because every insert needs the component list. The sql
            // site is set before InitializeProperty because InitializeProperty reads it through
            // GetSqlSite.
            Initialize();
            SetProviderVersion(version);
            AddMenberComponent();
            InitializeProperty(dataSchema);
        }

        /// <summary>
        /// Initializes a new instance of the OleDbUpdate class with version and database connection string.
        /// </summary>
        /// <param name="dataSchema">Tabel structure.</param>
        /// <param name="version">OleDb database provider version.</param>
        /// <param name="connectionString">A database connection string.</param>
        public OleDbUpdate(object dataSchema, DbProviderVersion version, string connectionString)
            : base()
        {
            Initialize();
            SetProviderVersion(version);
            // The connection string is set before the components are created, and Execute requires
            // it to be non-empty.
            SetConnectionString( connectionString);
            AddMenberComponent();
            InitializeProperty(dataSchema);
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Update all columns.
        /// </summary>
        /// <returns></returns>
        public OleDbUpdate AllColumns()
        {
            // Returns this update, so calls can be chained.
            this.Columns.All();
            return this;
        }

        /// <summary>
        /// Specifies the columns for the update.
        /// </summary>
        /// <param name="cols"></param>
        /// <returns></returns>
        public OleDbUpdate Column(params Column[] cols)
        {
            // Columns are added to the current selection. They do not replace it.
            this.Columns.AddRange(cols);
            return this;
        }

        /// <summary>
        /// Executes an SQL statement against the Connection object of an OleDb provider. 
        /// </summary>
        /// <returns>The number of rows affected.</returns>
        /// <exception cref="Telremex.Data.SqlObjectException">A data exception occured.</exception>
        /// <exception cref="ArgumentNullException">The ConnectionString is null or empty.</exception>
        public override int Execute()
        {
            if (String.IsNullOrEmpty(ConnectionString))
            {
                throw new ArgumentNullException("ConnectionString");
            }
            int rowsAffected = -1;

            // When no column has been chosen, every column is updated.
            if (((IColumnCollection)this.Columns).Count < 1)
            {
                this.Columns.All();
            }
            // A failed build throws SqlObjectException instead of running a partial statement.
            if (MapperSqlBuilder())
            {
                using (OleDbConnection conn = new OleDbConnection(ConnectionString))
                {
                    using (OleDbCommand cmd = new OleDbCommand(commandText.ToString(), conn))
                    {
                        try
                        {
                            foreach (System.Data.IDataParameter param in parameters)
                            {
                                cmd.Parameters.Add(param);
                            }
                            if (conn.State == System.Data.ConnectionState.Closed)
                            {
                                conn.Open();
                            }
                            rowsAffected = cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ThrowExecuteFailed(ex);
                        }
                        finally
                        {
                            // An OleDbParameter may belong to only one OleDbParameterCollection at
                            // a time. These same objects stay buffered in this.parameters, so they
                            // must be detached before a later Execute adds them to a new command.
                            cmd.Parameters.Clear();
                        }
                    }
                }
            }
            else
            {
                ExceptionHelper.ThrowSqlBuildFailed();
            }
            return rowsAffected;
        }

        /// <summary>
        /// Executes an SQL statement against the Connection object of an OleDb provider.
        /// </summary>
        /// <param name="dataObj">A data object.</param>
        /// <returns>The number of rows affected.</returns>
        /// <exception cref="Telremex.Data.SqlObjectException">A data exception occured.</exception>
        /// <exception cref="ArgumentException">The data type equality fails</exception>
        internal int Execute(object dataObj)
        {
            SetColumnValue(dataObj);

            return Execute();
        }

        #endregion
        #region Private Methods

        private void InitializeProperty(object dataSchema)
        {
            // The instances are not kept here. The fields are assigned only in AddComponent, so
            // each constructor is relied on to register itself with this update. this.updateTable
            // must already be set when the column collection and the where clause are built on it
            // below, so the table has to come before them.
            new UpdateComponent(this);
            new OleDbUpdateTable(dataSchema, this);
            new SetComponent(this);
            new OleDbUpdateColumnCollection(this.updateTable, this);
            new OleDbUpdateWhere(this.updateTable, this);
            // Column field info is requested only when a site is present, using the provider name
            // and connection string of its mapper.
            if (GetSqlSite() != null)
            {
                ISqlMapper mapper = GetSqlSite().Mapper;
                GetDataFactory().TableFactory.SetDatabaseProvider(dataSchema, mapper.ProviderName);
                GetDataFactory().TableFactory.SetUpDataProvider(dataSchema, mapper.ConnectionString);
            }
        }

        /// <summary>
        /// Only columns chosen for this update are copied. The value moves from the Column field on
        /// dataObj to the matching Column field on this update's schema object.
        /// </summary>
        private void SetColumnValue(object dataObj)
        {
            ValidateDataObject(dataObj);
            object srcDataSchema = dataObj;
            object destDataSchema = this.updateTable.DataSchema;

            Dictionary<string, ColumnFieldInfo> colInfoSrc = GetDataFactory().TableFactory.GetColumnFieldInfos(dataObj);
            ColumnFieldInfo colSrc = null;
            Column srcCol = null;
            Column destCol = null;

            foreach (Column updateCol in this.Columns)
            {
                // The dictionary indexer throws KeyNotFoundException when a chosen column name has
                // no field info on the source.
                colSrc = colInfoSrc[updateCol.Name];
                // The two objects are validated as the same type, so one FieldInfo can read the
                // field from both.
                srcCol = colSrc.FieldInfo.GetValue(srcDataSchema) as Column;
                destCol = colSrc.FieldInfo.GetValue(destDataSchema) as Column;
                // A null Column field on either object skips that column and leaves the
                // destination value as it was.
                if (srcCol != null && destCol != null)
                {
                    destCol.Value = srcCol.Value;
                }
            }
        }

        private void ValidateDataObject(object dataObj)
        {
            if (dataObj == null)
            {
                throw new ArgumentNullException("data");
            }
            // Types must match exactly, so an instance of a derived type is rejected as well.
            if (!this.updateTable.DataSchema.GetType().Equals(dataObj.GetType()))
            {
                throw new ArgumentException("ArgumentException_DataType_NotEqual", "data");
            }
        }

        /// <summary>
        /// The AddAfter chain keeps the fixed clause order UPDATE, table, SET, columns, WHERE
        /// whatever order the components arrive in. When an anchor is missing, each method falls
        /// back to the anchor before it, and at the start of the chain to the head of the list.
        /// </summary>
        private void AddAfterUpdate(ISqlComponent component)
        {
            if (this.update == null)
            {
                InsertFirst(component);
                return;
            }
            InsertAfter(this.update, component);
        }

        private void AddAfterTable(ISqlComponent component)
        {
            if (this.updateTable == null)
            {
                AddAfterUpdate(component);
                return;
            }
            InsertAfter(this.updateTable, component);
        }

        private void AddAfterSet(ISqlComponent component)
        {
            if (this.set == null)
            {
                AddAfterTable(component);
                return;
            }
            InsertAfter(this.set, component);
        }

        private void AddAfterColumns(ISqlComponent component)
        {
            if (this.updateColumns == null)
            {
                AddAfterSet(component);
                return;
            }
            InsertAfter(this.updateColumns, component);
        }

        #endregion
        #region Internal Methods

        /// <summary>
        /// A component gets a site and the update is marked changed only when the list returns a
        /// node. A null node leaves both untouched.
        /// </summary>
        internal KeyedLinkedListNode<ISqlComponent, CommandData> InsertFirst(ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddFirst(component, new CommandData());
            if (node != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }
            return node;
        }

        internal KeyedLinkedListNode<ISqlComponent, CommandData> InsertAfter(ISqlComponent previous, ISqlComponent component)
        {
            // The anchor must already be in the list. Otherwise ThrowComponentNotFound
            // throws and nothing is inserted.
            KeyedLinkedListNode<ISqlComponent, CommandData> previousNode = this.components.FindKey(previous);
            if (previousNode == null)
            {
                ExceptionHelper.ThrowComponentNotFound(previous);
            }
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddAfter(previousNode, component, new CommandData());
            if (node != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }
            return node;
        }

        internal KeyedLinkedListNode<ISqlComponent, CommandData> InsertBefore(ISqlComponent next, ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> nextNode = this.components.FindKey(next);
            if (nextNode == null)
            {
                ExceptionHelper.ThrowComponentNotFound(next);
            }
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddBefore(nextNode, component, new CommandData());
            if (node != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }
            return node;
        }

        internal KeyedLinkedListNode<ISqlComponent, CommandData> InsertLast(ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddLast(component, new CommandData());
            if (node != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }
            return node;
        }

        #endregion
        #region Overridden Methods

        /// <summary>
        /// Returns the data factory used by this update.
        /// </summary>
        /// <returns>A <see cref="T:DataFactory"/> object that is used by this update.</returns>
        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        /// <summary>
        /// Gets the collection of the SQL components of the update.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The collection lists the primary clauses in statement order. Added components that
            // are not primary are left out.
            ISqlComponent[] components = { update, updateTable, set, updateColumns, updateWhere };
            return new SqlComponentCollection(components);
        }

        /// <summary>
        /// Gets the Telremex.Data.ProviderName.OleDb.
        /// </summary>
        /// <returns>The Telremex.Data.ProviderName.OleDb.</returns>
        protected override ProviderName GetProviderName()
        {
            return ProviderName.OleDb;
        }

        /// <summary>
        /// Gets the provider database version.
        /// </summary>
        /// <returns>The provider database version.</returns>
        protected override object GetProviderVersion()
        {
            return this.version;
        }

        /// <summary>
        /// Gets the column collection.
        /// </summary>
        /// <returns>The column collection.</returns>
        protected override UpdateColumnCollection GetColumns()
        {
            return this.updateColumns;
        }

        /// <summary>
        /// Gets the table component.
        /// </summary>
        /// <returns>The table component.</returns>
        protected override TableComponent GetTableComponent()
        {
            return this.updateTable;
        }

        /// <summary>
        /// Gets the where clause.
        /// </summary>
        /// <returns>The where clause.</returns>
        protected override Where GetWhere()
        {
            return this.updateWhere;
        }

        /// <summary>
        /// Sets the OleDb database provider version.
        /// </summary>
        /// <param name="value">The OleDb database provider version.</param>
        protected override void SetProviderVersion(object value)
        {
            // The update is marked changed only when the version really differs. Setting the same
            // version again keeps the buffered statement.
            DbProviderVersion ver = (DbProviderVersion)value;
            if (this.version != ver)
            {
                this.version = ver;
                Changed = true;
            }
        }

        /// <summary>
        /// Registers the new SQL component into the container.
        /// </summary>
        /// <param name="component">The SQL component to register.</param>
        /// <exception cref="System.ArgumentException">Thrown when try to add a component which is already exist.</exception>
        protected override void AddComponent(ISqlComponent component)
        {
            // Each primary kind may be held once. A second, different instance of a kind already
            // held throws. Passing the held instance again puts it back in its slot only when it
            // has no site or its site belongs to another container. If it is already sited here,
            // the call does nothing.
            if (component is UpdateComponent)
            {
                if (component == this.update)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        InsertFirst(component);
                        return;
                    }
                }
                else
                {
                    if (this.update != null)
                    {
                        throw new ArgumentException("ArgumentException_Component_Exist", "component");
                    }
                    this.update = component as UpdateComponent;
                    InsertFirst(component);
                    return;
                }
            }
            else if (component is OleDbUpdateTable)
            {
                if (component == this.updateTable)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        AddAfterUpdate(component);
                        return;
                    }
                }
                else
                {
                    if (this.updateTable != null)
                    {
                        throw new ArgumentException("ArgumentException_Component_Exist", "component");
                    }
                    this.updateTable = component as OleDbUpdateTable;
                    AddAfterUpdate(component);
                    return;
                }
            }
            else if (component is SetComponent)
            {
                if (component == this.set)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        AddAfterTable(component);
                        return;
                    }
                }
                else
                {
                    if (this.set != null)
                    {
                        throw new ArgumentException("ArgumentException_Component_Exist", "component");
                    }
                    this.set = component as SetComponent;
                    AddAfterTable(component);
                    return;
                }
            }
            else if (component is OleDbUpdateColumnCollection)
            {
                if (component == this.updateColumns)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        AddAfterSet(component);
                        return;
                    }
                }
                else
                {
                    if (this.updateColumns != null)
                    {
                        throw new ArgumentException("ArgumentException_Component_Exist", "component");
                    }
                    this.updateColumns = component as OleDbUpdateColumnCollection;
                    AddAfterSet(component);
                    return;
                }
            }
            else if (component is OleDbUpdateWhere)
            {
                if (component == this.updateWhere)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        AddAfterColumns(component);
                        return;
                    }
                }
                else
                {
                    if (this.updateWhere != null)
                    {
                        throw new ArgumentException("ArgumentException_Component_Exist", "component");
                    }
                    this.updateWhere = component as OleDbUpdateWhere;
                    AddAfterColumns(component);
                    return;
                }
            }
            else
            {
                // Components that are not primary always go to the end, after the where clause.
                InsertLast(component);
                return;
            }
        }

        /// <summary>
        /// Finds whether the SQL component is already in the container or not.
        /// </summary>
        /// <param name="component">The SQL component to find.</param>
        /// <returns>True if the SQL component is found, otherwise false.</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return this.components.ContainsKey(component);
        }

        /// <summary>
        /// Removes the specific SQL component from the container.
        /// </summary>
        /// <param name="component">The SQL component to remove.</param>
        /// <remarks>Note: the method can not remove the primary component such as the update, table and set clause etc, but other normal SQL component.</remarks>
        /// <exception cref="System.ArgumentException">Thrown when try to remove the primary component such as the update, table and set clause etc.</exception>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool ret = false;
            if (component != null)
            {
                // The five primary clauses can never be removed. Only added components can be
                // removed.
                if (component == this.update || component == this.updateTable || component == this.set || component == this.updateColumns || component == this.updateWhere)
                {
                    throw new ArgumentException("ArgumentException_Key_PrimaryComponent", "component");
                }
            }
            ret = this.components.Remove(component);
            // A removed component loses its site and marks the update changed, so the next build
            // leaves its text out.
            if (ret)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                Changed = true;
            }
            return ret;
        }

        /// <summary>
        /// Buffers the SQL command text for an SQL component.
        /// </summary>
        /// <param name="component">The SQL component.</param>
        /// <param name="sql">The SQL command text.</param>        
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool ret = false;
            // Text for a component that is not in the list is dropped, and the method returns
            // false.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.FindKey(component);
            if (node != null)
            {
                if (node.Value == null)
                {
                    node.Value = new CommandData();
                }
                node.Value.SqlText = sql;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Buffers the SQL parameters for SQL command text of an SQL component.
        /// </summary>
        /// <param name="component">The SQL component.</param>
        /// <param name="parameters">The SQL parameters.</param>
        protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters)
        {
            bool ret = false;
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.FindKey(component);
            if (node != null)
            {
                if (node.Value == null)
                {
                    node.Value = new CommandData();
                }
                // Each call replaces the component's earlier parameters rather than adding to
                // them.
                node.Value.Parameters.Clear();
                node.Value.Parameters.AddRange(parameters);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Builds the command text.
        /// </summary>
        /// <returns>True if the command text is build successfully, otherwise false.</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool success = false;
            // The statement is rebuilt only after a change has been marked. Otherwise the text and
            // parameters already buffered are reused and the build counts as a success.
            if (Changed)
            {
                this.commandText.Clear();
                this.parameters.Clear();

                // The first component that fails to build stops the loop. success stays false, the
                // assembly step is skipped, and commandText and parameters stay empty from the
                // clear above.
                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components)
                {
                    success = node.Key.SqlBuilder();
                    if (!success)
                    {
                        break;
                    }
                }

                if (success)
                {
                    // Unlike MapperSqlBuilder, this builder also passes the assembled text and
                    // parameters up to an outer container when there is one.
                    ISqlContainer container = GetSqlContainer();
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components)
                    {
                        if (!String.IsNullOrEmpty(node.Value.SqlText))
                        {
                            this.commandText.Add(node.Value.SqlText);
                        }
                        if (node.Value.Parameters != null)
                        {
                            // Parameters are gathered in the same component order as the text. OLE
                            // DB binds parameters by position, not name, so the first placeholder
                            // in the text takes the first parameter.
                            this.parameters.AddRange(node.Value.Parameters);
                        }
                    }

                    if (container != null)
                    {
                        container.RegisterSql(this, commandText.ToString());
                        container.RegisterParameter(this, parameters.ToArray());
                    }
                }
                if (success)
                {
                    Changed = false;
                }
            }
            else
            {
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Builds the command text for mapper.
        /// </summary>
        /// <returns>True if the command text is build successfully, otherwise false.</returns>
        protected override bool MapperSqlBuilder()
        {
            bool success = false;
            if (Changed)
            {
                this.commandText.Clear();
                this.parameters.Clear();
                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components)
                {
                    success = node.Key.SqlBuilder();
                    if (!success)
                    {
                        break;
                    }
                }
                if (success)
                {
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components)
                    {
                        if (!String.IsNullOrEmpty(node.Value.SqlText))
                        {
                            this.commandText.Add(node.Value.SqlText);
                        }
                        if (node.Value.Parameters != null)
                        {
                            this.parameters.AddRange(node.Value.Parameters);
                        }
                    }
                }
                if (success)
                {
                    Changed = false;
                }
            }
            else
            {
                success = true;
            }
            return success;
        }

        #endregion
        #region Initializations

        private void Initialize()
        {
            this.components = new KeyedLinkedList<ISqlComponent, CommandData>();
            this.commandText = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
        }

        private void AddMenberComponent()
        {
            SetSqlSite(GetDataFactory().CreateSqlSite(this, null, this));
        }

        #endregion
    }
}

/*
 * Builds and runs a MySQL SELECT from parts kept in _components, a linked list in the order the
 * SQL text is written. Each part registers through AddComponent, which places it after a known
 * neighbour. Each part's text and parameters then reach its node's CommandData through RegisterSql
 * and RegisterParameter. MapperSqlBuilder asks every part to build and then joins their texts and
 * parameters. Execute runs the joined statement and copies the rows into a DataView, and
 * ComponentSqlBuilder hands the same text to an outer container. While Changed stays false,
 * repeated calls reuse the last text.
 */
using System;
using System.Data;
using System.ComponentModel;
using MySql.Data.MySqlClient;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.MySql.Columns;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Conditions;
using Telremex.Data.MySql.Groups;
using Telremex.Data.MySql.Options;
using Telremex.Data.MySql.Orders;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql
{
    /// <summary>
    /// The SELECT statement: SELECT [DISTINCT] columns FROM tables [WHERE] [GROUP BY [HAVING]]
    /// [ORDER BY] [LIMIT].
    /// </summary>
    public sealed class MySqlSelectFrom : SelectFrom
    {
        /// <summary>
        /// Each node pairs a part with the CommandData it last registered; the list order is the
        /// order in which the texts are joined.
        /// </summary>
        private KeyedLinkedList<ISqlComponent, CommandData> _components;
        /// <summary>
        /// These point at parts already in _components and serve as anchors when later parts are
        /// placed. AddComponent sets them, and RemoveComponent clears _distinct and _limit.
        /// </summary>
        private SelectComponent _select;
        private ISqlComponent _distinct;
        private MySqlSelectColumnCollection _columns;
        private FromComponent _from;
        private MySqlSelectTableCollection _tables;
        private MySqlSelectWhere _where;
        private MySqlGroupBy _group;
        private MySqlSelectFromOrderBy _order;
        private MySqlLimit _limit;
        /// <summary>
        /// Hold the joined parameters and text of the last successful MapperSqlBuilder; Execute and
        /// ComponentSqlBuilder reuse them while Changed stays false.
        /// </summary>
        private ParameterCollection _parameters;
        private SqlTextBuilder _sqlStatement;
        /// <summary>
        /// SetProviderVersion marks Changed only when the version differs, so passing MySql5_6 to a
        /// new statement leaves Changed as it was.
        /// </summary>
        private MySqlVersion _version = MySqlVersion.MySql5_6;

        public MySqlSelectFrom(object dataSchema)
            : this(dataSchema, MySqlVersion.MySql5_6)
        {
        }

        public MySqlSelectFrom(object dataSchema, MySqlVersion version)
            : this(dataSchema, version, null)
        {
        }

        public MySqlSelectFrom(object dataSchema, MySqlVersion version, string connectionString)
        {
            this._components = new KeyedLinkedList<ISqlComponent, CommandData>();
            this._sqlStatement = new SqlTextBuilder();
            this._parameters = new ParameterCollection();

            this.SetProviderVersion(version);
            if (connectionString != null)
            {
                this.SetConnectionString(connectionString);
            }
            // The statement is its own container; its site is set before any part is added.
            this.SetSqlSite(this.GetDataFactory().CreateSqlSite(this, null, this));

            // Each part registers itself through AddComponent; the table collection comes first
            // because the columns, WHERE, GROUP BY and ORDER BY are created with it.
            new SelectComponent(this);
            new MySqlSelectTableCollection(this);
            // _tables is already set here, because registering the table collection assigned it in
            // AddComponent. The columns are anchored after SELECT, which puts them ahead of the
            // tables.
            new MySqlSelectColumnCollection(this._tables, this);
            // FROM is anchored after the columns, giving SELECT, columns, FROM, tables; WHERE,
            // GROUP BY and ORDER BY then each follow the one before.
            new FromComponent(this);
            new MySqlSelectWhere(this._tables, this);
            new MySqlGroupBy(this._tables, this);
            new MySqlSelectFromOrderBy(this._columns, this._tables, this);

            // A null schema leaves the first table unset; From can supply it later.
            if (dataSchema != null)
            {
                this._tables.FirstDataSchema = dataSchema;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new MySqlSelectColumnCollection Columns
        {
            get { return this._columns; }
        }

        public new MySqlSelectTableCollection Tables
        {
            get { return this._tables; }
        }

        public new MySqlSelectWhere Where
        {
            get { return this._where; }
        }

        public new MySqlGroupBy Group
        {
            get { return this._group; }
        }

        public new MySqlSelectFromOrderBy Order
        {
            get { return this._order; }
        }

        public MySqlSelectFrom From(object dataSchema)
        {
            // Replaces the first table's schema and returns this so calls can be chained.
            this._tables.FirstDataSchema = dataSchema;
            return this;
        }

        public MySqlSelectFrom AllColumns()
        {
            this._columns.All();
            return this;
        }

        public MySqlSelectFrom Column(params Column[] cols)
        {
            this._columns.AddRange(cols);
            return this;
        }

        public new MySqlSelectFrom Distinct()
        {
            // AddComponent treats the new DistinctComponent as replaceable, so it displaces a
            // DISTINCTROW part added earlier.
            this.SetDistinctComponent();
            return this;
        }

        /// <summary>
        /// SELECT DISTINCTROW, MySQL's synonym of DISTINCT; it takes DISTINCT's place.
        /// </summary>
        public MySqlSelectFrom DistinctRow()
        {
            // Both kinds share the _distinct slot, so calling Distinct afterwards swaps this part
            // out again.
            new MySqlDistinctRowComponent(this);
            return this;
        }

        /// <summary>
        /// LIMIT rowCount.
        /// </summary>
        public MySqlSelectFrom Limit(uint rowCount)
        {
            // A start row of 0 gives LIMIT 0, n, which returns the first n rows.
            return this.Limit(0, rowCount);
        }

        /// <summary>
        /// LIMIT startingRow, rowCount. A second call changes the one LIMIT already there.
        /// </summary>
        public MySqlSelectFrom Limit(uint startingRow, uint rowCount)
        {
            // The first call creates the part, and AddComponent appends it at the tail. Later
            // calls only change the numbers of the existing part.
            if (this._limit == null)
            {
                new MySqlLimit(startingRow, rowCount, this, true);
            }
            else
            {
                this._limit.StartingRow = startingRow;
                this._limit.RowCount = rowCount;
            }
            return this;
        }

        public override DataView Execute()
        {
            // A null or empty connection string is refused before anything is built.
            if (string.IsNullOrEmpty(this.ConnectionString))
            {
                throw new ArgumentNullException("ConnectionString");
            }

            // With no columns chosen, every column of the queried tables is selected.
            if (this._columns.Schema.Length < 1)
            {
                this._columns.All();
            }

            // The view takes its columns from the select list, so it has its shape even with no
            // rows. When MapperSqlBuilder fails, this empty view is what Execute returns.
            DataView view = new DataView(ProviderName.MySql, this._columns.Schema, this.ConnectionString);

            // Returns true at once when nothing changed, so the previous text and parameters are
            // reused.
            if (this.MapperSqlBuilder())
            {
                using (MySqlConnection conn = new MySqlConnection(this.ConnectionString))
                {
                    using (MySqlCommand comm = new MySqlCommand(this._sqlStatement.ToString(), conn))
                    {
                        try
                        {
                            // The cached parameter objects are attached here and detached in the
                            // finally block, so the next Execute can attach the same objects
                            // again.
                            foreach (IDataParameter para in this._parameters)
                            {
                                comm.Parameters.Add(para);
                            }

                            // A new MySqlConnection starts closed, so it is opened here on each
                            // call.
                            if (conn.State == ConnectionState.Closed)
                            {
                                conn.Open();
                            }

                            using (MySqlDataReader reader = comm.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Values are added in reader field order, which is the order
                                    // of the select list.
                                    DataRow row = view.NewRow();
                                    // The row is added before its values are filled; each value
                                    // goes in by field index.
                                    view.Rows.Add(row);
                                    for (int i = 0; i < reader.FieldCount; i++)
                                    {
                                        row[i] = reader.GetValue(i);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while opening, executing or reading goes to
                            // ExceptionHelper.ThrowExecuteFailed together with the original
                            // exception.
                            ExceptionHelper.ThrowExecuteFailed(ex);
                        }
                        finally
                        {
                            comm.Parameters.Clear();
                        }
                    }
                }
            }

            return view;
        }

        protected override DataFactory GetDataFactory()
        {
            return MySqlDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Copies the parts in list order, which is the SQL order.
            ISqlComponent[] arr = new ISqlComponent[this._components.Count];
            this._components.Keys.CopyTo(arr, 0);
            return new SqlComponentCollection(arr);
        }

        protected override SelectColumnCollection GetColumns()
        {
            return this._columns;
        }

        protected override RelationTableCollection GetTables()
        {
            return this._tables;
        }

        protected override Telremex.Data.Common.Where GetWhere()
        {
            return this._where;
        }

        protected override GroupBy GetGroupBy()
        {
            return this._group;
        }

        protected override OrderBy GetOrderBy()
        {
            return this._order;
        }

        protected override ProviderName GetProviderName()
        {
            return ProviderName.MySql;
        }

        protected override object GetProviderVersion()
        {
            return this._version;
        }

        protected override void SetProviderVersion(object value)
        {
            // This is an unboxing cast, so a value that is not a MySqlVersion throws
            // InvalidCastException.
            MySqlVersion version = (MySqlVersion)value;
            if (this._version != version)
            {
                this._version = version;
                this.Changed = true;
            }
        }

        protected override void SetDistinctComponent()
        {
            // AddComponent places DISTINCT as a replaceable part right after SELECT.
            new DistinctComponent(this);
        }

        /// <summary>
        /// Keeps the parts in SQL order: SELECT, DISTINCT, columns, FROM, tables, WHERE, GROUP BY,
        /// ORDER BY, LIMIT. DISTINCT and LIMIT are replaceable; the other parts are single.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is SelectComponent)
            {
                // SELECT has no anchor, and Insert always puts it at the head.
                this.AddSingle(component, this._select, null);
                this._select = component as SelectComponent;
            }
            else if (component is DistinctComponent || component is MySqlDistinctRowComponent)
            {
                // Anchored after SELECT; an existing DISTINCT or DISTINCTROW part is removed
                // first.
                this.AddReplaceable(component, this._distinct, this._select);
                this._distinct = component;
            }
            else if (component is MySqlSelectColumnCollection)
            {
                // Columns follow DISTINCT when one is present, otherwise SELECT.
                this.AddSingle(component, this._columns, this._distinct ?? this._select);
                this._columns = component as MySqlSelectColumnCollection;
            }
            else if (component is FromComponent)
            {
                this.AddSingle(component, this._from, this._columns);
                this._from = component as FromComponent;
            }
            else if (component is MySqlSelectTableCollection)
            {
                // The fallback chain serves the constructor order: the tables register before FROM
                // and the columns exist, so at first they go right after SELECT.
                this.AddSingle(component, this._tables, (ISqlComponent)this._from ?? (ISqlComponent)this._columns ?? this._select);
                this._tables = component as MySqlSelectTableCollection;
            }
            else if (component is MySqlSelectWhere)
            {
                this.AddSingle(component, this._where, this._tables);
                this._where = component as MySqlSelectWhere;
            }
            else if (component is MySqlGroupBy)
            {
                this.AddSingle(component, this._group, this._where);
                this._group = component as MySqlGroupBy;
            }
            else if (component is MySqlSelectFromOrderBy)
            {
                this.AddSingle(component, this._order, this._group);
                this._order = component as MySqlSelectFromOrderBy;
            }
            else if (component is MySqlLimit)
            {
                // With no anchor and parts already in the list, Insert appends LIMIT at the tail,
                // after ORDER BY.
                this.AddReplaceable(component, this._limit, null);
                this._limit = component as MySqlLimit;
            }
            else
            {
                // Any other part type goes to ExceptionHelper.ThrowInvalidComponent.
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return this._components.ContainsKey(component);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool removed = false;
            // Only DISTINCT and LIMIT can be taken out; the fixed parts stay.
            if (component != null && (component == this._distinct || component == this._limit))
            {
                // Any other component, including the fixed parts, returns false and stays in the
                // list.
                removed = this._components.Remove(component);
            }
            if (removed)
            {
                if (component == this._distinct)
                {
                    this._distinct = null;
                }
                else
                {
                    this._limit = null;
                }
                // Clearing the site detaches the removed part, and Changed makes the next build
                // rejoin the text without it.
                component.Site = null;
                this.Changed = true;
            }
            return removed;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // An unknown component gets false, which tells the caller it is not a part of this
            // statement.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this._components.FindKey(component);
            if (node == null)
            {
                return false;
            }
            // Nodes made by Insert already hold CommandData; this covers a node whose value is
            // null.
            if (node.Value == null)
            {
                node.Value = new CommandData();
            }
            node.Value.SqlText = sql;
            return true;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this._components.FindKey(component);
            if (node == null)
            {
                return false;
            }
            if (node.Value == null)
            {
                node.Value = new CommandData();
            }
            // The new list replaces the old one, so rebuilding a part never duplicates its
            // parameters; a null array leaves the list empty.
            node.Value.Parameters.Clear();
            if (parameters != null)
            {
                node.Value.Parameters.AddRange(parameters);
            }
            return true;
        }

        protected override bool ComponentSqlBuilder()
        {
            // Changed is read before MapperSqlBuilder resets it, so the outer container receives
            // the text only when it was actually rebuilt. An unchanged statement returns true
            // without registering again.
            bool changed = this.Changed;
            bool success = this.MapperSqlBuilder();
            ISqlContainer container = this.GetSqlContainer();
            if (changed && success && container != null)
            {
                container.RegisterSql(this, this._sqlStatement.ToString());
                container.RegisterParameter(this, this._parameters.ToArray());
            }
            return success;
        }

        /// <summary>
        /// Every part builds its text first; the text is joined in list order only when all parts
        /// succeed.
        /// </summary>
        protected override bool MapperSqlBuilder()
        {
            if (!this.Changed)
            {
                return true;
            }

            bool success = false;
            this._sqlStatement.Clear();
            this._parameters.Clear();

            // First pass: every part builds, and node texts are set only through RegisterSql. The
            // first failure stops the loop and leaves success false.
            foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this._components)
            {
                success = node.Key.SqlBuilder();
                if (!success)
                {
                    break;
                }
            }

            if (success)
            {
                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this._components)
                {
                    // A part with empty text contributes nothing to the statement.
                    if (!string.IsNullOrEmpty(node.Value.SqlText))
                    {
                        this._sqlStatement.Add(node.Value.SqlText);
                    }
                    if (node.Value.Parameters != null)
                    {
                        this._parameters.AddRange(node.Value.Parameters);
                    }
                }
            }

            // A failed build leaves Changed true, so the next call tries again. Meanwhile the
            // cleared text and parameters stay empty.
            this.Changed = !success;
            return success;
        }

        /// <summary>
        /// A fixed part: the same instance again is a no-op, a second instance is refused.
        /// </summary>
        private void AddSingle(ISqlComponent component, ISqlComponent current, ISqlComponent after)
        {
            // Adding the same instance again is ignored; a different instance for an occupied slot
            // goes to ThrowInvalidComponent.
            if (current == component)
            {
                return;
            }
            if (current != null)
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
            this.Insert(component, after);
        }

        /// <summary>
        /// An optional part: a new instance takes the place of the old one.
        /// </summary>
        private void AddReplaceable(ISqlComponent component, ISqlComponent current, ISqlComponent after)
        {
            if (current == component)
            {
                return;
            }
            if (current != null)
            {
                // RemoveComponent clears the old part's site and marks Changed before the new part
                // is placed.
                this.RemoveComponent(current);
            }
            this.Insert(component, after);
        }

        /// <summary>
        /// Puts the component after the given part, at the head when there is none to follow, or
        /// at the tail when after is null and the list already has parts (LIMIT).
        /// </summary>
        private void Insert(ISqlComponent component, ISqlComponent after)
        {
            // An anchor that is not in the list counts as no anchor.
            KeyedLinkedListNode<ISqlComponent, CommandData> anchor = after == null ? null : this._components.FindKey(after);
            if (anchor != null)
            {
                this._components.AddAfter(anchor, component, new CommandData());
            }
            else if (component is SelectComponent || this._components.Count == 0)
            {
                // SELECT always goes to the head, and so does whatever part enters an empty list.
                this._components.AddFirst(component, new CommandData());
            }
            else
            {
                this._components.AddLast(component, new CommandData());
            }
            // The site is set once the node exists, so the part can register its text straight
            // away; Changed forces a rejoin.
            component.Site = this.CreateSqlSite(component);
            this.Changed = true;
        }
    }
}

/*
 * Holds the table side of an Oracle select query: one main component, either a select table or a
 * table user-defined function, plus any number of cross, inner and outer joins. Each of these is
 * indexed by its data schema or by an alias for that schema. AddComponent and RemoveComponent keep
 * three pieces of state in step: the main component reference with its schema in _dataSchema, the
 * joins map that holds each join's registered SQL and parameters, and the alias-aware dictionary
 * that maps schemas to components and tables. Components hand their SQL and parameters back
 * through RegisterSql and RegisterParameter. ComponentSqlBuilder runs only while Changed is set,
 * joins the main text and then the join texts, and registers the result with the parent container.
 */
#region using 命名引用

using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;

using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Relations;
using Telremex.Data.OracleClient.Functions.User;

#endregion

namespace Telremex.Data.OracleClient.Tables
{
    /// <summary>
    /// OracleSelectTableCollection 類別。
    /// </summary>
    public class OracleSelectTableCollection : RelationTableCollection
    {
        /// <summary>
        /// OracleSelectTableCollection 類別的方法。
        /// </summary>
        /// <param name="container"> 物件容器 </param>
        public OracleSelectTableCollection(ISqlContainer container)
            : base(container)
        {
            // Creates the dictionary, the joins map and the build buffers; no other member creates
            // them, so every other member relies on this call having run.
            this.InitInstance();
        }

        /// <summary> 集合變更事件。 </summary>
        internal event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Handlers are attached straight to the schema dictionary, so subscribers see its own
            // Add, Remove and Reset notifications, including those raised while a join is moved to
            // a new schema.
            add
            {
                this.dictionary.CollectionChanged += value;
            }
            remove
            {
                this.dictionary.CollectionChanged -= value;
            }
        }

        /// <summary> 資料範圍。 </summary>
        private object _dataSchema
        {
            // Schema of the main component and its key in dictionary; AddComponent sets it,
            // RemoveComponent and Clear reset it to null, and GetFirstDataSchema returns it.
            get;
            set;
        }

        /// <summary> 資料表。 </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleSelectTable this[ object dataSchema ]
        {
            get
            {
                // Looks up by schema or alias; the as cast yields null for an unknown key and for
                // an entry whose stored table is not an OracleSelectTable.
                return this.GetTableComponent( dataSchema ) as OracleSelectTable;
            }
        }

        #region 欄位

        /// <summary> Select 資料表集合。 </summary>
        private SelectTableDictionary<object, SelectTableValue> dictionary;
        /// <summary> 查詢敘述。 </summary>
        private ISqlComponent sqlComponent;
        /// <summary> 命令資料。 </summary>
        private CommandData commandData;
        /// <summary> 關連式敘述集合。 </summary>
        private Dictionary<ISqlComponent, CommandData> joins;
        /// <summary> Sql 片段集合。 </summary>
        private SqlTextBuilder fragments;
        /// <summary> 參數集合。 </summary>
        private ParameterCollection parameters;

        #endregion

        #region 集合操作

        /// <summary>
        /// 清除所有資料表。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Clear()
        {
            // Sites are detached from a copy of the values, because the dictionary itself is
            // emptied right after; this covers the main component and every join.
            List<SelectTableValue> values = new List<SelectTableValue>( this.dictionary.Values );
            for ( int i = 0; i < values.Count; i++ )
            {
                values[ i ].Component.Site = null;
            }
            this.joins.Clear();
            this.dictionary.Clear();
            // With dictionary already empty this only resets sqlComponent and _dataSchema and sets
            // Changed; with no main component the call matches nothing and returns false.
            this.RemoveComponent( this.sqlComponent );
        }

        /// <summary>
        /// 是否存在指定資料範圍。
        /// </summary>
        /// <param name="dataSchema"> 資料範圍 </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Contains( object dataSchema )
        {
            // Matches real keys and aliases alike, because SelectTableDictionary overrides
            // ContainsKey.
            return this.dictionary.ContainsKey( dataSchema );
        }

        /// <summary>
        /// 移除指定資料範圍。
        /// </summary>
        /// <param name="dataSchema"> 資料範圍 </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Remove( object dataSchema )
        {
            bool success = false;
            // ContainsKey resolves aliases, so the indexer is read only for a known schema or alias.
            SelectTableValue value = null;
            if ( this.dictionary.ContainsKey( dataSchema ) )
            {
                value = this.dictionary[ dataSchema ];
            }
            if ( value != null )
            {
                // Removal goes through RemoveComponent so the joins map, the site and the Changed
                // flag stay in step with the dictionary; an unknown schema returns false.
                success = this.RemoveComponent( value.Component );
            }
            return success;
        }

        /// <summary>
        /// 交集(Cross Join)關連式。
        /// </summary>
        /// <param name="dataSchema"> 資料範圍 </param>
        public OracleCrossJoin CrossJoin( object dataSchema )
        {
            // The as cast returns null if CreateCrossJoin is overridden to build another type; the
            // same holds for the four join methods below.
            return this.CreateCrossJoin( dataSchema ) as OracleCrossJoin;
        }

        /// <summary>
        /// 內部(Inner Join)關連式。
        /// </summary>
        /// <param name="dataSchema"> 資料範圍 </param>
        public OracleInnerJoin InnerJoin( object dataSchema )
        {
            return this.CreateInnerJoin( dataSchema ) as OracleInnerJoin;
        }

        /// <summary>
        /// 左外部(Left Outer Join)關連式。
        /// </summary>
        /// <param name="dataSchema"> 資料範圍 </param>
        public OracleOuterJoin LeftOuterJoin( object dataSchema )
        {
            return this.CreateLeftOuterJoin( dataSchema ) as OracleOuterJoin;
        }

        /// <summary>
        /// 右外部(Right Outer Join)關連式。
        /// </summary>
        /// <param name="dataSchema"> 資料範圍 </param>
        public OracleOuterJoin RightOuterJoin( object dataSchema )
        {
            return this.CreateRightOuterJoin( dataSchema ) as OracleOuterJoin;
        }

        /// <summary>
        /// 完整外部(Full Outer Join)關連式。
        /// </summary>
        /// <param name="dataSchema"> 資料範圍 </param>
        public OracleOuterJoin FullOuterJoin( object dataSchema )
        {
            return this.CreateFullOuterJoin( dataSchema ) as OracleOuterJoin;
        }

        /// <summary>
        /// 回傳列舉值。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerator GetEnumerator()
        {
            // Yields tables, not keys: each step returns the Table of a dictionary entry, so an
            // entry whose join table is not an OracleSelectTable yields null.
            return new OracleSelectTableCollectionEnumerator( this.dictionary );
        }

        #endregion

        #region 覆寫基底

        /// <summary>
        /// 回傳資料工廠。
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            // Always the shared OracleDataFactory instance, so SetFirstDataSchema and AddComponent
            // work through the Oracle factory.
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// 回傳 Sql 元件集合。
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The main component comes first, then each non-null join, the same order
            // ComponentSqlBuilder uses to join their SQL; the array is built fresh on each call,
            // so later additions are not in it.
            List<ISqlComponent> components = new List<ISqlComponent>();
            if ( this.sqlComponent != null )
            {
                components.Add( this.sqlComponent );
            }
            // The null check lets this return just the main component, or an empty collection,
            // when joins has not been created.
            if ( this.joins != null )
            {
                foreach ( ISqlComponent component in this.joins.Keys )
                {
                    if ( component != null )
                    {
                        components.Add( component );
                    }
                }
            }
            return new SqlComponentCollection( components.ToArray() );
        }

        /// <summary>
        /// 回傳指定資料範圍的資料表元件。
        /// </summary>
        /// <param name="dataSchema"> 資料範圍 </param>
        protected override TableComponent GetTableComponent( object dataSchema )
        {
            // ContainsKey and the indexer both resolve aliases, so an alias returns the same table
            // as its schema; an unknown schema returns null instead of throwing.
            SelectTableValue value = null;
            TableComponent table = null;
            if ( this.dictionary.ContainsKey( dataSchema ) )
            {
                value = this.dictionary[ dataSchema ];
                if ( value != null )
                {
                    table = value.Table;
                }
            }
            return table;
        }

        /// <summary>
        /// 回傳第一個資料範圍。
        /// </summary>
        protected override object GetFirstDataSchema()
        {
            // Returns the schema recorded by AddComponent or SetFirstDataSchema, not a value
            // looked up in dictionary.
            return this._dataSchema;
        }

        /// <summary>
        /// 設定第一個資料範圍。
        /// </summary>
        /// <param name="dataSchema"> 資料範圍 </param>
        protected override void SetFirstDataSchema( object dataSchema )
        {
            // Both operands are typed object, so this compares references; an equal but distinct
            // schema object still counts as a change and rebuilds the collection.
            if ( this._dataSchema != dataSchema )
            {
                // Clear drops the main component and every join, so changing the first schema
                // discards existing joins as well.
                this.Clear();
                // Stored before the factory call so the new schema is already current while the
                // factory builds the table form for this collection.
                this._dataSchema = dataSchema;
                if ( dataSchema != null )
                {
                    this.GetDataFactory().CreateTableForm( dataSchema, this );
                }
                // Set even when dataSchema is null, so the next build runs and reaches the
                // FirstDataSchema check in ComponentSqlBuilder.
                this.Changed = true;
            }
        }

        #endregion

        #region 變更集合

        /// <summary>
        /// 資料集合是否有變更。
        /// </summary>
        /// <param name="component"> 元件項目 </param>
        /// <param name="arg"> 變更屬性傳遞至指定事件 </param>
        protected override void BroadcastComponentChanged( ISqlComponent component, SqlComponentChangedEventArgs arg )
        {
            // Only joins get special handling; changes from the main component, from joins not
            // held here, or with null arguments go straight to the base class.
            if ( component is OracleCrossJoin || component is OracleInnerJoin || component is OracleOuterJoin )
            {
                if ( arg != null && this.joins.ContainsKey( component ) )
                {
                    // A schema change re-keys the join's entry. Example: a join moved from schema
                    // X to Y has its entry removed under X, which also drops the aliases of X, and
                    // the same entry is added under Y.
                    if ( arg.PropertyName.Equals( "DataSchema" ) )
                    {
                        SelectTableValue value = null;
                        if ( this.dictionary.ContainsKey( arg.OldValue ) )
                        {
                            value = this.dictionary[ arg.OldValue ];
                            // The join keeps its site and its place in joins; only its key moves.
                            this.dictionary.Remove( arg.OldValue );
                        }
                        // A null new schema leaves the join without an entry in dictionary, while
                        // it stays in joins and keeps its site.
                        if ( arg.NewValue != null )
                        {
                            // A new entry is built when the old key was unknown, for example a
                            // join that had no schema before.
                            if ( value == null )
                            {
                                value = new SelectTableValue();
                                value.Component = component;
                            }
                            // The table is read again from the join so the entry tracks its
                            // current table component; the as cast leaves null for other table
                            // types.
                            value.Table = ( (IJoin)component ).TableComponent as OracleSelectTable;
                            this.dictionary.Add( arg.NewValue, value );
                        }
                        // Schema changes are not forwarded; the collection is marked changed so
                        // the join is built again. Any other join property change is forwarded
                        // with null arguments.
                        this.Changed = true;
                        return;
                    }
                    // Calling again with a null argument skips the join branch and reaches
                    // base.BroadcastComponentChanged, so the property name and values are not
                    // passed on.
                    this.BroadcastComponentChanged( component, null );
                    return;
                }
            }
            base.BroadcastComponentChanged( component, arg );
        }

        #endregion

        /// <summary>
        /// 建立 Sql 敘述。
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            // Returns true without any work when nothing has changed since the last successful
            // build.
            bool success = true;
            if ( this.Changed )
            {
                ISqlContainer parent = this.GetSqlContainer();
                // A main component is required; a collection that holds only joins, or nothing, is
                // rejected here.
                if ( this.FirstDataSchema == null || this.sqlComponent == null )
                {
                    ExceptionHelper.ThrowArgumentNull( "FirstDataSchema" );
                }
                // The buffers are reused between builds, so they are emptied before new text and
                // parameters are collected.
                this.fragments.Clear();
                this.parameters.Clear();
                // The main component builds first, then each join; the loop stops at the first
                // join whose SqlBuilder fails, and the assembly below is skipped.
                success = this.sqlComponent.SqlBuilder();
                if ( success )
                {
                    foreach ( ISqlComponent component in this.joins.Keys )
                    {
                        success = component.SqlBuilder();
                        if ( success == false )
                        {
                            break;
                        }
                    }
                }
                if ( success )
                {
                    // The texts come from commandData and the joins values, which RegisterSql and
                    // RegisterParameter fill; the main text is always added, join texts only when
                    // not null or empty.
                    this.fragments.Add( this.commandData.SqlText );
                    this.parameters.AddRange( this.commandData.Parameters );
                    // Join texts follow in the order the joins map enumerates them, and that order
                    // carries into the final SQL.
                    foreach ( KeyValuePair<ISqlComponent, CommandData> pair in this.joins )
                    {
                        if ( String.IsNullOrEmpty( pair.Value.SqlText ) == false )
                        {
                            this.fragments.Add( pair.Value.SqlText );
                        }
                        if ( pair.Value.Parameters != null )
                        {
                            this.parameters.AddRange( pair.Value.Parameters );
                        }
                    }
                    // Without a parent container the SQL is assembled but registered nowhere, and
                    // Changed is still cleared.
                    if ( parent != null )
                    {
                        // The combined text is the ToString of all fragments; it and the merged
                        // parameter array are registered together under this collection.
                        parent.RegisterSql( this, this.fragments.ToString() );
                        parent.RegisterParameter( this, this.parameters.ToArray() );
                    }
                }
                // Cleared only when the build succeeded, so a failed build is tried again on the
                // next call.
                if ( success )
                {
                    this.Changed = false;
                }
            }
            else
            {
                success = true;
            }
            return success;
        }

        #region 建立關連式

        /// <summary>
        /// 建立交集(Cross Join，撇號相乘(Apostrophe Multiplication))關連式。
        /// </summary>
        protected override CrossJoin CreateCrossJoin( object dataSchema )
        {
            // Cross joins receive only the schema and this collection; inner and outer joins
            // receive this collection for both of their last two arguments.
            return new OracleCrossJoin( dataSchema, this );
        }

        /// <summary>
        /// 建立內部(Inner Join)關連式。
        /// </summary>
        protected override InnerJoin CreateInnerJoin( object dataSchema )
        {
            return new OracleInnerJoin( dataSchema, this, this );
        }

        /// <summary>
        /// 建立左外部(Left Outer Join)關連式。
        /// </summary>
        protected override OuterJoin CreateLeftOuterJoin( object dataSchema )
        {
            return this.CreateOuterJoin( OuterJoinType.Left, dataSchema );
        }

        /// <summary>
        /// 建立右外部(Right Outer Join)關連式。
        /// </summary>
        protected override OuterJoin CreateRightOuterJoin( object dataSchema )
        {
            return this.CreateOuterJoin( OuterJoinType.Right, dataSchema );
        }

        /// <summary>
        /// 建立完整外部(Full Outer Join)關連式。
        /// </summary>
        protected override OuterJoin CreateFullOuterJoin( object dataSchema )
        {
            return this.CreateOuterJoin( OuterJoinType.Full, dataSchema );
        }

        /// <summary>
        /// 建立外部(Outer Join)關連式。
        /// </summary>
        /// <param name="joinType"> 外部關連類型 </param>
        /// <param name="dataSchema"> 資料範圍 </param>
        protected virtual OracleOuterJoin CreateOuterJoin( OuterJoinType joinType, object dataSchema )
        {
            // Shared by the three outer join methods, which differ only by OuterJoinType; being
            // virtual, it is the single point for building a different outer join.
            return new OracleOuterJoin( joinType, dataSchema, this, this );
        }

        #endregion

        /// <summary>
        /// 初始化執行個體。
        /// </summary>
        protected virtual void InitInstance()
        {
            // commandData is not created here; AddComponent creates it with the first main
            // component.
            this.dictionary = new SelectTableDictionary<object, SelectTableValue>();
            this.joins = new Dictionary<ISqlComponent, CommandData>();
            this.fragments = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
        }

        #region 管理元件與資料庫物件關聯

        /// <summary>
        /// 新增資料集合。
        /// </summary>
        /// <param name="component"> 元件 </param>
        protected override void AddComponent( ISqlComponent component )
        {
            // A main table is ignored when it is already the main component; otherwise it replaces
            // any current main component.
            if ( component is OracleSelectTable )
            {
                if ( object.ReferenceEquals( this.sqlComponent, component ) == false )
                {
                    OracleSelectTable dataTable = component as OracleSelectTable;
                    SelectTableValue value = new SelectTableValue();
                    // For a main table the same object serves as both the component and the table.
                    value.Component = dataTable;
                    value.Table = dataTable;
                    this.sqlComponent = component;
                    // The new main component gets a fresh site from this collection.
                    this.sqlComponent.Site = this.CreateSqlSite( this.sqlComponent );
                    // Created once and then kept, so a later main component overwrites the
                    // previous SqlText and parameters when it registers.
                    if ( this.commandData == null )
                    {
                        this.commandData = new CommandData();
                    }
                    // An existing entry for the schema, or for a schema this key is an alias of,
                    // is overwritten in place, and its aliases stay valid.
                    if ( this.dictionary.ContainsKey( dataTable.DataSchema ) )
                    {
                        this.dictionary[ dataTable.DataSchema ] = value;
                    }
                    else
                    {
                        // Otherwise the old main entry is removed first, so dictionary holds a
                        // single main entry. Example: main table A replaced by B removes key A
                        // with its aliases, then adds B; join entries are untouched.
                        if ( this._dataSchema != null && this.dictionary.ContainsKey( this._dataSchema ) )
                        {
                            this.dictionary.Remove( this._dataSchema );
                        }
                        this.dictionary.Add( dataTable.DataSchema, value );
                        // For a newly keyed table only, the factory's table factory is given the
                        // schema plus the provider name and connection string from this
                        // collection's site mapper; skipped when there is no site.
                        ISqlSite site = this.GetSqlSite();
                        if ( site != null )
                        {
                            ISqlMapper mapper = site.Mapper;
                            this.GetDataFactory().TableFactory.UpdateRelatedTablesStatus( dataTable.DataSchema, mapper.ProviderName, mapper.ConnectionString );
                        }
                    }
                    this._dataSchema = dataTable.DataSchema;
                    this.Changed = true;
                }
            }
            else if ( component is OracleTableUserDefinedFunction )
            {
                if ( object.ReferenceEquals( this.sqlComponent, component ) == false )
                {
                    OracleTableUserDefinedFunction func = component as OracleTableUserDefinedFunction;
                    SelectTableValue value = new SelectTableValue();
                    value.Component = func;
                    // A function stores its placeholder table as the table, so lookups by schema
                    // return that placeholder rather than the function.
                    value.Table = func.PlaceHold_Table;
                    this.sqlComponent = component;
                    this.sqlComponent.Site = this.CreateSqlSite( this.sqlComponent );
                    if ( this.commandData == null )
                    {
                        this.commandData = new CommandData();
                    }
                    if ( this.dictionary.ContainsKey( func.DataSchema ) )
                    {
                        this.dictionary[ func.DataSchema ] = value;
                    }
                    else
                    {
                        if ( this._dataSchema != null && this.dictionary.ContainsKey( this._dataSchema ) )
                        {
                            this.dictionary.Remove( this._dataSchema );
                        }
                        // Unlike a main table, a function triggers no related-table status update.
                        this.dictionary.Add( func.DataSchema, value );
                    }
                    this._dataSchema = func.DataSchema;
                    this.Changed = true;
                }
            }
            else if ( component is OracleCrossJoin || component is OracleInnerJoin || component is OracleOuterJoin )
            {
                // A join already in joins is ignored, so adding it twice has no effect.
                if ( this.joins.ContainsKey( component ) == false )
                {
                    IJoin join = component as IJoin;
                    SelectTableValue value = new SelectTableValue();
                    // Table stays null when the join's table component is not an
                    // OracleSelectTable, though the join is still keyed by that component's
                    // schema.
                    value.Table = join.TableComponent as OracleSelectTable;
                    value.Component = join;
                    // The schema comes from the join's table component, which must implement
                    // IDataEntity or this cast throws InvalidCastException.
                    object dataSchema = ( (IDataEntity)join.TableComponent ).DataSchema;
                    if ( this.dictionary.ContainsKey( dataSchema ) == false )
                    {
                        this.dictionary.Add( dataSchema, value );
                    }
                    else
                    {
                        // A schema already in use, by the main component, another join or as an
                        // alias, is reported through ThrowComponentExists.
                        ExceptionHelper.ThrowComponentExists( "component", component, this );
                    }
                    // Each join gets its own CommandData to receive the SQL and parameters it
                    // registers.
                    this.joins.Add( join, new CommandData() );
                    component.Site = this.CreateSqlSite( component );
                    this.Changed = true;
                }
            }
            else
            {
                // Any other component type is reported together with the list of the five accepted
                // types.
                ExceptionHelper.ThrowInvalidComponentType( "component", this, new Type[]
                {
                    typeof( OracleSelectTable ),
                    typeof( OracleCrossJoin ),
                    typeof( OracleInnerJoin ),
                    typeof( OracleOuterJoin ),
                    typeof( OracleTableUserDefinedFunction )
                } );
            }
        }

        /// <summary>
        /// 是否存在指定元件項目。
        /// </summary>
        /// <param name="component"> 元件 </param>
        protected override bool ContainsComponent( ISqlComponent component )
        {
            // Null is never contained; otherwise the main component matches by reference and joins
            // by the joins map's key equality.
            if ( component == null )
            {
                return false;
            }

            return ( object.ReferenceEquals( this.sqlComponent, component ) || this.joins.ContainsKey( component ) );
        }

        /// <summary>
        /// 移除指定元件項目。
        /// </summary>
        /// <param name="component"> 元件 </param>
        protected override bool RemoveComponent( ISqlComponent component )
        {
            bool success = false;
            // The main component is removed only when it is the exact current instance; its entry
            // is found through _dataSchema, not through the component's own schema.
            if ( component is OracleSelectTable )
            {
                if ( object.ReferenceEquals( this.sqlComponent, component ) )
                {
                    this.sqlComponent = null;
                    this.dictionary.Remove( this._dataSchema );
                    this._dataSchema = null;
                    success = true;
                }
            }
            else if ( component is OracleTableUserDefinedFunction )
            {
                if ( object.ReferenceEquals( this.sqlComponent, component ) )
                {
                    this.sqlComponent = null;
                    this.dictionary.Remove( this._dataSchema );
                    this._dataSchema = null;
                    success = true;
                }
            }
            else if ( component is IJoin )
            {
                // A join's entry is removed under its table component's current schema, which also
                // drops the aliases of that schema.
                if ( this.joins.ContainsKey( component ) )
                {
                    success = this.joins.Remove( component );
                    if ( success )
                    {
                        IJoin join = component as IJoin;
                        this.dictionary.Remove( ( (IDataEntity)join.TableComponent ).DataSchema );
                    }
                }
            }
            // On success the site is detached and Changed is set, so the next build leaves the
            // removed component out.
            if ( success )
            {
                if ( component.Site != null )
                {
                    component.Site = null;
                }
                this.Changed = true;
            }
            return success;
        }

        #endregion

        #region 管理 SQL

        /// <summary>
        /// 登錄 Sql。
        /// </summary>
        /// <param name="component"> 元件 </param>
        /// <param name="sql"> Sql 敘述 </param>
        protected override bool RegisterSql( ISqlComponent component, string sql )
        {
            bool success = false;
            // The main component is matched before joins; SQL from a component not held here is
            // dropped and false is returned.
            if ( object.ReferenceEquals( this.sqlComponent, component ) )
            {
                success = true;
                this.commandData.SqlText = sql;
            }
            else
            {
                success = this.joins.ContainsKey( component );
                if ( success )
                {
                    this.joins[ component ].SqlText = sql;
                }
            }
            return success;
        }

        /// <summary>
        /// 登錄參數。
        /// </summary>
        /// <param name="component"> 元件 </param>
        /// <param name="parameters"> 資料庫參數 </param>
        protected override bool RegisterParameter( ISqlComponent component, IDataParameter[] parameters )
        {
            bool success = false;
            if ( object.ReferenceEquals( this.sqlComponent, component ) )
            {
                // Cleared first so each registration replaces the component's earlier parameters
                // instead of appending to them.
                this.commandData.Parameters.Clear();
                this.commandData.Parameters.AddRange( parameters );
                success = true;
            }
            else
            {
                success = this.joins.ContainsKey( component );
                if ( success )
                {
                    this.joins[ component ].Parameters.Clear();
                    this.joins[ component ].Parameters.AddRange( parameters );
                }
            }
            return success;
        }

        #endregion

        #region 資料範圍別名

        /// <summary>
        /// 新增資料範圍別名。
        /// </summary>
        /// <param name="dataSchema"> 資料範圍 </param>
        /// <param name="alias"> 別名 </param>
        internal void AddDataSchemaAlias( object dataSchema, object alias )
        {
            // The schema must already be a real key, not an alias; AddAlias throws otherwise and
            // also on a null or repeated alias.
            this.dictionary.AddAlias( dataSchema, alias );
        }

        /// <summary>
        /// 清除所有資料範圍別名。
        /// </summary>
        internal void ClearDataSchemaAliases()
        {
            // Removes aliases only; the schema entries stay.
            this.dictionary.ClearAliases();
        }

        /// <summary>
        /// 是否存在指定資料範圍別名。
        /// </summary>
        /// <param name="alias"> 別名 </param>
        internal bool ContainsDataSchemaAlias( object alias )
        {
            return this.dictionary.ContainsAlias( alias );
        }

        /// <summary>
        /// 移除指定資料範圍別名。
        /// </summary>
        /// <param name="alias"> 別名 </param>
        internal bool RemoveDataSchemaAlias( object alias )
        {
            return this.dictionary.RemoveAlias( alias );
        }

        #endregion

        /// <summary>
        /// 回傳資料表名稱。
        /// </summary>
        internal string GetFromTableNmae()
        {
            // Scans dictionary entries in order and returns the first non-empty name: a table's
            // FullName, a function's PlaceHold_Function_Name, or the same for a join's table
            // component; String.Empty when none has a name.
            string tableName = String.Empty;
            IJoin join = null;
            if ( String.IsNullOrEmpty( tableName ) )
            {
                foreach ( KeyValuePair<object, SelectTableValue> pair in this.dictionary )
                {
                    if ( pair.Value.Component is OracleSelectTable )
                    {
                        tableName = ( pair.Value.Component as OracleSelectTable ).FullName;
                        if ( String.IsNullOrEmpty( tableName ) == false )
                        {
                            break;
                        }
                    }
                    else if ( pair.Value.Component is OracleTableUserDefinedFunction )
                    {
                        tableName = ( pair.Value.Component as OracleTableUserDefinedFunction ).PlaceHold_Function_Name;
                        if ( String.IsNullOrEmpty( tableName ) == false )
                        {
                            break;
                        }
                    }
                    else if ( pair.Value.Component is IJoin )
                    {
                        // A join contributes the name of its table component, not a name of its
                        // own.
                        join = pair.Value.Component as IJoin;
                        if ( join.TableComponent is OracleSelectTable )
                        {
                            tableName = ( join.TableComponent as OracleSelectTable ).FullName;
                            if ( String.IsNullOrEmpty( tableName ) == false )
                            {
                                break;
                            }
                        }
                        else if ( join.TableComponent is OracleTableUserDefinedFunction )
                        {
                            tableName = ( join.TableComponent as OracleTableUserDefinedFunction ).PlaceHold_Function_Name;
                            if ( String.IsNullOrEmpty( tableName ) == false )
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return tableName;
        }

        #region 內部集合物件

        /// <summary>
        /// OracleSelectTableCollection Enumerator 類別。
        /// </summary>
        private sealed class OracleSelectTableCollectionEnumerator : IEnumerator<TableComponent>, IDisposable, IEnumerator
        {
            /// <summary> 資料表集合。 </summary>
            private IDictionary<object, SelectTableValue> dictionary;
            /// <summary> 資料表列舉值。 </summary>
            private IEnumerator<KeyValuePair<object, SelectTableValue>> enumerator;

            /// <summary>
            /// OracleSelectTableCollectionEnumerator 類別的方法。
            /// </summary>
            /// <param name="dictionary"> 資料表集合 </param>
            public OracleSelectTableCollectionEnumerator( IDictionary<object, SelectTableValue> dictionary )
            {
                // Wraps the dictionary's own enumerator, so it walks the stored entries and not
                // the aliases, which live in a separate map.
                this.dictionary = dictionary;
                this.enumerator = dictionary.GetEnumerator();
            }

            /// <summary>
            /// 回傳目前的資料表。
            /// </summary>
            private TableComponent GetCurrent()
            {
                // Yields the entry's Table, which is null for a join whose table component is not
                // an OracleSelectTable.
                return this.enumerator.Current.Value.Table;
            }

            #region IEnumerator 成員

            TableComponent IEnumerator<TableComponent>.Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            void IDisposable.Dispose()
            {
                this.dictionary = null;
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            bool IEnumerator.MoveNext()
            {
                // Moving and resetting go straight to the wrapped enumerator, so its rules on
                // changes made during enumeration apply here.
                return this.enumerator.MoveNext();
            }

            void IEnumerator.Reset()
            {
                this.enumerator.Reset();
            }

            #endregion
        }

        /// <summary>
        /// 可使用別名查詢的資料表集合類別。
        /// </summary>
        internal sealed class SelectTableDictionary<TKey, TValue> : NotifyDictionary<TKey, TValue>
        {
            /// <summary> 別名集合。 </summary>
            private Dictionary<object, TKey> aliases;

            /// <summary>
            /// SelectTableDictionary 類別的方法。
            /// </summary>
            public SelectTableDictionary()
            {
                // Creates the alias map and hooks this dictionary's own change event before any
                // entry exists.
                this.Initialize();
            }

            /// <summary>
            /// 是否存在指定索引鍵或別名。
            /// </summary>
            /// <param name="key"> 索引鍵 </param>
            public override bool ContainsKey( TKey key )
            {
                // Real keys are checked first, then aliases, so a key that is both is found as a
                // real key.
                bool success = base.ContainsKey( key );
                if ( success == false )
                {
                    success = this.aliases.ContainsKey( key );
                }
                return success;
            }

            /// <summary>
            /// 回傳指定索引鍵的位置。
            /// </summary>
            /// <param name="key"> 索引鍵 </param>
            public override int IndexOf( TKey key )
            {
                int index = -1;
                int position = 0;
                TKey primaryKey = default( TKey );
                // An alias is resolved to its primary key, then the keys are walked counting
                // positions. Example: keys A, B, C with alias b for B give IndexOf(b) = 1; a key
                // neither stored nor aliased gives -1.
                bool found = this.aliases.TryGetValue( key, out primaryKey );
                foreach ( TKey item in base.Keys )
                {
                    if ( item.Equals( key ) || ( found && item.Equals( primaryKey ) ) )
                    {
                        index = position;
                    }
                    position++;
                }
                return index;
            }

            /// <summary>
            /// 回傳指定索引鍵的項目。
            /// </summary>
            /// <param name="key"> 索引鍵 </param>
            public KeyValuePair<TKey, TValue>? FindPair( TKey key )
            {
                TKey primaryKey = default( TKey );
                // Returns the first pair whose key equals key or the primary key its alias maps
                // to, or null when neither matches.
                bool found = this.aliases.TryGetValue( key, out primaryKey );
                foreach ( KeyValuePair<TKey, TValue> pair in this )
                {
                    if ( pair.Key.Equals( key ) || ( found && pair.Key.Equals( primaryKey ) ) )
                    {
                        return pair;
                    }
                }
                return null;
            }

            /// <summary>
            /// 新增別名。
            /// </summary>
            /// <param name="key"> 索引鍵 </param>
            /// <param name="newKey"> 別名 </param>
            public void AddAlias( TKey key, object newKey )
            {
                // A null alias is rejected with ArgumentNullException before the key is checked.
                if ( newKey == null )
                {
                    throw new ArgumentNullException( "newKey" );
                }
                // Only real keys are accepted as targets, so an alias cannot point at another
                // alias; a repeated alias makes Dictionary.Add throw ArgumentException.
                if ( base.ContainsKey( key ) )
                {
                    this.aliases.Add( newKey, key );
                    return;
                }
                throw new ArgumentException( "Invalid primary key" );
            }

            /// <summary>
            /// 清除所有別名。
            /// </summary>
            public void ClearAliases()
            {
                // Schema entries are left untouched.
                this.aliases.Clear();
            }

            /// <summary>
            /// 是否存在指定別名。
            /// </summary>
            /// <param name="alias"> 別名 </param>
            public bool ContainsAlias( object alias )
            {
                return this.aliases.ContainsKey( alias );
            }

            /// <summary>
            /// 移除指定別名。
            /// </summary>
            /// <param name="alias"> 別名 </param>
            public bool RemoveAlias( object alias )
            {
                return this.aliases.Remove( alias );
            }

            /// <summary>
            /// 取得指定索引鍵或別名的值。
            /// </summary>
            /// <param name="key"> 索引鍵 </param>
            /// <param name="value"> 值 </param>
            public override bool TryGetValue( TKey key, out TValue value )
            {
                // The key itself is tried first; otherwise an alias is mapped to its primary key
                // before the base lookup runs.
                TKey primaryKey = key;
                if ( base.ContainsKey( primaryKey ) == false )
                {
                    this.aliases.TryGetValue( key, out primaryKey );
                }
                return base.TryGetValue( primaryKey, out value );
            }

            /// <summary>
            /// 回傳指定索引鍵或別名的值。
            /// </summary>
            /// <param name="key"> 索引鍵 </param>
            protected override TValue GetValue( TKey key )
            {
                TValue value = default( TValue );
                // The key is looked up first, then as an alias; anything else throws
                // KeyNotFoundException carrying the key's text.
                if ( base.ContainsKey( key ) )
                {
                    value = base.GetValue( key );
                }
                else if ( this.aliases.ContainsKey( key ) )
                {
                    TKey primaryKey = default( TKey );
                    if ( this.aliases.TryGetValue( key, out primaryKey ) )
                    {
                        value = base.GetValue( primaryKey );
                    }
                    else
                    {
                        throw new KeyNotFoundException( key.ToString() );
                    }
                }
                else
                {
                    throw new KeyNotFoundException( key.ToString() );
                }
                return value;
            }

            /// <summary>
            /// 設定指定索引鍵或別名的值。
            /// </summary>
            /// <param name="key"> 索引鍵 </param>
            /// <param name="value"> 值 </param>
            protected override void SetValue( TKey key, TValue value )
            {
                // Only updates: an existing key or an alias target gets the new value, and an
                // unknown key throws KeyNotFoundException instead of adding, so new entries must
                // go through Add.
                if ( base.ContainsKey( key ) )
                {
                    base.SetValue( key, value );
                    return;
                }
                if ( this.aliases.ContainsKey( key ) )
                {
                    TKey primaryKey = default( TKey );
                    if ( this.aliases.TryGetValue( key, out primaryKey ) )
                    {
                        base.SetValue( primaryKey, value );
                        return;
                    }
                    throw new KeyNotFoundException( key.ToString() );
                }
                throw new KeyNotFoundException( key.ToString() );
            }

            /// <summary>
            /// 初始化執行個體。
            /// </summary>
            private void Initialize()
            {
                this.aliases = new Dictionary<object, TKey>();
                // Listening to its own change event keeps the aliases in step with removals and
                // resets.
                base.CollectionChanged += new NotifyCollectionChangedEventHandler( this.OnCollectionChanged );
            }

            /// <summary>
            /// 集合變更時同步別名。
            /// </summary>
            /// <param name="sender"> 來源 </param>
            /// <param name="e"> 事件參數 </param>
            private void OnCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
            {
                // A reset drops every alias, since none of their primary keys remain.
                if ( e.Action == NotifyCollectionChangedAction.Reset )
                {
                    this.aliases.Clear();
                    return;
                }
                // Other actions, such as an add or a replace, leave the aliases as they are, so an
                // alias survives its entry's value being replaced.
                if ( e.Action == NotifyCollectionChangedAction.Remove )
                {
                    // Alias keys are collected first and removed after the scan, because removing
                    // from aliases while enumerating it would throw InvalidOperationException.
                    // Example: with aliases t1 and t2 for A and u for B, removing A drops t1 and
                    // t2 and keeps u.
                    ArrayList removeKeys = new ArrayList();
                    foreach ( KeyValuePair<TKey, TValue> item in e.OldItems )
                    {
                        foreach ( KeyValuePair<object, TKey> alias in this.aliases )
                        {
                            if ( alias.Value.Equals( item.Key ) )
                            {
                                removeKeys.Add( alias.Key );
                            }
                        }
                        if ( removeKeys.Count > 0 )
                        {
                            foreach ( object removeKey in removeKeys )
                            {
                                this.aliases.Remove( removeKey );
                            }
                            removeKeys.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Select 資料表項目類別。
        /// </summary>
        internal class SelectTableValue
        {
            /// <summary> 資料表。 </summary>
            public TableComponent Table
            {
                // Table is what the indexer, GetTableComponent and the enumerator return;
                // Component is the object that holds the site, is the one cleared by Clear, and is
                // checked by GetFromTableNmae.
                get;
                set;
            }

            /// <summary> 元件。 </summary>
            public ISqlComponent Component
            {
                get;
                set;
            }

            /// <summary>
            /// SelectTableValue 類別的方法。
            /// </summary>
            public SelectTableValue()
            {
            }
        }

        #endregion
    }
}

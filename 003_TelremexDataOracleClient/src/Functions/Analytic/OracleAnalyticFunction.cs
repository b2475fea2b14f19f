/*
 * Builds the SQL text and bind parameters for an Oracle analytic function call of the form
 * name(argument), then the OVER clause, then AS and the return alias. The function is a container
 * with three child slots: an optional argument value, an OVER clause created on first access, and
 * a return-column alias. Children attach through AddComponent and report their generated SQL and
 * parameters back through RegisterSql and RegisterParameter, which keep them in one CommandData
 * buffer per slot. ComponentSqlBuilder runs only while Changed is set; it builds each child in
 * order, joins the buffered pieces and forwards the result to its own container.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Oracle.DataAccess.Client;

using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Functions.Analytic
{
    /// <summary>
    /// Oracle の分析関数を表します。
    /// </summary>
    public abstract class OracleAnalyticFunction : AnalyticFunction
    {
        internal string _name = string.Empty;
        internal object _param;
        internal OracleSelectTableCollection _tables;
        /// <summary>
        /// Receives the SQL text and parameters that the argument component registers; this text
        /// goes between the function's parentheses.
        /// </summary>
        internal CommandData _orderComponent;

        internal ISqlComponent _parameter;
        /// <summary>
        /// Collects the text fragments of the finished call in the order they appear in the SQL.
        /// </summary>
        internal SqlTextBuilder _valueList;
        /// <summary>
        /// Parameters of the argument, the OVER clause and the return alias, concatenated in that
        /// order.
        /// </summary>
        internal ParameterCollection _parameters;
        internal CommandData _overCommand;
        internal Over _overComponent;
        internal Column _returnColumn;
        internal CommandData _returnCommand;
        #region 出力列
        /// <summary>
        /// 戻り値を取得します。
        /// </summary>
        /// <value>戻り値。</value>
        public Column Return
        {
            get
            {
                return this.GetReturn();
            }
        }

        /// <summary>
        /// OVER句を取得します。
        /// </summary>
        /// <value>OVER句。</value>
        public OracleOver Over
        {
            get
            {
                return this.GetOverComponent() as OracleOver;
            }
        }

        /// <summary>
        /// Return-column slot; within this class it is filled only by AddComponent.
        /// </summary>
        internal ColumnComponent _returnComponent;
        /// <summary>
        /// 戻り値コンポーネントを取得します。
        /// </summary>
        /// <value>戻り値コンポーネント。</value>
        internal OracleSelectColumn ReturnComponent
        {
            get
            {
                return this.GetReturnComponent() as OracleSelectColumn;
            }
        }
        #endregion 出力列

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="name">関数名。</param>
        /// <param name="param">パラメータ。</param>
        /// <param name="tables">テーブルコレクション。</param>
        /// <param name="container">コンテナ。</param>
        public OracleAnalyticFunction(string name, object param, OracleSelectTableCollection tables, ISqlContainer container)
        {
            // InitInstance comes first so the buffers and text builders exist before any child
            // component is created or built.
            this.InitInstance();

            this.SetName(name);
            this.SetParameters(param);
            // This must follow SetParameters, because CreateParameterComponents reads the runtime
            // type of _param and fails when it is null.
            this.CreateParameterComponents();

            this.SetTableCollection(tables);
            // InitReturn needs the name set above, because the return column is named after the
            // function; CreateReturnComponent then throws unless that column exists.
            this.InitReturn();
            this.CreateReturnComponent();

            this.SetSqlContainer(container);
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="name">関数名。</param>
        /// <param name="tables">テーブルコレクション。</param>
        /// <param name="container">コンテナ。</param>
        public OracleAnalyticFunction(string name, OracleSelectTableCollection tables, ISqlContainer container)
        {
            this.InitInstance();

            // This constructor takes no argument, so _param and _parameter stay null and a build
            // with empty argument text emits the name followed by empty parentheses.
            this.SetName(name);

            this.SetTableCollection(tables);
            this.InitReturn();
            this.CreateReturnComponent();

            this.SetSqlContainer(container);
        }

        /// <summary>
        /// データファクトリを取得します。
        /// </summary>
        /// <returns>データファクトリ。</returns>
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// Supplies the name that serves both as the SQL function name and as the table part of the
        /// return alias.
        /// </summary>
        protected override string GetName()
        {
            return this._name;
        }

        /// <summary>
        /// パラメータを取得します。
        /// </summary>
        /// <returns>パラメータ。</returns>
        protected override object[] GetParameters()
        {
            // For the argument-less constructor this still returns a one-element array whose only
            // entry is null.
            return new object[] { this._param };
        }

        /// <summary>
        /// パラメータコンポーネントコレクションを取得します。
        /// </summary>
        /// <returns>パラメータコンポーネントコレクション。</returns>
        protected override ISqlComponent[] GetParameterComponents()
        {
            return new ISqlComponent[] { this._parameter as ISqlComponent };
        }

        /// <summary>
        /// Unlike GetParameterComponents, only filled slots are listed, in the order argument,
        /// OVER, return. The OVER clause appears only after something has read Over or called
        /// GetOverComponent.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> components = new List<ISqlComponent>();

            if (this._parameter != null)
            {
                components.Add(this._parameter as ISqlComponent);
            }
            if (this._overComponent != null)
            {
                components.Add(this._overComponent as ISqlComponent);
            }
            if (this._returnComponent != null)
            {
                components.Add(this._returnComponent as ISqlComponent);
            }

            return new SqlComponentCollection(components.ToArray());
        }

        #region 出力列
        protected override ColumnComponent GetReturnComponent()
        {
            return this._returnComponent;
        }

        /// <summary>
        /// 戻り値を取得します。
        /// </summary>
        /// <returns>戻り値。</returns>
        protected virtual Column GetReturn()
        {
            return this._returnColumn;
        }

        /// <summary>
        /// OVER句を取得します。
        /// </summary>
        /// <returns>OVER句。</returns>
        protected virtual Over GetOverComponent()
        {
            // The OVER clause is created on first access. CreateOverComponent does not assign the
            // field itself; within this class _overComponent is set only by AddComponent.
            if (this._overComponent == null)
            {
                this.CreateOverComponent();
            }
            return this._overComponent;
        }
        #endregion 出力列

        /// <summary>
        /// 関数名を設定します。
        /// </summary>
        /// <param name="name">関数名。</param>
        protected virtual void SetName(string name)
        {
            // String != compares values, so setting the same name again leaves Changed untouched.
            if (this._name != name)
            {
                this._name = name;
                this.Changed = true;
            }
        }

        /// <summary>
        /// パラメータを設定します。
        /// </summary>
        protected virtual void SetParameters(object param)
        {
            // The object != operator compares references, so an equal but distinct boxed value,
            // such as a second boxed 5, still marks the function as changed.
            if (this._param != param)
            {
                this._param = param;
                this.Changed = true;
            }
        }

        /// <summary>
        /// テーブルコレクションを設定します。
        /// </summary>
        /// <param name="tables">テーブルコレクション。</param>
        protected virtual void SetTableCollection(OracleSelectTableCollection tables)
        {
            if (this._tables != tables)
            {
                this._tables = tables;

                this.Changed = true;
            }
        }

        #region オーバーライド
        /// <summary>
        /// SQL コンテナにコンポーネントを追加します。
        /// </summary>
        /// <param name="component">コンポーネント。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // All three slots follow the same pattern. A component already in its slot is only
            // given a new site when its Site is missing or belongs to another container. A new
            // component is stored, gets a fresh site and sets Changed.
            if (component is OracleValueComponent)
            {
                if (component == this._parameter)
                {
                    if ((component.Site == null) || (!object.ReferenceEquals(component.Site.Container, this)))
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                }
                else
                {
                    // Only one argument component is allowed; attaching a second one throws rather
                    // than replacing the first.
                    if (this._parameter != null)
                    {
                        throw new InvalidOperationException(string.Format(Resources.Messages.ExSqlDuplicateComponent, "component", component, this));
                    }

                    this._parameter = component;
                    component.Site = this.CreateSqlSite(component);

                    this.Changed = true;
                }
            }
            else if (component is OracleOver)
            {
                if (component == this._overComponent)
                {
                    if ((component.Site == null) || (!object.ReferenceEquals(component.Site.Container, this)))
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                }
                else
                {
                    // Unlike the argument and return slots, a different OVER component replaces
                    // the current one instead of throwing.
                    if (this._overComponent != null)
                    {
                        component.Site = null;
                    }

                    this._overComponent = component as OracleOver;
                    component.Site = this.CreateSqlSite(component);

                    this.Changed = true;
                }
            }
            else if (component is OracleSelectColumn)
            {
                if (component == this._returnComponent)
                {
                    if ((component.Site == null) || (!object.ReferenceEquals(component.Site.Container, this)))
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                }
                else
                {
                    // Only one return component is allowed; a second one throws.
                    if (this._returnComponent != null)
                    {
                        throw new InvalidOperationException(string.Format(Resources.Messages.ExSqlDuplicateComponent, "component", component, this));
                    }

                    this._returnComponent = component as OracleSelectColumn;
                    component.Site = this.CreateSqlSite(component);

                    this.Changed = true;
                }
            }
            else
            {
                // Any other component type is rejected, and the message lists the three accepted
                // types.
                throw new ArgumentException(string.Format(Resources.Messages.ExSqlIllegalComponent, "component", component, this, new Type[] { typeof(OracleValueComponent), typeof(OracleOver), typeof(OracleSelectColumn) }));
            }
        }

        /// <summary>
        /// コンポーネントを所有するかどうかを判断します。
        /// </summary>
        /// <param name="component">コンポーネント。</param>
        /// <returns>所有する = true、所有しない = false。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Membership is by identity with one of the three slots, and null is never contained.
            return ((component != null) && (
                (this._parameter == component)
                || (component == this._overComponent)
                || (this._returnComponent == component)
                ));
        }

        /// <summary>
        /// SQL コンテナからコンポーネントを削除します。
        /// </summary>
        /// <param name="component">コンポーネント。</param>
        /// <returns>削除できた = true、削除できない = false。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool success = false;

            if (component != null)
            {
                // The argument and the return column are compulsory, so detaching either one
                // throws. Only the OVER clause can be removed; on the next build, Validation's
                // read of Over creates a new one.
                if ((this._parameter == component) || (this._returnComponent == component))
                {
                    throw new InvalidOperationException(string.Format(Resources.Messages.ExSqlFunctionCompulsoryComponent, "component", component, this));
                }
                else if (this._overComponent == component)
                {
                    this._overComponent = null;
                    success = true;
                }

                // A component that is in no slot returns false and leaves Changed untouched.
                if (success)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }

                    this.Changed = true;
                }
            }

            return success;
        }

        /// <summary>
        /// コンポーネントが持つ SQL コマンドを登録します。
        /// </summary>
        /// <param name="component">コンポーネント。</param>
        /// <param name="sql">SQL コマンド。</param>
        /// <returns>登録できた = true、登録できない = false。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool success = false;

            if (component != null)
            {
                // Children call this back while they build. The argument's text lands in
                // _orderComponent, the OVER text in _overCommand and the alias in _returnCommand.
                // An unknown component returns false.
                if (this._parameter == component)
                {
                    this._orderComponent.SqlText = sql;
                    success = true;
                }
                else if (this._overComponent == component)
                {
                    this._overCommand.SqlText = sql;
                    success = true;
                }
                else if (this._returnComponent == component)
                {
                    this._returnCommand.SqlText = sql;
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// コンポーネントが持つ SQL パラメータ情報を登録します。
        /// </summary>
        /// <param name="component">コンポーネント。</param>
        /// <param name="parameters">SQL パラメータコレクション。</param>
        /// <returns>登録できた = true、登録できない = false。</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool success = false;

            if (component != null)
            {
                if (this._parameter == component)
                {
                    // Clearing before AddRange keeps a rebuild from piling up the parameters of
                    // the previous build.
                    this._orderComponent.Parameters.Clear();
                    this._orderComponent.Parameters.AddRange(parameters);
                    success = true;
                }
                else if (this._overComponent == component)
                {
                    this._overCommand.Parameters.Clear();
                    this._overCommand.Parameters.AddRange(parameters);
                    success = true;
                }
                else if (this._returnComponent == component)
                {
                    this._returnCommand.Parameters.Clear();
                    this._returnCommand.Parameters.AddRange(parameters);
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// コンポーネント SQL コマンドビルダー。
        /// </summary>
        /// <returns>成功 = true、失敗 = false。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool success = false;

            // When nothing has changed, the text registered earlier with the container stays in
            // force and the method returns true without rebuilding.
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                // Validation runs before the children build. Its read of Over also creates the
                // OVER component if none exists, and the unconditional OVER build below depends on
                // that.
                this.Validation();

                // Both outputs are cleared so each rebuild starts empty.
                this._valueList.Clear();
                this._parameters.Clear();

                // Children build in the order argument, OVER, return, and each step runs only if
                // the one before it succeeded; a missing argument counts as success.
                if (this._parameter != null)
                {
                    success = this._parameter.SqlBuilder();
                }
                else
                {
                    success = true;
                }
                if (success)
                {
                    success = ((ISqlComponent)this._overComponent).SqlBuilder();
                }
                if (success)
                {
                    success = ((ISqlComponent)this._returnComponent).SqlBuilder();
                }

                if (success)
                {
                    // Worked example: a function named RANK with empty argument text gives RANK();
                    // with argument text :p0 it gives RANK(:p0). The OVER text, the word AS and
                    // the return alias follow as separate fragments.
                    if (string.IsNullOrEmpty(this._orderComponent.SqlText))
                    {
                        this._valueList.Add(this._name + "()");
                    }
                    else
                    {
                        this._valueList.Add(this._name + "(" + this._orderComponent.SqlText + ")");
                    }
                    this._valueList.Add(this._overCommand.SqlText);

                    this._valueList.Add("AS");
                    this._valueList.Add(this._returnCommand.SqlText);

                    // Parameters are appended in the same order as their SQL fragments, argument
                    // first, so the bind order matches the text order.
                    this._parameters.AddRange(this._orderComponent.Parameters);
                    this._parameters.AddRange(this._overCommand.Parameters);
                    this._parameters.AddRange(this._returnCommand.Parameters);

                    // Without a container the build still succeeds and clears Changed; the result
                    // then exists only in _valueList and _parameters.
                    if (container != null)
                    {
                        container.RegisterSql(this, this._valueList.ToString());
                        container.RegisterParameter(this, this._parameters.ToArray());
                    }
                }

                if (success)
                {
                    // On failure Changed stays set, so the next call retries the whole build.
                    this.Changed = false;
                }
            }
            else
            {
                success = true;
            }

            return success;
        }
        #endregion オーバーライド

        #region 派生クラス用
        /// <summary>
        /// パラメータのコンポーネントを作成します。
        /// </summary>
        protected virtual void CreateParameterComponents()
        {
            // _param must be non-null here, because its runtime type selects the default
            // OracleDbType. The new component is not stored in this method; _parameter is set only
            // through AddComponent.
            Type type = this._param.GetType();

            OracleDbType dbtype = OracleTypeMapper.Instance.GetDefaultOracleDbType(type);

            OracleValueComponent valueComponent = new OracleValueComponent(dbtype, this._param, this as ISqlContainer);
        }

        /// <summary>
        /// OVER句コンポーネントを作成します。
        /// </summary>
        protected virtual void CreateOverComponent()
        {
            // The OVER clause gets the function's table collection. The object is not kept here,
            // so _overComponent is filled only if it attaches through AddComponent.
            OracleOver over = new OracleOver(this._tables, this as ISqlContainer);
        }

        #region 出力列
        /// <summary>
        /// 戻り値コンポーネントを作成します。
        /// </summary>
        protected virtual void CreateReturnComponent()
        {
            if (this._returnColumn != null)
            {
                // The return component is built on the return column with no table, and it is
                // passed this function as its container.
                ReturnColumnComponent component = new ReturnColumnComponent(this._returnColumn, this as ISqlContainer);
            }
            else
            {
                throw new InvalidOperationException(string.Format(Resources.Messages.ExSqlUncreateComponent, "Return"));
            }
        }

        /// <summary>
        /// 戻り値を初期化します。
        /// </summary>
        protected virtual void InitReturn()
        {
            // The return column takes the function name and DbType.VarNumeric, so this must run
            // after SetName.
            this._returnColumn = new Column(this._name, DbType.VarNumeric, this.GetDataFactory());
        }
        #endregion

        protected virtual void InitInstance()
        {
            // These five objects are written by every build path, so they must exist before any
            // other setup.
            this._valueList = new SqlTextBuilder();
            this._parameters = new ParameterCollection();
            this._orderComponent = new CommandData();
            this._overCommand = new CommandData();
            this._returnCommand = new CommandData();
        }
        #endregion 派生クラス用

        /// <summary>
        /// 問題がないか検証します。
        /// </summary>
        protected virtual void Validation()
        {
            // Reading Over here creates the OVER component if needed. An OVER clause that cannot
            // build aborts the whole build with an exception.
            if (!this.Over.CanBuild)
            {
                throw new InvalidOperationException(string.Format(Resources.Messages.ExSqlFunctionIllegalValue, "function", this));
            }
        }

        #region コンポーネント
        /// <summary>
        /// Return column of an analytic function. It belongs to no table, and its SQL is just its
        /// alias, which it registers with the owning function.
        /// </summary>
        protected class ReturnColumnComponent : OracleSelectColumn
        {
            public ReturnColumnComponent(Column schema, ISqlContainer container)
                : base(schema, (OracleSelectTable)null, container)
            {
            }

            /// <summary>
            /// The owning function's name takes the place of the table part of the alias. Example:
            /// a function RANK whose column is RANK with UniqueID 7 gives RANK.RANK.7. Without an
            /// owning function the table part is dropped, giving RANK.7.
            /// </summary>
            internal override string GetAliasName()
            {
                string tableName = this.GetTableName();

                if (string.IsNullOrEmpty(tableName))
                {
                    return string.Format("{0}.{1}", this.Name, this.ColumnSchema.UniqueID);
                }
                else
                {
                    return string.Format("{0}.{1}.{2}", tableName, this.Name, this.ColumnSchema.UniqueID);
                }
            }

            /// <summary>
            /// Returns an empty string when the container is missing or is not an
            /// OracleAnalyticFunction.
            /// </summary>
            internal virtual string GetTableName()
            {
                string tableName = string.Empty;

                OracleAnalyticFunction function = this.GetSqlContainer() as OracleAnalyticFunction;
                if (function != null)
                {
                    tableName = function.GetName();
                }

                return tableName;
            }

            /// <summary>
            /// Only SQL is registered here; this component never calls RegisterParameter, so the
            /// return slot reports no parameters of its own.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool success = false;

                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        {
                            container.RegisterSql(this, this.SqlAliasName);
                        }
                    }

                    // Success does not depend on a container; without one the alias is simply not
                    // registered.
                    success = true;
                    this.Changed = false;
                }
                else
                {
                    success = true;
                }

                return success;
            }
        }
        #endregion コンポーネント
    }
}

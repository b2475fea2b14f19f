/*
 * Builds the CROSS JOIN clause of a query around a single table component. The constructor stores
 * a data schema and asks the data factory to create a table for it, passing this join as
 * container. A SqlSelectTable attached through AddComponent becomes the only child. That child's
 * text and parameters reach _sqlCommand only through RegisterSql and RegisterParameter, which
 * accept calls from the current child alone. ComponentSqlBuilder has the child build, puts CROSS
 * JOIN in front of its text and registers the result and parameters with this join's own
 * container. The Changed flag makes the text rebuild only after a modification or a failed build.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.MetaData;

namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// Open SQL交叉连接。
    /// </summary>
    public class SqlCrossJoin : CrossJoin
    {
        /// <summary>
        /// 数据架构。
        /// </summary>
        private object _dataSchema = null;

        /// <summary>
        /// SQL资源对象。
        /// </summary>
        private ISqlComponent _tableComponent = null;

        /// <summary>
        /// SQL资源对象。
        /// </summary>
        private TableComponent _tableForm = null;

        /// <summary>
        /// SQL命令数据。
        /// </summary>
        private CommandData _sqlCommand = null;

        /// <summary>
        /// SQL命令文本生成器。
        /// </summary>
        private SqlTextBuilder _sqlTextBuilder = null;

        /// <summary>
        /// 参数集合。
        /// </summary>
        private ParameterCollection _parameterCollection = null;

        /// <summary>
        /// 获取数据架构。
        /// </summary>
        public object DataSchema
        {
            get
            {
                // Goes through the virtual GetDataSchema, so a subclass override changes what this
                // property reports.
                return this.GetDataSchema();
            }
        }

        /// <summary>
        /// 获取表资源对象。
        /// </summary>
        public SqlSelectTable TableComponent
        {
            get
            {
                // The as-cast yields null when no table is attached.
                return this.GetTableComponent() as SqlSelectTable;
            }
        }
       
        /// <summary>
        /// 初始化类<see cref="SqlCrossJoin"/>的新实例。
        /// </summary>
        /// <param name="dataSchema">数据架构。</param>
        /// <param name="container">SQL语言容器。</param>
        public SqlCrossJoin(object dataSchema, ISqlContainer container)
        {
            //初始化实例
            this.InitInstance();
            //添加数据架构并生成SQL资源。
            this.SetDataSchema(dataSchema);
            //设置SQL容器。
            this.SetSqlContainer(container);
        }

        /// <summary>
        /// 构建SQL语句。
        /// </summary>
        /// <returns>返回判断SQL语句是否构建成功。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool blResult = false;
            // When nothing changed since the last successful build, the text registered earlier
            // still stands and the method just reports success.
            if (this.Changed)
            {
                #region 构建交叉连接的SQL语句

                ISqlContainer sqlContainer = this.GetSqlContainer();
                // Both buffers are reused across builds, so they are emptied first; without this,
                // a second build would append a second CROSS JOIN and duplicate the parameters.
                this._sqlTextBuilder.Clear();
                this._parameterCollection.Clear();
                if (this._tableComponent != null)
                {
                    // With no table component, blResult stays false and nothing is registered, and
                    // Changed stays set below.
                    blResult = this._tableComponent.SqlBuilder();
                }
                // _sqlCommand is filled only by RegisterSql and RegisterParameter for the current
                // child; when the child build fails, nothing is registered and the container keeps
                // what it had before.
                if (blResult)
                {
                    //获取SQL命令文本
                    this._sqlTextBuilder.Add("CROSS JOIN");
                    // For example, if the child registered [Users] AS [T1], the builder holds
                    // CROSS JOIN followed by that text.
                    this._sqlTextBuilder.Add(this._sqlCommand.SqlText);
                    this._parameterCollection.AddRange(this._sqlCommand.Parameters);
                    //注册SQL命令文本和参数。
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, this._sqlTextBuilder.ToString());
                        sqlContainer.RegisterParameter(this, this._parameterCollection.ToArray());
                    }
                }

                #endregion

                // A failed build leaves Changed set so the next call retries; a success clears it
                // so later calls take the cached branch.
                this.Changed = !blResult;
            }
            else
            {
                blResult = true;
            }
            return blResult;
        }

        /// <summary>
        /// 添加SQL组件。
        /// </summary>
        /// <param name="component">SQL组件。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Null, and a component equal to the current child, are ignored; this check uses
            // Equals, while the other members compare references.
            if (component != null && !component.Equals(this._tableComponent))
            {
                //判断该组件是否是有效的数据模型。
                if (component is SqlSelectTable)
                {
                    //创建参数。
                    SqlComponentChangedEventArgs args = new SqlComponentChangedEventArgs(this);
                    // The event args record the replaced child and its schema, so listeners see
                    // both the old and the new value.
                    args.PropertyName = "TableComponent";
                    if (this._tableComponent != null)
                    {
                        args.OldChildComponent = this._tableComponent;
                        // _tableForm is safe to read here because it is always assigned together
                        // with _tableComponent: both are null or both reference the same table.
                        args.OldValue = this._tableForm.DataSchema;
                    }
                    //添加组件。
                    this._tableComponent = component;
                    // The site created by this join is set before the change is raised;
                    // RemoveComponent later sets Site back to null.
                    component.Site = this.CreateSqlSite(component);
                    this._tableForm = component as SqlSelectTable;
                    args.NewChildComponent = this._tableComponent;
                    args.NewValue = this._tableForm.DataSchema;
                    //设置修改。
                    this.SetChanged(true, args);
                }
                else
                {
                    // Only SqlSelectTable children are accepted; any other type raises the
                    // factory's exception built from the TableFormTypeException resource.
                    throw this.GetDataFactory().CreateSqlObjectException(SqlResources.TableFormTypeException, null);
                }
            }
        }
        
        /// <summary>
        /// 该组件是否存在。
        /// </summary>
        /// <param name="component">SQL组件。</param>
        /// <returns>返回该组件是否存在。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            //该组件必须存在于SQL对象资源表中。
            return component != null && (object)component == (object)this._tableComponent;
        }

        /// <summary>
        /// 删除资源对象。
        /// </summary>
        /// <param name="component">SQL组件。</param>
        /// <returns>删除操作是否成功。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool blResult = false;
            // Matches by reference only; null, or a component that is not the current child,
            // returns false and raises no change.
            if (component != null && (object)this._tableComponent == (object)component)
            {
                //载入事件参数，并从集合中移除。
                SqlComponentChangedEventArgs args = new SqlComponentChangedEventArgs(this);
                args.PropertyName = "TableComponent";
                args.OldChildComponent = this._tableComponent;
                // The old schema is captured before the fields are nulled, because afterwards it
                // can no longer be reached.
                args.OldValue = this._tableForm.DataSchema;
                //移除组件。
                this._tableComponent = null;
                this._tableForm = null;
                if (component.Site != null)
                {
                    component.Site = null;
                }
                blResult = true;
                //设置修改。
                this.SetChanged(true, args);
            }
            return blResult;
        }

        /// <summary>
        /// 注册该组件的SQL命令文本。
        /// </summary>
        /// <param name="component">SQL组件。</param>
        /// <param name="sql">SQL命令文本。</param>
        /// <returns>注册操作是否成功。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool blResult = false;
            // Text from any component other than the current child is rejected with false, so a
            // detached table cannot overwrite the stored command.
            if ((object)this._tableComponent == (object)component)
            {
                //注册SQL命令文本。
                this._sqlCommand.SqlText = sql;
                blResult = true;
            }
            return blResult;
        }

        /// <summary>
        /// 注册该组件的参数数组。
        /// </summary>
        /// <param name="component">SQL组件。</param>
        /// <param name="parameters">参数数组。</param>
        /// <returns>注册操作是否成功。</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool blResult = false;
            if ((object)this._tableComponent == (object)component)
            {
                //注册参数数组。
                this._sqlCommand.Parameters.Clear();
                this._sqlCommand.Parameters.AddRange(parameters);
                blResult = true;
            }
            return blResult;
        }

        /// <summary>
        /// 创建SQL资源表。
        /// </summary>
        /// <param name="dataSchema">数据架构。</param>
        /// <param name="container">SQL容器。</param>
        /// <returns>返回SQL资源对象。</returns>
        protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
        {
            // Delegates to SqlDataFactory.Instance through GetDataFactory; the returned component
            // is not stored by this method.
            return this.GetDataFactory().CreateTableForm(dataSchema, container);
        }

        /// <summary>
        /// 获取SQL组件集合。
        /// </summary>
        /// <returns>返回一个SQL组件集合。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Wraps the single child in a one-element array; with no table attached, that element
            // is null.
            return new SqlComponentCollection(new ISqlComponent[] { this._tableComponent });
        }

        /// <summary>
        /// 获取数据模式。
        /// </summary>
        /// <returns>返回数据模式。</returns>
        protected virtual object GetDataSchema()
        {
            return this._dataSchema;
        }

        /// <summary>
        /// 获取SQL资源对象。
        /// </summary>
        /// <returns>返回SQL资源对象。</returns>
        protected override TableComponent GetTableComponent()
        {
            return this._tableForm;
        }

        /// <summary>
        /// 获取数据工厂类。
        /// </summary>
        /// <returns>返回数据工厂类。</returns>
        protected override DataFactory GetDataFactory()
        {
            // Every call returns the same shared factory instance.
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// 设置数据架构。
        /// </summary>
        /// <param name="dataSchema">数据架构。</param>
        protected virtual void SetDataSchema(object dataSchema)
        {
            // Uses reference comparison, so passing the same schema object again does nothing and
            // no second table is requested.
            if (this._dataSchema != dataSchema)
            {
                //添加新的数据架构对象。
                this._dataSchema = dataSchema;
                // A non-null schema asks the factory for a new table with this join as container;
                // null detaches the current child, and RemoveComponent returns false with no
                // effect when there is none.
                if (this._dataSchema != null)
                {
                    //创建SQL组件对象。
                    this.CreateTableForm(this._dataSchema, this);
                }
                else
                {
                    //移除当前SQL组件对象
                    this.RemoveComponent(this._tableComponent);
                }
            }
        }

        /// <summary>
        /// 初始化SQL组件实例成员。
        /// </summary>
        protected virtual void InitInstance()
        {
            //创建SQL命令文本。
            this._sqlCommand = new CommandData();
            //创建SQL命令文本生成器。
            this._sqlTextBuilder = new SqlTextBuilder();
            //创建参数集合。
            this._parameterCollection = new ParameterCollection();
        }
    }
}

/*
 * Base for SQL containers that hold components, register their SQL fragments and data parameters,
 * and relay change notifications to listeners. Membership, registration, the component collection
 * and disposal are abstract and reached through explicit ISqlContainer and IDisposable members. A
 * change flows from IBroadcastSqlContainerChanged.BroadcastChanged to BroadcastComponentChanged,
 * which calls OnComponentChanged only for a component the container holds. OnComponentChanged then
 * invokes the single private delegate for every subscribed handler. Subscribing and unsubscribing
 * both require the handler's target to be a component already in the container, so a component
 * must be added before it can listen.
 */
namespace Telremex.Data.Common {
    using System;
    using System.Data;
    using Telremex;

    /// <summary>
    /// 提供ISqlContainer接口的基本实现。
    /// </summary>
    public abstract class SqlContainerBase : ISqlContainer, IDisposable, IBroadcastSqlContainerChanged {
        /// <summary>
        /// Multicast delegate behind the explicit SqlComponentChanged event. All handlers share it,
        /// so every subscriber hears every change of every contained component, not only its own.
        /// </summary>
        private SqlComponentChangedEventHandler sqlComponentChanged;

        #region ISqlContainer 成员

        /// <summary>
        /// 当在派生类中重写时，获取当前容器对应的DataFactory。
        /// </summary>
        protected abstract DataFactory GetDataFactory();

        /// <summary>
        /// 当在派生类中重写时，获取组成当前为 SQL 组件的组件集合。
        /// </summary>
        protected abstract SqlComponentCollection GetSqlComponentCollection();

        /// <summary>
        /// 当在派生类中重写时，将指定组件添加到当前组件。
        /// </summary>
        /// <param name="component">要添加到当前组件的组件。</param>
        protected abstract void AddComponent(ISqlComponent component);

        /// <summary>
        /// 当在派生类中重写时，确定指定组件是否包含在当前组件中。
        /// </summary>
        /// <param name="component">要在当前组件中定位的组件。</param>
        /// <returns>如果在当前组件中找到了该组件，则为 true；否则为 false。</returns>
        protected abstract bool ContainsComponent(ISqlComponent component);

        /// <summary>
        /// 当在派生类中重写时，从当前组件中移除指定组件。
        /// </summary>
        /// <param name="component">要从当前容器中移除的组件。</param>
        /// <returns>如果已找到并移除了组件，则为 true；否则为 false。</returns>
        protected abstract bool RemoveComponent(ISqlComponent component);

        #endregion

        /// <summary>
        /// 当在派生类中重写时，注册组件的SQL代码片断。
        /// </summary>
        /// <param name="component">要注册SQL的组件。</param>
        /// <param name="sql">要注册当前组件的SQL代码片断。</param>
        /// <returns>如果当前容器或当前容器对应的DataFactory中包含指定组件，则为true，否则为false。</returns>
        protected abstract bool RegisterSql(ISqlComponent component, String sql);

        /// <summary>
        /// 当在派生类中重写时，注册组件的DataParameter。
        /// </summary>
        /// <param name="component">要注册数据参数的组件。</param>
        /// <param name="parameters">当前组件的数据参数。</param>
        /// <returns>如果当前容器或当前容器对应的DataFactory中包含指定组件，则为true，否则为false。</returns>
        protected abstract bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters);

        /// <summary>
        /// 释放由 Object 类的当前实例使用的所有资源。
        /// </summary>
        /// <param name="disposeManagedResources">true 释放托管和非托管资源；false 只释放非托管资源。</param>
        protected abstract void Dispose(Boolean disposeManagedResources);

        /// <summary>
        /// 初始化SqlContainerBase对象的新实例。
        /// </summary>
        public SqlContainerBase() {
        }

        #region ISqlContainer 成员

        /// <summary>
        /// 获取组成当前为 SQL 组件的组件集合。
        /// </summary>
        SqlComponentCollection ISqlContainer.Components {
            get { return this.GetSqlComponentCollection(); }
        }

        /// <summary>
        /// 将指定组件添加到当前组件。
        /// </summary>
        /// <param name="component">要添加到当前组件的组件。</param>
        void ISqlContainer.Add(ISqlComponent component) { this.AddComponent(component); }

        /// <summary>
        /// 确定指定组件是否包含在当前组件中。
        /// </summary>
        /// <param name="component">要在当前组件中定位的组件。</param>
        /// <returns>如果在当前组件中找到了该组件，则为 true；否则为 false。</returns>
        bool ISqlContainer.Contains(ISqlComponent component) { return this.ContainsComponent(component); }

        /// <summary>
        /// 从当前组件中移除指定组件。
        /// </summary>
        /// <param name="component">要从当前容器中移除的组件。</param>
        /// <returns>如果已找到并移除了组件，则为 true；否则为 false。</returns>
        bool ISqlContainer.Remove(ISqlComponent component) { return this.RemoveComponent(component); }

        /// <summary>
        /// 注册组件的SQL代码片断。
        /// </summary>
        /// <param name="component">要注册SQL的组件。</param>
        /// <param name="sql">要注册当前组件的SQL代码片断。</param>
        /// <returns>如果当前容器或当前容器对应的DataFactory中包含指定组件，则为true，否则为false。</returns>
        bool ISqlContainer.RegisterSql(ISqlComponent component, String sql) { return this.RegisterSql(component, sql); }

        /// <summary>
        /// 注册组件的DataParameter。
        /// </summary>
        /// <param name="component">要注册数据参数的组件。</param>
        /// <param name="parameters">当前组件的数据参数。</param>
        /// <returns>如果当前容器或当前容器对应的DataFactory中包含指定组件，则为true，否则为false。</returns>
        bool ISqlContainer.RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters) {
            return this.RegisterParameter(component, parameters);
        }

        #endregion

        /// <summary>
        /// 当在派生类中重写时，通知容器内组件发生了变化。
        /// </summary>
        /// <param name="component">发生变化的组件。</param>
        /// <param name="arg">组件状态信息的 SqlComponentChangedEventArgs。</param>
        protected virtual void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg) {
            // Filters by membership: a change reported for a component that ContainsComponent does
            // not find is dropped silently, without raising the event.
            if (this.ContainsComponent(component)) {
                this.OnComponentChanged(component, arg);
            }
        }

        /// <summary>
        /// 当在派生类中重写时，向 组件 中添加组件状态改变监听者。
        /// </summary>
        /// <param name="handler">响应组件状态改变的处理程序。</param>
        protected virtual void AddSqlComponentChangedListener(SqlComponentChangedEventHandler handler) {
            // A null handler is ignored and raises no exception; only non-null handlers go through
            // the checks below.
            if (handler != null) {
                // Target is the instance a handler method was bound to. For a static method it is
                // null, so static handlers fail this check and are rejected.
                ISqlComponent handlerTarget = handler.Target as ISqlComponent;
                if (handlerTarget == null) {
                    throw new SqlObjectException("参数 handler.Target 必须是 " + typeof(ISqlComponent).FullName + " 类型。");
                }
                // Membership is checked at subscribe time, so the component has to be added
                // through ISqlContainer.Add first; subscribing earlier throws.
                if (!this.ContainsComponent(handlerTarget)) {
                    throw new SqlObjectException("handler.Target对应的组件不包含在容器中。");
                }
                this.sqlComponentChanged += handler;
            }
        }

        /// <summary>
        /// 当在派生类中重写时，从 组件 中移除组件状态改变监听者。
        /// </summary>
        /// <param name="handler">响应组件状态改变的处理程序。</param>
        protected virtual void RemoveSqlComponentChangedListener(SqlComponentChangedEventHandler handler) {
            if (handler != null) {
                ISqlComponent handlerTarget = handler.Target as ISqlComponent;
                if (handlerTarget == null) {
                    throw new SqlObjectException("参数 handler.Target 必须是 " + typeof(ISqlComponent).FullName + " 类型。");
                }
                // The same membership test applies on removal. A handler must be unsubscribed
                // while its component is still in the container; once the component has been
                // removed, this throws instead of detaching.
                if (!this.ContainsComponent(handlerTarget)) {
                    throw new SqlObjectException("handler.Target对应的组件不包含在容器中。");
                }
                // Removing a handler that was never added leaves the delegate unchanged, as
                // delegate removal does.
                this.sqlComponentChanged -= handler;
            }
        }

        /// <summary>
        /// Passes the container as the sender, not the changed component, and does not forward the
        /// component argument, so handlers learn what changed only from arg.
        /// </summary>
        internal virtual void OnComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg) {
            // The delegate is null while nobody has subscribed, so the event is raised only when
            // at least one handler is attached.
            if (this.sqlComponentChanged != null) {
                this.sqlComponentChanged(this, arg);
            }
        }

        #region IBroadcastSqlContainerChanged 成员

        void IBroadcastSqlContainerChanged.BroadcastChanged(ISqlComponent component, SqlComponentChangedEventArgs arg) {
            this.BroadcastComponentChanged(component, arg);
        }

        /// <summary>
        /// Both accessors route through the virtual listener methods, so a derived class that
        /// overrides those methods changes the validation for every subscriber.
        /// </summary>
        event SqlComponentChangedEventHandler IBroadcastSqlContainerChanged.SqlComponentChanged {
            add {
                this.AddSqlComponentChangedListener(value);
            }
            remove {
                this.RemoveSqlComponentChangedListener(value);
            }
        }
        #endregion

        #region IDisposable 成员
        /// <summary>
        /// 执行与释放或重置非托管资源相关的应用程序定义的任务。
        /// </summary>
        void IDisposable.Dispose() { this.Dispose(true); }
        #endregion
    }
}

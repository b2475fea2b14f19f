/*
 * Combines a component that owns child components with the relay for their change notifications.
 * Because it derives from SqlComponentBase, a container can itself sit inside another container.
 * The ISqlContainer calls are routed to abstract members that subclasses implement over their own
 * collection. When a child raises Changed, the container marks itself changed, which can pass the
 * change up to its own parent. It then raises SqlComponentChanged to listeners that must
 * themselves be contained children. Giving the container a new site also gives every child a fresh
 * site.
 */
namespace Telremex.Data.Common {
    using System;
    using System.Data;

    public abstract class SqlComponentContainerBase : SqlComponentBase, ISqlContainer, IDisposable, IBroadcastSqlContainerChanged {
        /// <summary>
        /// Holds the delegate chain built from listeners that passed the membership checks in the
        /// add accessor.
        /// </summary>
        private SqlComponentChangedEventHandler sqlComponentChanged;

        #region Constructor

        protected SqlComponentContainerBase() {
        }

        #endregion

        #region ISqlContainer 成员

        SqlComponentCollection ISqlContainer.Components {
            get {
                return GetSqlComponentCollection();
            }
        }

        void ISqlContainer.Add(ISqlComponent component) {
            this.AddComponent(component);
        }

        bool ISqlContainer.Contains(ISqlComponent component) {
            return this.ContainsComponent(component);
        }

        bool ISqlContainer.Remove(ISqlComponent component) {
            return this.RemoveComponent(component);
        }

        bool ISqlContainer.RegisterSql(ISqlComponent component, string sql) {
            return this.RegisterSql(component, sql);
        }

        bool ISqlContainer.RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
            return this.RegisterParameter(component, parameters);
        }

        #endregion

        #region 内部成员

        protected abstract DataFactory GetDataFactory();
        protected abstract SqlComponentCollection GetSqlComponentCollection();
        protected abstract void AddComponent(ISqlComponent component);
        protected abstract bool ContainsComponent(ISqlComponent component);
        protected abstract bool RemoveComponent(ISqlComponent component);
        protected abstract bool RegisterSql(ISqlComponent component, string sql);
        protected abstract bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters);

        /// <summary>
        /// Runs base handling first, so detachment and the Changed flag happen before the children
        /// are re-sited. Each child gets a new site built from this container. Setting the site to
        /// null leaves the children's sites untouched.
        /// </summary>
        protected override void SetSqlSite(ISqlSite site) {
            ISqlSite currentSite = GetSqlSite();
            if (currentSite != site) {
                base.SetSqlSite(site);
                if (site != null) {
                    foreach (ISqlComponent component in GetSqlComponentCollection()) {
                        if (component != null) {
                            component.Site = CreateSqlSite(component);
                        }
                    }
                }
            }
        }


        #endregion

        #region IBroadcastSqlContainerChanged 成员

        void IBroadcastSqlContainerChanged.BroadcastChanged(ISqlComponent component, SqlComponentChangedEventArgs arg) {            
            this.BroadcastComponentChanged(component, arg);
        }

        event SqlComponentChangedEventHandler IBroadcastSqlContainerChanged.SqlComponentChanged {
            add {
                AddSqlComponentChangedListener(value);
            }
            remove {
                RemoveSqlComponentChangedListener(value);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The child site carries this container and, when this container is itself sited, that
        /// site's Mapper. Otherwise the mapper is null.
        /// </summary>
        protected internal virtual ISqlSite CreateSqlSite(ISqlComponent component) {
            ISqlMapper mapper = null;
            if (GetSqlSite() != null) {
                mapper = GetSqlSite().Mapper;
            }
            return GetDataFactory().CreateSqlSite(component, this, mapper);
        }

        /// <summary>
        /// Trace: a child sets Changed to true, its SetChanged calls BroadcastChanged here, and
        /// this container calls SetChanged(true, arg). If this container was not already changed,
        /// that call notifies its own parent in turn. The local event fires either way. Calls from
        /// components that are not members are ignored.
        /// </summary>
        protected virtual void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg) {
            if (ContainsComponent(component)) {
                SetChanged(true, arg);

                OnSqlComponentChanged(component, arg);
            }
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// A null handler is ignored. A handler whose Target is not an ISqlComponent, or is one not
        /// contained here, throws ArgumentException. So only member components can subscribe, and
        /// static methods cannot.
        /// </summary>
        protected virtual void AddSqlComponentChangedListener(SqlComponentChangedEventHandler handler) {
            if (handler != null) {
                ISqlComponent connectComponent = handler.Target as ISqlComponent;
                if (connectComponent == null) {
                    throw new ArgumentException("Invalid Target", "value.Target");
                } else {
                    if (!ContainsComponent(connectComponent)) {
                        throw new ArgumentException("SqlComponent Not Found", "value.Target");
                    }
                }

                sqlComponentChanged += handler;
            }
        }

        /// <summary>
        /// Applies the same target checks as subscription, so a child removed from the container
        /// can no longer unsubscribe through this path.
        /// </summary>
        protected virtual void RemoveSqlComponentChangedListener(SqlComponentChangedEventHandler handler) {
            if (handler != null) {
                ISqlComponent connectComponent = handler.Target as ISqlComponent;
                if (connectComponent == null) {
                    throw new ArgumentException("Invalid Target", "value.Target");
                } else {
                    if (!ContainsComponent(connectComponent)) {
                        throw new ArgumentException("SqlComponent Not Found", "value.Target");
                    }
                }

                sqlComponentChanged -= handler;
            }
        }

        /// <summary>
        /// Listeners receive the container as sender, not the child, so they must use arg to tell
        /// which child changed.
        /// </summary>
        internal virtual void OnSqlComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg) {
            if (sqlComponentChanged != null) {
                sqlComponentChanged(this, arg);
            }
        }

        #endregion
    }
}

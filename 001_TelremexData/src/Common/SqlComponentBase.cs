/*
 * Holds the shared state for a SQL component: its site, a changed flag and a disposed flag. The
 * site supplies the container. Raising the changed flag notifies that container when the container
 * implements IBroadcastSqlContainerChanged. Moving the site detaches the component from its old
 * container. Subclasses produce their SQL in ComponentSqlBuilder, which callers reach through
 * ISqlComponent.SqlBuilder.
 */
namespace Telremex.Data.Common {
    using System;

    public abstract class SqlComponentBase : ISqlComponent, IDisposable {
        private bool _changed;
        private bool _disposed;
        private ISqlSite _site;

        protected abstract bool ComponentSqlBuilder();

        #region Properties

        protected internal bool Changed {
            get {
                return GetChanged();
            }
            set {
                SetChanged(value);
            }
        }

        ISqlSite ISqlComponent.Site {
            get {
                return GetSqlSite();
            }
            set {
                SetSqlSite(value);
            }
        }

        #endregion

        #region Constructor

        public SqlComponentBase() {
        }

        #endregion

        #region Get Methods

        protected virtual bool GetChanged() {
            return this._changed;
        }

        protected bool GetDisposed() {
            return this._disposed;
        }

        /// <summary>
        /// Returns null when there is no site or the site has no container, so callers must check
        /// before registering.
        /// </summary>
        protected virtual ISqlContainer GetSqlContainer() {
            if (_site != null && _site.Container != null) {
                return _site.Container;
            }
            return null;
        }

        protected virtual ISqlSite GetSqlSite() {
            return this._site;
        }

        #endregion

        #region Set Methods

        protected virtual void SetChanged(bool value) {
            SetChanged(value, null);
        }

        /// <summary>
        /// Only a real transition is acted on, so setting true twice broadcasts once. Only the
        /// false-to-true edge notifies the container, and arg travels unchanged to its listeners.
        /// </summary>
        protected virtual void SetChanged(bool value, SqlComponentChangedEventArgs arg) {
            if (_changed != value) {
                _changed = value;

                if (value) {
                    IBroadcastSqlContainerChanged broadcaster = GetSqlContainer() as IBroadcastSqlContainerChanged;
                    if (broadcaster != null) {
                        broadcaster.BroadcastChanged(this, arg);
                    }
                }
            }
        }

        /// <summary>
        /// The component registers by calling the container's Add; it does not set its own site
        /// here.
        /// </summary>
        protected virtual void SetSqlContainer(ISqlContainer container) {
            if (container != null) {
                container.Add(this);
            }
        }

        /// <summary>
        /// The component is removed from the old container only when it is leaving it: the new site
        /// is null or points at a different container. A site swap within the same container keeps
        /// membership. Any change of site marks the component changed, which then broadcasts to the
        /// new container if there is one.
        /// </summary>
        protected virtual void SetSqlSite(ISqlSite site) {
            if (_site != site) {
                if (_site != null && _site.Container != null) {
                    if (site == null || _site.Container != site.Container) {
                        if (_site.Container.Contains(this)) {
                            _site.Container.Remove(this);
                        }
                    }
                }

                _site = site;
                Changed = true;
            }
        }

        #endregion

        bool ISqlComponent.SqlBuilder() {
            return ComponentSqlBuilder();
        }

        /// <summary>
        /// The _disposed guard makes repeated calls harmless. Only a managed dispose detaches from
        /// the site, which also removes the component from its container.
        /// </summary>
        protected virtual void Dispose(bool disposeManagedResources) {
            if (!_disposed) {
                if (disposeManagedResources && _site != null) {
                    SetSqlSite(null);
                }

                _disposed = true;
            }
        }

        void IDisposable.Dispose() {
            Dispose(/*disposeManagedResources*/true);
        }
    }
}

namespace Telremex.Data.Common
{
    /// <summary>
    /// Represents a INNER JOIN syntax.
    /// </summary>
    public abstract class InnerJoin : SqlComponentContainerBase, IJoin
    {
        /// <summary>
        /// When overridden in a derived class, gets the specified <see cref="T:TableComponent" />.
        /// </summary>
        /// <returns>The specified <see cref="T:TableComponent" />.</returns>
        protected abstract TableComponent GetTableComponent();
        /// <summary>
        /// When overridden in a derived class, gets the specified <see cref="T:Telremex.Data.Common.On" />.
        /// </summary>
        /// <returns>The specified <see cref="T:Telremex.Data.Common.On" />.</returns>
        protected abstract On GetOnCondition();

        /// <summary>
        /// Gets the specified <see cref="T:TableComponent" />.
        /// </summary>
        public TableComponent Table
        {
            get
            {
                // The joined table comes from the derived class, and IJoin exposes the same
                // object.
                return this.GetTableComponent();
            }
        }
        /// <summary>
        /// Gets the specified <see cref="T:Telremex.Data.Common.On" />.
        /// </summary>
        public On On
        {
            get
            {
                // The ON condition is supplied by the derived class for each join.
                return this.GetOnCondition();
            }
        }

        #region IJoin members

        ITableComponent IJoin.TableComponent
        {
            get
            {
                return this.GetTableComponent();
            }
        }

        #endregion
    }
}

using System.ComponentModel;
using System.Runtime.Serialization.Formatters;

namespace Telremex.Data.Common
{
    /// <summary>
    /// Specifies functionality of a GROUP BY clause.
    /// </summary>
    public abstract class GroupBy : SqlComponentContainerBase, IGroupBy
    {
        /// <summary>
        /// Defines an row expression for GROUP BY statement.
        /// </summary>
        /// <param name="column">The column name can be defined.</param>
        public abstract void By(Column column);
        /// <summary>
        /// Gets the specified <see cref="T:Telremex.Data.Common.GroupByColumnCollection" /> object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GroupByColumnCollection Columns
        {
            get
            {
                // Each read calls the derived GetColumns. Whether the same collection comes back
                // each time depends on the override.
                return this.GetColumns();
            }
        }
        /// <summary>
        /// Specifies a <see cref="T:Telremex.Data.Common.Having" /> object associated with this 
        /// <see cref="T:Telremex.Data.Common.GroupBy" /> object.
        /// </summary>
        public Having Having
        {
            get
            {
                // The HAVING condition belongs to this GROUP BY and is obtained through the
                // derived class.
                return this.GetHaving();
            }
        }
        /// <summary>
        /// When overridden in a derived class, gets the specified <see cref="T:Telremex.Data.Common.GroupByColumnCollection" /> 
        /// object.
        /// </summary>
        /// <returns>The specified <see cref="T:Telremex.Data.Common.GroupByColumnCollection" /> object.</returns>
        protected abstract GroupByColumnCollection GetColumns();
        /// <summary>
        /// When overridden in a derived class, gets the specified <see cref="T:Telremex.Data.Common.Having" /> object.
        /// </summary>
        /// <returns>The specified <see cref="T:Telremex.Data.Common.Having" /> object.</returns>
        protected abstract Having GetHaving();

        #region IGroupBy members

        /// <summary>
        /// The explicit interface members send calls to the same protected methods as the public
        /// members, so both views stay consistent.
        /// </summary>
        IColumnCollection IGroupBy.Columns
        {
            get
            {
                return this.GetColumns();
            }
        }
        void IGroupBy.By(Column column)
        {
            this.By(column);
        }
        IHaving IGroupBy.Having
        {
            get
            {
                return this.GetHaving();
            }
        }

        #endregion
    }
}

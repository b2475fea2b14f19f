using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Telremex.Data.Common
{
    /// <summary>
    /// Provide a SQL ORDER BY statement.
    /// This class is abstract.
    /// </summary>
    public abstract class OrderBy : SqlComponentContainerBase, IOrderBy
    {   
        #region Interface of IOrderBy

        /// <summary>
        /// Add a column to this order-by.
        /// </summary>
        /// <param name="column">
        /// Column to be added.
        /// </param>
        public abstract void By(Column column);

        /// <summary>
        /// Get the columns that are ordered by.
        /// </summary>
        /// <returns>
        /// The columns that are ordered by.
        /// </returns>
        protected abstract OrderByColumnCollection GetColumns();

        /// <summary>
        /// Get the columns that are ordered by.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OrderByColumnCollection Columns
        {
            get { return GetColumns(); }
        }

        /// <summary>
        /// The interface members forward to GetColumns and By, so a subclass implements each only
        /// once. Both Columns properties return the same collection object.
        /// </summary>
        IColumnCollection IOrderBy.Columns
        {
            get { return GetColumns(); }
        }

        void IOrderBy.By(Column column)
        {
            By(column);
        }

        #endregion

        #region Ctors

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        protected OrderBy()
        {
        }

        #endregion
    }
}

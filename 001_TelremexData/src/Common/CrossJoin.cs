/*
 * Base for a cross join whose table a subclass supplies. The public Table property and the
 * explicit IJoin.TableComponent both call GetTableComponent, so each returns exactly what that
 * override returns.
 */
namespace Telremex.Data.Common
{
    public abstract class CrossJoin : SqlComponentContainerBase, IJoin
    {
        public TableComponent Table
        {
            get
            {
                return GetTableComponent();
            }
        }

        ITableComponent IJoin.TableComponent
        {
            get
            {
                return GetTableComponent();
            }
        }

        protected CrossJoin()
        {
        }

        /// <returns></returns>
        protected abstract TableComponent GetTableComponent();
    }
}

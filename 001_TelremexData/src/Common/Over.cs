/*
 * Base for an OVER clause built from a partition list and an order list that subclasses supply.
 * The public Partition and Order properties and the explicit IOver members each call the same
 * abstract getter, so both views expose the same objects.
 */
namespace Telremex.Data.Common
{
    public abstract class Over : SqlComponentContainerBase, IOver
    {
        public PartitionBy Partition
        {
            get
            {
                return GetPartitionBy();
            }
        }
        public OrderBy Order
        {
            get
            {
                return GetOrderBy();
            }
        }
        IPartitionBy IOver.Partition
        {
            get
            {
                return GetPartitionBy();
            }
        }
        IOrderBy IOver.Order
        {
            get
            {
                return GetOrderBy();
            }
        }

        protected Over()
        {
        }
        /// <returns></returns>
        protected abstract PartitionBy GetPartitionBy();
        /// <returns></returns>
        protected abstract OrderBy GetOrderBy();
    }
}

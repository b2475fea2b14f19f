/*
 * Pairs one SQL component with a CommandData. Both constructors create a fresh CommandData, and
 * the parameterless one leaves SqlComponent null.
 */
namespace Telremex.Data.Common
{
    public class ContainerItem
    {
        public ISqlComponent SqlComponent
        {
            get;
            set;
        }
        public CommandData CommandData
        {
            get;
            set;
        }

        public ContainerItem()
            : this( null )
        {
        }
        /// <param name="component"></param>
        public ContainerItem( ISqlComponent component )
        {
            this.SqlComponent = component;
            this.CommandData = new CommandData();
        }
    }
}

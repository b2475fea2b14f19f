/*
 * Declares the site that links a component to its container, mapper and provider version. It also
 * declares a broadcast contract whose event handler receives the container as sender together with
 * the change arguments.
 */
namespace Telremex.Data
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface ISqlSite
    {
        ISqlComponent Component { get; }
        ISqlContainer Container { get; }
        ISqlMapper Mapper { get; }
        object ProviderVersion { get; }
    }

    public interface IBroadcastSqlContainerChanged
    {
        void BroadcastChanged(ISqlComponent component, SqlComponentChangedEventArgs arg);
        event SqlComponentChangedEventHandler SqlComponentChanged;
    }

    public delegate void SqlComponentChangedEventHandler(ISqlContainer sender, SqlComponentChangedEventArgs e);
}

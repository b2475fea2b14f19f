/*
 * Declares the component and container contracts, both disposable and exposed to COM. A component
 * has a settable site and a bool-returning SqlBuilder step, while a container holds components and
 * accepts SQL text and parameter arrays registered for each component.
 */
namespace Telremex.Data
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface ISqlComponent : IDisposable
    {
        ISqlSite Site
        {
            get;
            set;
        }

        bool SqlBuilder();
    }

    [ComVisible(true)]
    public interface ISqlContainer : IDisposable
    {
        SqlComponentCollection Components { get; }
        void Add(ISqlComponent component);
        bool Contains(ISqlComponent component);
        bool Remove(ISqlComponent component);

        bool RegisterSql(ISqlComponent component, string sql);

        bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters);
    }
}

using Telremex.Data.Common;

namespace Telremex.Data.MySql.Options
{
    /// <summary>
    /// low_priority modifier.
    /// </summary>
    public sealed class MySqlLowPriority : SqlComponentBase
    {
        /// <summary>
        /// Create a <c>MySqlLowPriority</c> instance.
        /// </summary>
        /// <param name="container">The container of this component.</param>
        public MySqlLowPriority(ISqlContainer container)
        {
            SetSqlContainer(container);
        }

        /// <summary>
        /// Build SQL expression for this component.
        /// </summary>
        /// <returns>Build results.</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            // Only a changed component re-registers its keyword; an unchanged one keeps whatever
            // the container already holds and still reports success.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                // Without a container the keyword is dropped, yet the flag is still cleared and
                // the build counts as successful.
                if (container != null)
                {
                    container.RegisterSql(this, "LOW_PRIORITY");
                    // The keyword carries no value, so a null parameter set is registered
                    // alongside the SQL text.
                    container.RegisterParameter(this, null);
                }

                result = true;

                // Clearing the flag after registering means a second build without a new change
                // registers nothing again.
                Changed = false;
            }
            else
            {
                result = true;
            }

            return result;
        }
    }

    /// <summary>
    /// quick modifier.
    /// </summary>
    public sealed class MySqlQuick : SqlComponentBase
    {
        /// <summary>
        /// Create a <c>MySqlQuick</c> instance.
        /// </summary>
        /// <param name="container">The container of this component.</param>
        public MySqlQuick(ISqlContainer container)
        {
            SetSqlContainer(container);
        }

        /// <summary>
        /// Build SQL expression for this component.
        /// </summary>
        /// <returns>Build results.</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                if (container != null)
                {
                    // Same rule as the low_priority modifier: register on change, clear the flag,
                    // always return true.
                    container.RegisterSql(this, "QUICK");
                    container.RegisterParameter(this, null);
                }

                result = true;

                Changed = false;
            }
            else
            {
                result = true;
            }

            return result;
        }
    }
}

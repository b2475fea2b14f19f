namespace Telremex.Data.Common
{
    /// <summary>
    /// Provides a SQL component for HAVING condition.
    /// </summary>
    public sealed class HavingComponent : SqlComponentBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="T:Telremex.Data.Common.HavingComponent" /> object.
        /// </summary>
        /// <param name="container">The container contains this SQL component.</param>
        public HavingComponent(ISqlContainer container)
        {
            // The container must be set before SQL is built. With a null container, building still
            // succeeds but registers nothing.
            this.SetSqlContainer(container);
        }

        #region SqlComponentBase members

        /// <summary>
        /// Determines if the SQL component is changed and parameters should be regenerated.
        /// </summary>
        /// <returns>True if the SQL component is generated; false when the SQL component should be 
        /// re-generated.</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool ret = false;
            // Registration happens only after a change. Otherwise the earlier registration stays
            // and the method still reports success.
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                if (container != null)
                {
                    // The keyword is registered here, and the container places the condition SQL
                    // after it.
                    container.RegisterSql(this, "HAVING");
                    // Register null as parameter, every parameter should be got from SQL component.
                    container.RegisterParameter(this, null);
                }
                ret = true;
                // Changed is cleared even when there is no container, so attaching one later does
                // not trigger registration until the next change.
                this.Changed = false;
            }
            else
            {
                // An unchanged component is already up to date, so this method always returns
                // true.
                ret = true;
            }
            return ret;
        }

        #endregion
    }
}

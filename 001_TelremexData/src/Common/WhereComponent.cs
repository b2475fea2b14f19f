namespace Telremex.Data.Common
{
    /// <summary>
    /// Implementation of <see cref="SqlComponentBase"/>
    /// for where clause of SQL.
    /// </summary>
    public class WhereComponent : SqlComponentBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WhereComponent"/> class.
        /// </summary>
        /// <param name="container">The SQL statement container.</param>
        public WhereComponent(ISqlContainer container)
        {
            this.SetSqlContainer(container);
        }
        /// <summary>
        /// Retrieves SQL fragments from this.
        /// </summary>
        /// <returns>True if success, otherwise false.</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            if (this.Changed)
            {
                ISqlContainer con = this.GetSqlContainer();

                if (con != null)
                {
                    // The keyword is fixed, so it is registered only when something else sets
                    // Changed.
                    con.RegisterSql(this, "WHERE");
                }

                result = true;

                // Changed is cleared even with no container, so attaching one later does not
                // register the keyword by itself.
                this.Changed = false;
            }
            else
            {
                // This method only ever returns true.
                result = true;
            }

            return result;
        }
    }
}

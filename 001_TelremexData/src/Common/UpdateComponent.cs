namespace Telremex.Data.Common
{
    /// <summary>
    /// Implementation of <see cref="SqlComponentBase"/>
    /// for update clause of SQL.
    /// </summary>
    public sealed class UpdateComponent : SqlComponentBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateComponent"/> class.
        /// </summary>
        /// <param name="container">The SQL statement container.</param>
        public UpdateComponent(ISqlContainer container)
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
                    con.RegisterSql(this, "UPDATE");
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

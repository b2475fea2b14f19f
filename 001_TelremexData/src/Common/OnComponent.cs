namespace Telremex.Data.Common
{
    /// <summary>
    /// Provides a SQL component for ON condition.
    /// </summary>
    public class OnComponent : SqlComponentBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="T:Telremex.Data.Common.OnComponent" /> object.
        /// </summary>
        /// <param name="container">The container contains this SQL component.</param>
        public OnComponent(ISqlContainer container)
        {
            // Without a container, ComponentSqlBuilder registers nothing but still clears Changed.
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
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                if (container != null)
                {
                    // Only the keyword is registered. The condition's parameters are collected
                    // from the SQL component itself.
                    container.RegisterSql(this, "ON");
                    // Register null as parameter, every parameter should be got from SQL component.
                    container.RegisterParameter(this, null);
                }
                ret = true;
                // Changed is cleared so repeated builds do not register again until the next edit.
                this.Changed = false;
            }
            else
            {
                ret = true;
            }
            return ret;
        }

        #endregion
    }
}

using Telremex.Data.Common;

namespace Telremex.Data.MySql.Common {
    /// <summary>
    /// Represents a component that creates the DISTINCTROW clause in MySQL.
    /// </summary>
    public class MySqlDistinctRowComponent : SqlComponentBase {
        /// <summary>
        /// Initializes a new instance of the <see cref="MySqlDistinctRowComponent"/> class.
        /// </summary>
        /// <param name="container">The <see cref="ISqlContainer"/> that contains the component.</param>
        public MySqlDistinctRowComponent(ISqlContainer container) {
            // Registers this component with the container so that the build step below can hand
            // its SQL text to that container.
            SetSqlContainer(container);
        }

        /// <summary>
        /// Creates the SQL statement or fragment from the component.
        /// </summary>
        /// <returns><strong>true</strong> if no error occurs; otherwise, <strong>false</strong>.</returns>
        protected override bool ComponentSqlBuilder() {
            bool result = false;
            // The keyword is registered only when something changed since the last build; an
            // unchanged component reports success without touching the container.
            if (this.Changed) {
                ISqlContainer container = GetSqlContainer();
                if (container != null) {
                    container.RegisterSql(this, "DISTINCTROW");
                    // The keyword takes no parameters, so a null parameter entry is registered for
                    // this component.
                    container.RegisterParameter(this, null);
                }
                result = true;
                this.Changed = false;
            } else {
                result = true;
            }
            return result;
        }
    }
}

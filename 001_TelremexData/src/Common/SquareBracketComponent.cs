using System;

namespace Telremex.Data.Common
{
    /// <summary>
    /// Implementation of <see cref="SqlComponentBase"/>
    /// for SQL square bracket syntax of SQL Server.
    /// </summary>
    public class SquareBracketComponent : SqlComponentBase
    {
        private SquareBracket _bracket;
        /// <summary>
        /// Gets or sets the SQL square bracket syntax.
        /// </summary>
        /// <value>The SQL square bracket syntax.</value>
        public SquareBracket Bracket
        {
            get
            {
                return GetSquareBracket();
            }
            set
            {
                SetSquareBracket(value);
            }
        }

        private string _sqlString = String.Empty;
        /// <summary>
        /// Initializes a new instance of the <see cref="SquareBracketComponent"/> class.
        /// </summary>
        /// <param name="value">The SQL square bracket syntax.</param>
        /// <param name="container">The SQL statement container.</param>
        public SquareBracketComponent(SquareBracket value, ISqlContainer container)
        {
            this.SetSquareBracket(value);

            this.SetSqlContainer(container);
        }
        /// <summary>
        /// Gets the SQL square bracket syntax.
        /// </summary>
        /// <returns>The SQL square bracket syntax.</returns>
        protected virtual SquareBracket GetSquareBracket()
        {
            return this._bracket;
        }
        /// <summary>
        /// Sets the SQL square bracket syntax.
        /// </summary>
        /// <param name="value">The SQL square bracket syntax.</param>
        protected virtual void SetSquareBracket(SquareBracket value)
        {
            // The field starts at default(SquareBracket), so when the constructor passes that same
            // value this check fails and Changed is not set here.
            if (!this._bracket.Equals(value))
            {
                this._bracket = value;

                // The cached fragment is cleared so a stale bracket is never registered; the next
                // build fills it again.
                this._sqlString = String.Empty;

                this.Changed = true;
            }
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

                // The fragment is chosen only when Changed is set, so an unchanged component
                // registers nothing again.
                switch (this._bracket)
                {
                    case SquareBracket.Close:
                        this._sqlString = "]";
                        break;
                    case SquareBracket.Open:
                        this._sqlString = "[";
                        break;
                    default:
                        // This throws before anything is registered and before Changed is cleared,
                        // so every later build throws again until Bracket holds Open or Close.
                        throw new ArgumentOutOfRangeException("Bracket");
                }

                if (con != null)
                {
                    con.RegisterSql(this, this._sqlString);

                    // A bracket carries no parameter, so null is registered alongside its text.
                    con.RegisterParameter(this, null);
                }

                result = true;

                // Changed is cleared even when no container is set, so the fragment is not
                // registered later unless the bracket changes.
                this.Changed = false;
            }
            else
            {
                // With nothing changed there is nothing to register, and this still counts as
                // success.
                result = true;
            }

            return result;
        }
    }
}

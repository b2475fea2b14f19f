using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Functions.Analytic
{
    /// <summary>
    /// Represents Oracle NTile analytic function.
    /// </summary>
    public sealed class OracleNTileFunction : OracleAnalyticFunction
    {
        #region Fields
        /// <summary>
        /// Defaults to one group; the constructor hands its value to the base class and does not
        /// set this field.
        /// </summary>
        private uint numberOfGroups = 1;
        #endregion

        #region Public Constructors
        /// <summary>
        /// Initializes a new instance of the OracleNTileFunction class with the value of number of groups
        /// and the select table collection to be used as will object translation and referencing.
        /// </summary>
        /// <param name="numberOfGroups">The value of number of groups to split.</param>
        /// <param name="tables">The collection of select table to as referencing.</param>
        public OracleNTileFunction(uint numberOfGroups, OracleSelectTableCollection tables, ISqlContainer container)
            : base("NTILE", numberOfGroups, tables, container)
        {
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets the value of number of group to split.
        /// </summary>
        private void SetNumberOfGroups(uint value)
        {
			// Only a real change marks the function changed, so setting the same value does not
			// trigger a rebuild.
			if (numberOfGroups != value) {
				numberOfGroups = value;
				Changed = true;
			}
        }
        #endregion
    }
}

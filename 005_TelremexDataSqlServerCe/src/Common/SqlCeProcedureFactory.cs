using System;

using Telremex.Data.Common;

namespace Telremex.Data.SqlServerCe.Common
{
    /// <summary>
	/// Represents the class for SQL Server CE database procedure resource support.
	/// </summary>
    public class SqlCeProcedureFactory : ProcedureFactory
    {
        /// <summary>
		/// Determines if a specified stored procedure is supported for the database.
		/// </summary>
		/// <param name="procedure">The stored procedure object.</param>
		/// <returns>true if it is supported, otherwise false.</returns>
		public override bool IsSupported(object procedure)
        {
            // Every procedure object, null included, is reported as unsupported, so procedure
            // calls cannot be built for this database.
            return false;
        }

		/// <summary>
		/// Determines if a specified stored procedure type is supported for the database.
		/// </summary>
		/// <param name="procType">The type of the stored procedure.</param>
		/// <returns>true if it is supported, otherwise false.</returns>
		public override bool IsSupported(Type procType)
        {
            // Every procedure type, null included, is reported as unsupported, matching the object
            // overload above.
            return false;
        }
    }
}

/*
 * Holds one lazily created, shared schema object for Oracle's one-row DUAL table, mapping its
 * DUMMY column as a string. The private constructor leaves creation to Instance and has
 * DataFactories fill in the column fields from their attributes.
 */
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;

namespace Telremex.Data.OracleClient.Common
{
    /// <summary>
    /// OracleData.Common
    /// </summary>
    [Table("Dual")]
    public sealed class OracleDualDataSchema
    {
        #region Static


        private static OracleDualDataSchema _intance;

        /// <value>Instance</value>
        public static OracleDualDataSchema Instance
        {
            get
            {
                // The first read creates the instance; later reads return the same object.
                if (_intance == null)
                {
                    _intance = new OracleDualDataSchema();
                }
                return _intance;
            }
        }
#endregion
#region Fields

        [Column("DUMMY", DbType.String)]
        private Column _ownerAlias;
#endregion
        private OracleDualDataSchema()
        {
        	DataFactories.InitTableSchema(this);
        }
    }
}

using System.Data.SqlServerCe;
using Telremex.Data.Common;

namespace Telremex.Data.SqlServerCe
{
   /// <summary>
   /// Specifies SQL Server CE version for query or modification.
   /// </summary>
   public enum SqlServerCeVersion
   {

      /// <content>
      /// SQL Server CE 3.5
      /// </content>
      SSCE3_5 = 0,

   }

}

namespace Telremex.Data.MySql.Functions.Aggregate
{
   using System;

   using Telremex.Data.MySql.Tables;

   /// <summary>
   /// Represents a MySQL average function.
   /// </summary>
   public sealed class MySqlAvg : MySqlAggregateFunction
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="MySqlAvg" /> class.
      /// </summary>
      /// <param name="param">The column.</param>
      /// <param name="tables">The tables.</param>
      /// <param name="container">The container.</param>
      public MySqlAvg(Column param, MySqlSelectTableCollection tables, ISqlContainer container)
         : base("AVG", param, tables, container)
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="MySqlAvg" /> class.
      /// </summary>
      public MySqlAvg(Object param, ISqlContainer container)
         : base("AVG", param, container)
      {
      }
   }
}

namespace Telremex.Data.MySql.Functions.Aggregate
{
   using System;

   using Telremex.Data.MySql.Tables;

   /// <summary>
   /// Represents a MySQL count function.
   /// </summary>
   public sealed class MySqlCount : MySqlAggregateFunction
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="MySqlCount" /> class.
      /// </summary>
      /// <param name="param">The column.</param>
      /// <param name="tables">The tables.</param>
      /// <param name="container">The container.</param>
      public MySqlCount(Column param, MySqlSelectTableCollection tables, ISqlContainer container)
         : base("COUNT", param, tables, container)
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="MySqlCount" /> class.
      /// </summary>
      public MySqlCount(Object param, ISqlContainer container)
         : base("COUNT", param, container)
      {
      }
   }
}

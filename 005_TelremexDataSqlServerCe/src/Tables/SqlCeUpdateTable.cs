using System.ComponentModel;

namespace Telremex.Data.SqlServerCe.Tables
{
   /// <summary>
   /// Represents a table to update in a SQL Server CE database.
   /// </summary>
   /// <see cref="Columns.SqlCeUpdateColumn" />
   public class SqlCeUpdateTable : Telremex.Data.Common.TableComponent
   {

      /// <summary>
      /// Gets the containing <code>SqlCeUpdateColumnSchema</code>.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public new Columns.SqlCeUpdateColumnSchema Columns {
         get { return GetColumnSchema() as Columns.SqlCeUpdateColumnSchema; }
      }


      internal string RawName {
         // Bracketing keeps a name with spaces or a reserved word as one identifier, e.g. Order
         // Details becomes [Order Details].
         get { return string.Format("[{0}]", Name); }
      }


      /// <summary>
      /// Initializes a new instance of the <code>SqlCeUpdateTable</code> class.
      /// </summary>
      protected internal SqlCeUpdateTable(object factory, ISqlContainer container)
         : base(factory, container)
      {
      }


      /// <inheritdoc />
      protected override Telremex.Data.Common.DataFactory GetDataFactory()
      {
         return Common.SqlCeDataFactory.Instance;
      }


      /// <inheritdoc />
      protected override bool ComponentSqlBuilder()
      {
         bool bln = false;

         if (Changed) {
            ISqlContainer con = GetSqlContainer();

            // Without a container nothing is registered, yet Changed is still cleared and true
            // returned.
            if (null != con)
               con.RegisterSql(this, RawName);

            bln = true;
            // Clearing the flag registers the name once per change; an unchanged table also
            // reports success.
            Changed = false;
         } else {
            bln = true;
         }

         return bln;
      }


      /// <inheritdoc />
      protected override Telremex.Data.Common.ColumnSchema CreateColumnSchema(
         Telremex.Data.Column[] schema,
         Telremex.Data.Common.TableComponent table)
      {
         return new Columns.SqlCeUpdateColumnSchema(schema, table as SqlCeUpdateTable);
      }

   }

}

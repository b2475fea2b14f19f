using System.ComponentModel;
using Column = Telremex.Data.Column;

namespace Telremex.Data.SqlServerCe.Columns
{

   /// <summary>
   /// Provides the column parameters for <c>SqlCeUpdateColumn</c>.
   /// </summary>
   /// <see cref="SqlCeUpdateColumn" />
   public class SqlCeUpdateColumnSchema : Telremex.Data.Common.ColumnSchema
   {

      /// <summary>
      /// Gets the <c>SqlCeUpdateColumn</c> that
      /// is associated with the specified schema.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public SqlCeUpdateColumn this[Column column] {
         // The as cast returns null rather than throwing when the component found is not a
         // SqlCeUpdateColumn.
         get { return GetColumnComponent(column) as SqlCeUpdateColumn; }
      }


      /// <summary>
      /// Gets the parent <c>SqlCeUpdateTable</c>.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public new Tables.SqlCeUpdateTable Table {
         // Yields null when the parent table is not a SqlCeUpdateTable.
         get { return GetTable() as Tables.SqlCeUpdateTable; }
      }


      /// <summary>
      /// Initializes a new instance of the <code>SqlCeUpdateColumnSchema</code> class
      /// with the specified <code>ColumnSchema</code> object and <code>SqlCeUpdateTable</code> object.
      /// </summary>
      protected internal SqlCeUpdateColumnSchema(Telremex.Data.Common.ColumnSchema schema, Tables.SqlCeUpdateTable table)
         : base(schema, table)
      {
      }


      /// <summary>
      /// Initializes a new instance of the <code>SqlCeUpdateColumnSchema</code> class
      /// with the specified array of <code>Column</code> object and <code>SqlCeUpdateTable</code> object.
      /// </summary>
      protected internal SqlCeUpdateColumnSchema(Column[] schema, Tables.SqlCeUpdateTable table)
         : base(schema, table)
      {
      }


      /// <summary>
      /// Indicates whether the specified object is contained
      /// in the collection of <code>SqlCeUpdateColumn</code>.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public bool ContainsComponent(SqlCeUpdateColumn column)
      {
         return base.ContainsComponent(column);
      }


      /// <summary>
      /// Copies the collection elements into an array of <code>SqlCeUpdateColumn</code>,
      /// beginning at a particular index.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void CopyTo(SqlCeUpdateColumn[] array, int arrayIndex)
      {
         // This typed overload only forwards to the base copy, so its index and capacity rules are
         // the base method's.
         base.CopyTo(array, arrayIndex);
      }


      /// <inheritdoc />
      protected override Telremex.Data.Common.ColumnComponent CreateColumnComponent(
         Column schema,
         Telremex.Data.Common.TableComponent table)
      {
         // Every component this schema creates is a SqlCeUpdateColumn, which the typed indexer
         // relies on. If the table is not a SqlCeUpdateTable, the cast hands the column null.
         return new SqlCeUpdateColumn(schema, table as Tables.SqlCeUpdateTable, null);
      }

   }

}

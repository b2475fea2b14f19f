#region Using Directives

using System;
using System.Data.OleDb;
using System.Data.Common;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;

using Telremex;
using Telremex.Data;
using Telremex.Data.Common;

using Telremex.Data.OleDb;
using Telremex.Data.OleDb.Tables;

#endregion

namespace Telremex.Data.OleDb.Columns
{
   #region Class OleDbInsertColumnSchema

   /// <summary>
   /// A strongly typed collection of <see cref="OleDbInsertColumn"/> objects.
   /// </summary>
   public class OleDbInsertColumnSchema : ColumnSchema
   {
      #region Properties

      /// <summary>
      /// Returns a value based on the specified value.
      /// </summary>
      /// <param name="column"> 
      /// An <see cref="Column"/> value equal to the column to return.
      /// </param>
      /// <value> 
      /// An <see cref="OleDbInsertColumn"/> value equal to the value in the collection of the given value, 
      /// or null if the specified value is not contained in the collection.
      /// </value>
      [
      EditorBrowsable(EditorBrowsableState.Advanced)
      ]
      public OleDbInsertColumn this[Column column]
      {
         get
         {
            // The "as" cast returns null both when the column is absent and when the stored
            // component is not an OleDbInsertColumn. Callers cannot tell these two cases apart.
            return  GetColumnComponent(column) as OleDbInsertColumn;
         }
      }
      
      /// <summary>
      /// Returns the table corresponding to the schema.
      /// </summary>
      /// <value> 
      /// An <see cref="OleDbInsertTable"/> value equal to the table corresponding to the schema.
      /// </value>
      [
      EditorBrowsable(EditorBrowsableState.Never)
      ]
      public new OleDbInsertTable Table
      {
         get
         {
            // This property hides the base Table with "new", so code holding a ColumnSchema
            // reference still gets the base property. The result is null if the owning table is
            // not an OleDbInsertTable.
            return GetTable() as OleDbInsertTable;
         }
      }

      #endregion

      /// <summary>
      /// Initializes a new instance of the <see cref="OleDbInsertColumnSchema"/> class.
      /// </summary>
      /// 
      /// <param name="source">
      /// A <see cref="ColumnSchema"/> that is the source to return schema information from.
      /// </param>
      /// <param name="usingContainer">
      /// An <see cref="OleDbInsertTable"/> that is the using container for the collection.
      /// </param>
      protected internal OleDbInsertColumnSchema( ColumnSchema source, OleDbInsertTable usingContainer) : base( source, usingContainer)
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="OleDbInsertColumnSchema"/> class.
      /// </summary>
      /// 
      /// <param name="schema">
      /// An array of <see cref="Column"/> that define the properties of the column schema.
      /// </param>
      /// <param name="usingContainer">
      /// An <see cref="OleDbInsertTable"/> that is the using container for the collection.
      /// </param>
      protected internal OleDbInsertColumnSchema( Column[] schema, OleDbInsertTable usingContainer) : base( schema, usingContainer)
      {
      }
      
      #region Methods
      
      /// <summary>
      /// Determines whether an element is in the collection.
      /// </summary>
      /// <param name="column">
      /// A <see cref="OleDbInsertColumn"/> value containing the value to locate in the collection.
      /// </param>
      /// <returns>
      /// <b>true</b> if column is found in the collection; 
      /// otherwise, <b>false</b>.
      /// </returns>
      [
      EditorBrowsable(EditorBrowsableState.Advanced)
      ]
      public bool ContainsComponent( OleDbInsertColumn column)
      {
         // This overload only narrows the parameter type. Membership, including how a null
         // argument is handled, is decided by the base collection.
         return base.ContainsComponent( column);
      }

      /// <summary>
      /// Copies the elements of the collection to a <see cref="OleDbInsertColumn"/> array, starting at a particular <see cref="System.Array"/> index.
      /// </summary>
      /// <param name="array">
      /// The one-dimensional <see cref="OleDbInsertColumn"/> array that is the destination of the elements copied from the collection. 
      /// The <see cref="OleDbInsertColumn"/> array must have zero-based indexing.
      /// </param>
      /// <param name="arrayIndex">
      /// The zero-based index in array at which copying begins.
      /// </param>
      /// <exception cref="ArgumentException">
      /// The number of elements in the source <see cref="OleDbInsertColumnSchema"/> is greater than the number of elements that the destination array can contain.
      /// </exception>
      [
      EditorBrowsable(EditorBrowsableState.Advanced)
      ]
      public void CopyTo( OleDbInsertColumn[] array, int arrayIndex)
      {
         // Bounds checks and the exception for a destination array that is too small come from the
         // base CopyTo. This overload adds only the typed array parameter.
         base.CopyTo( array, arrayIndex);
      }
      
      #endregion
      
      #region Protected Methods

      /// <summary>
      /// Creates a new instance of the <see cref="OleDbInsertColumn"/> class using the specified values. 
      /// </summary>
      /// 
      /// <param name="schema">
      /// A <see cref="Column"/> that defines the properties of the column.
      /// </param>
      /// <param name="table">
      /// A <see cref="TableComponent"/> component that the new column belongs to.
      /// </param>
      protected override ColumnComponent CreateColumnComponent( Column schema, TableComponent table)
      {
         // The cast uses "as", so a table that is not an OleDbInsertTable reaches the new column
         // as null rather than throwing here. Creating a column this way is how this collection
         // ensures new entries are OleDbInsertColumn instances, which the typed indexer relies on.
         return new OleDbInsertColumn( schema, table as OleDbInsertTable, null);
      }
 
      #endregion
   }
   
   #endregion
}

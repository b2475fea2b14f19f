using System;
using System.ComponentModel;

using Telremex.Data.Common;

namespace Telremex.Data.OracleClient {
  /// <summary>Represents a collection of OracleUpdateColumn objects which defined updting info of a OracleUpdateTable object in a Database.</summary>
  public class OracleUpdateColumnSchema: ColumnSchema
  {
    #region Properties
    /// <summary>Gets the OracleUpdateColumn with the specified column.</summary>
    /// <value>The OracleUpdateColumn with the specified column.</value>
    public new OracleUpdateColumn this[Column column]
    {
      // The as cast yields null when the stored component is not an OracleUpdateColumn.
      get { return (base.GetColumnComponent(column) as OracleUpdateColumn); }
    }

    /// <summary>Gets the parent OracleUpdateTable instance of the collection.</summary>
    /// <value>The parent OracleUpdateTable instance of the collection.</value>
    public new OracleUpdateTable Table
    {
      // Null when the base table is not an OracleUpdateTable.
      get { return (base.GetTable() as OracleUpdateTable); }
    }
    #endregion // Properties

    #region Constructors
    /// <summary>Initializs a new instance of the OracleUpdateColumnSchema class with specified ColumnSchema and parent OracleUpdateTable parameters.</summary>
    /// <param name="schema">The ColumnSchema instance the collection is based on.</param>
    /// <param name="table">The parent OracleUpdateTable instance of the collection.</param>
    protected internal OracleUpdateColumnSchema(ColumnSchema schema, OracleUpdateTable table):
      base(schema, table) { }

    /// <summary>Initializes a new instance of the OracleUpdateColumnSchema class with specified Column objects and parent OracleUpdateTable parameters.</summary>
    /// <param name="columns">The Column objects will in the collection.</param>
    /// <param name="table">The parent OracleUpdateTable instance of the collection.</param>
    protected internal OracleUpdateColumnSchema(Column[] columns, OracleUpdateTable table):
      base(columns, table) { }
    #endregion // Constructors

    #region Methods
    /// <summary>Determines whether a object is in the collection.</summary>
    /// <param name="column">The object to locate in the collection.</param>
    /// <returns>true if the object is found in the collection; otherwise false.</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override bool ContainsComponent(ColumnComponent column)
    {
      return base.ContainsComponent(column);
    }

    /// <summary>Determines whether the specified OracleUpdateColumn object is in the collection.</summary>
    /// <param name="column">The OracleUpdateColumn object to locate in the collection.</param>
    /// <returns>true if the object is found in the collection; otherwise false.</returns>
    public bool ContainsComponent(OracleUpdateColumn column)
    {
      // Forwards to the base check; the parameter type only narrows what callers pass.
      return base.ContainsComponent(column);
    }

    /// <summary>Copys the elements of the collection to a specified Array object.</summary>
    /// <param name="array">The specified array to copy.</param>
    /// <param name="arrayIndex">The start index in the specified Array object to copy to start.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override void CopyTo(ColumnComponent[] array, int arrayIndex)
    {
      base.CopyTo(array, arrayIndex);
    }

    /// <summary>Copys the elements of the collection to a specified OracleUpdateColumn array.</summary>
    /// <param name="array">The specified array to copy.</param>
    /// <param name="arrayIndex">The start index in the specified array object to copy to start.</param>
    public void CopyTo(OracleUpdateColumn[] array, int arrayIndex)
    {
      // Passes the typed array to the base copy, which relies on array covariance; storing a
      // component that is not an OracleUpdateColumn would throw ArrayTypeMismatchException.
      base.CopyTo(array, arrayIndex);
    }
    #endregion // Methods

    #region Entry Protected and Internal Methods
    /// <exclude />
    protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
    {
      // The base collection calls this for each Column, so every element is an OracleUpdateColumn;
      // the table is cast with as and becomes null for any other table type, and no SQL container
      // is passed.
      return new OracleUpdateColumn(schema, table as OracleUpdateTable, (ISqlContainer)null);
    }
    #endregion // Entry Protected and Internal Methods
  }
}

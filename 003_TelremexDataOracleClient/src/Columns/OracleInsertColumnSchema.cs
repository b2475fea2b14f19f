using Telremex.Data.Common;
using Telremex.Data.OracleClient.Tables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;


namespace Telremex.Data.OracleClient.Columns
{

	/// <summary>
	/// Represents a <see cref="OracleInsertColumnSchema"/> that can be used for insert <see cref="OracleInsertTable"/>.
	/// </summary>
	public class OracleInsertColumnSchema : ColumnSchema
	{


		/// <summary>
		/// Returns the <see cref="OracleInsertColumn"/> represented by the associated <see cref="Column"/>.
		/// </summary>
		/// <param name="column">
		/// Type: <see cref="Column"/>
		/// A <see cref="Column"/> used to identify the <see cref="OracleInsertColumn"/> to return.
		/// </param>
		/// <returns>
		/// Type: <see cref="OracleInsertColumn"/>
		/// The <see cref="OracleInsertColumn"/> represented by the specified <see cref="Column"/>.
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OracleInsertColumn this[Column column]
		{
			// The as cast gives null, not an exception, when the entry found for the column is not
			// an OracleInsertColumn. Callers must check for null.
			get { return GetColumnComponent(column) as OracleInsertColumn; }
		}


		/// <summary>
		/// Gets the <see cref="OracleInsertTable"/> to which this <see cref="OracleInsertColumnSchema"/> applies.
		/// </summary>
		/// <returns>
		/// Type: <see cref="OracleInsertTable"/>
		/// The instance of <see cref="OracleInsertTable"/> to which this <see cref="OracleInsertColumnSchema"/> applies.
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public OracleInsertTable Table
		{
			// As with the indexer, this is null rather than an error if the base table is not an
			// OracleInsertTable.
			get { return GetTable() as OracleInsertTable; }
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="OracleInsertColumnSchema"/> class.
		/// </summary>
		/// <param name="parentColumn">
		/// Type: <see cref="ColumnSchema"/>
		/// The <see cref="ColumnSchema"/> that holds this <see cref="OracleInsertColumnSchema"/>.
		/// </param>
		/// <param name="table">
		/// Type: <see cref="OracleInsertTable"/>
		/// The <see cref="OracleInsertTable"/> to which this <see cref="OracleInsertColumnSchema"/> applies.
		/// </param>
		protected internal OracleInsertColumnSchema(ColumnSchema parentColumn, OracleInsertTable table)
			: base(parentColumn, table) { }


		/// <summary>
		/// Initializes a new instance of the <see cref="OracleInsertColumnSchema"/> class.
		/// </summary>
		/// <param name="column">
		/// Type: <see cref="Column"/>[]
		/// An array of <see cref="Column"/> objects.
		/// </param>
		/// <param name="table">
		/// Type: <see cref="Telremex.Data.OracleClient.Tables.OracleInsertTable"/>
		/// The <see cref="OracleInsertTable"/> to which this <see cref="OracleInsertColumnSchema"/> applies.
		/// </param>
		protected internal OracleInsertColumnSchema(Column[] column, OracleInsertTable table)
			: base(column, table) { }


		/// <summary>
		/// Determines whether the <see cref="OracleInsertColumnSchema"/> contains a specific <see cref="OracleInsertColumn"/>.
		/// </summary>
		/// <param name="column">
		/// Type: <see cref="OracleInsertColumn"/>
		/// The <see cref="OracleInsertColumn"/> to search for in the <see cref="OracleInsertColumnSchema"/>.
		/// </param>
		/// <returns>
		/// Type: <see cref="Boolean"/>
		/// true if the <see cref="OracleInsertColumn"/> is found in the <see cref="OracleInsertColumnSchema"/>, otherwise false.
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool ContainsComponent(OracleInsertColumn column)
		{
			// This only narrows the argument type to OracleInsertColumn. Matching is left entirely
			// to the base ContainsComponent.
			return base.ContainsComponent(column);
		}


		/// <summary>
		/// Copies the <see cref="OracleInsertColumnSchema"/> elements to an existing one-dimensional <see cref="OracleInsertColumn"/>[], starting at the specified index in the array.
		/// </summary>
		/// <param name="array">
		/// Type: <see cref="OracleInsertColumn"/>[]
		/// The one-dimensional <see cref="OracleInsertColumn"/>[] that is the destination of the elements copied from <see cref="OracleInsertColumnSchema"/>. The <see cref="OracleInsertColumn"/>[] must have zero-based indexing.
		/// </param>
		/// <param name="arrayIndex">
		/// Type: <see cref="Int32"/>
		/// The zero-based index in <paramref name="array"/> at which copying begins.
		/// </param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void CopyTo(OracleInsertColumn[] array, int arrayIndex)
		{
			// Bounds, null and capacity checks on array and arrayIndex are whatever the base
			// CopyTo applies. This overload adds none of its own.
			base.CopyTo(array, arrayIndex);
		}


		/// <summary>
		/// Creates a new instance of <see cref="ColumnComponent"/>.
		/// </summary>
		/// <param name="schema">
		/// Type: <see cref="Column"/>
		/// A <see cref="Column"/> that represents the schema of the new <see cref="ColumnComponent"/>.
		/// </param>
		/// <param name="table">
		/// Type: <see cref="TableComponent"/>
		/// The <see cref="TableComponent"/> that contains the new <see cref="ColumnComponent"/>.
		/// </param>
		/// <returns>
		/// Type: <see cref="ColumnComponent"/>
		/// A new instance of <see cref="ColumnComponent"/>.
		/// </returns>
		protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
		{
			// The as cast yields null when the table is some other TableComponent, so the new
			// OracleInsertColumn is then built with a null table instead of this call throwing.
			// Every entry this schema creates goes through here, so each is an OracleInsertColumn;
			// that is what lets the indexer cast succeed.
			return new OracleInsertColumn(schema, table as OracleInsertTable, null);
		}
	}
}

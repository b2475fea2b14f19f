using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Columns {
	#region OracleUpdateColumnSchema class
	/// <summary>
	/// Provides the data schema information about OracleUpdateColumn instances.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The purpose of schema information is to provide seamless naming enhancement
	/// support to the users you might won't like to bother with the full names of
	/// the tables when referring to their children.
	/// </para>
	/// </remarks>
	/// <example>
	/// <para>
	/// The following example shows how OracleUpdateColumn instances are instatiated
	/// using the OracleUpdateColumnSchema class:
	/// </para>
	/// <code language="cs">
	/// class SchemaExample {
	/// 
	///     static void Main(string[] args) {
	///         // returns an OracleUpdateColumnSchema object
	///         OracleUpdateColumnSchema columns = TestTable.Customer.Columns;
	///         // a OracleUpdateColumn instantiation with "CompanyName" field parameter
	///         OracleUpdateColumn idField = columns.CompanyName;
	///         // the result builder instatiation
	///         OracleUpdateSqlBuilder queryStatement = new OracleUpdateSqlBuilder();
	/// 
	///         // sets the update column/field
	///         queryStatement.UpdateColumn(idField).SetValue("nwName");
	/// 
	///         // displays the query's sql representation
	///         Console.WriteLine(queryStatement.ToString());
	///     }
	/// }
	/// </code>
	/// </example>
	public class OracleUpdateColumnSchema : ColumnSchema {
		#region Properties
		/// <summary>
		/// Returns the OracleUpdateColumn instance associated with the specified
		/// metadata from its internal cache collection or instatiates a new
		/// OracleUpdateColumn for the specified parameters and returns it.
		/// </summary>
		/// <param name="column">The metadata for which to return the associated instance.</param>
		/// <returns>The associated OracleUpdateColumn instance.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public new OracleUpdateColumn this[Column column] {
			// The as cast yields null rather than throwing if the component is not an
			// OracleUpdateColumn. Because the indexer hides the base one with new, code holding a
			// plain ColumnSchema reference still gets the base indexer.
			get { return GetColumnComponent(column) as OracleUpdateColumn; }
		}
		/// <summary>
		/// Returns the OracleUpdateTable instance associated with this
		/// OracleUpdateColumnSchema.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new OracleUpdateTable Table {
			// Hidden with new, so this typed result is seen only through an
			// OracleUpdateColumnSchema reference. The as cast returns null for a table of another
			// type.
			get { return GetTable() as OracleUpdateTable; }
		}
		#endregion Properties

		#region Constructors
		/// <summary>
		/// Creates a new OracleUpdateColumnSchema instance from an existing column schema.
		/// </summary>
		/// <param name="schema">The column schema whose data schema information is used.</param>
		/// <param name="table">The parent OracleUpdateTable object.</param>
		protected internal OracleUpdateColumnSchema(ColumnSchema schema, OracleUpdateTable table)
			: base(schema, table) {
		}
		/// <summary>
		/// Creates a new OracleUpdateColumnSchema instance.
		/// </summary>
		/// <param name="schema">The data schema information of the field's table.</param>
		/// <param name="table">The parent OracleUpdateTable object.</param>
		protected internal OracleUpdateColumnSchema(Column[] schema, OracleUpdateTable table)
			: base(schema, table) {
		}
		#endregion Constructors

		#region Methods
		/// <summary>
		/// Determines if the specified OracleUpdateColumn object is present in the
		/// collection of column schema components.
		/// </summary>
		/// <param name="column">The object to locate.</param>
		/// <returns>
		/// True if the specified OracleUpdateColumn object is present; otherwise, false.
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool ContainsComponent(OracleUpdateColumn column) {
			// The base prefix is required: an unqualified call with an OracleUpdateColumn argument
			// binds to this overload and recurses forever.
			return base.ContainsComponent(column);
		}
		/// <summary>
		/// Copies the elements of the collection of column schema components to a
		/// specified array at a specified index.
		/// </summary>
		/// <param name="array">The array to copy the elements of the collection to.</param>
		/// <param name="arrayIndex">The index to start the copy operation from.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void CopyTo(OracleUpdateColumn[] array, int arrayIndex) {
			// As above, base must stay explicit, or the call resolves back to this typed overload
			// and never returns.
			base.CopyTo(array, arrayIndex);
		}
		/// <summary>
		/// Returns a new OracleUpdateColumn object.
		/// </summary>
		/// <param name="schema">The metadata of the new column instance.</param>
		/// <param name="table">The parent table of the new column instance.</param>
		/// <returns>A new OracleUpdateColumn object.</returns>
		protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table) {
			// The as cast gives a null parent instead of throwing when the table is not an
			// OracleUpdateTable. This override is what the base schema calls to build components,
			// so every column it creates here is an OracleUpdateColumn.
			return new OracleUpdateColumn(schema, table as OracleUpdateTable, null);
		}
		#endregion Methods
	}
	#endregion OracleUpdateColumnSchema class
}

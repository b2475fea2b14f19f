/*
 * Wraps a DataColumnSchema so its columns can be reached by Column and enumerated. Every member
 * forwards to the wrapped schema, so writes through the indexer change that schema.
 */
namespace Telremex.Data
{
	using System.Collections;
	using System.Collections.Generic;
	
	public class DataRowColumnSchema : IEnumerable<Column>
	{
		public Column[] Schema
		{
			get
			{
				return columnSchema.Schema;
			}
		}

		public object this[Column column]
		{
			get
			{
				// Finds the column's position with IndexOf, then reads through the wrapped
				// schema's positional indexer.
				return columnSchema[columnSchema.IndexOf(column)];
			}
			set
			{
				// The value is cast to Column, so any other type throws InvalidCastException.
				columnSchema[columnSchema.IndexOf(column)] = (Column)value;
			}
		}

		public DataRowColumnSchema(DataColumnSchema schema)
		{
			columnSchema = schema;
		}

		#region IEnumerable<Column> Members

		IEnumerator<Column> IEnumerable<Column>.GetEnumerator()
		{
			return ((IEnumerable<Column>)columnSchema).GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable)columnSchema).GetEnumerator();
		}

		#endregion

		private DataColumnSchema columnSchema;
	}
}

/*
 * Keeps a dictionary that maps each Column to a component, which a subclass builds through
 * CreateColumnComponent for the table set at construction. Both constructors set the table, create
 * the dictionary, and then fill it either from a column array or from another schema's column
 * list. Copying therefore builds new components instead of sharing the source's. Lookups, counts
 * and the Schema array go through virtual getters that subclasses can override. Enumeration yields
 * the components, not the columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;


namespace Telremex.Data.Common
{
	public abstract class ColumnSchema : IColumnSchema, IEnumerable, ICopyable
	{
		#region Variables

		Dictionary<Column, IColumnComponent> schemaCollection;
		TableComponent tableSchema;

		#endregion

		#region Properties

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TableComponent Table
		{
			get { return GetTable(); }
		}

		public ColumnComponent this[Column column]
		{
			get { return GetColumnComponent(column); }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The table must be set before filling, because each Add hands tableSchema to the factory,
		/// and the dictionary must exist before Copy calls Clear.
		/// </summary>
		protected internal ColumnSchema(ColumnSchema schemaResource, TableComponent table)
		{
			this.SetTable(table);
			this.CreateCollection();

			this.Copy(schemaResource);
		}

		protected internal ColumnSchema(Column[] schemas, TableComponent table)
		{
			this.SetTable(table);
			this.CreateCollection();

			this.SetColumnSchema(schemas);
		}

		#endregion

		#region Methods

		public virtual bool ContainsSchema(Column column)
		{
			return this.schemaCollection.ContainsKey(column);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool ContainsComponent(ColumnComponent column)
		{
			return this.schemaCollection.ContainsValue(column);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void CopyTo(ColumnComponent[] array, int arrayIndex)
		{
			// The fallback array is local only, so the caller's array is not replaced.
			if (array == null || array.Length < this.schemaCollection.Count + arrayIndex)
			{
				array = new ColumnComponent[this.schemaCollection.Count];
			}
			this.schemaCollection.Values.CopyTo(array, arrayIndex);
		}

		protected virtual int GetItemsCount()
		{
			return this.schemaCollection.Count;
		}

		protected virtual ColumnComponent GetColumnComponent(Column column)
		{
			// The dictionary indexer throws KeyNotFoundException for an unknown column, and the
			// cast yields null if the stored value is not a ColumnComponent.
			return this.schemaCollection[column] as ColumnComponent;
		}

		protected virtual Column[] GetColumnSchema()
		{
			// Returns a new snapshot array, so changing it does not alter the schema.
			Column[] schema = new Column[this.schemaCollection.Count];

			this.schemaCollection.Keys.CopyTo(schema, 0);

			return schema;
		}

		protected virtual TableComponent GetTable()
		{
			return this.tableSchema;
		}

		protected virtual void SetColumnSchema(Column[] schema)
		{
			// Clearing first makes this a replace: null leaves an empty schema, and passing [A, B]
			// after [C] leaves only A and B.
			this.Clear();

			if (schema == null)
			{
				return;
			}

			foreach (Column column in schema)
			{
				this.Add(column);
			}
		}

		protected virtual void SetTable(TableComponent value)
		{
			this.tableSchema = value;
		}

		protected internal virtual void Add(Column column)
		{
			if (this.schemaCollection.ContainsKey(column))
			{
				// If this call returned, Dictionary.Add would still reject the duplicate key with
				// ArgumentException.
				ExceptionHelper.ThrowColumnExists("column");
			}

			IColumnComponent component = this.CreateColumnComponent(column, this.tableSchema);

			this.schemaCollection.Add(column, component);
		}

		/// <summary>
		/// Stores the given component as-is, bypassing CreateColumnComponent; a duplicate column
		/// makes Dictionary.Add throw.
		/// </summary>
		protected internal virtual void Add(Column column, ColumnComponent component)
		{
			this.schemaCollection.Add(column, component);
		}

		protected internal virtual void Clear()
		{
			this.schemaCollection.Clear();
		}

		protected internal virtual bool Remove(Column column)
		{
			return this.schemaCollection.Remove(column);
		}

		private void CreateCollection()
		{
			this.schemaCollection = new Dictionary<Column, IColumnComponent>();
		}

		protected abstract ColumnComponent CreateColumnComponent(Column schema, TableComponent table);

		#endregion

		#region IColumnSchema Interface

		public Column[] Schema
		{
			get { return this.GetColumnSchema(); }
		}

		IColumnComponent IColumnSchema.this[Column column]
		{
			get { return this.GetColumnComponent(column); }
		}

		public int Count
		{
			get { return this.GetItemsCount(); }
		}

		#endregion

		#region IEnumerable Interface

		public virtual IEnumerator GetEnumerator()
		{
			return this.schemaCollection.Values.GetEnumerator();
		}

		#endregion

		#region ICopyable Interface

		public virtual void Copy(object obj)
		{
			// Objects that are not a ColumnSchema are ignored without error.
			if (obj is ColumnSchema)
			{
				ColumnSchema schema = obj as ColumnSchema;

				this.SetColumnSchema(schema.Schema);
			}
		}

		#endregion
	}
}

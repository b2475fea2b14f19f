/*
 * Exposes a column collection whose storage, lookup and aggregate creation are all supplied by
 * subclasses through protected abstract hooks. Each public member here only forwards to one hook,
 * so the derived class decides behaviour such as what an unknown column returns.
 */
using System.Collections;

using Telremex;
using Telremex.Data;
using System.ComponentModel;

namespace Telremex.Data.Common
{
	/// <summary>
	/// Base implementation of the IColumnCollection interface.
	/// </summary>
	public abstract partial class SelectColumnCollection : SqlComponentContainerBase, IColumnCollection
	{
		#region Abstract Methods

		protected abstract int GetItemsCount();
		protected abstract IColumnComponent GetColumnComponent(Column column);
		protected abstract Column[] GetColumnSchema();

		public abstract void Add(Column column);
		public abstract void Clear();
		public abstract bool Remove(Column column);
		public abstract IEnumerator GetEnumerator();
		/// <summary>
		/// These factories back Avg, Count, Max, Min and Sum, and each wrapper returns what its
		/// factory builds without checking the column.
		/// </summary>
		protected abstract AggregateFunction CreateAvg(Column column);
		protected abstract AggregateFunction CreateCount(Column column);
		protected abstract AggregateFunction CreateMax(Column column);
		protected abstract AggregateFunction CreateMin(Column column);
		protected abstract AggregateFunction CreateSum(Column column);

		#endregion

		/// <summary>
		/// Gets the schema, array of columns, of the collection.
		/// </summary>
		/// <remarks>
		/// This property provides an access to all columns of the collection.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Column[] Schema
		{
			get
			{
				// The hook runs on every read and nothing is cached here.
				return GetColumnSchema();
			}
		}

		public AggregateFunction Avg(Column column)
		{
			return CreateAvg(column);
		}

		public AggregateFunction Count(Column column)
		{
			return CreateCount(column);
		}

		public AggregateFunction Max(Column column)
		{
			return CreateMax(column);
		}

		public AggregateFunction Min(Column column)
		{
			return CreateMin(column);
		}

		public AggregateFunction Sum(Column column)
		{
			return CreateSum(column);
		}

		#region IColumnCollection Members

		/// <summary>
		/// Implemented explicitly because C# cannot declare a property and the aggregate method
		/// Count(Column) with the same name in one class.
		/// </summary>
		int IColumnCollection.Count
		{
			get
			{
				return GetItemsCount();
			}
		}

		IColumnComponent IColumnCollection.this[Column column]
		{
			get
			{
				return GetColumnComponent(column);
			}
		}

		#endregion
	}
}

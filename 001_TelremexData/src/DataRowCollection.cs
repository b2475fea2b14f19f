/*
 * Keeps an ordered, growable list of rows that belongs to a DataView. The generic IList members
 * pass straight to an internal List. The non-generic IList members first reject null and
 * non-DataRow values, then call the generic ones. The owning view must be given at construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Telremex.Data {
		public class DataRowCollection : IList<DataRow>, IList {
		private List<DataRow> viewRows;
		
		private DataView dataView;
		
		[NonSerialized()]
		private object syncRoot;
		
		/// <summary>
		/// Private, so a collection can only be created with its owning view.
		/// </summary>
		private DataRowCollection() {
		}
		
		internal DataRowCollection(DataView dataView) {
			this.InitList();
			this.SetDataView(dataView);
		}
		
		protected virtual void SetDataView(DataView dataView) {
			if (dataView == null) {
				// Fails fast so that a collection never exists without a view.
				throw new ArgumentNullException("DataView");
			}
			this.dataView = dataView;
		}
		
		private void InitList() {
			this.viewRows = new List<DataRow>();
		}
		
		private void CheckValue(object value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			// Rows cast with "as" below can therefore never be null on the non-generic path. The
			// generic Add and Insert still accept null.
			if (!(value is DataRow)) {
				ExceptionHelper.ThrowTypeMismatch("value", value);
			}
		}

		#region IList<DataRow> Members
		
		public int IndexOf(DataRow DataRow) {
			return this.viewRows.IndexOf(DataRow);
		}
		
		public void Insert(int index, DataRow DataRow) {
			this.viewRows.Insert(index, DataRow);
		}
		
		public void RemoveAt(int index) {
			this.viewRows.RemoveAt(index);
		}
		
		public DataRow this[int index] {
			get {
				return this.viewRows[index];
			}
			set {
				this.viewRows[index] = value;
			}
		}
		
		public void Add(DataRow DataRow) {
			this.viewRows.Add(DataRow);
		}
		
		public void Clear() {
			this.viewRows.Clear();
		}
		
		public bool Contains(DataRow DataRow) {
			return this.viewRows.Contains(DataRow);
		}
		
		public void CopyTo(DataRow[] array, int arrayIndex) {
			this.viewRows.CopyTo(array, arrayIndex);
		}
		
		public int Count {
			get {
				return this.viewRows.Count;
			}
		}
		
		bool ICollection<DataRow>.IsReadOnly {
			get {
				// List reports false here, so the collection is writable through both interfaces.
				return ((ICollection<DataRow>)this.viewRows).IsReadOnly;
			}
		}
		
		public bool Remove(DataRow DataRow) {
			return this.viewRows.Remove(DataRow);
		}
		
		public IEnumerator<DataRow> GetEnumerator() {
			return ((IEnumerable<DataRow>)this.viewRows).GetEnumerator();
		}
		#endregion

		#region IEnumerable Members
		
		IEnumerator IEnumerable.GetEnumerator() {
			return ((IEnumerable)this.viewRows).GetEnumerator();
		}
		#endregion

		#region IList Members
		
		int IList.Add(object value) {
			this.CheckValue(value);
			this.Add(value as DataRow);
			// Returns the position of the row just appended. For example, after adding to an empty
			// collection, Count is 1 and this returns 0.
			return this.Count - 1;
		}
		
		bool IList.Contains(object value) {
			this.CheckValue(value);
			return this.Contains(value as DataRow);
		}
		
		int IList.IndexOf(object value) {
			this.CheckValue(value);
			return this.IndexOf(value as DataRow);
		}
		
		void IList.Insert(int index, object value) {
			this.CheckValue(value);
			this.Insert(index, value as DataRow);
		}
		
		bool IList.IsFixedSize {
			get {
				return false;
			}
		}
		
		bool IList.IsReadOnly {
			get {
				return false;
			}
		}
		
		void IList.Remove(object value) {
			this.CheckValue(value);
			this.Remove(value as DataRow);
		}
		
		object IList.this[int index] {
			get {
				return this[index];
			}
			set {
				this.CheckValue(value);
				this[index] = value as DataRow;
			}
		}
		
		#endregion

		#region ICollection Members
		
		void ICollection.CopyTo(Array array, int index) {
			try {
				// Copies a snapshot array into the destination at the given index. The destination
				// must be able to hold DataRow elements.
				Array.Copy(this.viewRows.ToArray(), 0, array, index, this.viewRows.Count);
			}
			catch (ArrayTypeMismatchException) {
				// Reports an incompatible destination array as a type mismatch on the array
				// argument.
				ExceptionHelper.ThrowTypeMismatch("array", array);
			}
		}
		
		bool ICollection.IsSynchronized {
			get {
				return false;
			}
		}
		
		int ICollection.Count {
			get {
				return this.viewRows.Count;
			}
		}
		
		object ICollection.SyncRoot {
			get {
				if (this.syncRoot == null) {
					// Installs the lock object only if none exists yet, so concurrent first
					// callers all get the same instance.
					Interlocked.CompareExchange(ref this.syncRoot, new object(), null);
				}
				return syncRoot;
			}
		}
		#endregion
	}
}

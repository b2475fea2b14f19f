using System;
using System.Collections;
using System.Collections.Generic;
using Telremex.Collections;

namespace Telremex.Data
{
    /// <summary>
    /// <para>Represents a collection of DataColumn schema.</para>
    /// </summary>
   public class DataColumnSchema : IList<Column>, ICloneable, INotifyCollectionChanged
    {
       #region Constant and Field.

       #region Private Static Field

       /// <summary>
       /// <para>Represents a empty (zero-length) array of the type Column.</para>
       /// </summary>
       private readonly static Column[] Empty = new Column[0];

       #endregion

       #region Private Field

       /// <summary>
       /// The <seealso cref="Column"/> array for store the column schema.
       /// </summary>
       private Column[] _list;

       /// <summary>
       /// The number of <seealso cref="Column"/> in this collection.
       /// </summary>
       private int _size;

       /// <summary>
       /// An object that can be used to synchronize access to this list.
       /// </summary>
       [NonSerialized]
       private object _syncRoot;

       /// <summary>
       /// Number of times this list has been structurally modified.
       /// </summary>
       private int _version;

       /// <summary>
       /// Notifies listeners when the contents (not just references) of the system of source are changed.
       /// </summary>
       private NotifyCollectionChangedEventHandler _notifyCollectionChanged;

       #endregion

       #endregion

       #region Constructors

       /// <summary>
       /// Initializes a new instance of the DataColumnSchema class that is empty and has the default initial capacity.
       /// </summary>
       public DataColumnSchema() {
           // All empty instances share one zero-length array. The first Add grows it to 4 slots.
           _list = DataColumnSchema.Empty;
       }

       /// <summary>
       /// Initializes a new instance of the DataColumnSchema class that contains columns copied from the specified array and has sufficient capacity to accommodate the number of columns copied.
       /// </summary>
       /// <param name="columns">The <seealso cref="Column"/> array whose columns are copied to the DataColumnSchema.</param>
       public DataColumnSchema(Column[] columns)  {
           if(columns == null)
               throw new ArgumentNullException("columns");
           ICollection<Column> collection = columns;
           _size = 0;
           if(collection == null)
               _list = new Column[4];
           else
               _list = new Column[collection.Count];
           // Each element goes through Add, so a null or duplicate entry in the array throws just
           // as it would when added one at a time. The array is sized to the input length, so Add
           // never has to grow it here.
           IEnumerator enumerator = columns.GetEnumerator();
           while(enumerator.MoveNext()) {
               this.Add(enumerator.Current as Column);
           }
       }

       #endregion

       #region Indexer

       /// <summary>
       /// Gets or sets the column at the specified index.
       /// If index is equal to or greater than <seealso cref="Count"/>, or less than zero, throw a
       /// <seealso cref="ArgumentOutOfRangeException"/>.
       /// </summary>
       /// <param name="index">The zero-based index of the column to get or set.</param>
       /// <returns>The column at the specified index.</returns>
       public Column this[int index]
       {
           // The check is against _size, not the array length, so spare capacity slots cannot be
           // read.
           get {
               if(index < 0 || index >= _size)
                   throw new ArgumentOutOfRangeException("index");
               return _list[index]; 
           }
           set {
               SetItem(index, value);
           }
       }

       #endregion

       #region Property

       /// <summary>
       /// Gets the columns from the collection into a new <see cref="Column"/>[] array.
       /// </summary>
       /// <returns>The <seealso cref="Column"/> array in the collection.</returns>
       public Column[] Schema
       {
           get
           {
               // A new array is built on each read, so changes to the returned array do not affect
               // this collection.
               Column[] columnSchema = new Column[_size];
               this.CopyTo(columnSchema, 0);
               return columnSchema;
           }
       }

       #endregion

       #region Public Method

       /// <summary>
       /// Returns the zero-based index of the first occurrence of the given <seealso cref="Column"/>, if found; otherwise, -1.
       /// </summary>
       /// <param name="column">The column to locate.</param>
       /// <returns>The zero-based index of the first occurrence of the <seealso cref="Column"/>, 
       /// if found; otherwise, -1.</returns>
       public int IndexOf(Column column)
       {
           // The search is limited to _size because slots past it are unused capacity.
           return Array.IndexOf(_list, column, 0, _size);
       }

       /// <summary>
       /// Inserts a <seealso cref="Column"/> into this collection at a specified index.
       /// If index is greater than <seealso cref="Count"/>, or less than zero, throw a
       /// <seealso cref="ArgumentOutOfRangeException"/>.
       /// If column is null or has already exist, throw a <seealso cref="ArgumentNullException"/> or
       /// <seealso cref="ArgumentException"/>
       /// </summary>
       /// <param name="index">The zero-based index at which item should be inserted.</param>
       /// <param name="column">The <seealso cref="Column"/> to insert.</param>
       public virtual void Insert(int index, Column column)
       {
           // index may equal _size, which appends at the end.
           if(index < 0 || index > _size)
               throw new ArgumentOutOfRangeException("index");
           if(column == null)
               throw new ArgumentNullException("column");
           if(this.Contains(column))
               throw new ArgumentException("column");
           // The array grows only when it is full, so an insert into free capacity does not
           // reallocate.
           if(_size == _list.Length)
               EnsureCapacity(_size + 1);
           Column oldValue = null;
           // The shift is needed only when inserting before the last element. For example, with
           // _size 3 and index 1, the two entries at 1 and 2 move to 2 and 3, freeing slot 1.
           if(index < _size) {
               oldValue = _list[index];
               Array.Copy(_list, index, _list, index + 1, _size - index);
           }
           _list[index] = column;
           _size++;
           _version++;
           if(_notifyCollectionChanged != null) {
               Column[] newColumns = new Column[] { column };
               NotifyCollectionChangedEventArgs eArgs = new NotifyCollectionChangedEventArgs();
               eArgs.Action = NotifyCollectionChangedAction.Add;
               eArgs.NewItems = ArrayList.ReadOnly(newColumns);
               eArgs.NewStartingIndex = index;
               // After the increment, index equals _size - 1 only when the column went at the end.
               // Nothing was displaced then, so no old item is reported.
               if(index == _size - 1) {
                   eArgs.OldItems = null;
                   eArgs.OldStartingIndex = -1;
               }
               else {
                   // Otherwise the event also reports, as its old item, the column that was at
                   // this index before the shift moved it one place to the right.
                   Column[] oldColumns = new Column[] { oldValue };
                   eArgs.OldItems = ArrayList.ReadOnly(oldColumns);
                   eArgs.OldStartingIndex = index;
               }
               _notifyCollectionChanged(this, eArgs);
           }
       }

       /// <summary>
       /// Sets the value for the given index.
       /// If index is equal to or greater than <seealso cref="Count"/>, or less than zero, throw a
       /// <seealso cref="ArgumentOutOfRangeException"/>.
       /// </summary>
       /// <param name="index">The index for given to set.</param>
       /// <param name="column">The <seealso cref="Column"/> to update.</param>
       protected virtual void SetItem(int index, Column column)
       {
           if(index < 0 || index >= _size)
               throw new ArgumentOutOfRangeException("index");
           if(column == null)
               throw new ArgumentNullException("column");
           Column oldValue = _list[index];
           // Setting a slot to an equal column is a no-op: there is no duplicate error, no version
           // bump and no event. The duplicate check comes only after this test, so the column
           // being replaced never counts as its own duplicate.
           if(!Object.Equals(oldValue, column)) {
               if(this.Contains(column))
                   throw new ArgumentException("column");
               _list[index] = column;
               _version++;
               if(_notifyCollectionChanged != null) {
                   Column[] oldColumns = new Column[] { oldValue };
                   Column[] newColumns = new Column[] { column };
                   NotifyCollectionChangedEventArgs eArgs = new NotifyCollectionChangedEventArgs();
                   eArgs.Action = NotifyCollectionChangedAction.Replace;
                   eArgs.NewItems = ArrayList.ReadOnly(newColumns);
                   eArgs.NewStartingIndex = index;
                   eArgs.OldItems = ArrayList.ReadOnly(oldColumns);
                   eArgs.OldStartingIndex = index;
                   _notifyCollectionChanged(this, eArgs);
               }
           }
       }
       #endregion

       #region ICloneable Members

       /// <summary>
       /// The clone is built from a fresh array of the columns. It holds the same Column references
       /// and does not copy the event subscribers.
       /// </summary>
       object ICloneable.Clone()
       {
           DataColumnSchema cloneSchema = new DataColumnSchema(this.Schema);
           return cloneSchema;
       }

       #endregion

       #region ICollection<Column> Members

       /// <summary>
       /// Adds a <seealso cref="Column"/> to the end of the collection. 
       /// If column is null or has already exist, throw a <seealso cref="ArgumentNullException"/> or
       /// <seealso cref="ArgumentException"/>
       /// </summary>
       /// <param name="column">The <seealso cref="Column"/> to add.</param>
       public virtual void Add(Column column)
       {
           if(column == null)
               throw new ArgumentNullException("column");
           if(this.Contains(column))
               throw new ArgumentException("column");
           // Growth is requested one slot at a time, and EnsureCapacity rounds that up by
           // doubling.
           if(_size == _list.Length)
               EnsureCapacity(_size + 1);
           // The old size is kept because it is the index the new column lands at, and the event
           // reports it.
           int oldSize = _size;
           _list[_size++] = column;
           _version++;
           if (_notifyCollectionChanged != null) {
               Column[] newColumns = new Column[] { column };
               NotifyCollectionChangedEventArgs eArgs = new NotifyCollectionChangedEventArgs();
               eArgs.Action = NotifyCollectionChangedAction.Add;
               eArgs.NewItems = ArrayList.ReadOnly(newColumns);
               eArgs.NewStartingIndex = oldSize;
               eArgs.OldItems = null;
               eArgs.OldStartingIndex = -1;
               _notifyCollectionChanged(this, eArgs);
           }
       }

       /// <summary>
       /// Removes all columns from the collection.
       /// </summary>
       public void Clear()
       {
           Column[] oldColumns = null;
           if(_size > 0) {
               // The columns are copied out before Array.Clear wipes the slots, or the event would
               // report nulls.
               oldColumns = new Column[_size];
               Array.Copy(_list, 0, oldColumns, 0, _size);
               Array.Clear(_list, 0, _size);
               _size = 0;
           }
           _version++;
           // The Reset event is raised only when columns were actually removed, and it carries a
           // copy of them taken before the array was cleared. _version still advances on an empty
           // clear.
           if(oldColumns != null && _notifyCollectionChanged != null) {
               NotifyCollectionChangedEventArgs eArgs = new NotifyCollectionChangedEventArgs();
               eArgs.Action = NotifyCollectionChangedAction.Reset;
               eArgs.NewItems = null;
               eArgs.NewStartingIndex = -1;
               eArgs.OldItems = ArrayList.ReadOnly(oldColumns);
               eArgs.OldStartingIndex = 0;
               _notifyCollectionChanged(this, eArgs);
           }
       }

       /// <summary>
       /// Determines whether the collection contains the given column.
       /// </summary>
       /// <param name="column">The column to search in the collection.</param>
       /// <returns>true if the column exists in the collection;
       /// Otherwise false.</returns>
       public bool Contains(Column column)
       {
           // This branch is a separate linear scan for null. Add, Insert and SetItem reject null,
           // so it finds nothing in practice.
           if(column == null) {
               for(int i = 0; i < _size; i++) {
                   if(_list[i] == null)
                       return true;
               }
               return false;
           }
           // Equality uses Column's own Equals, so two distinct instances that compare equal count
           // as duplicates.
           EqualityComparer<Column> columnComparer = EqualityComparer<Column>.Default;
           for(int i = 0; i < _size; i++) {
               if(columnComparer.Equals(_list[i], column)) 
                   return true;
           }
           return false;
       }

       /// <summary>
       /// Copies the elements of the collection to an existing one-dimensional Array, starting at the specified array index. 
       /// If index is equal to or greater than the length of the System.Array, 
       /// or the number of elements in the source collection is greater than the 
       /// available space from index to the end of the destination array, throw a
       /// <seealso cref="ArgumentException"/>. 
       /// </summary>
       /// <param name="array">The one-dimensional System.Array that is the 
       /// destination of the elements copied from the collection. 
       /// The System.Array must have zero-based indexing.</param>
       /// <param name="arrayIndex">The zero-based index in array at which 
       /// copying begins.</param>
       public void CopyTo(Column[] array, int arrayIndex)
       {
           // Array.Copy raises the argument exceptions for a null array, a negative index or too
           // little room. Only the first _size slots are copied.
           Array.Copy(_list, 0, array, arrayIndex, _size);
       }

       /// <summary>
       /// Gets the number of columns contained in the collection.
       /// </summary>
       /// <returns>The number of columns contained in the collection.</returns>
       public int Count
       {
           get{ return _size; }
       }

       bool ICollection<Column>.IsReadOnly
       {
           get { return false; }
       }

       /// <summary>
       /// Removes the first occurrence of a specific object from the collection.
       /// </summary>
       /// <param name="column">The <seealso cref="Column"/> to remove from the collection.</param>
       /// <returns>true if the column is successfully removed from the collection;
       /// otherwise, false.</returns>
       public bool Remove(Column column)
       {
           // Removing a column that is not present returns false, raises no event and leaves
           // _version unchanged.
           int index = IndexOf(column);
           if(index >= 0) {
               RemoveAt(index);
               return true;
           }
           return false;
       }

       /// <summary>
       /// Removes the column at the specified index.
       /// if index is equal to or greater than <seealso cref="Count"/>, or less 
       /// than zero, throw a <seealso cref="ArgumentOutOfRangeException"/>.
       /// </summary>
       /// <param name="index">The zero-based index of the item to remove.</param>
       public void RemoveAt(int index)
       {
           if(index < 0 || index >= _size)
               throw new ArgumentOutOfRangeException("index");
           Column oldValue = _list[index];
           // _size is lowered before the shift so that _size - index is the number of trailing
           // elements to move. For example, with 4 items and index 1, two items move from 2..3
           // down to 1..2.
           _size--;
           if(index < _size) {
               Array.Copy(_list, index + 1, _list, index, _size - index);
           }
           // The vacated last slot is cleared so the array does not keep a reference to the
           // column.
           _list[_size] = null;
           _version++;
           if(_notifyCollectionChanged != null) {
               Column[] oldColumns = new Column[] { oldValue };
               NotifyCollectionChangedEventArgs eArgs = new NotifyCollectionChangedEventArgs();
               eArgs.Action = NotifyCollectionChangedAction.Remove;
               eArgs.NewItems = null;
               eArgs.NewStartingIndex = -1;
               eArgs.OldItems = ArrayList.ReadOnly(oldColumns);
               eArgs.OldStartingIndex = index;
               _notifyCollectionChanged(this, eArgs);
           }
       }
       #endregion

       #region Private Method

       /// <summary>
       /// Ensure that the capacity of this list is at least the given minimum value.
       /// </summary>
       /// <param name="minCapacity">The minimum capacity to ensure.</param>
       private void EnsureCapacity(int minCapacity)
       {

           if(_list.Length < minCapacity) {
               // Capacity starts at 4 and then doubles, so growth runs 4, 8, 16 and so on. If
               // doubling is still short of minCapacity, minCapacity is used as is.
               int Newcapacity = _list.Length == 0 ? 4 : _list.Length * 2;
               if(Newcapacity < minCapacity) {
                   Newcapacity = minCapacity;
               }
               // The Capacity setter copies the first _size columns into the new array, so the
               // order is kept.
               this.Capacity = Newcapacity;
           }
       }

       /// <summary>
       /// Sets the number of columns that the collection can contain.
       /// A value of zero or less resets the storage to the empty array.
       /// </summary>
       private int Capacity
       {
           set 
           {
               // Any value of zero or less resets the storage to the shared empty array. _size is
               // not changed here, so callers must not shrink below it.
               if(value != _list.Length) {
                   if(value > 0) {
                       Column[] newList = new Column[value];
                       if(_size > 0) Array.Copy(_list, 0, newList, 0, _size);
                       _list = newList;
                   }
                   else {
                       _list = DataColumnSchema.Empty;
                   }
               }
           }
       }

       #endregion

       #region IEnumerable<Column> Members

       /// <summary>
       /// The iterator reads _size and _list on each step, so changes made while enumerating are
       /// seen mid-walk. _version is not checked here.
       /// </summary>
       System.Collections.Generic.IEnumerator<Column> System.Collections.Generic.IEnumerable<Column>.GetEnumerator()
       {
           for(int i = 0; i < _size; i++)
               yield return _list[i];
       }

       #endregion

       #region IEnumerable Members

       System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
       {
           return ((System.Collections.Generic.IEnumerable<Column>)this).GetEnumerator();
       }

       #endregion

       #region INotifyCollectionChanged Members

       /// <summary>
       /// Notifies listeners when the contents (not just references) of the system of
       /// source are changed.
       /// </summary>
       public event NotifyCollectionChangedEventHandler CollectionChanged
       {
           // The handler is combined with the current delegate and stored only if no other thread
           // has changed the field in the meantime. If another thread did, CompareExchange returns
           // the newer value and the loop retries from it, so concurrent subscriptions are not
           // lost.
           add
           {
               NotifyCollectionChangedEventHandler notifyCollectionChangedDB = this._notifyCollectionChanged;
               NotifyCollectionChangedEventHandler comparand;
               do
               {
                   comparand = notifyCollectionChangedDB;
                   NotifyCollectionChangedEventHandler value2 = (NotifyCollectionChangedEventHandler)System.Delegate.Combine(comparand, value);
                   notifyCollectionChangedDB = System.Threading.Interlocked.CompareExchange(ref this._notifyCollectionChanged, value2, comparand);
               } while (notifyCollectionChangedDB != comparand);
           }
           // This mirrors the add accessor, retrying the swap until the delegate that was read is
           // still the stored one. Removing a handler that was never added leaves the delegate
           // unchanged.
           remove
           {
               NotifyCollectionChangedEventHandler notifyCollectionChangedDB = this._notifyCollectionChanged;
               NotifyCollectionChangedEventHandler comparand;
               do
               {
                   comparand = notifyCollectionChangedDB;
                   NotifyCollectionChangedEventHandler value2 = (NotifyCollectionChangedEventHandler)System.Delegate.Remove(comparand, value);
                   notifyCollectionChangedDB = System.Threading.Interlocked.CompareExchange(ref this._notifyCollectionChanged, value2, comparand);
               }
               while (notifyCollectionChangedDB != comparand);
           }
       }

       #endregion
    }
}

using System;
using System.Collections.Generic;

namespace Telremex.Collections.Generic
{
  /// <summary>
  /// Represents read-write collection which notifies its subscribers about changes in the content.
  /// </summary>
  /// <typeparam name="T">Specifies the type of items in the collection.</typeparam>
  [Serializable]
  [System.Diagnostics.DebuggerDisplay("Count = {Count}")]
  [System.Runtime.InteropServices.ComVisible(false)]
  public class NotifyCollection<T> : System.Collections.Generic.IList<T>, INotifyCollectionChanged
  {
    #region Fields

    private List<T> collection;

    #endregion

    #region Events

    private NotifyCollectionChangedEventHandler collectionChanged;

    // Summary:
    //     Occurs when the collection changes.
    public event NotifyCollectionChangedEventHandler CollectionChanged
    {
      // Explicit accessors keep the delegate in a private field so this class can test it for null
      // and invoke it.
      add { collectionChanged += value; }
      remove { collectionChanged -= value; }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the element at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the element to get or set.</param>
    /// <returns>The element at the specified index.</returns>
    /// <exception cref="System.IndexOutOfRangeException"> Index is equal to or greater than System.Collections.Generic.List&lt;T&gt;.Count.</exception>
    public T this[int index]
    {
      get { return GetItem(index); }
      set { SetItem(index, value); }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes the instance
    /// </summary>
    public NotifyCollection()
    {
      collection = new List<T>();
    }

    #endregion

    #region Methods protected

    /// <summary>
    /// Gets an element from the collection at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the element to get or set.</param>
    /// <returns>The element at the specified index.</returns>
    /// <exception cref="System.IndexOutOfRangeException"> Index is equal to or greater than System.Collections.Generic.List&lt;T&gt;.Count.</exception>
    protected virtual T GetItem(int index)
    {
      if (index >= collection.Count)
      {
        // With 3 items and index 3 the message reports a maximum of 2.
        throw new IndexOutOfRangeException(String.Format("The specified index exceeds the upper boundary of the collection. Maximum possible value is {0}, but {1} were specified.", collection.Count - 1, index));
      }
      return collection[index];
    }

    /// <summary>
    /// Sets an element in the collection to the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the element to get or set.</param>
    /// <param name="value">The new element to replace the old element specified by index.</param>
    /// <exception cref="System.IndexOutOfRangeException"> Index is equal to or greater than System.Collections.Generic.List&lt;T&gt;.Count.</exception>
    protected virtual void SetItem(int index, T value)
    {
      if (index >= collection.Count)
      {
        throw new IndexOutOfRangeException(String.Format("The specified index exceeds the upper boundary of the collection. Maximum possible value is {0}, but {1} were specified.", collection.Count - 1, index));
      }
      // Assigning a value equal to the current one under Object.Equals changes nothing and raises
      // no event, so listeners only hear about real replacements.
      if (!Object.Equals(collection[index], value))
      {
        // The old item must be captured before the slot is overwritten, otherwise OldItems would
        // hold the new value.
        T[] oldItems = new T[] { collection[index] };
        T[] newItems = new T[] { value };
        NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs();
        collection[index] = value;
        args.Action = NotifyCollectionChangedAction.Replace;
        args.NewItems = System.Collections.ArrayList.ReadOnly(newItems);
        args.NewStartingIndex = index;
        args.OldItems = System.Collections.ArrayList.ReadOnly(oldItems);
        args.OldStartingIndex = index;
        if (collectionChanged != null)
        {
          // Handlers run synchronously after the list has already changed, so they see the updated
          // content.
          collectionChanged(this, args);
        }
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Adds an item to the collection
    /// </summary>
    public void Add(T item)
    {
      int index = -1;
      T[] newItems = new T[] { item };
      NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs();
      collection.Add(item);
      // The new item sits at the end, so with 3 items before the call the reported index is 3.
      index = collection.Count - 1;
      args.Action = NotifyCollectionChangedAction.Add;
      // Items are passed in read-only wrappers so a listener cannot alter the arrays seen by other
      // listeners.
      args.NewItems = System.Collections.ArrayList.ReadOnly(newItems);
      args.NewStartingIndex = index;
      args.OldItems = null;
      args.OldStartingIndex = -1;
      if (collectionChanged != null)
      {
        collectionChanged(this, args);
      }
    }

    /// <summary>
    /// Inserts an item into the collection at the specified index.
    /// </summary>
    public void Insert(int index, T item)
    {
      T[] newItems = new T[] { item };
      NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs();
      collection.Insert(index, item);
      args.Action = NotifyCollectionChangedAction.Add;
      args.NewItems = System.Collections.ArrayList.ReadOnly(newItems);
      args.NewStartingIndex = index;
      args.OldItems = null;
      args.OldStartingIndex = -1;
      if (collectionChanged != null)
      {
        collectionChanged(this, args);
      }
    }

    /// <summary>
    /// Returns the zero-based index of the first occurrence of the item, or -1.
    /// </summary>
    public int IndexOf(T item)
    {
      return collection.IndexOf(item);
    }

    /// <summary>
    /// Removes the item at the specified index of the collection.
    /// </summary>
    public void RemoveAt(int index)
    {
      T[] oldItems = new T[] { collection[index] };
      collection.RemoveAt(index);
      if (collectionChanged != null)
      {
        NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs();
        args.Action = NotifyCollectionChangedAction.Remove;
        args.NewItems = null;
        args.NewStartingIndex = -1;
        args.OldItems = System.Collections.ArrayList.ReadOnly(oldItems);
        args.OldStartingIndex = index;
        collectionChanged(this, args);
      }
    }

    /// <summary>
    /// Clear the whole collection
    /// </summary>
    public void Clear()
    {
      NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs();
      // The items are copied before clearing so listeners still receive what was removed.
      T[] oldItems = new T[collection.Count];
      collection.CopyTo(oldItems, 0);
      collection.Clear();
      args.Action = NotifyCollectionChangedAction.Clear;
      args.NewItems = null;
      args.NewStartingIndex = -1;
      // Clearing an empty collection still raises the event, but with OldItems null and
      // OldStartingIndex -1 instead of an empty list.
      if (oldItems.Length > 0)
      {
        args.OldItems = System.Collections.ArrayList.ReadOnly(oldItems);
        args.OldStartingIndex = 0;
      }
      else
      {
        args.OldItems = null;
        args.OldStartingIndex = -1;
      }
      // Listeners are notified after the list is already empty, so reading the collection from a
      // handler yields Count 0.
      if (collectionChanged != null)
      {
        collectionChanged(this, args);
      }
    }

    /// <summary>
    /// Returns True if the speficied element is in the collection, otherwise returns False.
    /// </summary>
    public bool Contains(T item)
    {
      return collection.Contains(item);
    }

    /// <summary>
    /// Copies the entire collection to a compatible one-dimensional Array, starting at the specified index of the target array.
    /// </summary>
    public void CopyTo(T[] array, int arrayIndex)
    {
      collection.CopyTo(array, arrayIndex);
    }

    public int Count
    {
      get { return collection.Count; }
    }

    bool System.Collections.Generic.ICollection<T>.IsReadOnly
    {
      // Reports the inner list's value, which for List<T> is false.
      get { return ((System.Collections.Generic.ICollection<T>)collection).IsReadOnly; }
    }

    /// <summary>
    /// Removes the first occurrence of a specific object from the collection.
    /// </summary>
    public bool Remove(T item)
    {
      // The position is taken before removal because afterwards the item no longer has an index;
      // it becomes OldStartingIndex. IndexOf and Remove both use default equality, so they target
      // the same first occurrence.
      int index = collection.IndexOf(item);
      if (index >= 0)
      {
        T[] oldItems = new T[] { collection[index] };
        if (collection.Remove(item))
        {
          // Event arguments are only built when someone is subscribed; the return value does not
          // depend on it.
          if (collectionChanged != null)
          {
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs();
            args.Action = NotifyCollectionChangedAction.Remove;
            args.NewItems = null;
            args.NewStartingIndex = -1;
            args.OldItems = System.Collections.ArrayList.ReadOnly(oldItems);
            args.OldStartingIndex = index;
            collectionChanged(this, args);
          }
          return true;
        }
      }
      return false;
    }

    public System.Collections.Generic.IEnumerator<T> GetEnumerator()
    {
      // This is the inner list's enumerator, so changing the collection during enumeration makes
      // it throw InvalidOperationException.
      return collection.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return collection.GetEnumerator();
    }

    #endregion
  }
}

/*
 * Keeps an ordered list of data parameters behind the ADO.NET parameter-collection interface,
 * storing everything in a private generic collection. The members that work by name (Contains,
 * RemoveAt and the string indexer) go through the string indexer. That indexer scans the list and
 * returns the first parameter whose name matches exactly, so with duplicate names only the first
 * one is found, replaced or removed. The members that take an object cast their argument to
 * IDataParameter, and Add also rejects anything else with an ArgumentException.
 */
namespace Telremex.Data
{
    using System.Data;
    using System.Collections.ObjectModel;
    using System.Collections;

    public class ParameterCollection : IDataParameterCollection
    {
        /// <summary>
        /// Backing list. It accepts duplicates and null entries, and every member below reads or
        /// writes it directly.
        /// </summary>
        Collection<System.Data.IDataParameter> collection;

        public ParameterCollection()
        {
            collection = new Collection<System.Data.IDataParameter>();
        }

        /// <summary>
        /// A null array is ignored. The elements are appended in array order without checks, null
        /// ones included.
        /// </summary>
        public void AddRange(System.Data.IDataParameter[] values)
        {
            if (values != null)
            {
                foreach (System.Data.IDataParameter param in values)
                {
                    collection.Add(param);
                }
            }
        }

        /// <summary>
        /// The source is copied into an array first, so passing this collection to itself works.
        /// With 2 items, the array holds those 2 and the collection ends with 4. A null or empty
        /// source is ignored.
        /// </summary>
        public void AddRange(ParameterCollection values)
        {
            if (values != null && values.Count > 0)
            {
                System.Data.IDataParameter[] control = new System.Data.IDataParameter[values.Count];
                values.CopyTo(control, 0);
                this.AddRange(control);
            }
        }

        /// <summary>
        /// Returns a new array sized to the current count, so later adds or removes do not change
        /// it.
        /// </summary>
        public System.Data.IDataParameter[] ToArray()
        {
            System.Data.IDataParameter[] control = new System.Data.IDataParameter[collection.Count];
            this.CopyTo(control, 0);
            return control;
        }

        #region IDataParamterCollection Members

        public bool Contains(string parameterName)
        {
            System.Data.IDataParameter param = this[parameterName] as System.Data.IDataParameter;
            if (param != null) return true;
            else return false;
        }

        public int IndexOf(string parameterName)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].ParameterName == parameterName)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Removes only the first parameter with the name, and does nothing when none matches.
        /// </summary>
        public void RemoveAt(string parameterName)
        {
            System.Data.IDataParameter param = this[parameterName] as System.Data.IDataParameter;
            if (param != null)
                collection.Remove(param);
        }

        public object this[string parameterName]
        {
            get
            {
                System.Data.IDataParameter param;
                foreach (System.Data.IDataParameter item in collection)
                {
                    if (item.ParameterName == parameterName)
                    {
                        param = item;
                        return param;
                    }
                }
                return null;
            }
            // Replaces the first parameter with that name at the same position. When no name
            // matches, the value is appended through Add, which throws for anything that is not a
            // parameter.
            set
            {
                System.Data.IDataParameter param = this[parameterName] as System.Data.IDataParameter;
                if (param == null)
                    this.Add(value);
                else
                    collection[collection.IndexOf(param)] = (System.Data.IDataParameter)value;
            }
        }

        #endregion

        #region IList Members

        /// <summary>
        /// A null value also fails the type test and throws. The returned index is the first
        /// occurrence of the object, so if that object was already in the list it is the earlier
        /// position, not the new one.
        /// </summary>
        public int Add(object value)
        {
            if (value is System.Data.IDataParameter == false)
                throw new System.ArgumentException("Argument is not IDataParameter");
            collection.Add((System.Data.IDataParameter)value);
            return this.IndexOf(value);
        }

        public void Clear()
        {
            collection.Clear();
        }

        /// <summary>
        /// This member and the object members below cast directly. A non-parameter argument throws
        /// InvalidCastException, not ArgumentException, while null passes the cast.
        /// </summary>
        public bool Contains(object value)
        {
            return collection.Contains((System.Data.IDataParameter)value);
        }

        public int IndexOf(object value)
        {
            return collection.IndexOf((System.Data.IDataParameter)value);
        }

        public void Insert(int index, object value)
        {
            collection.Insert(index, (System.Data.IDataParameter)value);
        }

        bool IList.IsFixedSize
        {
            get
            {
                return ((IList)collection).IsFixedSize;
            }
        }

        bool IList.IsReadOnly
        {
            get
            {
                return ((IList)collection).IsReadOnly;
            }
        }

        public void Remove(object value)
        {
            collection.Remove((System.Data.IDataParameter)value);
        }

        public void RemoveAt(int index)
        {
            collection.RemoveAt(index);
        }

        public object this[int index]
        {
            get
            {
                return collection[index];
            }
            set
            {
                collection[index] = (System.Data.IDataParameter)value;
            }
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// The target must be an IDataParameter[] or the cast throws. ToArray and AddRange always
        /// pass such an array.
        /// </summary>
        public void CopyTo(System.Array array, int index)
        {
            collection.CopyTo((System.Data.IDataParameter[])array, index);
        }

        public int Count
        {
            get { return ((ICollection)collection).Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return ((ICollection)collection).IsSynchronized; }
        }

        object ICollection.SyncRoot
        {
            get { return ((ICollection)collection).SyncRoot; }
        }

        #endregion

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable)collection).GetEnumerator();
        }

        #endregion
    }
}

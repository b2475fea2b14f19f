/*
 * Holds one unit's parameter objects and return-value objects. Callers add and remove them through
 * DataScalar and read them through read-only wrapper views. Each wrapper shares an internal keyed
 * collection whose key is the item itself. The wrapper indexers look up a stored item by
 * EqualsInDataSchema rather than by key equality, and return that item's Value. Both collections
 * are created empty by InitInstance, which runs from the constructor and again after
 * deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telremex.Data
{
    /// <summary>
    /// This class is the basic data structure of data semantics.
    /// </summary>
    [Serializable]
    public class DataScalar
    {
        #region Fields

        /// <summary>
        /// Marked NonSerialized, so its contents are not kept across binary serialization; the
        /// constructor does not run on deserialization, so an empty collection is created then.
        /// </summary>
        [NonSerialized]
        private ParameterItems _parameters;
        /// <summary>
        /// Same as the parameters field: not serialized and recreated empty after deserialization.
        /// </summary>
        [NonSerialized]
        private ReturnItems _returns;

        #endregion

        #region Properties

        /// <summary>
        /// The collection of parameters.
        /// </summary>
        public ParameterItems Parameters
        {
            get { return this._parameters; }
        }

        /// <summary>
        /// The collection of return values.
        /// </summary>
        public ReturnItems Returns
        {
            get { return this._returns; }
        }

        /// <summary>
        /// Gives assembly code direct access to the same collection that the Parameters view reads.
        /// Changes made through it show up in Parameters at once.
        /// </summary>
        internal ParameterCollection ParameterCol
        {
            get { return this._parameters.ItemCol; }
        }

        internal ReturnCollection ReturnCol
        {
            get { return this._returns.ItemCol; }
        }

        /// <summary>
        /// A read-only view with Count, lookup and enumeration but no Add or Remove. All changes go
        /// through DataScalar.Add and Remove, which reach the shared ItemCol.
        /// </summary>
        public class ParameterItems : System.Collections.Generic.IEnumerable<Parameter>
        {
            private ParameterCollection _itemCol;

            public Int32 Count
            {
                get { return this._itemCol.Count; }
            }

            /// <summary>
            /// Suppose stored item A has A.EqualsInDataSchema(B) true. Then this[B] returns
            /// A.Value. If nothing matches, GetParameterByData hands back B itself, so the result
            /// is B.Value rather than null.
            /// </summary>
            public Object this[Parameter parameter]
            {
                get
                {
                    Object value = null;
                    Parameter pmt = this._itemCol.GetParameterByData(parameter);

                    if (pmt != null)
                        value = pmt.Value;

                    return value;
                }
            }

            internal ParameterCollection ItemCol
            {
                get { return this._itemCol; }
            }

            /// <summary>
            /// Internal, so outside code cannot build a view over a foreign collection. The view
            /// keeps a reference to the collection it is given, not a copy.
            /// </summary>
            internal ParameterItems(ParameterCollection itemCol)
            {
                this._itemCol = itemCol;
            }

            #region IEnumerable<Parameter> Members

            /// <summary>
            /// Enumerates the items in the order they were added, because Collection&lt;T&gt; keeps
            /// insertion order.
            /// </summary>
            System.Collections.Generic.IEnumerator<Parameter> System.Collections.Generic.IEnumerable<Parameter>.GetEnumerator()
            {
                return ((System.Collections.Generic.IEnumerable<Parameter>)this._itemCol).GetEnumerator();
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return ((System.Collections.IEnumerable)this._itemCol).GetEnumerator();
            }

            #endregion
        }

        /// <summary>
        /// Mirrors ParameterItems for return values, with the same lookup and fallback rules.
        /// </summary>
        public class ReturnItems : System.Collections.Generic.IEnumerable<Return>
        {
            private ReturnCollection _itemCol;

            public Int32 Count
            {
                get { return this._itemCol.Count; }
            }

            public Object this[Return ret]
            {
                get
                {
                    Object value = null;
                    // GetParameterByData on ReturnCollection matches by EqualsInDataSchema, the
                    // same way as for parameters.
                    Return r = this._itemCol.GetParameterByData(ret);

                    if (r != null)
                        value = r.Value;

                    return value;
                }
            }

            internal ReturnCollection ItemCol
            {
                get { return this._itemCol; }
            }

            internal ReturnItems(ReturnCollection itemCol)
            {
                this._itemCol = itemCol;
            }

            #region IEnumerable<Return> Members

            System.Collections.Generic.IEnumerator<Return> System.Collections.Generic.IEnumerable<Return>.GetEnumerator()
            {
                return ((System.Collections.Generic.IEnumerable<Return>)this._itemCol).GetEnumerator();
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return ((System.Collections.IEnumerable)this._itemCol).GetEnumerator();
            }

            #endregion
        }

        /// <summary>
        /// The item is its own key. Add and Remove therefore use the item's own equality, while
        /// GetParameterByData matches by schema.
        /// </summary>
        internal class ParameterCollection : System.Collections.ObjectModel.KeyedCollection<Parameter, Parameter>
        {
            /// <summary>
            /// Does a linear scan in insertion order, and the first schema match wins. When nothing
            /// matches, it returns the argument unchanged rather than null.
            /// </summary>
            public Parameter GetParameterByData(Parameter data)
            {
                Parameter param = data;

                foreach (Parameter item in this)
                {
                    if (item.EqualsInDataSchema(data))
                    {
                        param = item;

                        break;
                    }
                }

                return param;
            }

            /// <summary>
            /// Returning the item itself makes the internal dictionary map each item to itself.
            /// </summary>
            protected override Parameter GetKeyForItem(Parameter data)
            {
                return data;
            }
        }

        internal class ReturnCollection : System.Collections.ObjectModel.KeyedCollection<Return, Return>
        {
            public Return GetParameterByData(Return data)
            {
                Return ret = data;

                foreach (Return item in this)
                {
                    if (item.EqualsInDataSchema(data))
                    {
                        ret = item;

                        break;
                    }
                }

                return ret;
            }

            protected override Return GetKeyForItem(Return data)
            {
                return data;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DataScalar()
        {
            this.InitInstance();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the specified parameter.
        /// </summary>
        /// <param name="parameter">A parameter.</param>
        public void Add(Parameter parameter)
        {
            // The item is its own key, so adding an item equal to one already present makes
            // KeyedCollection throw ArgumentException.
            this._parameters.ItemCol.Add(parameter);
        }

        /// <summary>
        /// Adds the specified return value.
        /// </summary>
        /// <param name="ret">A return value.</param>
        public void Add(Return ret)
        {
            this._returns.ItemCol.Add(ret);
        }

        /// <summary>
        /// Removes the specified parameter.
        /// </summary>
        /// <param name="parameter">A parameter.</param>
        /// <returns>true if removed successfully, or else false.</returns>
        public bool Remove(Parameter parameter)
        {
            // Returns false when no equal item is stored. Unlike the indexers, this uses plain
            // equality, not EqualsInDataSchema.
            return this._parameters.ItemCol.Remove(parameter);
        }

        /// <summary>
        /// Removes the specified return value.
        /// </summary>
        /// <param name="ret">A return value.</param>
        /// <returns>true if removed successfully, or else false.</returns>
        public bool Remove(Return ret)
        {
            return this._returns.ItemCol.Remove(ret);
        }

        /// <summary>
        /// Shared by the constructor and OnDeserialized so that both paths leave the two wrappers
        /// non-null and empty.
        /// </summary>
        private void InitInstance()
        {
            this._parameters = new ParameterItems(new ParameterCollection());
            this._returns = new ReturnItems(new ReturnCollection());
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Without this call both fields would stay null after deserialization. Every member
            // that reads them would then throw NullReferenceException.
            this.InitInstance();
        }

        #endregion
    }
}

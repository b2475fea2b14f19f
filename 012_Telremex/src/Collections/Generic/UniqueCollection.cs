using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace Telremex.Collections.Generic
{
    /// <summary>
    /// 唯一元素 List/数组/集合
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    [ComVisible(false)]
    [Serializable]
    public class UniqueCollection<T> : ICollection<T>
    {
        /// <summary>
        /// 类 UniqueCollection{T} 的新实例
        /// </summary>
        public UniqueCollection()
        {
            // Every operation delegates to this list, so element order is insertion order and
            // indexes match List<T> indexes.
            innerList = new List<T>();
        }

        /// <summary>
        /// Gets the number of elements contained in the System.Collections.Generic.ICollection{T}.
        /// </summary>
        /// <value>
        /// 集合中包含的元素数。
        /// </value>
        /// <returns>
        /// System.Collections.Generic.ICollection{T} 中包含的元素数。
        /// </returns>
        public int Count
        {
            // Equals the number of distinct elements, because Add and SetItem refuse values
            // already present.
            get { return innerList.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the System.Collections.Generic.ICollection{T} is
        ///     read-only.
        /// </summary>
        /// <value>
        ///<c>true</c> 如果 System.Collections.Generic.ICollection{T} 是只读的，则为 <c>true</c>；否则为 <c>false</c>。
        /// </value>
        /// <returns>
        /// 如果 System.Collections.Generic.ICollection{T} 是只读的，则为 true；否则为 false。
        /// </returns>
        bool ICollection<T>.IsReadOnly
        {
            // Reports the inner List<T> value, which is always false, so callers see the
            // collection as writable.
            get { return ((ICollection<T>) innerList).IsReadOnly; }
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <value>
        /// 从零开始的 index 处的元素。
        /// </value>
        /// <returns>
        /// 列表中 index 处的元素。
        /// </returns>
        /// <param name="index">
        /// 要获得或设置的元素从零开始的索引。
        /// </param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// <paramref name="index"/> 不是 System.Collections.Generic.List{T} 中的有效索引。
        /// </exception>
        public T this[int index]
        {
            get
            {
                return GetItem(index);
            }
            set
            {
                SetItem(index, value);
            }
        }

        /// <summary>
        /// Gets an element at the specified index.
        /// </summary>
        /// <param name="index">
        /// 要获得或设置的元素从零开始的索引。
        /// </param>
        /// <exception cref="System.IndexOutOfRangeException">
        /// <paramref name="index"/> 不是 System.Collections.Generic.List{T} 中的有效索引。
        /// </exception>
        /// <returns>
        /// 列表中 index 处的元素。
        /// </returns>
        protected virtual T GetItem(int index)
        {
            // Only the upper bound is checked here; a negative index reaches the List<T> indexer,
            // which throws ArgumentOutOfRangeException instead of IndexOutOfRangeException.
            if (index >= innerList.Count)
            {
                throw new IndexOutOfRangeException(ErrorMessages.ArgumentOutOfRange_IndexOutOfRange);
            }
            return innerList[index];
        }

        /// <summary>
        /// Sets the element at the specified index.
        /// </summary>
        /// <param name="index">
        /// 要获得或设置的元素从零开始的索引。
        /// </param>
        /// <param name="value">
        /// 指定索引的新值。对于引用类型，该值可以为 null。
        /// </param>
        /// <exception cref="System.IndexOutOfRangeException">
        /// <paramref name="index"/> 不是 System.Collections.Generic.List{T} 中的有效索引。
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="value"/> 已存在于 System.Collections.Generic.List{T} 中的值。
        /// </exception>
        protected virtual void SetItem(int index, T value)
        {
            if (index >= innerList.Count)
            {
                throw new IndexOutOfRangeException(ErrorMessages.ArgumentOutOfRange_IndexOutOfRange);
            }

            #region 验证有效性
            // The check runs before any write, so a rejected value leaves the list unchanged. It
            // is skipped when the value is already stored at index, so that assignment is a no-op.
            if(!EqualityComparer<T>.Default.Equals(innerList[index], value) && Contains(value))
                throw  new ArgumentException(ErrorMessages.Argument_AlreadyExistsInList);
            #endregion

            // Writes only when the new value differs under the default comparer.
            if (!EqualityComparer<T>.Default.Equals(innerList[index], value))
            {
                innerList[index] = value;
            }
        }

        /// <summary>
        /// Adds an item to the System.Collections.Generic.ICollection{T}.
        /// </summary>
        /// <remarks>
        /// 如果 value 的值已在 System.Collections.Generic.ICollection{T} 中。
        /// </remarks>
        /// <param name="item">
        /// 要添加到 System.Collections.Generic.ICollection{T} 的对象。
        /// </param>
        public void Add(T item)
        {
            // Contains is a linear scan, so each Add costs O(n) and filling n items costs O(n²). A
            // duplicate throws ArgumentException and nothing is added.
            if (Contains(item))
                throw new ArgumentException(ErrorMessages.Argument_AlreadyExistsInList);

            innerList.Add(item);
        }

        /// <summary>
        /// Removes all items from the System.Collections.Generic.ICollection{T}.
        /// </summary>
        public void Clear()
        {
            innerList.Clear();
        }

        /// <summary>
        /// Determines whether the System.Collections.Generic.ICollection{T} contains
        ///     a specific value.
        /// </summary>
        /// <remarks>
        /// 默认使用 <see cref="EqualityComparer&lt;T&gt;" /> 比较，当类型为引用类型时重写 IEquatable 接口的实现。
        /// </remarks>
        /// <param name="item">
        /// 要在 System.Collections.Generic.ICollection{T} 中定位的对象。
        /// </param>
        /// <returns>
        /// 如果在 System.Collections.Generic.ICollection{T} 中找到 item，则为 <c>true</c>；否则为 <c>false</c>。
        /// </returns>
        public bool Contains(T item)
        {
            // Uses EqualityComparer<T>.Default, so a type's Equals/IEquatable<T> decides what
            // counts as a duplicate. For reference types null is a valid value and can be stored
            // once.
            return innerList.Contains(item);
        }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional array, starting
        ///     at the specified index of the target array.
        /// </summary>
        /// <param name="array">
        /// 一维数组，它是从 System.Collections.Generic.ICollection{T} 复制的元素的目标。- 数组必须具有从零开始的索引。
        /// </param>
        /// <param name="arrayIndex">
        /// array 中从零开始的索引，从此索引处开始复制。
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="array"/> 为 null。
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="arrayIndex"/> 为小于零。
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="Count"/>+ <paramref name="arrayIndex "/> 大于 <paramref name="array"/>的长度。（或 <see cref="U:Telremex.ThreadSafetyUppercase.Collections.Generic.UniqueCollection`1"/> 中的元素数大于从目标 <paramref name="array"/> 中的 <paramref name="arrayIndex"/> 到会造成长度被覆盖的最后一个元素之间的可用空间。
        /// </exception>
        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copies in list order; the null, negative-index and too-small-array exceptions come
            // from List<T>.CopyTo.
            innerList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the System.Collections.Generic.ICollection{T}.
        /// </summary>
        /// <remarks>
        /// 默认使用 <see cref="EqualityComparer&lt;T&gt;" /> 比较，当类型为引用类型时重写 IEquatable 接口的实现。
        /// </remarks>
        /// <param name="item">
        /// 要从 System.Collections.Generic.ICollection{T} 中移除的对象。
        /// </param>
        /// <returns>
        /// 如果已从 System.Collections.Generic.ICollection{T} 中成功移除 item，则为 <c>true</c>；否则为 <c>false</c>。如果在原始 System.Collections.Generic.ICollection{T} 中没有找到 item，该方法也会返回 false。
        /// </returns>
        public bool Remove(T item)
        {
            // Removes the first match only; since Add and SetItem keep values unique, that is the
            // only match.
            return innerList.Remove(item);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the System.Collections.Generic.List{T}.
        /// </summary>
        /// <returns>
        /// 用于 System.Collections.Generic.List{T} 的 System.Collections.Generic.List{T}.Enumerator{T}。
        /// </returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Returns the List<T> enumerator, so changing the collection during a foreach throws
            // InvalidOperationException on the next MoveNext.
            return innerList.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        ///用于集合的 System.Collections.IEnumerator 对象。
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return innerList.GetEnumerator();
        }

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        private List<T> innerList;


    }
}

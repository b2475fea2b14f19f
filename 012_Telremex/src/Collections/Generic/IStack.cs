using System;
using System.Collections.Generic;

namespace Telremex.Collections.Generic
{
    /// <summary>
    /// 表示特定对象类型的先进后出集合。
    /// </summary>
    /// <typeparam name="T">队列中的元素的类型。</typeparam>
    public interface IStack<T> : IEnumerable<T>
    {
        /// <summary>
        /// 获取堆栈内的元素数。
        /// </summary>
        int Count { get; }

        /// <summary>
        /// 移除堆栈中的所有对象。
        /// </summary>
        void Clear();

        /// <summary>
        /// 返回位于堆栈顶部的对象但不将其移除。
        /// </summary>
        /// <exception cref="System.ObjectDisposedException">IStack{T} 对象已释放或 disposed。</exception>
        /// <exception cref="System.InvalidOperationException">IStack{T} 为空。</exception>
        /// <returns>位于堆栈顶部的 T 项。</returns>
        T Peek();

        /// <summary>
        /// 移除并返回位于堆栈顶部的对象。
        /// </summary>
        /// <exception cref="System.InvalidOperationException">IStack{T} 为空。</exception>
        /// <returns>位于堆栈顶部的 T 项。</returns>
        T Pop();

        /// <summary>
        /// 将 T 项插入到堆栈的顶部。
        /// </summary>
        /// <param name="item">要压入堆栈的对象。对于引用类型，该值可以为 null。</param>
        void Push(T item);
    }
}

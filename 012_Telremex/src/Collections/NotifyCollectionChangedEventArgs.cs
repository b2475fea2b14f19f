using System;
using System.Collections;

namespace Telremex.Collections
{
    /// <summary>
    /// 为 Telremex.Collections.NotifyCollectionChangedEventHandler 提供事件数据。
    /// </summary>
    public class NotifyCollectionChangedEventArgs : EventArgs
    {
        public NotifyCollectionChangedEventArgs()
        {
            NewStartingIndex = -1;
            OldStartingIndex = -1;
        }

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems, int newStartingIndex, IList oldItems, int oldStartingIndex)
        {
            Action = action;
            NewItems = newItems;
            NewStartingIndex = newStartingIndex;
            OldItems = oldItems;
            OldStartingIndex = oldStartingIndex;
        }

        /// <summary>
        /// 获取引发该事件的操作。
        /// </summary>
        public NotifyCollectionChangedAction Action { get; set; }

        /// <summary>
        /// 获取更改中涉及的新项的列表。
        /// </summary>
        public IList NewItems { get; set; }

        /// <summary>
        /// 获取更改发生处的索引。
        /// </summary>
        public int NewStartingIndex { get; set; }

        /// <summary>
        /// 获取受 Replace、Remove 或 Move 操作影响的各项的列表。
        /// </summary>
        public IList OldItems { get; set; }

        /// <summary>
        /// 获取 Replace、Remove 或 Move 操作发生处的索引。
        /// </summary>
        public int OldStartingIndex { get; set; }
    }
}

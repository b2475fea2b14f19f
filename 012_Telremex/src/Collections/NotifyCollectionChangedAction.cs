namespace Telremex.Collections
{
    /// <summary>
    /// 当 System.Collections.INotifyCollectionChanged.CollectionChanged 事件发生时，它列出了可能由集合执行的操作。
    /// </summary>
    public enum NotifyCollectionChangedAction
    {
        /// <summary>
        /// 一个项目被添加到集合中。
        /// </summary>
        Add,

        /// <summary>
        /// 整个列表被刷新时。
        /// </summary>
        Clear,

        /// <summary>
        /// 项目在集合中移动。
        /// </summary>
        Move,

        /// <summary>
        /// 一个项目被移除。
        /// </summary>
        Remove,

        /// <summary>
        /// 替换一个项目。
        /// </summary>
        Replace,

        /// <summary>
        /// 集合中的项目被修改。
        /// </summary>
        Reset
    }
}

namespace Telremex.Collections
{
    /// <summary>
    /// 公开一个在类型化集合中的突变发生（添加、移除、修改、移动或清除项）时引发的事件。
    /// </summary>
    public interface INotifyCollectionChanged
    {
        /// <summary>
        /// 在集合中的项目被添加、移除、修改、移动或整个列表被刷新后发生。
        /// </summary>
        event NotifyCollectionChangedEventHandler CollectionChanged;
    } 
}

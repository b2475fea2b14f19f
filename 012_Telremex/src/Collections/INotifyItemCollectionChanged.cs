using System.ComponentModel;

namespace Telremex.Collections
{
    /// <summary>
    /// 公开集合中元素状态发生改变时引发的事件。
    /// </summary>
    public interface INotifyItemCollectionChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        event PropertyChangedEventHandler ItemPropertyChanged;
    }
}

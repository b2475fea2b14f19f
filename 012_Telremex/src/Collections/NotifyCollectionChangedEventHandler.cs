namespace Telremex.Collections
{
    /// <summary>
    /// 表示将处理 Telremex.NET 集合的更改事件的方法。
    /// </summary>
    /// <param name="sender">
    /// 引发该事件的对象。
    /// </param>
    /// <param name="e">
    /// 包含事件数据的 System.Collections.NotifyCollectionChangedEventArgs。
    /// </param>
    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}

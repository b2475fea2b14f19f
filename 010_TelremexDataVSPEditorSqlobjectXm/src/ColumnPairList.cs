using System;

namespace Telremex.Data.VSPEditor.SqlobjectXml {

  /// <summary>
  /// One to One, One to Many 类型使用的栏位配对
  /// </summary>
  public class ColumnPairList : Telremex.Collections.Generic.NotifyCollection<ColumnPair> {
    /// <summary>
    /// 关联
    /// </summary>
    internal Relation Relationship;

    /// <summary>
    /// 默认构造器
    /// </summary>
    public ColumnPairList() {}

    /// <summary>
    /// 用指定的关联类型构造 ColumnPair 的集合
    /// </summary>
    public ColumnPairList(Relation owner) {
      Relationship = owner;
    }

    /// <summary>
    /// 增加一个 ColumnPair
    /// </summary>
    public new void Add(ColumnPair item) {
      // A null item is ignored: nothing is added and no change is reported.
      if(item != null) {
        item.Owner = Relationship;
        base.Add(item);
        if(Relationship != null)
          Relationship.OnListPropertyChanged(this, "Items");
      }
    }

    /// <summary>
    /// 在指定位置插入一个 ColumnPair
    /// </summary>
    public new void Insert(int index, ColumnPair item) {
      if(item != null) {
        item.Owner = Relationship;
        base.Insert(index, item);
        if(Relationship != null)
          Relationship.OnListPropertyChanged(this, "Items");
      }
    }

    /// <summary>
    /// 移除指定的项
    /// </summary>
    public new bool Remove(ColumnPair item) {
      if(base.Remove(item)) {
        // The Owner is cleared only when the item was actually in the list, so a pair held by
        // another list keeps its owner.
        item.Owner = null;
        if(Relationship != null)
          Relationship.OnListPropertyChanged(this, "Items");
        return true;
      }
      return false;
    }

    /// <summary>
    /// 移除指定位置的项
    /// </summary>
    public new void RemoveAt(int index) {
      // A null entry at this index is left in the list, because only non-null items are removed
      // and reported.
      Object tempObj = this[index];
      if(tempObj != null) {
        base.RemoveAt(index);
        ((ColumnPair)tempObj).Owner = null;
        if(Relationship != null)
          Relationship.OnListPropertyChanged(this, "Items");
      }
    }

    /// <summary>
    /// 刷新对象的 Owner
    /// </summary>
    internal void RefreshOwner() {
      // Resets every pair to the current Relationship, including null, so pairs added before the
      // field was set point at it afterwards.
      foreach(ColumnPair tempItem in this) {
        tempItem.Owner = Relationship;
      }
    }
  }
}

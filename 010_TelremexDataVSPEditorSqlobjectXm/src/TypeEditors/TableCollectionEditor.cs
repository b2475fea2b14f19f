/*
 * Edits a list of Table items, showing each by its Name. Items cannot be removed, and only one can
 * be selected at a time. GetItems copies any IList<Table> into an array for the form and hands
 * every other value to the base. No SetItems override exists here, so writing the edited array
 * back is left to the base.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    /// <summary>
    /// Table集合编辑器。
    /// </summary>
    public class TableCollectionEditor : CollectionEditorBase
    {
        #region Constructor

        /// <summary>
        /// 初始化一个新的TableCollectionEditor实例。
        /// </summary>
        public TableCollectionEditor(Type type)
            : base(type, true)
        {
        }
        #endregion

        #region Overrided 方法

        /// <summary>
        /// 重写CanRemoveInstance方法,该方法将决定用户是否可以删除列表编辑器中的成员，将始终返回false。
        /// </summary>
        protected override bool CanRemoveInstance(object value)
        {
            return false;
        }

        /// <summary>
        /// 重写CanSelectMultipleInstances方法，该方法将决定列表编辑器是否可以选择多个成员，将始终返回false。
        /// </summary>
        protected override bool CanSelectMultipleInstances()
        {
            return false;
        }

        /// <summary>
        /// 重写CreateCollectionItemType方法，返回Table类型。
        /// </summary>
        protected override Type CreateCollectionItemType()
        {
            return typeof(Table);
        }

        protected override string GetDisplayText(object value)
        {
            if (value is Table)
            {
                // The list shows the table's Name; any other item shows its ToString text.
                return ((Table)value).Name;
            }
            return value.ToString();
        }

        /// <summary>
        /// 获取当前属性作为对象数组显示。
        /// </summary>
        /// <param name="editValue">当前编辑列的值。</param>
        /// <returns>当前属性的值。</returns>
        protected override object[] GetItems(object editValue)
        {
            // Copies the list in its current order into a new array of the same length; values
            // that are not IList<Table> go to the base.
            if (editValue is IList<Table>)
            {
                IList<Table> list = editValue as IList<Table>;
                object[] items = new object[list.Count];
                int index = 0;
                foreach (Table item in list)
                {
                    items[index] = item;
                    index++;
                }
                return items;
            }
            return base.GetItems(editValue);
        }

        #endregion
    }
}

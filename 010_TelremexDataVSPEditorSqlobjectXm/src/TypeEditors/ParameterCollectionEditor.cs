/*
 * ParameterCollectionEditor is a collection editor for Parameter items that refuses removal and
 * multiple selection. It makes new items of type Parameter, shows each item by its Name and lists
 * the items from any IList<Parameter> it is given.
 */
using System;
using System.Collections.Generic;

namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    /// <summary>
    /// Parameter集合编辑器：数据库过程与函数的参数，只读浏览。
    /// </summary>
    public class ParameterCollectionEditor : CollectionEditorBase
    {
        public ParameterCollectionEditor(Type type)
            : base(type, true)
        {
        }

        protected override bool CanRemoveInstance(object value)
        {
            // Every item is refused, so no parameter can be removed through the editor.
            return false;
        }

        protected override bool CanSelectMultipleInstances()
        {
            return false;
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(Parameter);
        }

        protected override string GetDisplayText(object value)
        {
            if (value is Parameter)
            {
                return ((Parameter)value).Name;
            }
            // An item that is not a Parameter shows its own ToString text.
            return value.ToString();
        }

        protected override object[] GetItems(object editValue)
        {
            // Only an IList<Parameter> is copied here. Any other value falls through to the base
            // class.
            if (editValue is IList<Parameter>)
            {
                IList<Parameter> list = editValue as IList<Parameter>;
                // The array is sized from Count and filled in enumeration order, so index n holds
                // the list's n-th parameter.
                object[] items = new object[list.Count];
                int index = 0;
                foreach (Parameter item in list)
                {
                    items[index] = item;
                    index++;
                }
                return items;
            }
            return base.GetItems(editValue);
        }
    }
}

/*
 * Edits a list of Function items, showing each by its Name. Items cannot be removed, and only one
 * can be selected at a time. GetItems copies any IList<Function> into an array for the form and
 * hands every other value to the base.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    public class FunctionCollectionEditor : CollectionEditorBase
    {
        #region Constructor

        public FunctionCollectionEditor(Type type)
            : base(type, true)
        {
        }

        #endregion

        #region Overrided 方法

        protected override bool CanRemoveInstance(object value)
        {
            // Removal is refused for every Function.
            return false;
        }

        protected override bool CanSelectMultipleInstances()
        {
            return false;
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(Function);
        }

        protected override string GetDisplayText(object value)
        {
            if (value is Function)
            {
                // The list shows the function's Name instead of the object's ToString text.
                return ((Function)value).Name;
            }
            return value.ToString();
        }

        protected override object[] GetItems(object editValue)
        {
            // Copies the list in its current order into a new array of the same length; values
            // that are not IList<Function> go to the base.
            if (editValue is IList<Function>)
            {
                IList<Function> list = editValue as IList<Function>;
                object[] items = new object[list.Count];
                int index = 0;
                foreach (Function item in list)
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

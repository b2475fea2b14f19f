/*
 * Four property-grid collection editors, for function, table, table-procedure-reference and
 * parameter lists, built on one pattern. GetItems copies the typed list into an object array for
 * the dialog, in list order. SetItems writes the dialog's array back into the same list object and
 * returns it. In the first three editors, GetObjectsFromInstance stamps an item with a name built
 * from a per-class static counter. The function and table editors rebuild their lists to match the
 * dialog, and the procedure-reference editor only appends. The parameter editor forbids removal
 * and leaves writing back to the base class.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Design;
using System.Drawing.Design;

using Telremex.Data.VSPEditor.SqlobjectXml.Controls;
using System.Collections.Generic;

namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    public class FunctionObjectCollectionEditor : CollectionEditorBase
    {
        /// <summary>
        /// Static, so the FunctionObject0, FunctionObject1 sequence is shared by all instances of
        /// this editor and is not reset between dialogs.
        /// </summary>
        private static int iMaxFOItemNo;

        public FunctionObjectCollectionEditor(Type type)
            : base(type, true)
        {
        }

        protected override object CreateInstance(Type itemType)
        {
            return base.CreateInstance(itemType);
        }

        protected override bool CanRemoveInstance(object value)
        {
            return true;
        }

        protected override bool CanSelectMultipleInstances()
        {
            return false;
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(FunctionObject);
        }

        protected override string GetDisplayText(object value)
        {
            if (value is FunctionObject)
            {
                // Items are listed by TypeName. Objects of any other type show their ToString
                // text.
                return (value as FunctionObject).TypeName;
            }
            return value.ToString();
        }

        protected override object[] GetItems(object editValue)
        {
            // Any IList<FunctionObject> is copied element by element in list order, and an empty
            // list yields an empty array. Other values fall back to the base.
            if (editValue is IList<FunctionObject>)
            {
                IList<FunctionObject> list = editValue as IList<FunctionObject>;
                object[] items = new object[list.Count];
                int i = 0;

                foreach (FunctionObject vcon in list)
                {
                    items[i] = vcon;
                    i++;
                }
                return items;
            }
            return base.GetItems(editValue);
        }

        /// <summary>
        /// The list is refilled in the order of value, so an item missing from value is removed,
        /// and an item is not added twice. Entries that are not FunctionObject are
        /// skipped.
        /// </summary>
        protected override object SetItems(object editValue, object[] value)
        {
            // Both branches run the same steps and differ only in the static type the calls are
            // made on. An editValue of neither type is returned untouched.
            if (editValue is FunctionObjectList)
            {
                FunctionObjectList list = editValue as FunctionObjectList;
                FunctionObject reNode = null;
                // Dropped items go through Remove, which takes them out of the group; Clear keeps
                // the group of the items that are added back.
                foreach (FunctionObject item in new List<FunctionObject>(list))
                {
                    // Walking a copy lets Remove change the list without breaking the enumeration.
                    // Array.IndexOf compares with Equals, so any item still present in value is
                    // kept.
                    if (Array.IndexOf(value, item) < 0) { list.Remove(item); }
                }
                // After the removals only the kept items remain, and clearing then re-adding puts
                // them in the dialog's order. Example: for list [A,B,C] and value [C,A], B is
                // removed, the list is cleared, then C and A are added, giving [C,A].
                list.Clear();

                foreach (object obj in value)
                {
                    if (obj is FunctionObject)
                    {
                        reNode = obj as FunctionObject;
                        // The Contains check keeps an object that appears twice in value from
                        // being added twice.
                        if (!list.Contains(reNode))
                        {
                            list.Add(reNode);
                        }
                    }
                }
            }
            else if (editValue is IList<FunctionObject>)
            {
                IList<FunctionObject> list = editValue as IList<FunctionObject>;
                FunctionObject reNode = null;
                // The same removal, clear and re-add steps apply to a plain IList<FunctionObject>.
                foreach (FunctionObject item in new List<FunctionObject>(list))
                {
                    if (Array.IndexOf(value, item) < 0) { list.Remove(item); }
                }
                list.Clear();

                foreach (object obj in value)
                {
                    if (obj is FunctionObject)
                    {
                        reNode = obj as FunctionObject;
                        if (!list.Contains(reNode))
                        {
                            list.Add(reNode);
                        }
                    }
                }
            }

            return editValue;
        }

        protected override IList GetObjectsFromInstance(object instance)
        {
            if (instance is FunctionObject)
            {
                FunctionObject item = instance as FunctionObject;
                // Replaces the item's TypeName with the next counter value, for example
                // FunctionObject0 and then FunctionObject1.
                item.TypeName = "FunctionObject" + iMaxFOItemNo++.ToString();
            }
            return base.GetObjectsFromInstance(instance);
        }
    }

    public class TableObjectCollectionEditor : CollectionEditorBase
    {
        /// <summary>
        /// Static counter shared by every instance of this editor and never reset. It feeds the
        /// TableObject0, TableObject1 names.
        /// </summary>
        private static int iMaxTOItemNo;

        public TableObjectCollectionEditor(Type type)
            : base(type, true)
        {
        }

        protected override object CreateInstance(Type itemType)
        {
            return base.CreateInstance(itemType);
        }

        protected override bool CanRemoveInstance(object value)
        {
            return true;
        }

        protected override bool CanSelectMultipleInstances()
        {
            return false;
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(TableObject);
        }

        protected override string GetDisplayText(object value)
        {
            if (value is TableObject)
            {
                return (value as TableObject).TypeName;
            }
            return value.ToString();
        }

        protected override object[] GetItems(object editValue)
        {
            // The list is copied to an array in list order. Non-list values are handled by the
            // base.
            if (editValue is IList<TableObject>)
            {
                IList<TableObject> list = editValue as IList<TableObject>;
                object[] items = new object[list.Count];
                int i = 0;

                foreach (TableObject vcon in list)
                {
                    items[i] = vcon;
                    i++;
                }
                return items;
            }
            return base.GetItems(editValue);
        }

        /// <summary>
        /// Same as the function editor: the list is refilled in the order of value, so an item
        /// missing from value is removed; non-TableObject entries are ignored.
        /// </summary>
        protected override object SetItems(object editValue, object[] value)
        {
            if (editValue is TableObjectList)
            {
                TableObjectList list = editValue as TableObjectList;
                TableObject reNode = null;
                foreach (TableObject item in new List<TableObject>(list))
                {
                    if (Array.IndexOf(value, item) < 0) { list.Remove(item); }
                }
                // Example: list [T1,T2] with value [T2,T3] removes T1, clears, then adds T2 and
                // T3, giving [T2,T3].
                list.Clear();

                foreach (object obj in value)
                {
                    if (obj is TableObject)
                    {
                        reNode = obj as TableObject;
                        if (!list.Contains(reNode))
                        {
                            list.Add(reNode);
                        }
                    }
                }
            }
            else if (editValue is IList<TableObject>)
            {
                IList<TableObject> list = editValue as IList<TableObject>;
                TableObject reNode = null;
                foreach (TableObject item in new List<TableObject>(list))
                {
                    if (Array.IndexOf(value, item) < 0) { list.Remove(item); }
                }
                list.Clear();

                foreach (object obj in value)
                {
                    if (obj is TableObject)
                    {
                        reNode = obj as TableObject;
                        if (!list.Contains(reNode))
                        {
                            list.Add(reNode);
                        }
                    }
                }
            }

            return editValue;
        }

        protected override IList GetObjectsFromInstance(object instance)
        {
            if (instance is TableObject)
            {
                TableObject item = instance as TableObject;
                // Overwrites TypeName on each call, so the counter advances even if the name is
                // later changed.
                item.TypeName = "TableObject" + iMaxTOItemNo++.ToString();
            }
            return base.GetObjectsFromInstance(instance);
        }
    }

    public class TableProcedureReferenceCollectionEditor : CollectionEditorBase
    {
        /// <summary>
        /// Static and shared across instances. It numbers the TableProcedureReference0,
        /// TableProcedureReference1 names.
        /// </summary>
        private static int iMaxTPReferenceNo;

        public TableProcedureReferenceCollectionEditor(Type type)
            : base(type, true)
        {
        }

        protected override object CreateInstance(Type itemType)
        {
            return base.CreateInstance(itemType);
        }

        protected override bool CanRemoveInstance(object value)
        {
            return true;
        }

        protected override bool CanSelectMultipleInstances()
        {
            return false;
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(TableProcedureReference);
        }

        protected override string GetDisplayText(object value)
        {
            if (value is TableProcedureReference)
            {
                // Items are shown by PropertyName, and other objects by ToString.
                return (value as TableProcedureReference).PropertyName;
            }
            return value.ToString();
        }

        protected override object[] GetItems(object editValue)
        {
            if (editValue is IList<TableProcedureReference>)
            {
                IList<TableProcedureReference> list = editValue as IList<TableProcedureReference>;
                object[] items = new object[list.Count];
                int i = 0;

                foreach (TableProcedureReference vcon in list)
                {
                    items[i] = vcon;
                    i++;
                }
                return items;
            }
            return base.GetItems(editValue);
        }

        protected override object SetItems(object editValue, object[] value)
        {
            // Unlike the function and table editors, nothing is removed or reordered. Items
            // already in the list stay in place, and only items from value not yet present are
            // appended. Example: list [A,B] with value [B,C] becomes [A,B,C].
            if (editValue is MultiResultsTableList)
            {
                MultiResultsTableList list = editValue as MultiResultsTableList;
                TableProcedureReference reNode = null;

                foreach (object obj in value)
                {
                    if (obj is TableProcedureReference)
                    {
                        reNode = obj as TableProcedureReference;
                        if (!list.Contains(reNode))
                        {
                            list.Add(reNode);
                        }
                    }
                }
            }
            else if (editValue is IList<TableProcedureReference>)
            {
                IList<TableProcedureReference> list = editValue as IList<TableProcedureReference>;
                TableProcedureReference reNode = null;

                foreach (object obj in value)
                {
                    if (obj is TableProcedureReference)
                    {
                        reNode = obj as TableProcedureReference;
                        if (!list.Contains(reNode))
                        {
                            list.Add(reNode);
                        }
                    }
                }
            }

            return editValue;
        }

        protected override IList GetObjectsFromInstance(object instance)
        {
            if (instance is TableProcedureReference)
            {
                TableProcedureReference item = instance as TableProcedureReference;
                // Assigns PropertyName, rather than TypeName, from the shared counter.
                item.PropertyName = "TableProcedureReference" + iMaxTPReferenceNo++.ToString();
            }
            return base.GetObjectsFromInstance(instance);
        }
    }

    public class ParameterObjectCollectionEditor : CollectionEditorBase
    {
        public ParameterObjectCollectionEditor(Type type)
            : base(type, true)
        {
        }

        protected override bool CanRemoveInstance(object value)
        {
            // Returning false keeps the collection dialog from deleting any parameter.
            return false;
        }

        protected override bool CanSelectMultipleInstances()
        {
            return false;
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(ParameterObject);
        }

        protected override string GetDisplayText(object value)
        {
            if (value is ParameterObject)
            {
                return (value as ParameterObject).PropertyName;
            }
            return value.ToString();
        }

        protected override object[] GetItems(object editValue)
        {
            // Parameters are copied to the dialog in list order. With no SetItems override here,
            // writing back is done by the base.
            if (editValue is IList<ParameterObject>)
            {
                IList<ParameterObject> list = editValue as IList<ParameterObject>;
                object[] items = new object[list.Count];
                int i = 0;

                foreach (ParameterObject vcon in list)
                {
                    items[i] = vcon;
                    i++;
                }
                return items;
            }
            return base.GetItems(editValue);
        }
    }
}

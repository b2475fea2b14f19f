/*
 * Edits a list of ProcedureObject items, showing each by its TypeName. GetObjectsFromInstance
 * gives each instance the base hands it a generated TypeName taken from a static counter. SetItems
 * reconciles the target list with the edited array. It first drops entries missing from the array,
 * then appends array entries not yet in the list. The ProcedureObjectList branch and the general
 * IList<ProcedureObject> branch run the same steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    public class ProcedureObjectCollectionEditor : CollectionEditorBase
    {
        /// <summary>
        /// Static, so one counter is shared by every editor instance and every edit; nothing here
        /// resets it, so names keep rising: ProcedureObject0, then ProcedureObject1, and so on.
        /// </summary>
        private static int count;

        #region Constructor

        public ProcedureObjectCollectionEditor(Type type)
            : base(type, true)
        {
        }
        #endregion

        #region Overrided 方法

        protected override object CreateInstance(Type itemType)
        {
            // Creation is left entirely to the base.
            return base.CreateInstance(itemType);
        }

        /// <summary>
        /// Removal is allowed here; SetItems drops items that are no longer in the edited array.
        /// </summary>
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
            return typeof(ProcedureObject);
        }

        protected override string GetDisplayText(object value)
        {
            if (value is ProcedureObject)
            {
                // Shows TypeName, the value GetObjectsFromInstance assigns.
                return ((ProcedureObject)value).TypeName;
            }
            return value.ToString();
        }

        protected override object[] GetItems(object editValue)
        {
            // Copies the list in its current order into a new array; values that are not
            // IList<ProcedureObject> go to the base.
            if (editValue is IList<ProcedureObject>)
            {
                IList<ProcedureObject> list = editValue as IList<ProcedureObject>;
                object[] items = new object[list.Count];
                int index = 0;
                foreach (ProcedureObject item in list)
                {
                    items[index] = item;
                    index++;
                }
                return items;
            }
            return base.GetItems(editValue);
        }

        protected override object SetItems(object editValue, object[] value)
        {
            // Items no longer in the array are removed; items not already in the list are
            // appended; existing order is kept and duplicates are skipped.
            if (editValue is ProcedureObjectList)
            {
                ProcedureObjectList list = editValue as ProcedureObjectList;
                // Removal runs before appending, so new items land after the kept ones. For
                // example, list [A,B,C] with array [C,D,A] loses B to give [A,C], then gains D to
                // give [A,C,D]; the form's order is not applied.
                RemoveMissingItems(list, value);
                ProcedureObject proceduceObject = null;
                foreach (object item in value)
                {
                    if (item is ProcedureObject)
                    {
                        proceduceObject = item as ProcedureObject;
                        // Contains keeps an item already in the list from being added twice;
                        // entries in the array that are not ProcedureObject are skipped.
                        if (!list.Contains(proceduceObject)) {
                            list.Add(proceduceObject);
                        }
                    }
                }
            }
            else if (editValue is IList<ProcedureObject>)
            {
                IList<ProcedureObject> list = editValue as IList<ProcedureObject>;
                RemoveMissingItems(list, value);
                ProcedureObject proceduceObject = null;
                foreach (object item in value)
                {
                    if (item is ProcedureObject)
                    {
                        proceduceObject = item as ProcedureObject;
                        if (!list.Contains(proceduceObject)) {
                            list.Add(proceduceObject);
                        }
                    }
                }
            }
            // An editValue that is neither list kind is returned unchanged.
            return editValue;
        }

        /// <summary>
        /// Remove goes through the group list, so a dropped procedure also leaves its group.
        /// </summary>
        private static void RemoveMissingItems(IList<ProcedureObject> list, object[] value)
        {
            // Walks backward so that removing list[i] only shifts entries that were already
            // checked. Array.IndexOf compares with Equals against the edited array.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (Array.IndexOf(value, list[i]) < 0)
                {
                    list.Remove(list[i]);
                }
            }
        }

        protected override IList GetObjectsFromInstance(object instance)
        {
            if (instance is ProcedureObject)
            {
                ProcedureObject obj = instance as ProcedureObject;
                // Overwrites any existing TypeName each time the base asks for this instance's
                // objects, and the counter advances every time.
                obj.TypeName = "ProcedureObject" + count.ToString();
                count++;
            }

            return base.GetObjectsFromInstance(instance);
        }
        
        #endregion
    }
}

/*
 * Edits a table's list of relation items in a property-grid collection dialog. EditValue runs
 * first. It records the owning table and the list, taking the table from the grid's selected
 * instance or else from the list's OwnerTable, and it sets the read-only flag. Items added in the
 * dialog get that table as their parent in CreateInstance and a generated name in
 * GetObjectsFromInstance. GetItems hands the list to the dialog as an array, and SetItems writes
 * the dialog's array back through ListSynchronizer, making a list when the edited value is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    /// <summary>
    /// 關聯物件集合(RelationObjectBase)編輯
    /// (RelationObject、UserRelationObject)
    /// </summary>
    public class RelationObjectCollectionEditor : CollectionEditorBase
    {
        /// <summary>
        /// Static, so the count is shared by every instance of this editor and never reset. The
        /// first named item becomes Relation0, the next Relation1, and numbers are not reused after
        /// removals.
        /// </summary>
        private static int iMaxRelItemIndex;

        /// <summary>
        /// Set by EditValue and read by CreateInstance, so it must be filled before the dialog adds
        /// items.
        /// </summary>
        private TableObject currentTableObject = null;

        /// <summary>
        /// Holds the list last seen by EditValue or GetItems. SetItems falls back to it when it is
        /// handed a null value.
        /// </summary>
        private RelationObjectList relList = null;

        public RelationObjectCollectionEditor(Type type)
            : base(type, false)
        {
            
        }

        protected override CollectionEditor.CollectionForm CreateCollectionForm()
        {
            return base.CreateCollectionForm();
        }

        protected override object CreateInstance(Type itemType)
        {
            // Without an owning table the new item is returned as the base made it, with no parent
            // set.
            if (currentTableObject != null)
            {
                object res = base.CreateInstance(itemType);
                if (res is RelationObjectBase)
                {
                    (res as RelationObjectBase).ParentTableObject = currentTableObject;
                }
                return res;
            }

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
            return typeof(RelationObject);
        }

        /// <summary>
        /// 可供新增物件集合需使用之類型集合
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            // Both types are returned, so adding an item offers a choice between a RelationObject
            // and a UserRelationObject.
            Type[] types = new Type[2];

            types[0] = typeof(RelationObject);
            types[1] = typeof(UserRelationObject);

            return types;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The owner fields are cleared first, so an edit does not keep the table or list of an
            // earlier one.
            currentTableObject = null;
            relList = null;
            if (context != null && context.Instance is TableObject)
            {
                currentTableObject = context.Instance as TableObject;
            }

            if (value is RelationObjectList)
            {
                relList = value as RelationObjectList;

                // The grid's selected TableObject takes precedence. OwnerTable is only a fallback
                // when the grid instance is not a TableObject.
                if (currentTableObject == null && relList.OwnerTable != null)
                {
                    currentTableObject = relList.OwnerTable;
                }
            }

            // The list is read-only when an owning table is known and its IsNoMappingTable is
            // false. When no table was found, the list stays editable.
            _readOnly = (currentTableObject != null) && !currentTableObject.IsNoMappingTable;
            
            return base.EditValue(context, provider, value);
        }

        protected override string GetDisplayText(object value)
        {
            if (value is RelationObjectBase)
            {
                return (value as RelationObjectBase).PropertyName;
            }
            return value.ToString();
        }

        protected override object[] GetItems(object editValue)
        {
            // Capturing the list here as well lets a later SetItems with a null value write into
            // it.
            if (editValue is RelationObjectList)
            {
                relList = editValue as RelationObjectList;
            }

            if (editValue is IList<RelationObjectBase>)
            {
                IList<RelationObjectBase> list = editValue as IList<RelationObjectBase>;
                object[] items = new object[list.Count];
                int i = 0;

                // Items are copied in list order. An empty list gives an empty array, and values
                // that are not IList<RelationObjectBase> go to the base.
                foreach (RelationObjectBase vcon in list)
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
            if (editValue is RelationObjectList)
            {
                ReadOnlyPropertyHelpers.ListSynchronizer.Synchronize<RelationObjectBase>(editValue as RelationObjectList, value);
            }
            else if (editValue is IList<RelationObjectBase>)
            {
                ReadOnlyPropertyHelpers.ListSynchronizer.Synchronize<RelationObjectBase>(editValue as IList<RelationObjectBase>, value);
            }
            else if (editValue == null)
            {
                // A null value reuses the list captured earlier, so items return to that list. A
                // new empty list is made only when none was captured.
                if (relList == null)
                {
                    editValue = relList = new RelationObjectList();
                }
                else
                {
                    editValue = relList;
                }

                ReadOnlyPropertyHelpers.ListSynchronizer.Synchronize<RelationObjectBase>(editValue as RelationObjectList, value);
            }

            return editValue;
        }

        protected override IList GetObjectsFromInstance(object instance)
        {
            if (instance is RelationObjectBase)
            {
                RelationObjectBase relObj = instance as RelationObjectBase;
                // Each call overwrites the item's existing name and advances the shared counter.
                relObj.PropertyName = "Relation" + iMaxRelItemIndex++.ToString();
            }
            return base.GetObjectsFromInstance(instance);
        }
    }

}

/*
 * Edits lists of ColumnObject that belong to a table, to table-function columns or to
 * single-result columns. EditValue first works out the owner, from the grid's edited instance or
 * else from the list itself. That owner decides whether editing is allowed and is assigned to each
 * column created during the edit. New columns get generated names from a static counter. Accepted
 * changes are written back by synchronizing the edited list in place.
 */
namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    using Telremex.Data;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Runtime.CompilerServices;

    public class ColumnObjectCollectionEditor : CollectionEditorBase
    {
        /// <summary>
        /// Shared by all instances of this editor, so generated names keep counting up across edits
        /// and lists.
        /// </summary>
        private static int _columnCounter;

        private SingleResultColumnObjectList _singleResultColumnList;

        private SingleResultColumns _singleResultColumns;

        private TableObject _tableObject;

        private ColumnObjectList _columnList;

        private TableFunctionColumnObjectList _tableFunctionColumnList;

        private TableFunctionColumns _tableFunctionColumns;

        public ColumnObjectCollectionEditor(Type type) : base(type, false)
        {
        }

        /// <summary>
        /// Creates the column through the base editor, then attaches the owner found by EditValue.
        /// </summary>
        protected override object CreateInstance(Type itemType)
        {
            object obj2 = base.CreateInstance(itemType);
            if (obj2 is ColumnObject)
            {
                // Only one owner is assigned, checked in this order; a table wins if several owner
                // fields were set during this edit.
                if (this._tableObject != null)
                {
                    ((ColumnObject) obj2).OwnerTableObject = this._tableObject;
                }
                else if (this._tableFunctionColumns != null)
                {
                    ((ColumnObject) obj2).OwnerTableFunctionObject = this._tableFunctionColumns;
                }
                else if (this._singleResultColumns != null)
                {
                    ((ColumnObject) obj2).OwnerSingleResultObject = this._singleResultColumns;
                }
            }
            return obj2;
        }

        protected override bool CanRemoveInstance(object value)
        {
            return true;
        }

        /// <summary>
        /// Only one column can be selected in the form at a time.
        /// </summary>
        protected override bool CanSelectMultipleInstances()
        {
            return false;
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(ColumnObject);
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            this._tableObject = null;
            this._tableFunctionColumns = null;
            this._singleResultColumns = null;
            // The instance being edited in the grid wins; the list's own owner is used only when
            // it gave none.
            if ((context != null) && (context.Instance is TableObject))
            {
                this._tableObject = context.Instance as TableObject;
            }
            else if ((context != null) && (context.Instance is TableFunctionColumns))
            {
                this._tableFunctionColumns = context.Instance as TableFunctionColumns;
            }
            else if ((context != null) && (context.Instance is SingleResultColumns))
            {
                this._singleResultColumns = context.Instance as SingleResultColumns;
            }
            // Owner fields are cleared at the start of each edit, so an editor instance reused for
            // another property does not keep an owner from an earlier edit.
            if (value is ColumnObjectList)
            {
                this._columnList = value as ColumnObjectList;
                if (this._tableObject == null)
                {
                    this._tableObject = this._columnList.OwnerTable;
                }
            }
            else if (value is TableFunctionColumnObjectList)
            {
                this._tableFunctionColumnList = value as TableFunctionColumnObjectList;
                if (this._tableFunctionColumns == null)
                {
                    this._tableFunctionColumns = this._tableFunctionColumnList.parentColumns;
                }
            }
            else if (value is SingleResultColumnObjectList)
            {
                this._singleResultColumnList = value as SingleResultColumnObjectList;
                if (this._singleResultColumns == null)
                {
                    this._singleResultColumns = this._singleResultColumnList.AttachedTable;
                }
            }
            // Only table columns stay editable; table-function and single-result columns open
            // read-only. This is set before the base edit so CreateCollectionForm sees the current
            // value.
            this._readOnly = (this._tableFunctionColumns != null) || (this._singleResultColumns != null);
            return base.EditValue(context, provider, value);
        }

        protected override string GetDisplayText(object value)
        {
            // Columns are listed by PropertyName; any other item uses ToString.
            if (value is ColumnObject)
            {
                return ((ColumnObject) value).PropertyName;
            }
            return value.ToString();
        }

        /// <summary>
        /// Remembers the edited list by its concrete type, then copies any
        /// IList&lt;ColumnObject&gt; into an array in list order.
        /// </summary>
        protected override object[] GetItems(object editValue)
        {
            if (editValue is ColumnObjectList)
            {
                this._columnList = editValue as ColumnObjectList;
            }
            else if (editValue is TableFunctionColumnObjectList)
            {
                this._tableFunctionColumnList = editValue as TableFunctionColumnObjectList;
            }
            else if (editValue is SingleResultColumnObjectList)
            {
                this._singleResultColumnList = editValue as SingleResultColumnObjectList;
            }
            if (editValue is IList<ColumnObject>)
            {
                IList<ColumnObject> list = editValue as IList<ColumnObject>;
                object[] objArray = new object[list.Count];
                int num = 0;
                foreach (ColumnObject obj2 in list)
                {
                    objArray[num] = obj2;
                    num++;
                }
                return objArray;
            }
            return base.GetItems(editValue);
        }

        protected override IList GetObjectsFromInstance(object instance)
        {
            // Each new column gets a unique default name. For example, with the counter at 3 the
            // column becomes "ColumnObject3" and the counter moves to 4.
            if (instance is ColumnObject)
            {
                ColumnObject obj2 = instance as ColumnObject;
                obj2.PropertyName = "ColumnObject" + _columnCounter.ToString();
                _columnCounter++;
            }
            return base.GetObjectsFromInstance(instance);
        }

        /// <summary>
        /// Synchronizes the existing list with the form's items instead of replacing it, and
        /// returns the same list object, so the owner's property keeps its reference. Values that
        /// are not a ColumnObject list come back unchanged.
        /// </summary>
        protected override object SetItems(object editValue, object[] value)
        {
            if (editValue is ColumnObjectList)
            {
                ReadOnlyPropertyHelpers.ListSynchronizer.Synchronize<ColumnObject>(editValue as ColumnObjectList, value);
            }
            else if (editValue is TableFunctionColumnObjectList)
            {
                ReadOnlyPropertyHelpers.ListSynchronizer.Synchronize<ColumnObject>(editValue as TableFunctionColumnObjectList, value);
            }
            else if (editValue is SingleResultColumnObjectList)
            {
                ReadOnlyPropertyHelpers.ListSynchronizer.Synchronize<ColumnObject>(editValue as SingleResultColumnObjectList, value);
            }
            else if (editValue is IList<ColumnObject>)
            {
                ReadOnlyPropertyHelpers.ListSynchronizer.Synchronize<ColumnObject>(editValue as IList<ColumnObject>, value);
            }
            return editValue;
        }
    }
}

/*
 * Edits the list of ColumnPair items that belongs to a relation object. EditValue records the
 * relation and the list in fields before the base editor runs, so the later overrides in the same
 * edit can use them. The relation comes from the context instance, or else from the list's
 * ParentRelation. CreateInstance links each new ColumnPair to that relation, and GetItems copies
 * the list into an array for the form. SetItems writes the edited array back through
 * ListSynchronizer, reusing or creating a ColumnObjectPairList when it is given null.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;


namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    /// <summary>
    /// ColumnPair集合编辑器。
    /// </summary>
    public class ColumnObjectPairCollectionEditor : CollectionEditorBase
    {
        /// <summary>
        /// Relation for the current edit; CreateInstance assigns it to each new ColumnPair.
        /// </summary>
        private RelationObjectBase relationObject;
        /// <summary>
        /// List for the current edit, set by EditValue or GetItems; SetItems falls back to it when
        /// it is passed null.
        /// </summary>
        private ColumnObjectPairList editValue;

        #region Constructor

        /// <summary>
        /// 初始化一个新的ColumnObjectPairCollectionEditor实例。
        /// </summary>
        public ColumnObjectPairCollectionEditor(Type type)
            : base(type, false)
        {
        }

        #endregion

        #region Overrided 方法

        /// <summary>
        /// 创建用于编辑集合对象的集合窗体。
        /// </summary>
        /// <returns>新CollectionForm实例。</returns>
        protected override CollectionEditor.CollectionForm CreateCollectionForm()
        {
            return base.CreateCollectionForm();
        }

        /// <summary>
        /// 创建将在编辑器中编辑的对象数组，返回的数组将被显示在窗体列表框中。
        /// </summary>
        /// <param name="itemType">要创建的集合成员的类型，指定System.Type的实例。</param>
        /// <returns>创建的对象实例。</returns>
        protected override object CreateInstance(Type itemType)
        {
            // With no relation, items come from the base unchanged. With a relation, a created
            // ColumnPair is linked to it before the form shows it.
            if (this.relationObject != null)
            {
                object obj = base.CreateInstance(itemType);
                if (obj is ColumnPair)
                {
                    ((ColumnPair)obj).RelationObject = this.relationObject;
                }
                return obj;
            }
            else
            {
                return base.CreateInstance(itemType);
            }
        }

        protected override bool CanRemoveInstance(object value)
        {
            // Every pair may be removed from the form.
            return true;
        }

        protected override bool CanSelectMultipleInstances()
        {
            // Only one pair can be selected at a time.
            return false;
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(ColumnPair);
        }

        protected override Type[] CreateNewItemTypes()
        {
            // ColumnPair is the only type offered when adding an item.
            Type[] types = new Type[1];
            types[0] = typeof(ColumnPair);
            return types;
        }

        /// <summary>
        /// 通过使用已编辑为集合的CollectionForm实例指定的值，返回集合项。
        /// </summary>
        /// <param name="value">集合项，即当上值显示在窗体上。如果没有对象集合，则为null。</param>
        /// <returns>一个对象，表示已编辑的值。</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // These fields are cleared at the start of each edit, then set from the context
            // instance and the edited value.
            relationObject = null;
            editValue = null;
            if (context != null && context.Instance is RelationObjectBase)
            {
                relationObject = context.Instance as RelationObjectBase;
            }

            // The context instance's relation takes precedence; ParentRelation is read only when
            // the context instance is not a RelationObjectBase.
            if (value is ColumnObjectPairList)
            {
                editValue = value as ColumnObjectPairList;
                if (relationObject == null)
                {
                    relationObject = editValue.ParentRelation;
                }
            }
            // True only for a UserRelationObject relation; false when no relation was found, since
            // null fails the type test.
            _readOnly = relationObject is UserRelationObject;

            return base.EditValue(context, provider, value);
        }

        /// <summary>
        /// 在创建列表项以显示在集合编辑器中时，将转换类型到一个可显示的字符串。
        /// </summary>
        /// <param name="value">要显示的对象。</param>
        /// <returns>表示列表项对象的字符串值。</returns>
        protected override string GetDisplayText(object value)
        {
            // A RelationObjectBase shows its PropertyName; anything else shows its ToString text.
            if (value is RelationObjectBase)
            {
                return ((RelationObjectBase)value).PropertyName;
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
            if (editValue is ColumnObjectPairList)
            {
                // Kept so that a later SetItems call passed null writes into this same list.
                this.editValue = editValue as ColumnObjectPairList;
            }

            // Any IList<ColumnPair> is copied into a new array in list order; other values are
            // handled by the base.
            if (editValue is IList<ColumnPair>)
            {
                IList<ColumnPair> list = editValue as IList<ColumnPair>;
                object[] items = new object[list.Count];
                int index = 0;
                foreach (ColumnPair item in list)
                {
                    items[index] = item;
                    index++;
                }
                return items;
            }

            return base.GetItems(editValue);
        }

        /// <summary>
        /// 设置提供的数组中的值到当前编辑对象中。
        /// </summary>
        /// <param name="editValue">当前编辑列的值。</param>
        /// <param name="value">作为项值的对象数组。</param>
        /// <returns></returns>
        protected override object SetItems(object editValue, object[] value)
        {
            // Three cases are handled: an existing ColumnObjectPairList, any other
            // IList<ColumnPair>, or null. Any other non-null value is returned without changes.
            if (editValue is ColumnObjectPairList)
            {
                ReadOnlyPropertyHelpers.ListSynchronizer.Synchronize<ColumnPair>(editValue as ColumnObjectPairList, value);
            }
            else if (editValue is IList<ColumnPair>)
            {
                ReadOnlyPropertyHelpers.ListSynchronizer.Synchronize<ColumnPair>(editValue as IList<ColumnPair>, value);
            }
            else if (editValue == null)
            {
                if (this.editValue == null)
                {
                    // The new list is stored in the field, so repeated SetItems calls in the same
                    // edit fill one list instead of creating several.
                    editValue = this.editValue = new ColumnObjectPairList();
                }
                else
                {
                    editValue = this.editValue;
                }
                ReadOnlyPropertyHelpers.ListSynchronizer.Synchronize<ColumnPair>(editValue as ColumnObjectPairList, value);
            }
            return editValue;
        }
        
        #endregion
    }
}

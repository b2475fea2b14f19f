/*
 * Keeps an ordered list of ParameterObject items tied to one FunctionObject owner. Adding or
 * inserting an item sets its Function to the owner, and removing it sets Function to null. Each
 * successful change calls the owner's NotifyGroupChanged with "Items" when an owner is set. For
 * property grids it implements ICustomTypeDescriptor: most queries go to TypeDescriptor's default
 * handling, but the list's properties are one ParameterObjectPropertyDescriptor per item index.
 * OnNotifyItem and ClearItem attach or detach all items in bulk without calling
 * NotifyGroupChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;
using Telremex.Data.VSPEditor.SqlobjectXml.PropertyDescriptors;
using Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    [DefaultProperty("Count")]
    [Editor(typeof(ParameterObjectCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(FuncParameterObjectListConverter))]
    public class FuncParameterObjectList : Telremex.Collections.Generic.NotifyCollection<ParameterObject>, IList<ParameterObject>, ICustomTypeDescriptor
    {
        // Fields
        internal const string DESC_FUNC_PARAM_COLLECTION
            = "Function's parameter-properties";

        /// <summary>
        /// Null when the parameterless constructor is used; items then get a null Function and no
        /// change notifications are sent.
        /// </summary>
        internal FunctionObject _owner;

        #region Constructor - FuncParameterObjectList

        public FuncParameterObjectList()
        {}

        public FuncParameterObjectList(FunctionObject owner)
        {
            this._owner = owner;
        }

        #endregion // Constructor - FuncParameterObjectList

        // IList/ICollection members

        public void Add(ParameterObject item)
        {
            // A null item is ignored: nothing is added and no notification is sent.
            if (item != null)
            {
                // The item's Function is set before it enters the base list; with no owner this
                // assigns null.
                item.Function = this._owner;
                base.Add(item);

                if (this._owner != null)
                    this._owner.NotifyGroupChanged(this, "Items");
            }   // end if
        }   // Add()

        public void Insert(int index, ParameterObject item)
        {
            if (item != null)
            {
                item.Function = this._owner;
                base.Insert(index, item);

                if (this._owner != null)
                    this._owner.NotifyGroupChanged(this, "Items");
            }   // end if
        }   // Insert()

        public bool Remove(ParameterObject item)
        {
            // The item is detached and the owner notified only when the base removal succeeds; an
            // item not in the list returns false with no side effects.
            if (base.Remove(item))
            {
                item.Function = null;

                if (this._owner != null)
                    this._owner.NotifyGroupChanged(this, "Items");

                return true;
            }   // end if

            return false;
        }   // Remove()

        public void RemoveAt(int index)
        {
            // The item is fetched before removal because after base.RemoveAt the index no longer
            // refers to it; a null entry at that index leaves the list unchanged.
            ParameterObject param = this[index];

            if (param != null)
            {
                base.RemoveAt(index);
                param.Function = null;

                if (this._owner != null)
                    this._owner.NotifyGroupChanged(this, "Items");
            }   // end if
        }   // RemoveAt()

        /// <summary>
        /// Reassigns the current owner to every item already in the list, without calling
        /// NotifyGroupChanged.
        /// </summary>
        internal void OnNotifyItem()
        {
            foreach (ParameterObject item in this)
            {
                item.Function = this._owner;
            }   // loop
        }   // OnNotifyItem()

        /// <summary>
        /// Clears Function on every item but leaves the items in the list.
        /// </summary>
        internal void ClearItem()
        {
            foreach (ParameterObject item in this)
            {
                item.Function = null;
            }   // loop
        }   // ClearItem()

        #region ICustomTypeDescriptor Members

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            // Passing true makes TypeDescriptor skip this custom descriptor, so the call does not
            // loop back into these methods.
            return TypeDescriptor.GetAttributes(this, true);
        }   // GetAttributes()

        string ICustomTypeDescriptor.GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }   // GetClassName()

        string ICustomTypeDescriptor.GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }   // GetComponentName()

        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }   // GetConverter()

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }   // GetDefaultEvent()

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }   // GetDefaultProperty()

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }   // GetEditor()

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }   // GetEvents()

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }   // GetEvents()

        PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            // An empty list returns null rather than an empty collection, and the attributes
            // filter is never applied.
            if (this.Count <= 0)
                return null;

            PropertyDescriptorCollection returnCollection
                = new PropertyDescriptorCollection(null);
            ParameterObjectPropertyDescriptor paramDesc = null;

            // For three items, descriptors for indexes 0, 1 and 2 are added in that order, so each
            // grid row maps to the item's position in the list.
            for (int i = 0; i < this.Count; i++)
            {
                paramDesc = new ParameterObjectPropertyDescriptor(this, i);
                returnCollection.Add(paramDesc);
            }   // loop

            return returnCollection;
        }   // GetProperties()

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            // Uses a null filter, which gives the same result because the filter is ignored.
            return ((ICustomTypeDescriptor)this).GetProperties(null);
        }   // GetProperties()

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            // Every descriptor gets the list itself as its component, whatever descriptor is
            // passed in.
            return this;
        }   // GetPropertyOwner()

        #endregion
    }   // Class: FuncParameterObjectList
}   // Namespace: Telremex.Data.VSPEditor.SqlobjectXml

using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml.PropertyDescriptors
{
    /// <summary>
    /// Defines properties of <see cref="TableObject"/> objects for use in the property grid.
    /// </summary>
    public class TableObjectPropertyDescriptor : PropertyDescriptor
    {
        #region Member-variables

        private IList<TableObject> _objectCollection;
        private int _idx = -1;
	
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TableObjectPropertyDescriptor"/> class.
        /// </summary>
        /// <param name="coll">Collection containing <see cref="TableObject"/> entries.</param>
        /// <param name="idx">ID of the objects.</param>
        public TableObjectPropertyDescriptor(IList<TableObject> coll, Int32 idx) :
            base("#" + idx.ToString(), null)
        {
            // The list is held by reference, not copied, so adding or removing entries later
            // shifts which object this index reads.
            _objectCollection = coll;
            _idx = idx;
        }
	
	
	
        #endregion

        #region Methods

        #endregion

        #region PropertyDescriptor properties and methods

        ///<summary>
        ///Gets a collection of type <see cref="T:System.Attribute" /> containing the attributes for this member.
        ///</summary>
        ///
        ///<returns>
        ///An <see cref="T:System.ComponentModel.AttributeCollection" /> containing the attributes for this member. The default is an empty collection.
        ///</returns>
        ///<PermissionSet><IPermission class="System.Security.Permissions.ReflectionPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="MemberAccess" /></PermissionSet>
        public override AttributeCollection Attributes
        {
            // Passing null gives an empty attribute set; category, description and display name
            // come from the overrides below instead.
            get { return new AttributeCollection(null); }
        }

        ///<summary>
        ///When overridden in a derived class, indicates whether resetting the <paramref name="component" /> will change the value of the <paramref name="component" />.
        ///</summary>
        ///
        ///<returns>
        ///true if resetting the component changes its value; otherwise, false.
        ///</returns>
        ///
        ///<param name="component">The component to test for reset capability.</param>
        public override bool CanResetValue(object component)
        {
            return true;
        }

        ///<summary>
        ///When overridden in a derived class, gets the type of the component this property is bound to.
        ///</summary>
        ///
        ///<returns>
        ///A <see cref="T:System.Type" /> that represents the type of component this property is bound to. When the <see cref="M:System.ComponentModel.PropertyDescriptor.GetValue(System.Object)" /> or <see cref="M:System.ComponentModel.PropertyDescriptor.SetValue(System.Object,System.Object)" /> methods are invoked, the object specified might be an instance of this type.
        ///</returns>
        public override Type ComponentType
        {
            // The component type is the list's runtime type, not TableObject, because the grid
            // treats the list as the component and each entry as one of its properties.
            get { return _objectCollection.GetType(); }
        }

        /// <summary>
        /// Gets type-converter of the object.
        /// </summary>
        public override TypeConverter Converter
        {
            // A new converter is created on every read; the grid uses it to show and expand the
            // TableObject value.
            get { return (new TableObjectConverter()); }
        }

        /// <summary>
        /// When overridden in a derived class, gets the name of the category to which the member belongs, as specified in the <see cref="T:System.ComponentModel.CategoryAttribute" />.
        /// </summary>
        /// <returns>
        /// The name of the category to which this member belongs. If there is no <see cref="T:System.ComponentModel.CategoryAttribute" />, the category name is set to the default category, Misc.
        /// </returns>
        public override string Category
        {
            get
            {
                // A TableObjectList gets its own category text; any other IList of tables falls
                // into the second category.
                return ((_objectCollection as TableObjectList) != null ? "Types of tables." : "Table-types");
            }
        }

        /// <summary>
        /// Gets the name that can be displayed in a window, such as a Properties window.
        /// </summary>
        /// <returns>
        /// The name to display for the member.
        /// </returns>
        /// <PermissionSet><IPermission class="System.Security.Permissions.ReflectionPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="MemberAccess" /></PermissionSet>
        public override string DisplayName
        {
            get
            {
                // The display name is the entry's TypeName, so two entries with the same TypeName
                // look alike in the grid and differ only by Name.
                return _objectCollection[_idx].TypeName;
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets the description of the member, as specified in the <see cref="T:System.ComponentModel.DescriptionAttribute" />.
        /// </summary>
        /// <returns>
        /// The description of the member. If there is no <see cref="T:System.ComponentModel.DescriptionAttribute" />, the description is set to the default value of an empty string ("").
        /// </returns>
        public override string Description
        {
            get 
            {
                TableObject tObj = _objectCollection[_idx];
                
                // User tables have no mapping text; every other entry is expected to carry a
                // source object, since its FullName is read without a null check.
                if (tObj.IsNoMappingTable)
                {
                    return "(User-table)";
                } 
                else
                {
                    return string.Format("Mapped to {0} table.", tObj.SourceTable.FullName);
                }
            }
        }

        ///<summary>
        ///When overridden in a derived class, gets the current value of the property on a component.
        ///</summary>
        ///
        ///<returns>
        ///The value of a property for a given component.
        ///</returns>
        ///
        ///<param name="component">The component with the property for which to retrieve the value.</param>
        public override object GetValue(object component)
        {
            // The component argument is ignored; the value always comes from the list at the
            // stored index.
            return _objectCollection[_idx];
        }

        ///<summary>
        ///When overridden in a derived class, gets a value indicating whether this property is read-only.
        ///</summary>
        ///
        ///<returns>
        ///true if the property is read-only; otherwise, false.
        ///</returns>
        ///
        ///<PermissionSet><IPermission class="System.Security.Permissions.ReflectionPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="MemberAccess" /></PermissionSet>
        public override bool IsReadOnly
        {
            // The descriptor is always read-only, matching the SetValue and ResetValue bodies that
            // do nothing.
            get { return true; }
        }

        ///<summary>
        ///Gets the name of the member.
        ///</summary>
        ///
        ///<returns>
        ///The name of the member, built from its index.
        ///</returns>
        ///
        public override string Name
        {
            get { return ("#" + _idx.ToString()); }
        }

        ///<summary>
        ///When overridden in a derived class, gets the type of the property.
        ///</summary>
        ///
        ///<returns>
        ///A <see cref="T:System.Type" /> that represents the type of the property.
        ///</returns>
        ///<PermissionSet><IPermission class="System.Security.Permissions.ReflectionPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="MemberAccess" /></PermissionSet>
        public override Type PropertyType
        {
            // The property type is the entry's runtime type, so a subclass of TableObject reports
            // its own type.
            get { return _objectCollection[_idx].GetType(); }
        }

        ///<summary>
        ///When overridden in a derived class, resets the value for this property of the component to the default value.
        ///</summary>
        ///
        ///<param name="component">The component with the property value that is to be reset to the default value.</param>
        public override void ResetValue(object component)
        {
            // No implementation
        }

        ///<summary>
        ///When overridden in a derived class, indicates whether the value of this property needs to be persisted.
        ///</summary>
        ///
        ///<returns>
        ///true if the property should be persisted; otherwise, false.
        ///</returns>
        ///
        ///<param name="component">The component with the property to be examined for persistence.</param>
        public override bool ShouldSerializeValue(object component)
        {
            // Always true, so the grid always shows the value as changed from its default.
            return true;
        }

        ///<summary>
        ///When overridden in a derived class, sets the value of the component to a different value.
        ///</summary>
        ///
        ///<param name="component">The component with the property value that is to be set.</param>
        ///<param name="value">The new value.</param>
        public override void SetValue(object component, object value)
        {
            // No implementation
        }
        #endregion
    }
}

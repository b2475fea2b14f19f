/*
 * Presents one ParameterObject from a list as a read-only property-grid entry named "#" plus its
 * index. Every getter looks the element up in the stored list at call time, so the entry follows
 * the list's current contents. The element's PropertyName is the label, and the name of its mapped
 * parameter forms the description. ParameterObjectConverter controls how the returned element is
 * displayed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml.PropertyDescriptors
{
    /// <summary>
    /// Defines properties of <see cref="ParameterObject"/> objects for use in the property grid.
    /// </summary>
    public class ParameterObjectPropertyDescriptor : PropertyDescriptor
    {
        #region Member-variables

        /// <summary>
        /// Kept by reference; all values are read through it at call time rather than copied at
        /// construction.
        /// </summary>
        private IList<ParameterObject> _objectCollection;
        private int _idx = -1;

        #endregion

        #region Constructors

        /// <summary>
        /// Index 2 yields the base name "#2", the same string Name returns.
        /// </summary>
        public ParameterObjectPropertyDescriptor(IList<ParameterObject> coll, Int32 idx) :
            base("#" + idx.ToString(), null)
        {
            _objectCollection = coll;
            _idx = idx;
        }



        #endregion

        #region Methods

        #endregion

        #region PropertyDescriptor properties and methods

        public override AttributeCollection Attributes
        {
            get { return new AttributeCollection(null); }
        }


        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            // The list type stands as the component type, since entries are positions within that
            // list.
            get { return _objectCollection.GetType(); }
        }

        public override TypeConverter Converter
        {
            get { return (new ParameterObjectConverter()); }
        }

        public override string Category
        {
            get
            {
                // A FuncParameterObjectList is labelled as function parameters; any other list
                // implementation gets the column label.
                return ((_objectCollection as FuncParameterObjectList) != null ? "Function's parameter-properties" : "Column-properties");
            }
        }

        public override string DisplayName
        {
            get
            {
                return _objectCollection[_idx].PropertyName;
            }
        }

        public override string Description
        {
            get
            {
                ParameterObject param = _objectCollection[_idx];

                // This reads MappedParameter.Name with no fallback; for a parameter mapped to
                // "Id", the text is "Mapped to Id parameter.".
                return string.Format("Mapped to {0} parameter.", param.MappedParameter.Name);
            }
        }

        public override object GetValue(object component)
        {
            // The component argument is ignored, so the same element is returned for any
            // component.
            return _objectCollection[_idx];
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override string Name
        {
            get { return ("#" + _idx.ToString()); }
        }

        public override Type PropertyType
        {
            get { return _objectCollection[_idx].GetType(); }
        }

        public override void ResetValue(object component)
        {
            // No implementation
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override void SetValue(object component, object value)
        {
            // No implementation
        }
        #endregion
    }
}

/*
 * Exposes one FunctionObject from a list as a read-only entry in a property grid. The descriptor
 * keeps only the list and a position, and each getter reads the element at that position when it
 * is called. The entry's internal name is "#" plus the index, its shown name is the element's
 * TypeName, and its description comes from the mapped source function. GetValue hands the grid the
 * element itself, and FunctionObjectConverter decides how that element is shown and expanded.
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
    /// Defines properties of <see cref="FunctionObject"/> objects for use in the property grid.
    /// </summary>
    public class FunctionObjectPropertyDescriptor : PropertyDescriptor
    {
        #region Member-variables

        /// <summary>
        /// Held by reference and indexed on every access, so the entry follows whatever element
        /// sits at the index when a getter runs.
        /// </summary>
        private IList<FunctionObject> _objectCollection;
        private int _idx = -1;
	
        #endregion

        #region Constructors

        /// <summary>
        /// The base name matches Name below; for example, index 0 gives "#0". No attribute array is
        /// passed.
        /// </summary>
        public FunctionObjectPropertyDescriptor(IList<FunctionObject> coll, Int32 idx):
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
            // Empty attributes, so the grid takes category and description from the overrides
            // below rather than from attributes.
            get { return new AttributeCollection(null); }
        }


        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            // The list's runtime type is reported, because the list is the component that these
            // indexed entries belong to.
            get { return _objectCollection.GetType(); }
        }

        public override TypeConverter Converter
        {
            get { return (new FunctionObjectConverter()); }
        }

        public override string Category
        {
            get
            {
                // The label depends on the list's runtime type: a FunctionObjectList gets the
                // first text, and any other IList implementation gets the second.
                return ((_objectCollection as FunctionObjectList) != null ? "Types of functions." : "Function-types");
            }
        }

        public override string DisplayName
        {
            get
            {
                return _objectCollection[_idx].TypeName;
            }
        }

        public override string Description
        {
            get
            {
                FunctionObject fObj = _objectCollection[_idx];

                if (fObj.SourceFunction != null)
                {
                    // A mapped scalar function gives "Mapped to X scalar-function."; any
                    // FunctionType other than Scalar is labelled "table".
                    return string.Format("Mapped to {0} " + (fObj.SourceFunction.Type == FunctionType.Scalar ? "scalar" : "table") + "-function.", fObj.SourceFunction.FullName);
                }
                else
                {
                    // A function with no source function gets an empty description.
                    return string.Empty;
                }
            }
        }

        public override object GetValue(object component)
        {
            // The component argument is not used; the value is read from the list.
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
            // This is the element's runtime type, which may be more derived than FunctionObject.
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

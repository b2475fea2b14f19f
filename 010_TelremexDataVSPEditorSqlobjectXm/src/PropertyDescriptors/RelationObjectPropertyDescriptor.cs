/*
 * Describes one relation, either database-mapped or user-defined, as a read-only property-grid
 * entry indexed within a list of RelationObjectBase. The constructor captures the element at the
 * index when the index is in range. DisplayName, GetValue and PropertyType prefer that captured
 * element, then fall back to a bounds-checked live lookup, and finally to an empty string or null.
 * Description indexes the list directly. RelationObjectConverter renders the returned element.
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
    /// Defines properties of <see cref="RelationObject"/> objects for use in the property grid.
    /// </summary>
    public class RelationObjectPropertyDescriptor : PropertyDescriptor
    {
        #region Member-variables

        private IList<RelationObjectBase> _objectCollection;
        /// <summary>
        /// Set only when the index was valid at construction; afterwards it pins the entry to that
        /// element even if the list is later reordered.
        /// </summary>
        private RelationObjectBase _relationObj;
        /// <summary>
        /// The index is -1 until the constructor assigns it, and the bounds checks below treat any
        /// value outside 0 to Count-1 as absent.
        /// </summary>
        private int _idx = -1;

        #endregion

        #region Constructors

        public RelationObjectPropertyDescriptor(IList<RelationObjectBase> coll, Int32 idx) :
            base("#" + idx.ToString(), null)
        {
            _objectCollection = coll;
            _idx = idx;

            // Index 3 in a list of 3 fails the check, leaving the cached element null so that the
            // getters fall through to their other branches.
            if (_idx > -1 && _idx < _objectCollection.Count)
            {
                _relationObj = _objectCollection[idx];
            }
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
            get { return _objectCollection.GetType(); }
        }

        public override TypeConverter Converter
        {
            get { return (new RelationObjectConverter()); }
        }

        public override string Category
        {
            get
            {
                // A RelationObjectList gets the table-specific category; any other list type gets
                // the generic one.
                return (_objectCollection as RelationObjectList != null ? "Table's relation-properties" : "Relation-properties");
            }
        }

        public override string DisplayName
        {
            get
            {
                if (_relationObj != null)
                {
                    return _relationObj.PropertyName;
                }
                else if (_idx > -1 && _idx < _objectCollection.Count)
                {
                    return _objectCollection[_idx].PropertyName;
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public override string Description
        {
            get
            {
                // This is a direct lookup with no range check and no use of the cached element.
                RelationObjectBase relObj = _objectCollection[_idx];

                // A user relation has no mapping, so it gets a fixed label.
                if (relObj as UserRelationObject != null)
                {
                    return "(User-relation)";
                }
                else
                {
                    // Any element that is not a UserRelationObject is taken to be a RelationObject
                    // here, and its mapped relation's name fills the text.
                    RelationObject rl = relObj as RelationObject;
                    return string.Format("Mapped to {0} relation.", rl.RelationMapTo.Name);
                }
            }
        }

        public override object GetValue(object component)
        {
            if (_relationObj != null)
            {
                return _relationObj;
            }
            else if (_idx > -1 && _idx < _objectCollection.Count)
            {
                return _objectCollection[_idx];
            }
            else
            {
                // An out-of-range index with nothing cached gives the grid a null value.
                return null;
            }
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
            get 
            {
                if (_relationObj != null)
                {
                    return _relationObj.GetType();
                }
                else if (_idx > -1 && _idx < _objectCollection.Count)
                {
                    return _objectCollection[_idx].GetType();
                }
                else
                {
                    // Null here matches the null value that GetValue returns in the same case.
                    return null;
                }
            }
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

/*
 * Lists the result tables of a multi-result procedure as read-only property-grid entries, one per
 * TableProcedureReference. Each descriptor keeps the list and an index and looks the element up
 * when its value or type is requested. The shown name is one-based while the internal name stays
 * zero-based. Each entry has an empty description. ProcedureObjectResultConverter controls how
 * each referenced result is displayed.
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
    /// Defines properties of <see cref="TableProcedureReference"/> objects for use in the property grid.
    /// </summary>
    public class TableProcedureReferencePropertyDescriptor : PropertyDescriptor
    {
        #region Member-variables

        /// <summary>
        /// Read at call time by GetValue and PropertyType, so these follow the list's current
        /// contents.
        /// </summary>
        private IList<TableProcedureReference> _objectCollection;
        private int _idx = -1;

        #endregion

        #region Constructors

        /// <summary>
        /// Name is zero-based; index 0 gives "#0" here but "TableResult-1" as the display name.
        /// </summary>
        public TableProcedureReferencePropertyDescriptor(IList<TableProcedureReference> tpl, Int32 idx) :
            base("#" + idx.ToString(), null)
        {
            _objectCollection = tpl;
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
            get { return _objectCollection.GetType(); }
        }

        public override string Category
        {
            get
            {
                // A MultiResultsTableList gets the navigation category; other list implementations
                // fall into "Multi-Results".
                if (_objectCollection as MultiResultsTableList != null)
                {
                    return "Multi Result's table-navigations";
                }
                else
                {
                    return "Multi-Results";
                }
            }
        }

        public override string DisplayName
        {
            // The label does not depend on the element's contents; for example, index 2 shows as
            // "TableResult-3".
            get { return String.Format("TableResult-{0}", _idx + 1); }
        }

        public override TypeConverter Converter
        {
            get
            {
                // A new converter instance is created on each access; it decides how the grid
                // expands the referenced result.
                return new ProcedureObjectResultConverter();
            }
        }

        public override string Description
        {
            // A fixed empty description, unlike the other descriptors, which derive theirs from a
            // mapping.
            get { return String.Empty; }
        }

        public override object GetValue(object component)
        {
            // The element is returned regardless of the component passed in.
            return _objectCollection[_idx];
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override string Name
        {
            get { return "#" + _idx.ToString(); }
        }

        public override Type PropertyType
        {
            // This is the runtime type of the element currently at the index.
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

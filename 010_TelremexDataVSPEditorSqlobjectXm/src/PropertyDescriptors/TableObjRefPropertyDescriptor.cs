/*
 * Exposes one TableObjectReference as a read-only, navigation-category property in a property
 * grid. Its value is the table the reference points to, and its name, display name and description
 * all come from the reference's full name. The value is always shown through a
 * TableObjectConverter, and setting or resetting the value has no effect.
 */
namespace Telremex.Data.VSPEditor.SqlobjectXml.PropertyDescriptors
{
    using System;
    using System.ComponentModel;

    public class TableObjRefPropertyDescriptor : PropertyDescriptor
    {
        private TableObjectReference _tableReference;

        /// <summary>
        /// The base name falls back to "TableObjectReference" when the reference is null or has an
        /// empty full name. A null reference then throws once the base constructor has run.
        /// </summary>
        public TableObjRefPropertyDescriptor(TableObjectReference tr) : base(((tr != null) && !string.IsNullOrEmpty(tr.ReferenceFullName)) ? tr.ReferenceFullName : "TableObjectReference", null)
        {
            if (tr == null)
            {
                throw new ArgumentNullException("tr");
            }
            this._tableReference = tr;
        }

        public override AttributeCollection Attributes
        {
            get
            {
                // Reports no attributes for this property.
                return new AttributeCollection(null);
            }
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            get
            {
                return typeof(TableObjectReference);
            }
        }

        public override string Category
        {
            get
            {
                return "Navigation";
            }
        }

        public override TypeConverter Converter
        {
            get
            {
                // A new converter is created on each access.
                return new Telremex.Data.VSPEditor.SqlobjectXml.Converters.TableObjectConverter();
            }
        }

        public override string DisplayName
        {
            get
            {
                // Display name, description and Name all read the reference's current full name.
                // They can be empty even when the base name used the fallback.
                return this._tableReference.ReferenceFullName;
            }
        }

        public override string Description
        {
            get
            {
                return this._tableReference.ReferenceFullName;
            }
        }

        /// <summary>
        /// The component argument is ignored, so every caller gets the same referenced table.
        /// </summary>
        public override object GetValue(object component)
        {
            return this._tableReference.Table;
        }

        public override bool IsReadOnly
        {
            get
            {
                // Grids cannot edit the value; ResetValue and SetValue are empty anyway.
                return true;
            }
        }

        public override string Name
        {
            get
            {
                return this._tableReference.ReferenceFullName;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return typeof(TableObject);
            }
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            // Always reported as serializable, whatever the value.
            return true;
        }

        public override void SetValue(object component, object value)
        {
        }
    }
}

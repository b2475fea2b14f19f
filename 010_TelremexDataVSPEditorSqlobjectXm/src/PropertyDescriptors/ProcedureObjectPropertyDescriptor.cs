using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;


namespace Telremex.Data.VSPEditor.SqlobjectXml.PropertyDescriptors
{
    /// <summary>
    /// PropertyDescriptor som används för att presentera information om ett procedurobjekt i en typbeskrivning
    /// </summary>
    public class ProcedureObjectPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Reads go through the list and index rather than a stored item, so list changes show up
        /// here. Removing items can invalidate the index.
        /// </summary>
        private IList<ProcedureObject> _collection = null;
        private int _index = -1;

        /// <summary>
        /// The name is built from the index, so idx 1 gives "#1".
        /// </summary>
        public ProcedureObjectPropertyDescriptor(IList<ProcedureObject> coll, int idx) :
            base("#" + idx.ToString(), null)
        {
            this._collection = coll;
            this._index = idx;
        }
        /// <summary>
        /// Array med attribut som används med objektet. Returnerar en inaktiv <see cref="AttributeCollection"/>
        /// </summary>
        public override AttributeCollection Attributes
        {
            get
            {
                // A null array gives an empty attribute collection.
                return new AttributeCollection(null);
            }
        }
        /// <summary>
        /// Returnerar <b>true</b> eftersom återställning av ett värde har stöd.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return true;
        }
        /// <summary>
        /// Komponenttyp för objektet
        /// </summary>
        public override Type ComponentType
        {
            get
            {
                return this._collection.GetType();
            }
        }
        /// <summary>
        /// Returnerar converter för detta procedurobjekt.
        /// </summary>
        public override TypeConverter Converter
        {
            // A new converter is created on every read instead of coming from the item type's
            // attributes.
            get
            {
                return new ProcedureObjectConverter();
            }
        }
        /// <summary>
        /// Returnerar kategorin för objektet
        /// </summary>
        public override string Category
        {
            get
            {
                // ProcedureObjectList gets its own heading. Other lists fall back to the
                // procedure-type heading.
                ProcedureObjectList c = (this._collection as ProcedureObjectList);
                if (c != null)
                    return "Types of procedures.";
                return "Procedure-types";
            }
        }
        /// <summary>
        /// Egenskap för visningsnamnet för procedurobjektet som deskriptorn representerar
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Shows the type name and throws if the index is out of range.
                return this._collection[this._index].TypeName;
            }
        }
        public override string Description
        {
            get
            {
                ProcedureObject procObj = this._collection[this._index];
                // Types without a mapped procedure get an empty description instead of null.
                if (procObj.ProcedureRef != null)
                    return string.Format("Mapped to {0} procedure.", procObj.ProcedureRef.Name);
                return string.Empty;
            }
        }
        /// <summary>
        /// Hämtar procedurobjektet på deskriptorns index
        /// </summary>
        public override object GetValue(object component)
        {
            // The component is ignored and the item is read from the list.
            return this._collection[this._index];
        }
        /// <summary>
        /// IreadOnly alltid true i denna klass
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Deskriptorns namn, byggt av index
        /// </summary>
        public override string Name
        {
            get
            {
                return "#" + this._index.ToString();
            }
        }
        public override Type PropertyType
        {
            get
            {
                return this._collection[this._index].GetType();
            }
        }
        /// <summary>
        /// Empty, consistent with the read-only entry.
        /// </summary>
        public override void ResetValue(object component)
        {
        }
        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
        /// <summary>
        /// Values written from the grid are dropped since IsReadOnly is always true.
        /// </summary>
        public override void SetValue(object component, object value)
        {
        }
    }
}

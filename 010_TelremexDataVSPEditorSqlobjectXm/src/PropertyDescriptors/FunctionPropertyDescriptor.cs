using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telremex.Data.VSPEditor.SqlobjectXml.PropertyDescriptors
{
    /// <summary>
    /// PropertyDescriptor som används för att presentera information om en funktion i PropertyGrid
    /// </summary>
    public class FunctionPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Keeps the list and index instead of the item, so reads follow later changes to the list.
        /// Shrinking the list can put the index out of range.
        /// </summary>
        private IList<Function> _collection = null;
        private int _index = -1;

        /// <summary>
        /// The name is derived from the index, for example idx 0 gives "#0", which keeps the names
        /// unique within one list.
        /// </summary>
        public FunctionPropertyDescriptor(IList<Function> coll, int idx) :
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
                // A null array yields an empty attribute collection.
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
        /// Returnerar kategorin för objektet
        /// </summary>
        public override string Category
        {
            get
            {
                // FunctionList instances get their own category. Other IList implementations share
                // the fallback heading.
                FunctionList c = (this._collection as FunctionList);
                if (c != null)
                    return "Function Entites.";
                return "Function-types";
            }
        }
        /// <summary>
        /// Egenskap för visningsnamnet för funktionen som deskriptorn representerar
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Throws if the index is past the end of the current list.
                return this._collection[this._index].Name;
            }
        }
        public override string Description
        {
            get
            {
                Function datatypeInfoObj = this._collection[this._index];
                return datatypeInfoObj.Description;
            }
        }
        /// <summary>
        /// Hämtar funktionen på deskriptorns index
        /// </summary>
        public override object GetValue(object component)
        {
            // The component is ignored and the value is read straight from the list.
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
        /// No-op, matching the read-only entry despite CanResetValue returning true.
        /// </summary>
        public override void ResetValue(object component)
        {
        }
        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
        /// <summary>
        /// Assignments are discarded because the entry is always read-only.
        /// </summary>
        public override void SetValue(object component, object value)
        {
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;


namespace Telremex.Data.VSPEditor.SqlobjectXml.PropertyDescriptors
{
    /// <summary>
    /// PropertyDescriptor som används för att presentera information om en databasprocedur i PropertyGrid.
    /// </summary>
    public class ProcedurePropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The descriptor holds the list and an index, not the item, so every read reflects the
        /// list's current content at that position. Removing items can leave the index out of
        /// range.
        /// </summary>
        private IList<Procedure> _collection = null;
        private int _index = -1;

        /// <summary>
        /// Instantierar en ny procedurdeskriptor med angiven samling och index
        /// </summary>
        public ProcedurePropertyDescriptor(IList<Procedure> coll, int idx) :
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
                // A null array gives an empty attribute set, so no attributes change how the grid
                // shows the entry.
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
                // Lists of type ProcedureList are grouped under one heading. Any other IList goes
                // under the second.
                ProcedureList c = (this._collection as ProcedureList);
                if (c != null)
                    return "Procedure Entites.";
                return "Procedure-types";
            }
        }
        /// <summary>
        /// Egenskap för visningsnamnet för proceduren som deskriptorn representerar
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Throws if the index no longer falls inside the list.
                return this._collection[this._index].Name;
            }
        }
        public override string Description
        {
            get
            {
                Procedure procObj = this._collection[this._index];
                return procObj.Description;
            }
        }
        /// <summary>
        /// Hämtar proceduren på deskriptorns index
        /// </summary>
        public override object GetValue(object component)
        {
            // The component argument is ignored; the value always comes from the list.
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
        /// Empty on purpose because entries are read-only. CanResetValue still returns true.
        /// </summary>
        public override void ResetValue(object component)
        {
        }
        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
        /// <summary>
        /// Writes are ignored since IsReadOnly is always true.
        /// </summary>
        public override void SetValue(object component, object value)
        {
        }
    }
}

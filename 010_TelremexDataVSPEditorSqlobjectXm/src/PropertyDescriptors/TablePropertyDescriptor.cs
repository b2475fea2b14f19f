using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telremex.Data.VSPEditor.SqlobjectXml.PropertyDescriptors
{
    /// <summary>
    /// PropertyDescriptor som används för att presentera information om en tabell i PropertyGrid
    /// </summary>
    public class TablePropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Holds the list plus an index, so each property read sees the list as it is now. The
        /// index may fall out of range after removals.
        /// </summary>
        private IList<Table> _collection = null;
        private int _index = -1;

        /// <summary>
        /// The name comes from the index, so idx 2 gives "#2". The table name appears through
        /// DisplayName instead.
        /// </summary>
        public TablePropertyDescriptor(IList<Table> coll, int idx) :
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
                // A null argument gives an empty attribute set.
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
                // Only TableList instances get the entity category. Any other list falls through
                // to the second heading.
                TableList c = (this._collection as TableList);
                if (c != null)
                    return "Table Entites.";
                return "Table-types";
            }
        }
        /// <summary>
        /// Egenskap för visningsnamnet för tabellen som deskriptorn representerar
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Throws when the index is out of range for the current list.
                return this._collection[this._index].Name;
            }
        }
        public override string Description
        {
            get
            {
                Table tblObject = this._collection[this._index];
                return tblObject.Description;
            }
        }
        /// <summary>
        /// Hämtar tabellen på deskriptorns index
        /// </summary>
        public override object GetValue(object component)
        {
            // The component argument plays no part; the list item at the index is returned.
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
        /// Does nothing; the entry is read-only.
        /// </summary>
        public override void ResetValue(object component)
        {
        }
        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
        /// <summary>
        /// Ignored because IsReadOnly always returns true.
        /// </summary>
        public override void SetValue(object component, object value)
        {
        }
    }
}

/*
 * ColumnObject describes one column of a data class: its property name, the source column it maps
 * to (MapTo), an alias, and a user-column name, type and size, each serialized as an XML attribute
 * and shown in a property grid. Every setter raises changing and changed notifications, and only
 * when the value actually differs. The mapped source Column is found lazily by looking up MapTo in
 * the owner's column collection, then cached; changing MapTo clears that cache. Owners are checked
 * in a fixed order, table first, then table function, then single result, both for the lookup and
 * for routing notifications.
 */
namespace Telremex.Data.VSPEditor.SqlobjectXml{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.Drawing.Design;
    using Telremex.Data.VSPEditor.SqlobjectXml;
    using System.Data;
    
    
    [TypeConverterAttribute(typeof(Telremex.Data.VSPEditor.SqlobjectXml.Converters.ColumnObjectConverter))]
    [DefaultPropertyAttribute("PropertyName")]
    public class ColumnObject : DataClassProperty {
        
        /// <summary>
        /// Set from outside this class; used only when no TableObject parent is present.
        /// </summary>
        internal Telremex.Data.VSPEditor.SqlobjectXml.TableFunctionColumns OwnerTableFunctionObject;
        
        internal Telremex.Data.VSPEditor.SqlobjectXml.SingleResultColumns OwnerSingleResultObject;
        
        private string _name;
        
        private string _mapTo;
        
        private string _aliasName;
        
        private int _size;
        
        /// <summary>
        /// Cache for the resolved source column. Null means either not resolved yet or not found,
        /// so a failed lookup is retried on every read.
        /// </summary>
        private Telremex.Data.VSPEditor.SqlobjectXml.Column _nasColumnObject_NavigateColumnObject;
        
        [XmlAttributeAttribute()]
        [DisplayNameAttribute("\t\t\t\tPropertyName")]
        [CategoryAttribute("Column")]
        public override string PropertyName {
            get {
                // Reads the backing field directly, while the setter goes through the base
                // implementation.
                return this._propertyName;
            }
            set {
                base.PropertyName = value;
            }
        }
        
        [XmlAttributeAttribute()]
        [DisplayNameAttribute("\t\t\tMapTo")]
        [EditorAttribute(typeof(Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors.ColumnObjectMapToEditor), typeof(UITypeEditor))]
        [CategoryAttribute("Mapped")]
        public string MapTo {
            get {
                return this._mapTo;
            }
            set {
                if ((this._mapTo != value)) {
                    this.NotifyPropertyChanging("MapTo");
                    this._mapTo = value;
                    // Dropping the cached column makes the next NavigateColumnObject read resolve
                    // the new name through the owner.
                    this._nasColumnObject_NavigateColumnObject = null;
                    this.NotifyPropertyChanged("MapTo");
                }
            }
        }
        
        [XmlAttributeAttribute()]
        [DisplayNameAttribute("\t\tAliasName")]
        [CategoryAttribute("Mapped")]
        public string AliasName {
            get {
                return this._aliasName;
            }
            set {
                if ((this._aliasName != value)) {
                    this.NotifyPropertyChanging("AliasName");
                    this._aliasName = value;
                    this.NotifyPropertyChanged("AliasName");
                }
            }
        }
        
        [XmlAttributeAttribute()]
        [DisplayNameAttribute("\tName")]
        [CategoryAttribute("User-Column")]
        public string Name {
            get {
                return this._name;
            }
            set {
                if ((this._name != value)) {
                    this.NotifyPropertyChanging("Name");
                    this._name = value;
                    this.NotifyPropertyChanged("Name");
                }
            }
        }
        
        [XmlAttributeAttribute()]
        [CategoryAttribute("User-Column")]
        public System.Data.DbType DbType {
            get {
                return this._dataType;
            }
            set {
                if ((this._dataType != value)) {
                    this.NotifyPropertyChanging("DbType");
                    this._dataType = value;
                    this.NotifyPropertyChanged("DbType");
                }
            }
        }
        
        [XmlAttributeAttribute()]
        [CategoryAttribute("User-Column")]
        public int Size {
            get {
                return this._size;
            }
            set {
                if ((this._size != value)) {
                    this.NotifyPropertyChanging("Size");
                    this._size = value;
                    this.NotifyPropertyChanged("Size");
                }
            }
        }
        
        internal Telremex.Data.VSPEditor.SqlobjectXml.Column NavigateColumnObject {
            get {
                return NavigateMapColumn;
            }
            set {
                this.SetMapColumn(value);
            }
        }
        
        internal bool MergeOrDetach {
            get {
                // Returns false only when there is no owner table or it is a mapping table, MapTo
                // is non-empty, and MapTo resolves to a column. Example: MapTo "Id" found in
                // SourceTable gives false; "Id" missing gives true; IsNoMappingTable true gives
                // true whatever MapTo holds.
                if (((this.OwnerTableObject == null) 
                            || (this.OwnerTableObject.IsNoMappingTable == false))) {
                    if ((string.IsNullOrEmpty(this.MapTo) == false)) {
                        return (this.NavigateColumnObject == null);
                    }
                }
                return true;
            }
        }
        
        internal Telremex.Data.VSPEditor.SqlobjectXml.TableObject OwnerTableObject {
            get {
                // A Parent of any other type yields null here, so the table-function and
                // single-result owners are then consulted.
                return (this.Parent as Telremex.Data.VSPEditor.SqlobjectXml.TableObject);
            }
            set {
                this.Parent = value;
            }
        }
        
        public ColumnObject() : 
                this(null) {
        }
        
        /// <summary>
        /// Columns start as DbType.Object until a type is assigned.
        /// </summary>
        private System.Data.DbType _dataType = System.Data.DbType.Object;
        
        public ColumnObject(Telremex.Data.VSPEditor.SqlobjectXml.Column col) {
            // A non-null column copies its Name into MapTo. No owner is set yet at this point, so
            // later lookups depend on an owner being attached.
            this.NavigateColumnObject = col;
        }
        
        private Telremex.Data.VSPEditor.SqlobjectXml.Column NavigateMapColumn {
            get {
                // Lookup runs only while the cache is empty. With no owner of any kind the result
                // stays null.
                if ((this._nasColumnObject_NavigateColumnObject == null)) {
                    if ((this.OwnerTableObject != null)) {
                        this._nasColumnObject_NavigateColumnObject = this.NavigateColumnObjectFromTableObject();
                    }
                    else if ((this.OwnerTableFunctionObject != null)) {
                        this._nasColumnObject_NavigateColumnObject = this.NavigateColumnObjectFromTableFunctionObject();
                    }
                    else if ((this.OwnerSingleResultObject != null)) {
                        this._nasColumnObject_NavigateColumnObject = this.NavigateColumnObjectFromSingleResultObject();
                    }
                }
                return this._nasColumnObject_NavigateColumnObject;
            }
        }
        
        private void SetMapColumn(Telremex.Data.VSPEditor.SqlobjectXml.Column column) {
            // Assigning the same column again is a no-op, and null only clears the cache without
            // touching MapTo.
            if ((this._nasColumnObject_NavigateColumnObject != column)) {
                this._nasColumnObject_NavigateColumnObject = column;
                if ((this._nasColumnObject_NavigateColumnObject != null)) {
                    // When the name differs from the current MapTo, the MapTo setter clears the
                    // cache again, so the next read re-resolves the column by name instead of
                    // returning this instance.
                    this.MapTo = this._nasColumnObject_NavigateColumnObject.Name;
                }
            }
        }
        
        private Telremex.Data.VSPEditor.SqlobjectXml.Column NavigateColumnObjectFromTableObject() {
            // An empty or null MapTo returns null without a lookup, as do a missing owner or
            // source table.
            if (((this.OwnerTableObject != null) 
                        && (this.OwnerTableObject.SourceTable != null) 
                        && (string.IsNullOrEmpty(this.MapTo) == false))) {
                return this.OwnerTableObject.SourceTable.Columns.Find(this.MapTo);
            }
            return null;
        }
        
        private Telremex.Data.VSPEditor.SqlobjectXml.Column NavigateColumnObjectFromTableFunctionObject() {
            // Same guard as the table lookup, but it searches the table function's columns.
            if (((this.OwnerTableFunctionObject != null) 
                        && (this.OwnerTableFunctionObject.TableFunction != null) 
                        && (string.IsNullOrEmpty(this.MapTo) == false))) {
                return this.OwnerTableFunctionObject.TableFunction.Columns.Find(this.MapTo);
            }
            return null;
        }
        
        private Telremex.Data.VSPEditor.SqlobjectXml.Column NavigateColumnObjectFromSingleResultObject() {
            // Same guard again, searching the columns of the single result's Table.
            if (((this.OwnerSingleResultObject != null) 
                        && (this.OwnerSingleResultObject.Table != null) 
                        && (string.IsNullOrEmpty(this.MapTo) == false))) {
                return this.OwnerSingleResultObject.Table.Columns.Find(this.MapTo);
            }
            return null;
        }
        
        internal override void ForwardPropertyChanging(object sender, string propertyName) {
            // Follows the same owner order as NavigateMapColumn: a table owner gets group
            // notifications, a table function gets data notifications, and a single result
            // forwards them further. With no owner the notification goes nowhere.
            if ((this.OwnerTableObject != null)) {
                this.OwnerTableObject.NotifyGroupChanging(sender, propertyName);
            }
            else if ((this.OwnerTableFunctionObject != null)) {
                this.OwnerTableFunctionObject.NotifyDataChanging(sender, propertyName);
            }
            else if ((this.OwnerSingleResultObject != null)) {
                this.OwnerSingleResultObject.ForwardPropertyChanging(sender, propertyName);
            }
        }
        
        internal override void ForwardPropertyChanged(object sender, string propertyName) {
            // Mirrors ForwardPropertyChanging so that each changing notification has a matching
            // changed notification sent to the same owner.
            if ((this.OwnerTableObject != null)) {
                this.OwnerTableObject.NotifyGroupChanged(sender, propertyName);
            }
            else if ((this.OwnerTableFunctionObject != null)) {
                this.OwnerTableFunctionObject.NotifyDataChanged(sender, propertyName);
            }
            else if ((this.OwnerSingleResultObject != null)) {
                this.OwnerSingleResultObject.ForwardPropertyChanged(sender, propertyName);
            }
        }
        
        /// <summary>
        /// These strings match the names passed to NotifyPropertyChanging and NotifyPropertyChanged
        /// in the setters above.
        /// </summary>
        internal static class PropertyNames {
            
            public const string PropertyName = "PropertyName";
            
            public const string AliasName = "AliasName";
            
            public const string Name = "Name";
            
            public const string DbType = "DbType";
            
            public const string Size = "Size";
            
            public const string MapTo = "MapTo";
        }
    }
}

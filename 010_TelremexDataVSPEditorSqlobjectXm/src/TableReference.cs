/*
 * Models a schema-qualified table reference owned by a Relation, written as XML attributes and
 * shown read-only in a property grid. Setting Schema or Name raises PropertyChanging and
 * PropertyChanged only when the value differs, and each notification is also forwarded to the
 * parent Relation's list-change hooks. Internal properties build dotted names by prefixing the
 * owning relation's schema or name to the table's own qualified name.
 */
namespace Telremex.Data.VSPEditor.SqlobjectXml {

    using System;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

    [TypeConverter(typeof(TableReferenceConverter))]
    public class TableReference : INotifyPropertyChanging, INotifyPropertyChanged {

        /// <summary>
        /// May be null, as with the parameterless constructor; every use checks for null first.
        /// </summary>
        internal Relation ParentReference;

        private string schemaField = string.Empty;
        private string nameField = string.Empty;

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        [XmlAttributeAttribute]
        [DisplayName("\tSchema")]
        [Category("Master-Table")]
        [ReadOnly(true)]
        public string Schema {
            get {
                return this.schemaField;
            }
            set {
                // Assigning an equal value raises no events, so neither subscribers nor the parent
                // see a no-op edit.
                if (this.schemaField != value) {
                    this.OnPropertyChanging("Schema");
                    this.schemaField = value;
                    this.OnPropertyChanged("Schema");
                }
            }
        }

        [XmlAttributeAttribute]
        [DisplayName("Name")]
        [Category("Master-Table")]
        [ReadOnly(true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                if (this.nameField != value) {
                    this.OnPropertyChanging("Name");
                    this.nameField = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        internal string RelationSchema {
            get {
                if (this.ParentReference != null && !String.IsNullOrEmpty(this.ParentReference.Schema)) {
                    return this.ParentReference.Schema;
                }
                else {
                    return string.Empty;
                }
            }
        }
        
        internal string RelationName {
            get {
                if (this.ParentReference != null && !String.IsNullOrEmpty(this.ParentReference.Name)) {
                    return this.ParentReference.Name;
                }
                else {
                    return string.Empty;
                }
            }
        }
        
        /// <summary>
        /// Example: Schema "dbo" and Name "Orders" give "dbo.Orders"; an empty Schema gives just
        /// "Orders".
        /// </summary>
        internal string QualifiedName {
            get {
                if (String.IsNullOrEmpty(this.Schema)) {
                    return this.Name;
                }
                else {
                    return String.Format("{0}.{1}", this.Schema, this.Name);
                }
            }
        }
        
        /// <summary>
        /// Prefixes the parent's schema: with relation schema "s", "dbo.Orders" becomes
        /// "s.dbo.Orders"; with no parent or an empty schema it equals QualifiedName.
        /// </summary>
        internal string SimpleNameWithPartialSN {
            get {
                if (String.IsNullOrEmpty(this.RelationSchema)) {
                    return this.QualifiedName;
                }
                else {
                    return String.Format("{0}.{1}", this.RelationSchema, this.QualifiedName);
                }
            }
        }

        /// <summary>
        /// Prefixes the parent's name instead: with relation name "R", "dbo.Orders" becomes
        /// "R.dbo.Orders".
        /// </summary>
        internal string SimpleName_LastPart_RUCOLUMNS {
            get {
                if (String.IsNullOrEmpty(this.RelationName)) {
                    return this.QualifiedName;
                }
                else {
                    return String.Format("{0}.{1}", this.RelationName, this.QualifiedName);
                }
            }
        }
        /// <summary>
        /// Leaves ParentReference null, so change notifications reach only direct event
        /// subscribers.
        /// </summary>
        public TableReference() : this(null, string.Empty, string.Empty) {
        }

        public TableReference(Relation r)
            : this(r, string.Empty, string.Empty) {
        }

        /// <summary>
        /// Fields are assigned directly, bypassing the setters, so construction raises no change
        /// events.
        /// </summary>
        public TableReference(Relation r, string schema, string name) {
            ParentReference = r;
            schemaField = schema;
            nameField = name;
        }

        /// <summary>
        /// Only a Relation is compared by value, matching schema and name case-insensitively; any
        /// other object, including another TableReference, falls back to base equality.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj is Relation) {
                Relation r = obj as Relation;
                return Schema.Equals(r.Schema, StringComparison.InvariantCultureIgnoreCase) 
                    && Name.Equals(r.Name, StringComparison.InvariantCultureIgnoreCase);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Derived from ToString, so the hash is the Name's hash when Name is non-empty, otherwise
        /// the hash of the type name.
        /// </summary>
        public override int GetHashCode() {
            return ToString().GetHashCode();
        }

        public override string ToString() {
            if (!String.IsNullOrEmpty(Name)) {
                return Name;
            }
            return base.ToString();
        }

        internal static class PropertyNames {
            public const string Schema = "Schema";

            public const string Name = "Name";
        }

        /// <summary>
        /// Virtual hook; when a parent exists, the change is relayed to its list-level handler,
        /// otherwise nothing happens.
        /// </summary>
        internal virtual void OnRelationChanging(object value, string propertyName) {
            if (this.ParentReference != null) {
                this.ParentReference.OnListPropertyChanging(value, propertyName);
            }
        }

        internal virtual void OnRelationChanged(object value, string propertyName) {
            if (this.ParentReference != null) {
                this.ParentReference.OnListPropertyChanged(value, propertyName);
            }
        }
        
        /// <summary>
        /// Subscribers are notified before the parent, and the parent receives this reference as
        /// the changing value.
        /// </summary>
        private void OnPropertyChanging(string propertyName) {
            if ((this.PropertyChanging != null)) {
                this.PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
            this.OnRelationChanging(this, propertyName);
        }
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            this.OnRelationChanged(this, propertyName);
        }
    }
}

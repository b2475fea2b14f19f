/*
 * Entity names the database object a mapped item points at, as three strings: database ID, schema
 * and name. Each setter raises the standard change events and then forwards the notice to Owner. A
 * DataClass owner gets it through NotifyGroupChanging and NotifyGroupChanged, and a
 * DataClassProperty owner through ForwardPropertyChanging and ForwardPropertyChanged. An owner of
 * any other type hears nothing. DataChangingArgs and DataChangedArgs carry the source object and
 * the property name of such a notice. ItemCollection is a plain List<object>.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// The database object a mapped type points at: database ID, schema and name.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Entity : INotifyPropertyChanging, INotifyPropertyChanged
    {
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These defaults hold only for the parameterless constructor. The three-argument one
        /// stores whatever it is given, null included.
        /// </summary>
        private string _databaseID = string.Empty;
        private string _schema = string.Empty;
        private string _name = string.Empty;

        /// <summary>
        /// The mapped type (a DataClass) or relation (a DataClassProperty) holding this entity.
        /// </summary>
        internal object Owner;

        public Entity() { }

        /// <summary>
        /// Null unless Owner is a TableObject; Function, Procedure and Relation work the same way
        /// for their own types.
        /// </summary>
        internal TableObject Table
        {
            get { return Owner as TableObject; }
        }

        internal FunctionObject Function
        {
            get { return Owner as FunctionObject; }
        }

        internal ProcedureObject Procedure
        {
            get { return Owner as ProcedureObject; }
        }

        internal RelationObject Relation
        {
            get { return Owner as RelationObject; }
        }

        /// <summary>
        /// Writes the fields directly, so no events fire. Owner stays null until it is set
        /// elsewhere.
        /// </summary>
        public Entity(string databaseID, string schema, string name)
        {
            _databaseID = databaseID;
            _schema = schema;
            _name = name;
        }

        [XmlAttribute]
        [Editor(typeof(TypeEditors.EntityDatabaseEditor), typeof(UITypeEditor))]
        public string DatabaseID
        {
            get { return _databaseID; }
            // An unchanged value raises nothing. A real change raises Changing before the write
            // and Changed after it.
            set { if (_databaseID != value) { OnPropertyChanging("DatabaseID"); _databaseID = value; OnPropertyChanged("DatabaseID"); } }
        }

        [XmlAttribute]
        [Editor(typeof(TypeEditors.EntitySchemaEditor), typeof(UITypeEditor))]
        public string Schema
        {
            get { return _schema; }
            set { if (_schema != value) { OnPropertyChanging("Schema"); _schema = value; OnPropertyChanged("Schema"); } }
        }

        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set { if (_name != value) { OnPropertyChanging("Name"); _name = value; OnPropertyChanged("Name"); } }
        }

        private void OnPropertyChanging(string propName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propName));
            }
            // Only the first matching branch runs, and an owner of any other type gets no
            // forwarded notice.
            if (Owner is DataClass)
            {
                ((DataClass)Owner).NotifyGroupChanging(this, propName);
            }
            else if (Owner is DataClassProperty)
            {
                ((DataClassProperty)Owner).ForwardPropertyChanging(this, propName);
            }
        }

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            // Mirrors OnPropertyChanging, so the owner is told in the same order once the new
            // value is stored.
            if (Owner is DataClass)
            {
                ((DataClass)Owner).NotifyGroupChanged(this, propName);
            }
            else if (Owner is DataClassProperty)
            {
                ((DataClassProperty)Owner).ForwardPropertyChanged(this, propName);
            }
        }

        public override string ToString()
        {
            // ExpandableObjectConverter shows this text when the entity is collapsed in a property
            // grid.
            return ReadOnlyPropertyHelpers.DottedNameBuilder.Combine(DatabaseID, Schema, Name);
        }
    }

    /// <summary>
    /// Arguments of TelremexData.DataChanging: the object that changes and the property name.
    /// </summary>
    internal class DataChangingArgs : EventArgs
    {
        internal readonly object Source;
        internal readonly string PropertyName;

        /// <summary>
        /// Nothing is checked; a null source or name is stored as given.
        /// </summary>
        internal DataChangingArgs(object source, string propertyName)
        {
            Source = source;
            PropertyName = propertyName;
        }
    }

    /// <summary>
    /// Arguments of TelremexData.DataChanged: the object that changed and the property name.
    /// </summary>
    internal class DataChangedArgs : EventArgs
    {
        internal readonly object Source;
        internal readonly string PropertyName;

        internal DataChangedArgs(object source, string propertyName)
        {
            Source = source;
            PropertyName = propertyName;
        }
    }

    /// <summary>
    /// The document's open items.
    /// </summary>
    internal class ItemCollection : System.Collections.Generic.List<object>
    {
    }
}

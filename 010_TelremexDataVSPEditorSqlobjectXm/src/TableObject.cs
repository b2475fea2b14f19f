/*
 * Describes a data class mapped to one database table and keeps that mapping, its column wrappers
 * and its relation wrappers in step. The mapping is held as an Entity (database ID, schema, name).
 * The Table it names is resolved lazily through the object group's owner databases and cached
 * until the entity reports a change. When AutoInit is set, resolving or assigning a table rebuilds
 * the column and relation lists from that table. Collection handlers register each column and
 * relation name in one shared _properties index. Attaching the object to a group links its
 * relations, and detaching it unlinks them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Telremex.Collections;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// Represents the definition of a Database Table.
    /// </summary>
    [DefaultProperty("TypeName")]
    [TypeConverter(typeof(TableObjectConverter))]
    public class TableObject : DataClass
    {
        /// <summary>
        /// Names passed to the change notifications; TypeName also serves as the XML attribute
        /// name.
        /// </summary>
        internal static class PropertyNames
        {
            public const string TypeName = "TypeName";
            public const string MapTo2 = "MapTo";
            public const string Columns = "Columns";
            public const string Relations2 = "Relations";
        }

        #region Public properties

        /// <summary>
        /// The NameSpace.
        /// </summary>
        [DisplayName("\t\t\tNamespace")]
        [Category("\t\tType")]
        [ReadOnly(true)]
        [XmlIgnore]
        public override string Namespace
        {
            // Shown read-only in the property grid and skipped by XML serialization, so only the
            // base value is exposed here.
            get
            {
                return base.Namespace;
            }
        }

        /// <summary>
        /// The Type name.
        /// </summary>
        [XmlAttribute(AttributeName = PropertyNames.TypeName)]
        [Category("\t\tType")]
        [DisplayName("\t\tTypeName")]
        public override string TypeName
        {
            // Reads return the field directly, while writes go through the base setter.
            get
            {
                return _typeName;
            }

            set
            {
                base.TypeName = value;
            }
        }

        /// <summary>
        /// The Database Object.
        /// </summary>
        [ReadOnly(true)]
        [Category("\tMapping")]
        [DisplayName("\tMapTo")]
        public Entity MapTo
        {
            get
            {
                return _mapTo;
            }

            // The changing notification fires before the swap and the changed notification after
            // it, so listeners see the old value first and then the new one.
            set
            {
                if (_mapTo != value)
                {
                    NotifyPropertyChanging(PropertyNames.MapTo2);

                    if (_mapTo != null)
                    {
                        // Unhooking the old entity stops it from reaching this table through the
                        // handler after it has been replaced.
                        _mapTo.PropertyChanged -= mapToPropertyChanged;
                    }

                    _mapTo = value;

                    if (_mapTo != null)
                    {
                        // The new entity gets this table as owner before its change events are
                        // hooked.
                        _mapTo.Owner = this;
                        _mapTo.PropertyChanged += mapToPropertyChanged;
                    }

                    NotifyPropertyChanged(PropertyNames.MapTo2);
                }
            }
        }
        
        /// <summary>
        /// Determines if it is mapping a database object.
        /// </summary>
        internal bool IsNoMappingTable
        {
            // True whenever no entity is assigned, whatever SourceTable has cached.
            get
            {
                return (MapTo == null);
            }
        }

        /// <summary>
        /// The Columns collection.
        /// </summary>
        [Category("Properties")]
        public ColumnObjectList Columns
        {
            get
            {
                return _columns;
            }

            // On the outgoing list, CopyAllValues runs while OwnerTable still points here, and
            // only then is the owner cleared. The incoming list gets OwnerTable first and
            // AttachOwner only if it already has items. The handler is hooked last, so items
            // already in the new list are not passed through the name check or added to
            // _properties by this setter.
            set
            {
                if (_columns != value)
                {
                    NotifyPropertyChanging(PropertyNames.Columns);

                    if (_columns != null)
                    {
                        _columns.CollectionChanged -= _columns_CollectionChanged;

                        if (_columns.Count > 0)
                        {
                            _columns.CopyAllValues();
                        }
                        
                        _columns.OwnerTable = null;
                    }

                    _columns = value;

                    if (_columns != null)
                    {
                        _columns.OwnerTable = this;

                        if (_columns.Count > 0)
                        {
                            _columns.AttachOwner();
                        }
                        
                        _columns.CollectionChanged += _columns_CollectionChanged;
                    }
                    
                    NotifyPropertyChanged(PropertyNames.Columns);
                }
            }
        }

        /// <summary>
        /// The Relations collection.
        /// </summary>
        [Category("Properties")]
        [XmlArrayItem(typeof(RelationObject), ElementName = "RelationObject", Namespace = "http://www.vendor.example/2013/1/TelremexData")]
        [XmlArrayItem(typeof(UserRelationObject), ElementName = "UserRelationObject", Namespace = "http://www.vendor.example/2013/1/TelremexData")]
        public RelationObjectList Relations
        {
            get
            {
                return _relations;
            }

            // Mirrors the Columns setter, but a non-empty incoming list gets FixAllValues instead
            // of AttachOwner. Existing relations are likewise not registered in _properties here.
            set
            {
                if (_relations != value)
                {
                    NotifyPropertyChanging(PropertyNames.Relations2);

                    if (_relations != null)
                    {
                        _relations.CollectionChanged -= _relations_CollectionChanged;

                        if (_relations.Count > 0)
                        {
                            _relations.CopyAllValues();
                        }

                        _relations.OwnerTable = null;
                    }

                    _relations = value;

                    if (_relations != null)
                    {
                        _relations.OwnerTable = this;

                        if (_relations.Count > 0)
                        {
                            _relations.FixAllValues();
                        }
                        
                        _relations.CollectionChanged += _relations_CollectionChanged;
                    }
                    
                    NotifyPropertyChanged(PropertyNames.Relations2);
                }
            }
        }

        internal override DataObjectGroup ObjectGroup
        {
            get
            {
                return base.ObjectGroup;
            }

            set
            {
                // Assigning the same group does nothing. The base value is stored before relations
                // are notified, so they see the new group. Null unlinks them; any other group
                // links them without first unlinking from the previous group.
                if (base.ObjectGroup != value)
                {
                    base.ObjectGroup = value;

                    if (value == null)
                    {
                        UnlinkRelations();
                        return;
                    }

                    LinkRelations();
                }
            }
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// Example: Namespace "Sales" and TypeName "Order" give "Sales.Order"; a null or empty
        /// Namespace gives just "Order".
        /// </summary>
        internal string FullName
        {
            get
            {
                string nameSpace = Namespace;

                if (string.IsNullOrEmpty(nameSpace))
                {
                    return TypeName;
                }
                else
                {
                    return $"{nameSpace}.{TypeName}";
                }
            }
        }

        /// <summary>
        /// The getter may search the owner's databases and, with AutoInit, rebuild columns and
        /// relations as a side effect.
        /// </summary>
        internal Table SourceTable
        {
            get
            {
                return GetSourceTable();
            }

            set
            {
                SetSourceTable(value);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TableObject"/> class.
        /// </summary>
        public TableObject() : this(null, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableObject"/> class.
        /// </summary>
        /// <param name="table">The Table to which the current object is mapping.</param>
        public TableObject(Table table) : this(table, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableObject"/> class.
        /// </summary>
        /// <param name="table">The Table to which the current object is mapping.</param>
        /// <param name="autoInit"><c>true</c> to set all values according to the mapping table; <c>false</c> to not set.</param>
        public TableObject(Table table, bool autoInit)
        {
            // AutoInit must be set before SourceTable, because SetSourceTable reads it to decide
            // whether to fill columns and relations. The parameterless constructor passes null,
            // which equals the empty cache, so nothing further happens.
            AutoInit = autoInit;
            SourceTable = table;
        }

        #endregion

        /// <summary>
        /// Returns a string that represents the current TableObject.
        /// </summary>
        /// <returns>A string that represents the current TableObject.</returns>
        public override string ToString()
        {
            // Falls back to the base text when TypeName is null or empty, so an unnamed table
            // never prints "Type : ".
            if (string.IsNullOrEmpty(TypeName))
            {
                return base.ToString();
            }
            else
            {
                return $"Ns : {Namespace} ; Type : {TypeName}";
            }
        }

        #region Internal methods

        /// <summary>
        /// Tells every relation that its parent data class is attached; does nothing when Relations
        /// is null.
        /// </summary>
        internal void LinkRelations()
        {
            if (Relations != null)
            {
                foreach (RelationObjectBase relationObjectBase in Relations)
                {
                    relationObjectBase.OnParentDataClassAttached();
                }
            }
        }

        /// <summary>
        /// Counterpart of LinkRelations, run when the object leaves its group.
        /// </summary>
        internal void UnlinkRelations()
        {
            if (Relations != null)
            {
                foreach (RelationObjectBase relationObjectBase in Relations)
                {
                    relationObjectBase.OnParentDataClassDetached();
                }
            }
        }

        internal void InitColumns()
        {
            InitColumns(false);
        }

        /// <summary>
        /// With notify true, a missing list is created through the Columns setter, so change events
        /// fire and the name handler is hooked. With false, only the field is set and the handler
        /// stays unhooked. Only the cached _mapToTable is used, so no lookup is attempted when
        /// nothing has been resolved yet.
        /// </summary>
        internal void InitColumns(bool notify)
        {
            if (_columns == null)
            {
                if (notify)
                {
                    Columns = new ColumnObjectList(this);
                }
                else
                {
                    _columns = new ColumnObjectList(this);
                }
            }
            else
            {
                // An existing list is emptied instead of replaced, so its owner and subscriptions
                // remain.
                _columns.Clear();
            }

            if (_mapToTable != null)
            {
                InitColumns(_mapToTable.Columns, notify);
            }
        }

        internal void InitColumns(IList<Column> columns)
        {
            InitColumns(columns, false);
        }

        /// <summary>
        /// Each column is wrapped and named after column.Name. If the name handler is hooked, a
        /// name already used by a different column or relation throws during the Add.
        /// </summary>
        internal void InitColumns(IList<Column> columns, bool notify)
        {
            ColumnObject columnObject = null;

            if (_columns == null)
            {
                if (notify)
                {
                    Columns = new ColumnObjectList(this);
                }
                else
                {
                    _columns = new ColumnObjectList(this);
                }
            }
            else
            {
                _columns.Clear();
            }

            foreach (Column column in columns)
            {
                columnObject = new ColumnObject(column);

                columnObject.PropertyName = column.Name;
                _columns.Add(columnObject);
            }
        }

        /// <summary>
        /// Always sets the field directly, so no Relations change notification fires and the name
        /// handler is not hooked on a newly created list.
        /// </summary>
        internal void InitRelations()
        {
            if (_relations == null)
            {
                _relations = new RelationObjectList(this);
            }
            else
            {
                _relations.Clear();
            }

            // Like InitColumns, relies on the cached table only.
            if (_mapToTable != null)
            {
                InitRelations(_mapToTable.Relations);
            }
        }

        /// <summary>
        /// Each relation is wrapped as a plain RelationObject named after relation.Name.
        /// </summary>
        internal void InitRelations(IList<Relation> relations)
        {
            RelationObject relationObject = null;

            if (_relations == null)
            {
                _relations = new RelationObjectList(this);
            }
            else
            {
                _relations.Clear();
            }

            foreach (Relation relation in relations)
            {
                relationObject = new RelationObject(relation);

                relationObject.PropertyName = relation.Name;
                _relations.Add(relationObject);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The lookup runs only while the cache is empty. A lookup that finds nothing leaves it
        /// null, so it is retried on every read. With AutoInit, columns and relations are rebuilt
        /// once per successful resolution.
        /// </summary>
        private Table GetSourceTable()
        {
            if (_mapToTable == null)
            {
                _mapToTable = GetMapToTable();

                if (AutoInit && _mapToTable != null)
                {
                    InitColumns(_mapToTable.Columns);
                    InitRelations(_mapToTable.Relations);
                }
            }

            return _mapToTable;
        }

        private void SetSourceTable(Table table)
        {
            // Assigning the same table does nothing, and null only clears the cache while leaving
            // MapTo unchanged.
            if (_mapToTable != table)
            {
                _mapToTable = table;

                if (_mapToTable != null)
                {
                    // A new Entity always replaces MapTo, because the setter compares references;
                    // this changes MapTo without clearing the cache, since only the entity's own
                    // PropertyChanged event clears it.
                    MapTo = new Entity(table.Database.ID, table.Schema, table.Name);

                    if (AutoInit)
                    {
                        InitColumns(_mapToTable.Columns);
                        InitRelations(_mapToTable.Relations);
                    }
                }
            }
        }

        private Table GetMapToTable()
        {
            // Needs a group, its owner and a mapping. The database is found by ID and the table by
            // schema and name. Any missing link returns null.
            if (ObjectGroup != null && ObjectGroup.Owner != null && MapTo != null)
            {
                Database database = ObjectGroup.Owner.Databases.Find(MapTo.DatabaseID);

                if (database != null)
                {
                    return database.Tables.Find(MapTo.Schema, MapTo.Name);
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Read when a table is assigned or resolved; changing it afterwards does not rebuild
        /// existing columns or relations.
        /// </summary>
        internal bool AutoInit;
        /// <summary>
        /// Cache of the resolved table; cleared when the mapped entity changes.
        /// </summary>
        private Table _mapToTable;
        private ColumnObjectList _columns;
        private RelationObjectList _relations;
        
        /// <summary>
        /// Backing field for MapTo; its PropertyChanged is hooked only while it is the current
        /// mapping.
        /// </summary>
        private Entity _mapTo;

        #region Event handlers

        private void mapToPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Events from an entity that is no longer the current mapping are ignored.
            if (sender != MapTo)
            {
                return;
            }

            // When the database object mapping is changed, remove the reference to the previously mapped table.
            _mapToTable = null;
        }

        /// <summary>
        /// Keeps _properties in step with the column list and then reports the change to the group.
        /// On Add, only NewItems[0] is examined. On Remove, every old item's name is dropped. On
        /// Replace, only the old item's name is removed here.
        /// </summary>
        private void _columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems != null && e.NewItems.Count > 0 && e.NewItems[0] is ColumnObject)
                {
                    ColumnObject columnObject = e.NewItems[0] as ColumnObject;

                    // A column must be named before it is added; a null or empty name throws.
                    if (string.IsNullOrEmpty(columnObject.PropertyName))
                    {
                        throw new NullReferenceException(SR.UndefinedPropertyNameExceptionMessage);
                    }

                    // _properties is shared by columns and relations, so a column and a relation
                    // cannot share a name. Re-adding the same object is allowed; a different
                    // object under an existing name throws.
                    if (_properties.ContainsKey(columnObject.PropertyName))
                    {
                        if (_properties[columnObject.PropertyName] != columnObject)
                        {
                            throw new ApplicationException(string.Format(SR.DuplicatePropertyNameExceptionMessage, columnObject.PropertyName, TypeName));
                        }
                    }
                    else
                    {
                        _properties.Add(columnObject.PropertyName, columnObject);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Each removed item is cast to ColumnObject and its PropertyName is removed from
                // the index.
                if (e.OldItems != null && e.OldItems.Count > 0)
                {
                    ColumnObject objRelation = null;

                    foreach (object item in e.OldItems)
                    {
                        objRelation = item as ColumnObject;
                        _properties.Remove(objRelation.PropertyName);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // Only the first old item of a Replace is handled, and only when it is a
                // ColumnObject.
                if (e.OldItems != null && e.OldItems.Count > 0 && e.OldItems[0] is ColumnObject)
                {
                    ColumnObject objRelation = e.OldItems[0] as ColumnObject;

                    _properties.Remove(objRelation.PropertyName);
                }
            }

            // Runs for every action, including those not handled above, so the group sees all
            // changes to the list.
            NotifyGroupChanged(sender, "Items");
        }

        /// <summary>
        /// Same bookkeeping as the column handler, for RelationObjectBase items. Because both
        /// handlers share _properties, a relation cannot take a column's name, and a column cannot
        /// take a relation's name.
        /// </summary>
        private void _relations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems != null && e.NewItems.Count > 0 && e.NewItems[0] is RelationObjectBase)
                {
                    RelationObjectBase relationObjectBase = e.NewItems[0] as RelationObjectBase;

                    if (string.IsNullOrEmpty(relationObjectBase.PropertyName))
                    {
                        throw new NullReferenceException(SR.UndefinedPropertyNameExceptionMessage);
                    }

                    // Re-adding the same relation object is accepted; a different object under an
                    // existing name throws with the name and TypeName.
                    if (_properties.ContainsKey(relationObjectBase.PropertyName))
                    {
                        if (_properties[relationObjectBase.PropertyName] != relationObjectBase)
                        {
                            throw new ApplicationException(string.Format(SR.DuplicatePropertyNameExceptionMessage, relationObjectBase.PropertyName, TypeName));
                        }
                    }
                    else
                    {
                        _properties.Add(relationObjectBase.PropertyName, relationObjectBase);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Each removed item is cast to RelationObjectBase and its PropertyName is removed
                // from the index.
                if (e.OldItems != null && e.OldItems.Count > 0)
                {
                    RelationObjectBase objRelation = null;

                    foreach (object item in e.OldItems)
                    {
                        objRelation = item as RelationObjectBase;
                        _properties.Remove(objRelation.PropertyName);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // Only the first old item of a Replace is handled, and only when it is a
                // RelationObjectBase.
                if (e.OldItems != null && e.OldItems.Count > 0 && e.OldItems[0] is RelationObjectBase)
                {
                    RelationObjectBase objRelation = e.OldItems[0] as RelationObjectBase;

                    _properties.Remove(objRelation.PropertyName);
                }
            }

            // Runs for every action, so the group sees all changes to the relation list.
            NotifyGroupChanged(sender, "Items");
        }

        #endregion
    }
}

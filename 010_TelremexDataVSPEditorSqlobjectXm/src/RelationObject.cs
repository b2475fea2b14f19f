/*
 * Defines the designer-editable relation entries of a data class. An abstract base holds a
 * reference to a foreign table and a table status. It keeps that reference's back-link pointing at
 * its owner, refreshes or releases the reference's links when the relation is attached to or
 * detached from a parent data class, and forwards change notifications to the parent table object
 * as group changes. RelationObject maps to an SDK Relation through an Entity, and resolves that
 * Relation lazily from the parent table's source relations and caches it. UserRelationObject
 * instead has an editable status and a list of column pairs, which it clears whenever the table
 * reference changes and whose collection changes it reports as "Items" changes.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Xml.Serialization;

using Telremex.Data.VSPEditor.SqlobjectXml.Converters;
using Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// Represents a relation object, which implements a DataClassProperty, with additional inherited properties specific to Relation.
    /// </summary>
    [DefaultProperty("PropertyName")]
    [TypeConverter(typeof(RelationObjectConverter))]
    public abstract class RelationObjectBase : DataClassProperty
    {
        #region Class members

        /// <summary>
        /// Property name constants passed to the change notifications; the derived classes declare
        /// their own nested class of the same name, which hides this one inside them.
        /// </summary>
        internal static class _PropertyNames
        {
            public const string _PropertyName = "PropertyName";
            public const string _TableObjectReference = "TableObjectReference";
        }

        #endregion

        #region Fields

        /// <summary>
        /// Represents the reference to the foreign table.
        /// </summary>
        protected TableObjectReference _tableObjectReference;

        /// <summary>
        /// Backing field shared with UserRelationObject's override; RelationObject fills it from
        /// the mapped Relation rather than through the designer, where the base marks it read-only.
        /// </summary>
        protected TableStatus _tableStatus;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the relation.
        /// </summary>
        /// <value>The name of the relation.</value>
        [Category("	Relation")]
        [XmlAttribute()]
        [DisplayName("		PropertyName")]
        public override string PropertyName
        {
            get
            {
                // Reads the inherited backing field directly, while the setter goes through the
                // base property so the base's change handling applies.
                return _propertyName;
            }
            set
            {
                base.PropertyName = value;
            }
        }

        /// <summary>
        /// Represents the status of the table.
        /// </summary>
        /// <value>The status of the table.</value>
        [Category("	Relation")]
        [XmlAttribute()]
        [DisplayName("	TableStatus")]
        [ReadOnly(true)]
        public virtual TableStatus TableStatus
        {
            get
            {
                return _tableStatus;
            }
            set
            {
                // Notifications are raised only on an actual change; assigning the current value
                // raises neither event.
                if (_tableStatus != value)
                {
                    NotifyPropertyChanging("TableStatus");
                    _tableStatus = value;
                    NotifyPropertyChanged("TableStatus");
                }
            }
        }

        /// <summary>
        /// The reference to the foreign table object (table to relate to).
        /// </summary>
        [Category("Navigation")]
        [XmlElement("TableObject")]
        [DisplayName("TableObject")]
        public virtual TableObjectReference TableObjectReference
        {
            get
            {
                return _tableObjectReference;
            }
            set
            {
                if (_tableObjectReference != value)
                {
                    NotifyPropertyChanging(_PropertyNames._TableObjectReference);

                    // The old reference's back-link is cleared before the swap, so a replaced
                    // reference no longer points at this relation.
                    if (_tableObjectReference != null)
                        _tableObjectReference.ParentTableOrFunction = null;

                    _tableObjectReference = value;

                    // The new reference is told its owner after it is stored, so the back-link and
                    // the field agree by the time the changed notification fires.
                    if (_tableObjectReference != null)
                        _tableObjectReference.ParentTableOrFunction = this;

                    NotifyPropertyChanged(_PropertyNames._TableObjectReference);
                }
            }
        }

        internal override DataClass Parent
        {
            get
            {
                return base.Parent;
            }
            set
            {
                // The attach and detach hooks run only when the parent really changes; reassigning
                // the same parent does nothing.
                if (base.Parent != value)
                {
                    base.Parent = value;

                    // A non-null parent counts as an attach and null as a detach, so moving
                    // straight from one parent to another runs only the attach hook.
                    if (value != null)
                    {
                        OnParentDataClassAttached();
                    }
                    else
                    {
                        OnParentDataClassDetached();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the parent is some other kind of DataClass; the setter assigns Parent
        /// and so also triggers the attach or detach hook.
        /// </summary>
        internal TableObject ParentTableObject
        {
            get
            {
                return this.Parent as TableObject;
            }
            set
            {
                this.Parent = value;
            }
        }

        #endregion

        #region Event handlers

        internal void OnParentDataClassAttached()
        {
            if (_tableObjectReference != null)
            {
                // Re-establishes the reference's links once the relation has a parent to resolve
                // them against.
                _tableObjectReference.RefreshReferences();
            }
        }

        internal void OnParentDataClassDetached()
        {
            if (_tableObjectReference != null)
            {
                // Releases the reference's links when the relation leaves its parent, pairing with
                // the refresh done on attach.
                _tableObjectReference.ReleaseReferences();
            }
        }

        #endregion

        #region Methods

        internal override void ForwardPropertyChanging(object sender, string propertyName)
        {
            // Changes are passed up as group notifications only when the parent is a TableObject;
            // otherwise they are dropped.
            if (this.ParentTableObject != null)
                this.ParentTableObject.NotifyGroupChanging(sender, propertyName);
        }

        internal override void ForwardPropertyChanged(object sender, string propertyName)
        {
            if (this.ParentTableObject != null)
                this.ParentTableObject.NotifyGroupChanged(sender, propertyName);
        }

        /// <summary>
        /// Protected so that only the derived relation kinds can be created.
        /// </summary>
        protected RelationObjectBase() { }

        #endregion
    }

    /// <summary>
    /// Represents a relation object, which implements RelationObjectBase, with additional properties to work with Telremex.Data SDK.
    /// </summary>
    [DefaultProperty("PropertyName")]
    public sealed class RelationObject : RelationObjectBase
    {
        #region Class members

        /// <summary>
        /// Extends the base set with the MapTo name used by this class's notifications.
        /// </summary>
        internal static class _PropertyNames
        {
            public const string _PropertyName = "PropertyName";
            public const string _TableObjectReference = "TableObjectReference";
            public const string _MapTo = "MapTo";
        }

        #endregion

        #region Fields

        /// <summary>
        /// Cached result of the lookup in the parent table's source relations; null means not yet
        /// resolved or invalidated.
        /// </summary>
        private Relation _relationMapTo;
        /// <summary>
        /// The mapped entity, whose schema and name are the key for finding the Relation.
        /// </summary>
        private Entity _mapTo;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the entity (based on foreign table) that is mapped to this object.
        /// </summary>
        [Editor(typeof(EntityEditor), typeof(UITypeEditor))]
        [Category("Mapping")]
        public Entity MapTo
        {
            get { return _mapTo; }
            set
            {
                if (_mapTo != value)
                {
                    NotifyPropertyChanging(_PropertyNames._MapTo);

                    if (_mapTo != null)
                    {
                        // Unsubscribes from the previous entity so its later changes no longer
                        // clear this object's cache.
                        _mapTo.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_MapTo_PropertyChanged);
                    }

                    _mapTo = value;
                    // The cached Relation belonged to the previous entity, so it is dropped and
                    // resolved again on the next read.
                    _relationMapTo = null;

                    if (_mapTo != null)
                    {
                        // The new entity is given this relation as its owner before its change
                        // events are subscribed.
                        _mapTo.Owner = this;
                        _mapTo.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_MapTo_PropertyChanged);
                    }

                    NotifyPropertyChanged(_PropertyNames._MapTo);
                }
            }
        }

        internal Relation RelationMapTo
        {
            get
            {
                // Reads and writes go through the helper methods so that lazy lookup and MapTo
                // synchronisation stay in one place.
                return Get_RelationMapTo();
            }
            set
            {
                Set_RelationMapTo(value);
            }
        }

        #endregion

        #region Constructors

        ///<overloads>Initializes a new instance of RelationObject class.</overloads>
        public RelationObject() : this((Relation)null) { }

        /// <summary>
        /// Initializes a new instance of RelatioObject class with specified Telremex.Data Relation.
        /// </summary>
        /// <param name="r">An Telremex.Data Relation to initialize this class.</param>
        public RelationObject(Relation r)
        {
            // The parameterless constructor passes null, which changes nothing because
            // Set_RelationMapTo ignores a value equal to the current null field.
            RelationMapTo = r;
        }

        #endregion

        #region Methods

        private Relation Get_RelationMapTo()
        {
            // A null cache triggers a new lookup, so while no match exists, every read repeats the
            // search.
            if (_relationMapTo == null)
            {
                // The relation is resolved lazily and cached. It is looked up again only after the
                // cache is cleared, either by a change on or replacement of the mapped entity or by
                // setting a different relation.
                _relationMapTo = FindRelationMapTo();
            }

            return _relationMapTo;
        }

        private void Set_RelationMapTo(Relation value)
        {
            // Assigning the Relation already cached is a no-op.
            if (_relationMapTo != value)
            {
                _relationMapTo = value;

                if (_relationMapTo != null)
                {
                    // Building the entity from the Relation keeps MapTo consistent with it, but
                    // the MapTo setter clears _relationMapTo as a side effect.
                    this.MapTo = new Entity(_relationMapTo.OwnerType, _relationMapTo.Schema, _relationMapTo.Name);
                    // Restores the cache that the MapTo setter just cleared; without this, the
                    // next read would search the source table instead of returning the assigned
                    // Relation.
                    _relationMapTo = value;
                    // The status is copied from the Relation, which is how it reaches the property
                    // the designer shows as read-only.
                    this.TableStatus = value.TableStatus;
                }
            }
        }

        private Relation FindRelationMapTo()
        {
            // The lookup needs all three of a TableObject parent, its source table and a mapped
            // entity; if any one is missing, the result is null.
            if (this.ParentTableObject != null && this.ParentTableObject.SourceTable != null && this.MapTo != null)
            {
                // Matches by the entity's schema and name, the same values used to build the
                // entity in Set_RelationMapTo.
                return this.ParentTableObject.SourceTable.Relations.Find(this.MapTo.Schema, this.MapTo.Name);
            }

            return null;
        }

        #region Event handlers

        private void _MapTo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Ignores events from an entity that is no longer the mapped one.
            if (_mapTo != sender)
                return;

            // Any property change on the mapped entity, for example a new name, invalidates the
            // cache so the next read looks the Relation up again.
            this._relationMapTo = null;
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Represents a relation binding object, which implements RelationObjectBase, with additional properties work with Telremex.Data SDK.
    /// </summary>
    [DefaultProperty("PropertyName")]
    public sealed class UserRelationObject : RelationObjectBase
    {
        #region Class members

        /// <summary>
        /// Adds the status and column-pair names to the base set.
        /// </summary>
        internal static class _PropertyNames
        {
            public const string _PropertyName = "PropertyName";
            public const string _TableObjectReference = "TableObjectReference";
            public const string _TableStatus = "TableStatus";
            public const string _ColumnPairs = "ColumnPairs";
        }

        #endregion

        #region Fields

        /// <summary>
        /// The foreign key and referenced key column pairs; this relation registers itself as the
        /// list's parent and listens to its changes.
        /// </summary>
        private ColumnObjectPairList _columnPairs;

        #endregion

        #region Properties

        /// <summary>
        /// Represents the status of the table.
        /// </summary>
        /// <value>The status of the table.</value>
        [DisplayName("	TableStatus")]
        [Category("	Relation")]
        [ReadOnly(false)]
        [XmlAttribute()]
        public override TableStatus TableStatus
        {
            get
            {
                return _tableStatus;
            }
            set
            {
                // Reuses the base setter's change check and notifications; only the
                // ReadOnly(false) attribute differs, making the status editable here.
                base.TableStatus = value;
            }
        }

        /// <summary>
        /// A list of foreign key and referenced key columns/properties pair used to map and filter data from a RelationBinding.
        /// </summary>
        [XmlElement(typeof(ColumnPair), ElementName = "ColumnPair", Namespace = "http://www.vendor.example/2013/1/TelremexData")]
        [Category("	Relation")]
        public ColumnObjectPairList ColumnPairs
        {
            get { return _columnPairs; }
            set
            {
                if (_columnPairs != value)
                {
                    NotifyPropertyChanging(_PropertyNames._ColumnPairs);

                    if (_columnPairs != null)
                    {
                        // The old list is unsubscribed and its parent link cleared, so edits to a
                        // list detached from this relation are no longer forwarded.
                        _columnPairs.CollectionChanged -= new Telremex.Collections.NotifyCollectionChangedEventHandler(_ColumnPairs_CollectionChanged);

                        _columnPairs.ParentRelation = null;
                    }

                    _columnPairs = value;

                    if (_columnPairs != null)
                    {
                        _columnPairs.ParentRelation = this;

                        // Only a list that already holds pairs is told it has been attached; an
                        // empty list is given no attach call.
                        if (_columnPairs.Count > 0)
                        {
                            _columnPairs.OnParentAttached();
                        }

                        // Subscribing comes after the attach call, so anything that call changes
                        // in the list is not forwarded from here.
                        _columnPairs.CollectionChanged += new Telremex.Collections.NotifyCollectionChangedEventHandler(_ColumnPairs_CollectionChanged);
                    }

                    NotifyPropertyChanged(_PropertyNames._ColumnPairs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference to the foreign table object (table to relate to).
        /// </summary>
        [DisplayName("TableObject")]
        [Category("Navigation")]
        [XmlElement("TableObject")]
        public override TableObjectReference TableObjectReference
        {
            get
            {
                return _tableObjectReference;
            }
            set
            {
                if (_tableObjectReference != value)
                {
                    NotifyPropertyChanging(_PropertyNames._TableObjectReference);

                    if (_tableObjectReference != null)
                        _tableObjectReference.ParentTableOrFunction = null;

                    _tableObjectReference = value;

                    if (_tableObjectReference != null)
                    {
                        // A default name is derived only when none is set, so a user-given name is
                        // kept when the table changes.
                        if (string.IsNullOrEmpty(_propertyName))
                        {
                            // Uses the reference's type name, made unique within the parent when
                            // there is one; with no parent, the raw type name is taken.
                            this.PropertyName = this.Parent == null ? _tableObjectReference.TypeName : this.Parent.GetUniqueName(_tableObjectReference.TypeName);
                        }
                        _tableObjectReference.ParentTableOrFunction = this;
                    }

                    // The existing pairs were chosen against the previous table and are emptied,
                    // even when the new reference is null.
                    if (_columnPairs != null)
                    {
                        _columnPairs.Clear();
                    }

                    NotifyPropertyChanged(_PropertyNames._TableObjectReference);
                }
            }
        }

        #endregion

        #region Methods

        internal void InitColumnPairs()
        {
            // Goes through the ColumnPairs setter, so any previous list is detached and the new
            // empty list is wired up.
            ColumnPairs = new ColumnObjectPairList(this);
        }

        #region Event handlers

        private void _ColumnPairs_CollectionChanged(object sender, Telremex.Collections.NotifyCollectionChangedEventArgs e)
        {
            // Collection changes are reported to the parent table as an "Items" change, with the
            // list as the sender.
            ForwardPropertyChanged(sender, "Items");
        }

        #endregion

        #endregion
    }
}

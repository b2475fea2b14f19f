/*
 * Holds a reference to a table type as a namespace and type name pair, and links it to the group
 * and table objects those strings resolve to. The lookups go through the owner of whichever parent
 * is set: a table or function, a function reference or a procedure reference. The Namespace and
 * TypeName setters, the lazy Table and ReferredDataObjectGroup getters and RefreshReferences all
 * resolve the group with FindDataObjectGroup before FindTableObject can find the table inside it.
 * While a group or table is cached, this instance listens to its PropertyChanged event and mirrors
 * renames of its namespace or type name. Each change is raised on this object's own events and
 * also passed on to the parent through ForwardDataChanging and ForwardDataChanged.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;
using Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// Représente la référence à un type de table utilisé par les objets SQL.
    /// </summary>
    [DefaultProperty("TypeName")]
    [Editor(typeof(TableObjectReferenceEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(TableObjectReferenceFlatConverter))]
    public sealed class TableObjectReference : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Group cache resolved from the namespace; it is null when the namespace is empty or no
        /// group matched. Whenever it holds a group, this instance is subscribed to that group's
        /// PropertyChanged, and each place that replaces it unsubscribes first.
        /// </summary>
        private DataObjectGroup referredDataGroup;
        /// <summary>
        /// Table cache resolved from typeName inside referredDataGroup. It follows the same rule as
        /// the group cache: subscribe when it is set, unsubscribe before it is replaced.
        /// </summary>
        private TableObject referredTable;
        /// <summary>
        /// When more than one parent field is set, ForwardDataChanging, ForwardDataChanged and
        /// FindDataObjectGroup use the first non-null one in the order relation object, function
        /// reference, procedure reference.
        /// </summary>
        private RelationObjectBase parentRelObj;
        private TableFunctionReference parentFunctionRef;
        private TableProcedureReference parentProcedureRef;
        /// <summary>
        /// Starts as null while the namespace starts as an empty string, so an instance built with
        /// the parameterless constructor reports a null TypeName until one is assigned.
        /// </summary>
        private string typeName;
        private string @namespace = string.Empty;
        /// <summary>
        /// These names are used as event arguments and also to recognise renames in the events of
        /// the referenced group and table, so they must match those objects' property names.
        /// </summary>
        internal static class PropertyNames
        {
            public const string NamespaceProperty = "Namespace";
            public const string TypeNameProperty = "TypeName";
        }
        /// <summary>
        /// Se produit lorsqu'une propriété va changer sa valeur.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Se produit lorsqu'une propriété a changé sa valeur.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Fournit ou définit l'espace de nommage du type de table.
        /// </summary>
        [XmlAttribute]
        public string Namespace
        {
            get
            {
                return this.@namespace;
            }
            set
            {
                // The inequality test is ordinal, so assigning the same string again raises no
                // events and does no lookup.
                if (this.@namespace != value)
                {
                    // Changing is raised before the field is written, and Changed only after the
                    // group cache is updated, so listeners of Changed see the new namespace
                    // already resolved.
                    ReportPropertyChanging(PropertyNames.NamespaceProperty);
                    this.@namespace = value;
                    // An empty namespace leaves nothing to find a table in. The group is dropped,
                    // and any type name is cleared with its own Changing/Changed pair, raised
                    // after the Namespace Changed event.
                    if (string.IsNullOrEmpty(this.@namespace))
                    {
                        if (this.referredDataGroup != null)
                        {
                            this.referredDataGroup.PropertyChanged -= referencedGroup_PropertyChanged;
                            this.referredDataGroup = null;
                        }
                        ReportPropertyChanged(PropertyNames.NamespaceProperty);
                        // With no type name there is no TypeName event to raise; only a leftover
                        // table link is removed.
                        if (string.IsNullOrEmpty(this.typeName))
                        {
                            if (this.referredTable != null)
                            {
                                this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                                this.referredTable = null;
                            }
                            return;
                        }
                        // Example: namespace "sales" with type "order" set to "" ends with both
                        // properties empty. The events come in the order Namespace changing,
                        // Namespace changed, TypeName changing, TypeName changed.
                        ReportPropertyChanging(PropertyNames.TypeNameProperty);
                        this.typeName = string.Empty;
                        if (this.referredTable != null)
                        {
                            this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                            this.referredTable = null;
                        }
                        ReportPropertyChanged(PropertyNames.TypeNameProperty);
                    }
                    else
                    {
                        // The guard above uses the != operator, which is ordinal, but the cached
                        // group is matched under EditorOptions.StringComparisonMode. A value that differs only in
                        // a way that comparison ignores is stored and announced, but the current
                        // group is kept without a new lookup.
                        if (this.referredDataGroup == null || string.IsNullOrEmpty(this.referredDataGroup.Namespace) || !this.referredDataGroup.Namespace.Equals(this.@namespace, EditorOptions.StringComparisonMode))
                        {
                            // The lookup walks the parent chain, so with no parent set it yields
                            // null, and the type name below is then cleared.
                            DataObjectGroup newRefGrp = FindDataObjectGroup();
                            // Reference equality decides whether to swap subscriptions, so finding
                            // the same group again keeps its single subscription.
                            if (this.referredDataGroup != newRefGrp)
                            {
                                if (this.referredDataGroup != null)
                                {
                                    this.referredDataGroup.PropertyChanged -= referencedGroup_PropertyChanged;
                                }
                                this.referredDataGroup = newRefGrp;
                                if (this.referredDataGroup != null)
                                {
                                    this.referredDataGroup.PropertyChanged += referencedGroup_PropertyChanged;
                                }
                            }
                        }
                        ReportPropertyChanged(PropertyNames.NamespaceProperty);
                        // The type name is then checked against the new group. An empty name only
                        // loses its table link; a name is cleared if no group was found; and it is
                        // looked up again if the cached table is missing, named differently or
                        // belongs to another group.
                        if (string.IsNullOrEmpty(this.typeName))
                        {
                            if (this.referredTable != null)
                            {
                                this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                                this.referredTable = null;
                            }
                        }
                        else if (this.referredDataGroup == null)
                        {
                            // Unlike the TypeName setter, which keeps an unresolved name, this
                            // branch erases it. For example, namespace "sales" with type "order",
                            // set to a namespace with no matching group, leaves TypeName empty.
                            ReportPropertyChanging(PropertyNames.TypeNameProperty);
                            this.typeName = string.Empty;
                            if (this.referredTable != null)
                            {
                                this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                                this.referredTable = null;
                            }
                            ReportPropertyChanged(PropertyNames.TypeNameProperty);
                        }
                        else if (this.referredTable == null || string.IsNullOrEmpty(this.referredTable.TypeName) || !this.referredTable.TypeName.Equals(this.typeName, EditorOptions.StringComparisonMode) || this.referredTable.ObjectGroup != this.referredDataGroup)
                        {
                            // The cached table is reused only when its name matches under
                            // EditorOptions.StringComparisonMode and it sits in the current group;
                            // otherwise the name is looked up in the new group.
                            TableObject newRefTble = FindTableObject();
                            if (newRefTble == null)
                            {
                                // A name that does not exist in the new group is cleared rather
                                // than left pointing at nothing, and the early return skips the
                                // relinking below.
                                ReportPropertyChanging(PropertyNames.TypeNameProperty);
                                this.typeName = string.Empty;
                                if (this.referredTable != null)
                                {
                                    this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                                    this.referredTable = null;
                                }
                                ReportPropertyChanged(PropertyNames.TypeNameProperty);
                                return;
                            }
                            if (this.referredTable != null)
                            {
                                this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                            }
                            this.referredTable = newRefTble;
                            if (this.referredTable != null)
                            {
                                this.referredTable.PropertyChanged += referencedTable_PropertyChanged;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fournit ou définit le nom du type de table.
        /// </summary>
        [XmlAttribute]
        public string TypeName
        {
            get
            {
                return this.typeName;
            }
            set
            {
                // Assigning the same string again does nothing. Otherwise a single TypeName
                // Changing/Changed pair surrounds the whole relink, whichever branch is taken.
                if (this.typeName != value)
                {
                    ReportPropertyChanging(PropertyNames.TypeNameProperty);
                    this.typeName = value;
                    // An empty name drops the table link; the namespace and group are left
                    // untouched.
                    if (string.IsNullOrEmpty(this.typeName))
                    {
                        if (this.referredTable != null)
                        {
                            this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                            this.referredTable = null;
                        }
                    }
                    else if (this.referredDataGroup == null)
                    {
                        // Without a resolved group the name is kept as given but nothing is looked
                        // up. Table stays null until a group can be found, either by the lazy
                        // Table getter or by RefreshReferences.
                        if (this.referredTable != null)
                        {
                            this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                            this.referredTable = null;
                        }
                    }
                    else if (this.referredTable == null || string.IsNullOrEmpty(this.referredTable.TypeName) || !this.referredTable.TypeName.Equals(this.typeName, EditorOptions.StringComparisonMode))
                    {
                        // A failed lookup stores null in the cache without clearing the name, so a
                        // type missing from the group stays visible in TypeName while Table is
                        // null.
                        TableObject newRefTble = FindTableObject();
                        if (this.referredTable != newRefTble)
                        {
                            if (this.referredTable != null)
                            {
                                this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                            }
                            this.referredTable = newRefTble;
                            if (this.referredTable != null)
                            {
                                this.referredTable.PropertyChanged += referencedTable_PropertyChanged;
                            }
                        }
                    }
                    ReportPropertyChanged(PropertyNames.TypeNameProperty);
                }
            }
        }
        /// <summary>
        /// Fournit le nom complet qualifié du type de table.
        /// </summary>
        internal string ReferenceFullName
        {
            get
            {
                // Joins namespace and type with a dot: "sales" and "order" give "sales.order". A
                // namespace without a type gives an empty string, and an empty namespace returns
                // TypeName as is, which is null on a freshly built instance.
                string ns = this.Namespace;
                if (string.IsNullOrEmpty(ns))
                {
                    return this.TypeName;
                }
                if (string.IsNullOrEmpty(this.TypeName))
                {
                    return string.Empty;
                }
                return string.Format("{0}.{1}", ns, this.TypeName);
            }
        }
        /// <summary>
        /// Fournit l'objet groupe de noeuds de type parent.
        /// </summary>
        internal DataObjectGroup ReferredDataObjectGroup
        {
            get
            {
                // The group is resolved lazily: when a namespace is set but no group is cached,
                // the getter looks it up and subscribes to it, so reading this property can change
                // state. FindTableObject reaches the group through here.
                if (this.referredDataGroup == null && !string.IsNullOrEmpty(this.@namespace))
                {
                    DataObjectGroup newRefGrp = FindDataObjectGroup();
                    if (this.referredDataGroup != newRefGrp)
                    {
                        if (this.referredDataGroup != null)
                        {
                            this.referredDataGroup.PropertyChanged -= referencedGroup_PropertyChanged;
                        }
                        this.referredDataGroup = newRefGrp;
                        if (this.referredDataGroup != null)
                        {
                            this.referredDataGroup.PropertyChanged += referencedGroup_PropertyChanged;
                        }
                    }
                }
                return this.referredDataGroup;
            }
            private set
            {
                // Assigning a group makes it the source of truth: the namespace is copied from it,
                // and the type name is looked up again in it and cleared if absent.
                if (this.referredDataGroup != value)
                {
                    if (this.referredDataGroup != null)
                    {
                        this.referredDataGroup.PropertyChanged -= referencedGroup_PropertyChanged;
                    }
                    this.referredDataGroup = value;
                    // Null clears the namespace and drops the table link but leaves typeName as it
                    // is, unlike the Namespace setter, which also clears the type name.
                    if (this.referredDataGroup == null)
                    {
                        if (!string.IsNullOrEmpty(this.@namespace))
                        {
                            ReportPropertyChanging(PropertyNames.NamespaceProperty);
                            this.@namespace = string.Empty;
                            ReportPropertyChanged(PropertyNames.NamespaceProperty);
                        }
                        if (this.referredTable != null)
                        {
                            this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                            this.referredTable = null;
                        }
                        return;
                    }
                    // The comparison is ordinal, so a group whose namespace differs only in case
                    // from the stored one still overwrites it with its own spelling.
                    if (this.referredDataGroup.Namespace != this.@namespace)
                    {
                        ReportPropertyChanging(PropertyNames.NamespaceProperty);
                        this.@namespace = this.referredDataGroup.Namespace;
                        ReportPropertyChanged(PropertyNames.NamespaceProperty);
                    }
                    if (string.IsNullOrEmpty(this.typeName))
                    {
                        if (this.referredTable != null)
                        {
                            this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                            this.referredTable = null;
                        }
                    }
                    else if (this.referredTable == null || string.IsNullOrEmpty(this.referredTable.TypeName) || !this.referredTable.TypeName.Equals(this.typeName, EditorOptions.StringComparisonMode) || this.referredTable.ObjectGroup != this.referredDataGroup)
                    {
                        // The group field is already set at this point, so FindTableObject's read
                        // of ReferredDataObjectGroup returns it without a second lookup or
                        // subscription.
                        TableObject newRefTble = FindTableObject();
                        if (newRefTble == null)
                        {
                            ReportPropertyChanging(PropertyNames.TypeNameProperty);
                            this.typeName = string.Empty;
                            if (this.referredTable != null)
                            {
                                this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                                this.referredTable = null;
                            }
                            ReportPropertyChanged(PropertyNames.TypeNameProperty);
                        }
                        else
                        {
                            if (this.referredTable != null)
                            {
                                this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                            }
                            this.referredTable = newRefTble;
                            if (this.referredTable != null)
                            {
                                this.referredTable.PropertyChanged += referencedTable_PropertyChanged;
                            }
                        }
                    }
                    // The new group is subscribed only here at the end; the old one was
                    // unsubscribed at the top, and the null case returned before reaching this
                    // point.
                    this.referredDataGroup.PropertyChanged += referencedGroup_PropertyChanged;
                }
            }
        }
        /// <summary>
        /// Fournit l'objet Table à laquelle se réfère cette instance.
        /// </summary>
        internal TableObject Table
        {
            get
            {
                // Looks the table up only when a name exists and nothing is cached. The condition
                // reads ReferredDataObjectGroup, which may itself resolve and subscribe the group
                // first, and a table that is not found is searched for again on every read.
                if (this.referredTable == null && !string.IsNullOrEmpty(this.typeName) && this.ReferredDataObjectGroup != null)
                {
                    TableObject newRefTble = FindTableObject();
                    if (this.referredTable != newRefTble)
                    {
                        if (this.referredTable != null)
                        {
                            this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                        }
                        this.referredTable = newRefTble;
                        if (this.referredTable != null)
                        {
                            this.referredTable.PropertyChanged += referencedTable_PropertyChanged;
                        }
                    }
                }
                return this.referredTable;
            }
            set
            {
                // Assigning a table pulls its namespace, group and type name into this reference.
                // Each change is raised only when the value differs ordinally from the stored one.
                if (this.referredTable != value)
                {
                    if (this.referredTable != null)
                    {
                        this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                    }
                    this.referredTable = value;
                    if (this.referredTable == null)
                    {
                        // Null only clears the type name; the namespace and the group cache stay
                        // as they are.
                        if (!string.IsNullOrEmpty(this.typeName))
                        {
                            ReportPropertyChanging(PropertyNames.TypeNameProperty);
                            this.typeName = string.Empty;
                            ReportPropertyChanged(PropertyNames.TypeNameProperty);
                        }
                    }
                    else
                    {
                        //Contrôle si le namespace de la référence doit être modifié
                        bool namespaceChanged = this.referredTable.Namespace != this.@namespace;
                        // The namespace Changing and Changed events surround the group swap, so
                        // listeners of Changed already find the group matching the new namespace.
                        if (namespaceChanged)
                        {
                            ReportPropertyChanging(PropertyNames.NamespaceProperty);
                            this.@namespace = this.referredTable.Namespace;
                        }
                        if (this.referredTable.ObjectGroup != this.referredDataGroup)
                        {
                            if (this.referredDataGroup != null)
                            {
                                this.referredDataGroup.PropertyChanged -= referencedGroup_PropertyChanged;
                            }
                            // The group is taken from the table's ObjectGroup rather than looked
                            // up by namespace, and it is null when the table reports none.
                            this.referredDataGroup = this.referredTable.ObjectGroup;
                            if (this.referredDataGroup != null)
                            {
                                this.referredDataGroup.PropertyChanged += referencedGroup_PropertyChanged;
                            }
                        }
                        if (namespaceChanged)
                        {
                            ReportPropertyChanged(PropertyNames.NamespaceProperty);
                        }
                        if (this.referredTable.TypeName != this.typeName)
                        {
                            ReportPropertyChanging(PropertyNames.TypeNameProperty);
                            this.typeName = this.referredTable.TypeName;
                            ReportPropertyChanged(PropertyNames.TypeNameProperty);
                        }
                        // The old table was unsubscribed at the top of the setter, so this leaves
                        // one subscription on the new table.
                        this.referredTable.PropertyChanged += referencedTable_PropertyChanged;
                    }
                }
            }
        }
        /// <summary>
        /// Fournit la table ou la fonction parente à l'instance référencée d'une colonne.
        /// </summary>
        internal RelationObjectBase ParentTableOrFunction
        {
            get
            {
                return this.parentRelObj;
            }
            set
            {
                // A new parent means a different owner, so both caches are resolved again from the
                // stored strings; setting null drops both caches but keeps Namespace and TypeName.
                // Neither path raises property events.
                if (this.parentRelObj != value)
                {
                    this.parentRelObj = value;
                    if (this.parentRelObj == null)
                    {
                        ReleaseReferences();
                        return;
                    }
                    RefreshReferences();
                }
            }
        }
        /// <summary>
        /// Fournit la fonction parente à l'instance référencée d'une colonne.
        /// </summary>
        internal TableFunctionReference FunctionParent
        {
            get
            {
                return this.parentFunctionRef;
            }
            set
            {
                // Same rule as ParentTableOrFunction; clearing this parent releases the caches
                // even while another parent field is still set.
                if (this.parentFunctionRef != value)
                {
                    this.parentFunctionRef = value;
                    if (this.parentFunctionRef == null)
                    {
                        ReleaseReferences();
                        return;
                    }
                    RefreshReferences();
                }
            }
        }
        /// <summary>
        /// Fournit la procédure parente à l'instance référencée d'une colonne.
        /// </summary>
        internal TableProcedureReference ProcedureParent
        {
            get
            {
                return this.parentProcedureRef;
            }
            set
            {
                if (this.parentProcedureRef != value)
                {
                    // Same rule as the other two parent setters: null releases both caches,
                    // anything else resolves them again.
                    this.parentProcedureRef = value;
                    if (this.parentProcedureRef == null)
                    {
                        ReleaseReferences();
                        return;
                    }
                    RefreshReferences();
                }
            }
        }
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Telremex.Data.VSPEditor.SqlobjectXml.TableObjectReference"/>.
        /// </summary>
        public TableObjectReference()
        {
        }
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Telremex.Data.VSPEditor.SqlobjectXml.TableObjectReference"/>.
        /// </summary>
        /// <param name="parent">L'instance de la fonction référencée parente.</param>
        public TableObjectReference(RelationObjectBase parent)
        {
            // The parent is set first so that later Namespace or TypeName assignments can resolve
            // through it; with both strings still empty the refresh finds nothing to look up.
            this.ParentTableOrFunction = parent;
        }
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Telremex.Data.VSPEditor.SqlobjectXml.TableObjectReference"/>.
        /// </summary>
        /// <param name="parent">L'instance de la fonction référencée parente.</param>
        public TableObjectReference(TableFunctionReference parent)
        {
            this.FunctionParent = parent;
        }
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Telremex.Data.VSPEditor.SqlobjectXml.TableObjectReference"/>.
        /// </summary>
        /// <param name="parent">L'instance de la procédure référencée parente.</param>
        public TableObjectReference(TableProcedureReference parent)
        {
            this.ProcedureParent = parent;
        }
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Telremex.Data.VSPEditor.SqlobjectXml.TableObjectReference"/>.
        /// </summary>
        /// <param name="parent">L'instance de la fonction référencée parente.</param>
        /// <param name="ns">L'espace de nommage du type de table.</param>
        /// <param name="type">Le nom du type de table.</param>
        public TableObjectReference(RelationObjectBase parent, string ns, string type)
        {
            // Order matters here. The parent comes first so lookups can reach the owner, and
            // Namespace comes before TypeName because the Namespace setter clears a type name it
            // cannot resolve. With an unknown namespace "x" and type "t", the result is Namespace
            // "x", TypeName "t" and Table null.
            this.ParentTableOrFunction = parent;
            this.Namespace = ns;
            this.TypeName = type;
        }
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Telremex.Data.VSPEditor.SqlobjectXml.TableObjectReference"/>.
        /// </summary>
        /// <param name="parent">L'instance de la fonction référencée parente.</param>
        /// <param name="ns">L'espace de nommage du type de table.</param>
        /// <param name="type">Le nom du type de table.</param>
        public TableObjectReference(TableFunctionReference parent, string ns, string type)
        {
            // Same order as the relation-object overload: parent, then namespace, then type name.
            this.FunctionParent = parent;
            this.Namespace = ns;
            this.TypeName = type;
        }
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Telremex.Data.VSPEditor.SqlobjectXml.TableObjectReference"/>.
        /// </summary>
        /// <param name="parent">L'instance de la procédure référencée parente.</param>
        /// <param name="ns">L'espace de nommage du type de table.</param>
        /// <param name="type">Le nom du type de table.</param>
        public TableObjectReference(TableProcedureReference parent, string ns, string type)
        {
            // Same order as the other overloads, so the type name survives even when the namespace
            // matches no group.
            this.ProcedureParent = parent;
            this.Namespace = ns;
            this.TypeName = type;
        }
        /// <summary>
        /// Permet d'obtenir un résumé du type de table sous forme de texte.
        /// </summary>
        /// <returns>
        /// Une chaîne qui représente le type référencé.
        /// </returns>
        public override string ToString()
        {
            // With no type name, object.ToString returns the class's full type name instead of a
            // summary with an empty type.
            if (!string.IsNullOrEmpty(this.typeName))
            {
                return string.Format("Ns : {0} ; Type : {1}", this.Namespace, this.TypeName);
            }
            return base.ToString();
        }
        internal void RefreshReferences()
        {
            // Only fills or replaces the caches to match the stored strings. It never edits
            // Namespace or TypeName, raises no property events, and leaves an existing group cache
            // untouched when the namespace is empty.
            if (!string.IsNullOrEmpty(this.@namespace))
            {
                // The group is looked up again only when none is cached or its namespace no longer
                // matches under EditorOptions.StringComparisonMode.
                if (this.referredDataGroup == null || !this.@namespace.Equals(this.referredDataGroup.Namespace, EditorOptions.StringComparisonMode))
                {
                    DataObjectGroup newRefGrp = FindDataObjectGroup();
                    if (this.referredDataGroup != newRefGrp)
                    {
                        if (this.referredDataGroup != null)
                        {
                            this.referredDataGroup.PropertyChanged -= referencedGroup_PropertyChanged;
                        }
                        this.referredDataGroup = newRefGrp;
                        if (this.referredDataGroup != null)
                        {
                            this.referredDataGroup.PropertyChanged += referencedGroup_PropertyChanged;
                        }
                    }
                }
            }
            if (this.referredDataGroup != null && !string.IsNullOrEmpty(this.typeName))
            {
                // The table is looked up again only when none is cached or its name no longer
                // matches; the test does not compare the table's group, and a failed lookup leaves
                // the cache null while keeping typeName.
                if (this.referredTable == null || !this.typeName.Equals(this.referredTable.TypeName, EditorOptions.StringComparisonMode))
                {
                    TableObject newRefTble = FindTableObject();
                    if (this.referredTable != newRefTble)
                    {
                        if (this.referredTable != null)
                        {
                            this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                        }
                        this.referredTable = newRefTble;
                        if (this.referredTable != null)
                        {
                            this.referredTable.PropertyChanged += referencedTable_PropertyChanged;
                        }
                    }
                }
            }
        }
        internal void ReleaseReferences()
        {
            // Unsubscribing before nulling stops the released group and table from calling back
            // into this instance. The strings are kept, so a later RefreshReferences or lazy
            // getter can restore the links.
            if (this.referredDataGroup != null)
            {
                this.referredDataGroup.PropertyChanged -= referencedGroup_PropertyChanged;
                this.referredDataGroup = null;
            }
            if (this.referredTable != null)
            {
                this.referredTable.PropertyChanged -= referencedTable_PropertyChanged;
                this.referredTable = null;
            }
        }
        internal void ForwardDataChanging(object sender, string propertyName)
        {
            // Only the first non-null parent is notified, and with no parent the notification goes
            // nowhere. The function parent is reached through NotifyDataChanging, the other two
            // through ForwardPropertyChanging.
            if (this.parentRelObj != null)
            {
                this.parentRelObj.ForwardPropertyChanging(sender, propertyName);
            }
            else if (this.parentFunctionRef != null)
            {
                this.parentFunctionRef.NotifyDataChanging(sender, propertyName);
            }
            else if (this.parentProcedureRef != null)
            {
                this.parentProcedureRef.ForwardPropertyChanging(sender, propertyName);
            }
        }
        internal void ForwardDataChanged(object sender, string propertyName)
        {
            // Uses the same parent order as ForwardDataChanging, so each Changed reaches the same
            // parent as the Changing before it.
            if (this.parentRelObj != null)
            {
                this.parentRelObj.ForwardPropertyChanged(sender, propertyName);
            }
            else if (this.parentFunctionRef != null)
            {
                this.parentFunctionRef.NotifyDataChanged(sender, propertyName);
            }
            else if (this.parentProcedureRef != null)
            {
                this.parentProcedureRef.ForwardPropertyChanged(sender, propertyName);
            }
        }
        /// <summary>
        /// Fournit l'objet groupe de noeuds de type parent.
        /// </summary>
        private DataObjectGroup FindDataObjectGroup()
        {
            // Walks from the parent to the owner of its object group and searches the owner's
            // SqlDataObjects by namespace. An empty namespace, no parent, or a null link anywhere
            // along the chain yields null.
            if (!string.IsNullOrEmpty(this.@namespace))
            {
                if (this.parentRelObj != null)
                {
                    if (this.parentRelObj.Parent != null && this.parentRelObj.Parent.ObjectGroup != null && this.parentRelObj.Parent.ObjectGroup.Owner != null)
                    {
                        return this.parentRelObj.Parent.ObjectGroup.Owner.SqlDataObjects.Find(this.Namespace);
                    }
                }
                else if (this.parentFunctionRef != null)
                {
                    if (this.parentFunctionRef.Function != null && this.parentFunctionRef.Function.ObjectGroup != null && this.parentFunctionRef.Function.ObjectGroup.Owner != null)
                    {
                        return this.parentFunctionRef.Function.ObjectGroup.Owner.SqlDataObjects.Find(this.Namespace);
                    }
                }
                else if (this.parentProcedureRef != null && this.parentProcedureRef.Procedure != null && this.parentProcedureRef.Procedure.ObjectGroup != null && this.parentProcedureRef.Procedure.ObjectGroup.Owner != null)
                {
                    return this.parentProcedureRef.Procedure.ObjectGroup.Owner.SqlDataObjects.Find(this.Namespace);
                }
            }
            return null;
        }
        /// <summary>
        /// Fournit l'objet Table à laquelle se réfère cette instance.
        /// </summary>
        private TableObject FindTableObject()
        {
            // Reads the ReferredDataObjectGroup property rather than the field, so a group that
            // was never resolved is looked up and subscribed here first; an empty name or no group
            // yields null.
            if (!string.IsNullOrEmpty(this.typeName) && ReferredDataObjectGroup != null)
            {
                return ReferredDataObjectGroup.Tables.Find(this.typeName);
            }
            return null;
        }
        private void referencedGroup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a rename of the group's Namespace is mirrored, matched ordinally on the
            // property name. The group is not looked up again and the table cache is left as it
            // is.
            if (PropertyNames.NamespaceProperty.Equals(e.PropertyName))
            {
                ReportPropertyChanging(PropertyNames.NamespaceProperty);
                // Writes the new spelling straight into the field, bypassing the setter and its
                // lookups; Changing and Changed are raised even if the value did not actually
                // differ.
                this.@namespace = this.referredDataGroup.Namespace;
                ReportPropertyChanged(PropertyNames.NamespaceProperty);
            }
        }
        private void referencedTable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Mirrors a table renaming its TypeName the same way, so the reference follows the
            // renamed table instead of dropping it.
            if (PropertyNames.TypeNameProperty.Equals(e.PropertyName))
            {
                ReportPropertyChanging(PropertyNames.TypeNameProperty);
                this.typeName = this.referredTable.TypeName;
                ReportPropertyChanged(PropertyNames.TypeNameProperty);
            }
        }
        private void ReportPropertyChanging(string propertyName)
        {
            // Local subscribers are notified first; then the same property name is passed on to
            // the parent, with this instance as sender.
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
            ForwardDataChanging(this, propertyName);
        }
        private void ReportPropertyChanged(string propertyName)
        {
            // Same two-step order as ReportPropertyChanging: this object's own event first, then
            // the parent.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            ForwardDataChanged(this, propertyName);
        }
    }
}

/*
 * Keeps one namespace's mapped tables, procedures and functions, and carries every change in them
 * up to the owning document. Each of the three lists points back at the group, and setting an
 * item's ObjectGroup through a list is how a type joins or leaves the group; replacing a whole
 * list detaches the old one before the new one is attached. Setters raise the group's own
 * PropertyChanging and PropertyChanged events, then forward to the owner's RaiseDataChanging or
 * RaiseDataChanged, so nothing reaches the document until Owner is set. ResolveReferences and
 * ResetReferences link and unlink the relations and procedure results of the group's types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Telremex.Collections.Generic;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// The mapped objects (tables, procedures, functions) of one namespace. Type names are unique
    /// within the group through GlobalObjectReferenceKeys.
    /// </summary>
    [DefaultProperty("Namespace")]
    public class DataObjectGroup : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Empty rather than null, so ToString has text to return before Namespace is assigned.
        /// </summary>
        private string _namespace = string.Empty;
        private TelremexData _owner;
        private TableObjectList _tables;
        private ProcedureObjectList _procedures;
        private FunctionObjectList _functions;

        /// <summary>
        /// False while the owning list sets the group up.
        /// </summary>
        internal bool Initialized;

        /// <summary>
        /// Every type of the group by its type name.
        /// </summary>
        internal readonly Dictionary<string, DataClass> GlobalObjectReferenceKeys = new Dictionary<string, DataClass>(EditorOptions.GetStringComparer());

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// XmlSerializer needs this constructor.
        /// </summary>
        public DataObjectGroup()
        {
            // Each list gets the group at construction, so types added before any list is replaced
            // already join this group; the fields are written directly, so constructing a group
            // reports no change.
            _tables = new TableObjectList(this);
            _procedures = new ProcedureObjectList(this);
            _functions = new FunctionObjectList(this);
        }

        public DataObjectGroup(string ns) : this()
        {
            // Written to the field, not through Namespace, so creating a group with a namespace
            // raises no change events.
            _namespace = ns;
        }

        [XmlAttribute]
        [Category("Group")]
        public string Namespace
        {
            get { return _namespace; }
            set
            {
                // The comparison is ordinal, so assigning the same text again reports nothing,
                // while a case-only change such as "Sales" to "sales" still counts as a change.
                if (_namespace != value)
                {
                    // Changing goes out before the field is written and Changed after it, so
                    // listeners can read the old value and then the new one.
                    OnPropertyChanging(PropNames.Namespace);
                    _namespace = value;
                    OnPropertyChanged(PropNames.Namespace);
                }
            }
        }

        [XmlElement("TableObject", typeof(TableObject))]
        [Category("Entities"), ReadOnly(true)]
        public TableObjectList Tables
        {
            get { return _tables; }
            set
            {
                // Reference comparison: assigning the same list instance does nothing, while a
                // different list holding the same types still goes through the full swap.
                if (_tables != value)
                {
                    OnPropertyChanging(PropNames.Tables);
                    if (_tables != null)
                    {
                        // The outgoing list clears its Group and every item's ObjectGroup, so its
                        // types leave this group before the new list's types are put into it.
                        _tables.SetGroup(null);
                    }
                    _tables = value;
                    if (_tables != null)
                    {
                        _tables.SetGroup(this);
                    }
                    OnPropertyChanged(PropNames.Tables);
                }
            }
        }

        [XmlElement("ProcedureObject", typeof(ProcedureObject))]
        [Category("Entities"), ReadOnly(true)]
        public ProcedureObjectList Procedures
        {
            get { return _procedures; }
            set
            {
                // Same detach-then-attach swap as Tables, for the procedure list.
                if (_procedures != value)
                {
                    OnPropertyChanging(PropNames.Procedures);
                    if (_procedures != null)
                    {
                        _procedures.SetGroup(null);
                    }
                    _procedures = value;
                    if (_procedures != null)
                    {
                        _procedures.SetGroup(this);
                    }
                    OnPropertyChanged(PropNames.Procedures);
                }
            }
        }

        [XmlElement("FunctionObject", typeof(FunctionObject))]
        [Category("Entities"), ReadOnly(true)]
        public FunctionObjectList Functions
        {
            get { return _functions; }
            set
            {
                // Same detach-then-attach swap as Tables, for the function list.
                if (_functions != value)
                {
                    OnPropertyChanging(PropNames.Functions);
                    if (_functions != null)
                    {
                        _functions.SetGroup(null);
                    }
                    _functions = value;
                    if (_functions != null)
                    {
                        _functions.SetGroup(this);
                    }
                    OnPropertyChanged(PropNames.Functions);
                }
            }
        }

        /// <summary>
        /// The document holding this group; set by DataObjectGroupList.
        /// </summary>
        internal TelremexData Owner
        {
            // While this is null, changes stop at the group's own events and never reach a
            // document.
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Links the relations and procedure results of the group's types to the model.
        /// </summary>
        internal void ResolveReferences()
        {
            // Covers only this group's tables and procedures: each table runs LinkRelations first,
            // then each procedure runs AttachResultTables.
            foreach (TableObject table in _tables)
            {
                table.LinkRelations();
            }
            foreach (ProcedureObject procedure in _procedures)
            {
                procedure.AttachResultTables();
            }
        }

        /// <summary>
        /// Drops the links ResolveReferences made.
        /// </summary>
        internal void ResetReferences()
        {
            // Walks the same items as ResolveReferences: tables call UnlinkRelations and
            // procedures call UncheckMapToOnGroupChanged.
            foreach (TableObject table in _tables)
            {
                table.UnlinkRelations();
            }
            foreach (ProcedureObject procedure in _procedures)
            {
                procedure.UncheckMapToOnGroupChanged();
            }
        }

        /// <summary>
        /// Used by the lists as well as the group's setters, so sender is whatever changed, not
        /// necessarily the group.
        /// </summary>
        internal void NotifyPropertyChanging(object sender, string propName)
        {
            if (_owner != null)
            {
                _owner.RaiseDataChanging(sender, propName);
            }
        }

        internal void NotifyPropertyChanged(object sender, string propName)
        {
            if (_owner != null)
            {
                _owner.RaiseDataChanged(sender, propName);
            }
        }

        /// <summary>
        /// Subscribers to the group's own event hear first; the document hears second, through
        /// NotifyPropertyChanging.
        /// </summary>
        private void OnPropertyChanging(string propName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propName));
            }
            NotifyPropertyChanging(this, propName);
        }

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            NotifyPropertyChanged(this, propName);
        }

        public override string ToString()
        {
            // The property grid and lists show a group by its namespace; a group without one shows
            // as empty text.
            return Namespace;
        }

        /// <summary>
        /// These are the names sent in the group's change events; they match the property names so
        /// listeners that filter by name see the right property.
        /// </summary>
        internal static class PropNames
        {
            public const string Namespace = "Namespace";
            public const string Tables = "Tables";
            public const string Procedures = "Procedures";
            public const string Functions = "Functions";
        }
    }

    /// <summary>
    /// Types of one group; adding puts the type into the group, removing takes it out.
    /// </summary>
    public abstract class DataClassList<T> : NotifyCollection<T>, IList<T> where T : DataClass
    {
        internal DataObjectGroup Group;

        /// <summary>
        /// Leaves Group null, so types added before SetGroup runs get a null ObjectGroup.
        /// </summary>
        protected DataClassList() { }

        protected DataClassList(DataObjectGroup group)
        {
            Group = group;
        }

        /// <summary>
        /// Hides the base Add; because the class names IList&lt;T&gt; again, calls through
        /// IList&lt;T&gt; or ICollection&lt;T&gt; reach this method, but a call typed as
        /// NotifyCollection&lt;T&gt; skips the group bookkeeping.
        /// </summary>
        public new void Add(T item)
        {
            // A null item is ignored rather than added.
            if (item != null)
            {
                // Joining the group first checks the type name against the group's other types.
                item.ObjectGroup = Group;
                // Reached only after ObjectGroup was set, so if joining the group throws, the type
                // is never added to the list.
                base.Add(item);
                if (Group != null)
                {
                    // The list is the sender and the change is named "Items"; no matching Changing
                    // notice is sent for adds or removes.
                    Group.NotifyPropertyChanged(this, "Items");
                }
            }
        }

        public new bool Remove(T item)
        {
            // Only a type that was actually in the list loses its group; removing one that is not
            // there changes nothing and returns false.
            if (base.Remove(item))
            {
                item.ObjectGroup = null;
                if (Group != null)
                {
                    Group.NotifyPropertyChanged(this, "Items");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds a type by its type name, with the editor's name comparison.
        /// </summary>
        public T Find(string typeName)
        {
            // Linear scan where the first match wins and null means no match; whether "Orders"
            // finds "orders" depends on EditorOptions.StringComparisonMode.
            foreach (T item in this)
            {
                if (string.Equals(item.TypeName, typeName, EditorOptions.StringComparisonMode))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Used by the group when it swaps lists, with null to detach; it rewrites Group and each
        /// item's ObjectGroup but reports no "Items" change.
        /// </summary>
        internal void SetGroup(DataObjectGroup group)
        {
            Group = group;
            foreach (T item in this)
            {
                item.ObjectGroup = group;
            }
        }
    }

    [Editor(typeof(TypeEditors.TableObjectCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class TableObjectList : DataClassList<TableObject>
    {
        /// <summary>
        /// Leaves Group unset; the Tables setter of DataObjectGroup links a list made this way
        /// through SetGroup.
        /// </summary>
        public TableObjectList() { }

        public TableObjectList(DataObjectGroup group) : base(group) { }
    }

    [Editor(typeof(TypeEditors.ProcedureObjectCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class ProcedureObjectList : DataClassList<ProcedureObject>
    {
        public ProcedureObjectList() { }

        public ProcedureObjectList(DataObjectGroup group) : base(group) { }
    }

    [Editor(typeof(TypeEditors.FunctionObjectCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class FunctionObjectList : DataClassList<FunctionObject>
    {
        public FunctionObjectList() { }

        public FunctionObjectList(DataObjectGroup group) : base(group) { }
    }
}

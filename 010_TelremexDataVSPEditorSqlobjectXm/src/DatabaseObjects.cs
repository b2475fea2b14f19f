/*
 * Models the database side of the document: tables with columns and foreign keys, stored
 * procedures with parameters, result tables and a return value, and functions with parameters and
 * a scalar or table return. Each object keeps an internal back-reference to its container, and a
 * property change raises the object's own events, then walks up those references, e.g. Column to
 * ColumnList to Table to Database, ending in Database.NotifyChildChanging or NotifyChildChanged.
 * XmlSerializer writes only public members, so these internal links are not saved; LinkItems,
 * CheckColumnNames and the list-property setters rebuild them. Name lookups compare ignoring case
 * in the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Telremex.Collections.Generic;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// Base of the database-side items (tables, procedures, functions): a named, schema-qualified
    /// object of one Database, whose changes go up to the document through that database.
    /// </summary>
    public abstract class SchemaObject : INotifyPropertyChanging, INotifyPropertyChanged
    {
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Empty rather than null, so FullName and ToString have text to join before the fields are
        /// set.
        /// </summary>
        private string _schema = string.Empty;
        private string _name = string.Empty;
        private string _description = string.Empty;

        /// <summary>
        /// The owning database; set by its list, not saved.
        /// </summary>
        internal Database Database;

        [XmlAttribute]
        [Category("Entity"), ReadOnly(true)]
        public string Schema
        {
            get { return _schema; }
            set
            {
                // An ordinal comparison, so setting the same text again reports nothing.
                if (_schema != value)
                {
                    NotifyPropertyChanging("Schema");
                    _schema = value;
                    NotifyPropertyChanged("Schema");
                }
            }
        }

        [XmlAttribute]
        [Category("Entity"), ReadOnly(true)]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    NotifyPropertyChanging("Name");
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        [XmlAttribute]
        [Category("Entity"), ReadOnly(true)]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    NotifyPropertyChanging("Description");
                    _description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Schema and name, e.g. "dbo.Orders"; the name alone without a schema.
        /// </summary>
        internal string FullName
        {
            // IsNullOrEmpty covers null as well, so a schema cleared to null also yields the bare
            // name; a null Name with Schema "sales" gives "sales." because concatenation treats
            // null as empty.
            get { return string.IsNullOrEmpty(Schema) ? Name : Schema + "." + Name; }
        }

        /// <summary>
        /// Entry point for child objects such as columns, parameters and relations to pass their
        /// changes up; with no Database the change goes no further.
        /// </summary>
        internal void ForwardPropertyChanging(object sender, string propName)
        {
            if (Database != null)
            {
                Database.NotifyChildChanging(sender, propName);
            }
        }

        internal void ForwardPropertyChanged(object sender, string propName)
        {
            if (Database != null)
            {
                Database.NotifyChildChanged(sender, propName);
            }
        }

        /// <summary>
        /// The object's own listeners hear first, then the database; protected so that derived
        /// types such as Table and Procedure use the same path in their setters.
        /// </summary>
        protected void NotifyPropertyChanging(string propName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propName));
            }
            ForwardPropertyChanging(this, propName);
        }

        protected void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            ForwardPropertyChanged(this, propName);
        }

        public override string ToString()
        {
            // The grid and lists show a database object by its schema-qualified name.
            return FullName;
        }
    }

    /// <summary>
    /// List of the schema objects of one database; adding links the item to that database.
    /// </summary>
    public abstract class SchemaObjectList<T> : NotifyCollection<T>, IList<T> where T : SchemaObject
    {
        /// <summary>
        /// The database that added items are linked to; null for a list built with the
        /// parameterless constructor until it is assigned.
        /// </summary>
        internal Database Parent;

        protected SchemaObjectList() { }

        protected SchemaObjectList(Database parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Hides the base Add the same way DataClassList does: calls through IList&lt;T&gt; reach
        /// this method, while calls typed as NotifyCollection&lt;T&gt; do not.
        /// </summary>
        public new void Add(T item)
        {
            if (item != null)
            {
                // Null items are skipped; adding does not take the item out of any other list, it
                // only repoints its Database at Parent.
                item.Database = Parent;
                base.Add(item);
                if (Parent != null)
                {
                    // The list, not the item, is the sender; only the Changed side is reported for
                    // adds and removes.
                    Parent.NotifyChildChanged(this, "Items");
                }
            }
        }

        public new bool Remove(T item)
        {
            // Database is cleared only when the item was actually in the list.
            if (base.Remove(item))
            {
                item.Database = null;
                if (Parent != null)
                {
                    Parent.NotifyChildChanged(this, "Items");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Schema and name match ignoring case; the first match wins.
        /// </summary>
        public T Find(string schema, string name)
        {
            // String.Equals treats two nulls as equal but null and "" as different, so Find(null,
            // "Orders") misses a table whose Schema is still the default empty string.
            foreach (T item in this)
            {
                if (string.Equals(item.Schema, schema, StringComparison.InvariantCultureIgnoreCase)
                    && string.Equals(item.Name, name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Links every item to Parent, e.g. after the list was read from XML.
        /// </summary>
        internal void LinkItems()
        {
            // Needed after reading XML, where the internal Database field is not saved, so each
            // item can forward its changes to the database again.
            foreach (T item in this)
            {
                item.Database = Parent;
            }
        }
    }

    #region Tables

    [DefaultProperty("Name")]
    public class Table : SchemaObject
    {
        private ColumnList _columns;
        private RelationList _relations;

        public Table()
        {
            // Goes through the setters so each new list gets its Table back-reference; Database is
            // still null here, so these changes reach no database.
            Columns = new ColumnList();
            Relations = new RelationList();
        }

        public Table(Database database, string schema, string name) : this()
        {
            // Database is set before Schema and Name, so those two assignments are already
            // forwarded to that database as changes.
            Database = database;
            Schema = schema;
            Name = name;
        }

        [Category("Entity"), ReadOnly(true)]
        public ColumnList Columns
        {
            get { return _columns; }
            set
            {
                if (_columns != value)
                {
                    NotifyPropertyChanging("Columns");
                    _columns = value;
                    if (_columns != null)
                    {
                        // Only the list's Table is set here; its columns reach the table through
                        // their own Owner, which ColumnList.Add or CheckColumnNames sets.
                        _columns.Table = this;
                    }
                    NotifyPropertyChanged("Columns");
                }
            }
        }

        [Category("Entity"), ReadOnly(true)]
        public RelationList Relations
        {
            get { return _relations; }
            set
            {
                if (_relations != value)
                {
                    NotifyPropertyChanging("Relations");
                    _relations = value;
                    if (_relations != null)
                    {
                        _relations.Table = this;
                        // Unlike columns, relations are relinked here, so each relation forwards
                        // its changes to this table.
                        _relations.LinkItems();
                    }
                    NotifyPropertyChanged("Relations");
                }
            }
        }
    }

    [Editor(typeof(TypeEditors.TableCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class TableList : SchemaObjectList<Table>
    {
        public TableList() { }

        public TableList(Database parent) : base(parent) { }

        internal void BuildTableList()
        {
            // Only relinks the tables to Parent; nothing is rebuilt or reordered.
            LinkItems();
        }

        /// <summary>
        /// The schemas of the tables, each once, in the order first met.
        /// </summary>
        public List<string> GetAllSchemaName()
        {
            List<string> schemas = new List<string>();
            foreach (Table table in this)
            {
                // List.Contains is ordinal and case-sensitive: tables in dbo, sales, DBO and dbo
                // give dbo, sales, DBO.
                if (!schemas.Contains(table.Schema))
                {
                    schemas.Add(table.Schema);
                }
            }
            return schemas;
        }
    }

    /// <summary>
    /// A column of a table, of a table function's return or of a procedure result.
    /// </summary>
    [DefaultProperty("Name")]
    public class Column : INotifyPropertyChanging, INotifyPropertyChanged
    {
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        private string _name = string.Empty;
        /// <summary>
        /// DbType starts as Object; size, like every flag below, starts at the type default of 0 or
        /// false.
        /// </summary>
        private System.Data.DbType _dbType = System.Data.DbType.Object;
        private int _size;
        private bool _primaryKey;
        private bool _uniqueKey;
        private bool _foreignKey;
        private bool _readOnly;
        private bool _isNullable;
        private bool _hasDefault;
        private bool _isIdentity;

        public Column() { }

        /// <summary>
        /// Size 0 is what this shorter form passes on to the full constructor.
        /// </summary>
        public Column(string name, System.Data.DbType dbType) : this(name, dbType, 0) { }

        public Column(string name, System.Data.DbType dbType, int size)
        {
            // Writes the fields directly, so a newly built column raises no change events.
            _name = name;
            _dbType = dbType;
            _size = size;
        }

        /// <summary>
        /// ReadOnly(true) only stops editing in the property grid; code can still set the value and
        /// raise the events.
        /// </summary>
        [XmlAttribute, ReadOnly(true)]
        public string Name
        {
            get { return _name; }
            set { if (_name != value) { NotifyPropertyChanging("Name"); _name = value; NotifyPropertyChanged("Name"); } }
        }

        [XmlAttribute, ReadOnly(true)]
        public System.Data.DbType DbType
        {
            get { return _dbType; }
            set { if (_dbType != value) { NotifyPropertyChanging("DbType"); _dbType = value; NotifyPropertyChanged("DbType"); } }
        }

        [XmlAttribute, ReadOnly(true)]
        public int Size
        {
            get { return _size; }
            set { if (_size != value) { NotifyPropertyChanging("Size"); _size = value; NotifyPropertyChanged("Size"); } }
        }

        /// <summary>
        /// DefaultValue(false) lets XmlSerializer leave the attribute out while the flag is false;
        /// reading then keeps the false field default, so the value round-trips unchanged.
        /// </summary>
        [XmlAttribute, ReadOnly(true), DefaultValue(false)]
        public bool PrimaryKey
        {
            get { return _primaryKey; }
            set { if (_primaryKey != value) { NotifyPropertyChanging("PrimaryKey"); _primaryKey = value; NotifyPropertyChanged("PrimaryKey"); } }
        }

        [XmlAttribute, ReadOnly(true), DefaultValue(false)]
        public bool UniqueKey
        {
            get { return _uniqueKey; }
            set { if (_uniqueKey != value) { NotifyPropertyChanging("UniqueKey"); _uniqueKey = value; NotifyPropertyChanged("UniqueKey"); } }
        }

        [XmlAttribute, ReadOnly(true), DefaultValue(false)]
        public bool ForeignKey
        {
            get { return _foreignKey; }
            set { if (_foreignKey != value) { NotifyPropertyChanging("ForeignKey"); _foreignKey = value; NotifyPropertyChanged("ForeignKey"); } }
        }

        [XmlAttribute, ReadOnly(true), DefaultValue(false)]
        public bool ReadOnly
        {
            get { return _readOnly; }
            set { if (_readOnly != value) { NotifyPropertyChanging("ReadOnly"); _readOnly = value; NotifyPropertyChanged("ReadOnly"); } }
        }

        [XmlAttribute, ReadOnly(true), DefaultValue(false)]
        public bool IsNullable
        {
            get { return _isNullable; }
            set { if (_isNullable != value) { NotifyPropertyChanging("IsNullable"); _isNullable = value; NotifyPropertyChanged("IsNullable"); } }
        }

        [XmlAttribute, ReadOnly(true), DefaultValue(false)]
        public bool HasDefault
        {
            get { return _hasDefault; }
            set { if (_hasDefault != value) { NotifyPropertyChanging("HasDefault"); _hasDefault = value; NotifyPropertyChanged("HasDefault"); } }
        }

        [XmlAttribute, ReadOnly(true), DefaultValue(false)]
        public bool IsIdentity
        {
            get { return _isIdentity; }
            set { if (_isIdentity != value) { NotifyPropertyChanging("IsIdentity"); _isIdentity = value; NotifyPropertyChanged("IsIdentity"); } }
        }


        /// <summary>
        /// The list holding this column; changes go up through its owner.
        /// </summary>
        internal ColumnList Owner;

        /// <summary>
        /// Own listeners first, then up through the owning ColumnList; a column that is in no list
        /// reports only to its own listeners.
        /// </summary>
        private void NotifyPropertyChanging(string propName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propName));
            }
            if (Owner != null)
            {
                Owner.ForwardPropertyChanging(this, propName);
            }
        }

        private void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            if (Owner != null)
            {
                Owner.ForwardPropertyChanged(this, propName);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Columns of a table (Table), of a table function's return (ReturnParent) or of a procedure
    /// result table (ResultTable).
    /// </summary>
    public class ColumnList : NotifyCollection<Column>, IList<Column>
    {
        /// <summary>
        /// ForwardPropertyChanging and ForwardPropertyChanged try these in the order Table,
        /// ReturnParent, ResultTable and use only the first one that is set.
        /// </summary>
        internal Table Table;
        internal ReturnTableFunction ReturnParent;
        internal TableProcedure ResultTable;

        /// <summary>
        /// With no parent set, changes to its columns stop at the columns' own events.
        /// </summary>
        public ColumnList() { }

        public ColumnList(Table table)
        {
            Table = table;
        }

        public new void Add(Column item)
        {
            if (item != null)
            {
                // Owner is set so the column forwards its changes through this list; unlike
                // SchemaObjectList, adding or removing a column is not itself reported upward.
                item.Owner = this;
                base.Add(item);
            }
        }

        public new bool Remove(Column item)
        {
            if (base.Remove(item))
            {
                item.Owner = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Column names match ignoring case; null when none matches.
        /// </summary>
        public Column Find(string name)
        {
            foreach (Column column in this)
            {
                // Ignoring case, Find("id") returns a column named "ID"; of two names that differ
                // only in case, the first in list order wins.
                if (string.Equals(column.Name, name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return column;
                }
            }
            return null;
        }

        internal void ForwardPropertyChanging(object sender, string propName)
        {
            if (Table != null)
            {
                Table.ForwardPropertyChanging(sender, propName);
            }
            else if (ReturnParent != null)
            {
                ReturnParent.ForwardPropertyChanging(sender, propName);
            }
            else if (ResultTable != null && ResultTable.Procedure != null)
            {
                // A result-table column reaches a procedure only once its TableProcedure was
                // linked to one, as ProcedureResults.LinkItems does.
                ResultTable.Procedure.ForwardPropertyChanging(sender, propName);
            }
        }

        internal void ForwardPropertyChanged(object sender, string propName)
        {
            if (Table != null)
            {
                Table.ForwardPropertyChanged(sender, propName);
            }
            else if (ReturnParent != null)
            {
                ReturnParent.ForwardPropertyChanged(sender, propName);
            }
            else if (ResultTable != null && ResultTable.Procedure != null)
            {
                ResultTable.Procedure.ForwardPropertyChanged(sender, propName);
            }
        }

        /// <summary>
        /// Links the columns read from XML back to this list.
        /// </summary>
        internal void CheckColumnNames()
        {
            // Sets each column's Owner to this list and does nothing else; TableProcedure.Columns
            // calls it whenever a new list is assigned.
            foreach (Column column in this)
            {
                column.Owner = this;
            }
        }
    }

    /// <summary>
    /// The columns returned by a table-valued function.
    /// </summary>
    public class TableFuncColumnList : ColumnList
    {
        public TableFuncColumnList() { }

        public TableFuncColumnList(ReturnTableFunction returnParent)
        {
            // With ReturnParent set, its columns' changes go to the function's return instead of
            // to a table.
            ReturnParent = returnParent;
        }
    }

    /// <summary>
    /// A foreign key of a table: the referenced table and its column pairs.
    /// </summary>
    [DefaultProperty("Name")]
    public class Relation : INotifyPropertyChanging, INotifyPropertyChanged
    {
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        private string _name = string.Empty;
        private string _schema = string.Empty;
        private string _ownerType = string.Empty;
        private TableStatus _tableStatus;
        private TableReference _to;
        private ColumnPairList _columnPairs;

        /// <summary>
        /// The table holding this relation, set by RelationList and by Table.Relations; changes are
        /// passed up through it.
        /// </summary>
        internal Table Table;

        public Relation()
        {
            // Goes through the setter so the new pair list gets Relationship set and RefreshOwner
            // runs.
            ColumnPairs = new ColumnPairList(this);
        }

        public Relation(Table table, string schema, string name) : this()
        {
            Table = table;
            // Schema and name are written to the fields, so constructing a relation reports no
            // change even though Table is already set.
            _schema = schema;
            _name = name;
        }

        [XmlAttribute, ReadOnly(true)]
        public string Name
        {
            get { return _name; }
            set { if (_name != value) { OnPropertyChanging("Name"); _name = value; OnPropertyChanged("Name"); } }
        }

        /// <summary>
        /// Schema of the related table.
        /// </summary>
        [XmlAttribute, ReadOnly(true)]
        public string Schema
        {
            get { return _schema; }
            set { if (_schema != value) { OnPropertyChanging("Schema"); _schema = value; OnPropertyChanged("Schema"); } }
        }

        /// <summary>
        /// Name of the related table.
        /// </summary>
        [XmlAttribute, ReadOnly(true)]
        public string OwnerType
        {
            get { return _ownerType; }
            set { if (_ownerType != value) { OnPropertyChanging("OwnerType"); _ownerType = value; OnPropertyChanged("OwnerType"); } }
        }

        [XmlAttribute, ReadOnly(true)]
        public TableStatus TableStatus
        {
            get { return _tableStatus; }
            set { if (_tableStatus != value) { OnPropertyChanging("TableStatus"); _tableStatus = value; OnPropertyChanged("TableStatus"); } }
        }

        /// <summary>
        /// The related table.
        /// </summary>
        [ReadOnly(true)]
        public TableReference To
        {
            get { return _to; }
            set
            {
                if (_to != value)
                {
                    OnPropertyChanging("To");
                    _to = value;
                    if (_to != null)
                    {
                        // The reference is told which relation holds it; assigning null only
                        // clears the field.
                        _to.ParentReference = this;
                    }
                    OnPropertyChanged("To");
                }
            }
        }

        /// <summary>
        /// Written without a wrapping element: each pair becomes a ColumnPair element directly
        /// inside the relation's element.
        /// </summary>
        [XmlElement(typeof(ColumnPair), ElementName = "ColumnPair")]
        [ReadOnly(true)]
        public ColumnPairList ColumnPairs
        {
            get { return _columnPairs; }
            set
            {
                if (_columnPairs != value)
                {
                    OnPropertyChanging("ColumnPairs");
                    _columnPairs = value;
                    if (_columnPairs != null)
                    {
                        _columnPairs.Relationship = this;
                        // Relationship is set on the list first, then RefreshOwner runs on it.
                        _columnPairs.RefreshOwner();
                    }
                    OnPropertyChanged("ColumnPairs");
                }
            }
        }

        /// <summary>
        /// Called by the relation's own setters and by its pairs; with no Table the change goes no
        /// further.
        /// </summary>
        internal void OnListPropertyChanging(object sender, string propName)
        {
            if (Table != null)
            {
                Table.ForwardPropertyChanging(sender, propName);
            }
        }

        internal void OnListPropertyChanged(object sender, string propName)
        {
            if (Table != null)
            {
                Table.ForwardPropertyChanged(sender, propName);
            }
        }

        private void OnPropertyChanging(string propName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propName));
            }
            OnListPropertyChanging(this, propName);
        }

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            OnListPropertyChanged(this, propName);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Relations of one table; adding sets the relation's Table and removing clears it, and neither
    /// reports an "Items" change.
    /// </summary>
    public class RelationList : NotifyCollection<Relation>, IList<Relation>
    {
        internal Table Table;

        public RelationList() { }

        public RelationList(Table table)
        {
            Table = table;
        }

        public new void Add(Relation item)
        {
            if (item != null)
            {
                // Copies this list's Table, which is null for a list made without one; the
                // Relations setter of Table then relinks every relation through LinkItems.
                item.Table = Table;
                base.Add(item);
            }
        }

        public new bool Remove(Relation item)
        {
            if (base.Remove(item))
            {
                item.Table = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds a relation by the related table's schema and the relation's name, ignoring case.
        /// </summary>
        public Relation Find(string schema, string name)
        {
            foreach (Relation relation in this)
            {
                // Schema here is the related table's schema, so two foreign keys with the same
                // name that point at tables in different schemas are told apart.
                if (string.Equals(relation.Schema, schema, StringComparison.InvariantCultureIgnoreCase)
                    && string.Equals(relation.Name, name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return relation;
                }
            }
            return null;
        }

        internal void LinkItems()
        {
            foreach (Relation relation in this)
            {
                relation.Table = Table;
            }
        }
    }

    /// <summary>
    /// A foreign key column and the primary or unique key column it refers to.
    /// </summary>
    public class ColumnPair : INotifyPropertyChanging, INotifyPropertyChanged
    {
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        private string _principalColumn = string.Empty;
        private string _dependantColumn = string.Empty;

        /// <summary>
        /// The database relation holding this pair.
        /// </summary>
        internal Relation Owner;

        /// <summary>
        /// The mapped relation holding this pair.
        /// </summary>
        internal RelationObjectBase RelationObject;

        public ColumnPair() { }

        /// <param name="principalColumn">The primary or unique key column referred to.</param>
        /// <param name="dependantColumn">The foreign key column.</param>
        public ColumnPair(Relation owner, string principalColumn, string dependantColumn)
        {
            // Builds a pair owned by a database relation; the next constructor builds one for a
            // mapped relation, and neither raises change events.
            Owner = owner;
            _principalColumn = principalColumn;
            _dependantColumn = dependantColumn;
        }

        public ColumnPair(RelationObjectBase relationObject, string principalColumn, string dependantColumn)
        {
            // A pair built this way forwards its changes to the mapped relation through
            // ForwardPropertyChanging and ForwardPropertyChanged.
            RelationObject = relationObject;
            _principalColumn = principalColumn;
            _dependantColumn = dependantColumn;
        }

        /// <summary>
        /// The primary or unique key column referred to.
        /// </summary>
        [XmlAttribute]
        public string PrincipalColumn
        {
            get { return _principalColumn; }
            set { if (_principalColumn != value) { OnPropertyChanging("PrincipalColumn"); _principalColumn = value; OnPropertyChanged("PrincipalColumn"); } }
        }

        /// <summary>
        /// The foreign key column.
        /// </summary>
        [XmlAttribute]
        public string DependantColumn
        {
            get { return _dependantColumn; }
            set { if (_dependantColumn != value) { OnPropertyChanging("DependantColumn"); _dependantColumn = value; OnPropertyChanged("DependantColumn"); } }
        }

        private void OnPropertyChanging(string propName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propName));
            }
            // Owner takes precedence over RelationObject; a pair with neither set reports only to
            // its own listeners.
            if (Owner != null)
            {
                Owner.OnListPropertyChanging(this, propName);
            }
            else if (RelationObject != null)
            {
                RelationObject.ForwardPropertyChanging(this, propName);
            }
        }

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            if (Owner != null)
            {
                Owner.OnListPropertyChanged(this, propName);
            }
            else if (RelationObject != null)
            {
                RelationObject.ForwardPropertyChanged(this, propName);
            }
        }

        public override string ToString()
        {
            // For example, DependantColumn "CustomerId" and PrincipalColumn "Id" show as
            // "CustomerId -> Id".
            return DependantColumn + " -> " + PrincipalColumn;
        }
    }

    #endregion

    #region Parameters, procedures and functions

    [DefaultProperty("Name")]
    public class Parameter : INotifyPropertyChanging, INotifyPropertyChanged
    {
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        private string _name = string.Empty;
        private string _description = string.Empty;
        /// <summary>
        /// A new parameter is of type Object, size 0 and direction Input until set.
        /// </summary>
        private System.Data.DbType _dbType = System.Data.DbType.Object;
        private int _size;
        private System.Data.ParameterDirection _direction = System.Data.ParameterDirection.Input;

        /// <summary>
        /// Typed as SchemaObject, so the same class serves both procedures and functions; changes
        /// go to that object's database.
        /// </summary>
        internal SchemaObject Procedure;

        public Parameter() { }

        public Parameter(string name, System.Data.DbType dbType)
        {
            // Size and Direction keep their defaults, 0 and Input.
            _name = name;
            _dbType = dbType;
        }

        [XmlAttribute, ReadOnly(true)]
        public string Name
        {
            get { return _name; }
            set { if (_name != value) { OnPropertyChanging("Name"); _name = value; OnPropertyChanged("Name"); } }
        }

        [XmlAttribute, ReadOnly(true)]
        public string Description
        {
            get { return _description; }
            set { if (_description != value) { OnPropertyChanging("Description"); _description = value; OnPropertyChanged("Description"); } }
        }

        [XmlAttribute, ReadOnly(true)]
        public System.Data.DbType DbType
        {
            get { return _dbType; }
            set { if (_dbType != value) { OnPropertyChanging("DbType"); _dbType = value; OnPropertyChanged("DbType"); } }
        }

        [XmlAttribute, ReadOnly(true)]
        public int Size
        {
            get { return _size; }
            set { if (_size != value) { OnPropertyChanging("Size"); _size = value; OnPropertyChanged("Size"); } }
        }

        /// <summary>
        /// With DefaultValue(Input), an input parameter is written without a Direction attribute
        /// and reads back as Input.
        /// </summary>
        [XmlAttribute, ReadOnly(true), DefaultValue(System.Data.ParameterDirection.Input)]
        public System.Data.ParameterDirection Direction
        {
            get { return _direction; }
            set { if (_direction != value) { OnPropertyChanging("Direction"); _direction = value; OnPropertyChanged("Direction"); } }
        }

        private void OnPropertyChanging(string propName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propName));
            }
            if (Procedure != null)
            {
                Procedure.ForwardPropertyChanging(this, propName);
            }
        }

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            if (Procedure != null)
            {
                Procedure.ForwardPropertyChanged(this, propName);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The return value of a stored procedure.
    /// </summary>
    public class ProcedureReturn
    {
        /// <summary>
        /// Int32 by default; this class raises no change events, so setting DbType alone does not
        /// reach the document.
        /// </summary>
        private System.Data.DbType _dbType = System.Data.DbType.Int32;

        [XmlAttribute, ReadOnly(true)]
        public System.Data.DbType DbType
        {
            get { return _dbType; }
            set { _dbType = value; }
        }

        public override string ToString()
        {
            return DbType.ToString();
        }
    }

    /// <summary>
    /// One result table of a stored procedure.
    /// </summary>
    public class TableProcedure
    {
        private ColumnList _columns;
        private int _resultNumber;

        /// <summary>
        /// Set by ProcedureResults.LinkItems; ColumnList forwards result-column changes through it.
        /// </summary>
        internal Procedure Procedure;

        public TableProcedure()
        {
            // Goes through the setter so the new list points back at this result table.
            Columns = new ColumnList();
        }

        [XmlAttribute, ReadOnly(true)]
        public int ResultNumber
        {
            get { return _resultNumber; }
            set { _resultNumber = value; }
        }

        [ReadOnly(true)]
        public ColumnList Columns
        {
            get { return _columns; }
            set
            {
                // No equality check and no change events here, unlike Table.Columns; the new list
                // gets ResultTable and its columns' Owner is reset.
                _columns = value;
                if (_columns != null)
                {
                    _columns.ResultTable = this;
                    _columns.CheckColumnNames();
                }
            }
        }

        /// <summary>
        /// True when every column of the result table is mapped, by name, by one of the columns given.
        /// </summary>
        internal static bool ColumnsMatch(TableProcedure table, IList<ColumnObject> columns)
        {
            if (table == null || columns == null)
            {
                // A missing table or a missing column list counts as no match.
                return false;
            }
            // Each result column needs some ColumnObject whose MapTo equals its name ignoring
            // case, and extra ColumnObjects are allowed: columns Id and Name against MapTo "ID",
            // "Name" and "Extra" give true, against "Id" alone give false, and a result with no
            // columns gives true.
            foreach (Column column in table.Columns)
            {
                bool found = false;
                foreach (ColumnObject other in columns)
                {
                    if (string.Equals(column.Name, other.MapTo, StringComparison.InvariantCultureIgnoreCase))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return true;
        }

        public override string ToString()
        {
            // Result number 2, for example, shows as "#2".
            return "#" + ResultNumber;
        }
    }

    /// <summary>
    /// The result tables of a stored procedure.
    /// </summary>
    public class ProcedureResults
    {
        /// <summary>
        /// Starts empty; because of the XmlElement attribute on Tables, XmlSerializer reads
        /// repeated Table elements into it without a wrapping element.
        /// </summary>
        private List<TableProcedure> _tables = new List<TableProcedure>();

        internal Procedure Procedure;

        public ProcedureResults() { }

        public ProcedureResults(Procedure procedure)
        {
            Procedure = procedure;
        }

        [XmlElement("Table")]
        public List<TableProcedure> Tables
        {
            get { return _tables; }
            // Assigning a new list does not link its tables; LinkItems has to run afterwards, as
            // the Results setter of Procedure does.
            set { _tables = value; }
        }

        internal void LinkItems()
        {
            // Checks for null because the Tables setter accepts null.
            if (_tables != null)
            {
                foreach (TableProcedure table in _tables)
                {
                    table.Procedure = Procedure;
                }
            }
        }
    }

    [DefaultProperty("Name")]
    public class Procedure : SchemaObject
    {
        private ProcedureParameterList _parameters;
        private ProcedureResults _results;
        private ProcedureReturn _return;

        public Procedure()
        {
            // Only the parameter list is created; Results and Return stay null until set.
            Parameters = new ProcedureParameterList(this);
        }

        public Procedure(Database database, string schema, string name) : this()
        {
            // As in Table, Database is set before Schema and Name, so both assignments reach the
            // database as changes.
            Database = database;
            Schema = schema;
            Name = name;
        }

        [ReadOnly(true)]
        public ProcedureParameterList Parameters
        {
            get { return _parameters; }
            set
            {
                if (_parameters != value)
                {
                    NotifyPropertyChanging("Parameters");
                    _parameters = value;
                    if (_parameters != null)
                    {
                        _parameters.owningProcedure = this;
                        // The list gets this procedure first, then UpdateOwnerOfItems runs over
                        // its items.
                        _parameters.UpdateOwnerOfItems();
                    }
                    NotifyPropertyChanged("Parameters");
                }
            }
        }

        [ReadOnly(true)]
        public ProcedureResults Results
        {
            get { return _results; }
            set
            {
                if (_results != value)
                {
                    NotifyPropertyChanging("Results");
                    _results = value;
                    if (_results != null)
                    {
                        _results.Procedure = this;
                        // Links the results object and then each of its result tables, so
                        // result-column changes can find this procedure.
                        _results.LinkItems();
                    }
                    NotifyPropertyChanged("Results");
                }
            }
        }

        [ReadOnly(true)]
        public ProcedureReturn Return
        {
            get { return _return; }
            set
            {
                if (_return != value)
                {
                    NotifyPropertyChanging("Return");
                    // ProcedureReturn keeps no link back to the procedure, so only the swap itself
                    // is reported.
                    _return = value;
                    NotifyPropertyChanged("Return");
                }
            }
        }
    }

    [Editor(typeof(TypeEditors.ProcedureCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class ProcedureList : SchemaObjectList<Procedure>
    {
        public ProcedureList() { }

        public ProcedureList(Database parent) : base(parent) { }

        internal void BuildProcedureList()
        {
            // Only relinks the procedures to Parent.
            LinkItems();
        }
    }

    /// <summary>
    /// The scalar return of a function.
    /// </summary>
    public class ReturnScalarFunction : ReturnFunction
    {
        /// <summary>
        /// The text the property grid shows for a scalar return, through ReturnFunctionConverter.
        /// </summary>
        internal const string ReturnTypeName = "Scalar-Return";

        private System.Data.DbType _dbType = System.Data.DbType.Object;
        private int _size;

        public ReturnScalarFunction() { }

        public ReturnScalarFunction(Function f) : base(f) { }

        [XmlAttribute, ReadOnly(true)]
        public System.Data.DbType DbType
        {
            get { return _dbType; }
            // The change events come from the NotifyPropertyChanging and NotifyPropertyChanged
            // inherited from ReturnFunction.
            set { if (_dbType != value) { NotifyPropertyChanging("DbType"); _dbType = value; NotifyPropertyChanged("DbType"); } }
        }

        [XmlAttribute, ReadOnly(true)]
        public int Size
        {
            get { return _size; }
            set { if (_size != value) { NotifyPropertyChanging("Size"); _size = value; NotifyPropertyChanged("Size"); } }
        }
    }

    /// <summary>
    /// Scalar is the first member, so a new function's Type is Scalar until it is set.
    /// </summary>
    public enum FunctionType
    {
        Scalar,
        Table
    }

    /// <summary>
    /// Parameters of a database function.
    /// </summary>
    public class FunctionParameterList : ProcedureParameterList
    {
        public FunctionParameterList() { }

        public FunctionParameterList(Function owner)
        {
            // Only the field is set here; the Parameters setter of Function sets it again and runs
            // UpdateOwnerOfItems.
            owningProcedure = owner;
        }
    }

    [DefaultProperty("Name")]
    public class Function : SchemaObject
    {
        private FunctionParameterList _parameters;
        private ReturnFunction _return;
        private FunctionType _type;

        public Function()
        {
            // Created with this function as owner and passed through the setter, so
            // UpdateOwnerOfItems runs too; Return stays null until set.
            Parameters = new FunctionParameterList(this);
        }

        public Function(Database database, string schema, string name) : this()
        {
            // Database is set first, so the Schema and Name assignments are forwarded to it as
            // changes.
            Database = database;
            Schema = schema;
            Name = name;
        }

        [XmlAttribute, ReadOnly(true)]
        public FunctionType Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    NotifyPropertyChanging("Type");
                    _type = value;
                    NotifyPropertyChanged("Type");
                }
            }
        }

        [ReadOnly(true)]
        public FunctionParameterList Parameters
        {
            get { return _parameters; }
            set
            {
                if (_parameters != value)
                {
                    NotifyPropertyChanging("Parameters");
                    _parameters = value;
                    if (_parameters != null)
                    {
                        _parameters.owningProcedure = this;
                        _parameters.UpdateOwnerOfItems();
                    }
                    NotifyPropertyChanged("Parameters");
                }
            }
        }

        /// <summary>
        /// The element name tells the two return kinds apart: a ReturnScalarFunction is written as
        /// ScalarReturn and a ReturnTableFunction as TableReturn, and reading picks the class from
        /// the name.
        /// </summary>
        [XmlElement("ScalarReturn", typeof(ReturnScalarFunction))]
        [XmlElement("TableReturn", typeof(ReturnTableFunction))]
        [ReadOnly(true)]
        public ReturnFunction Return
        {
            get { return _return; }
            set
            {
                if (_return != value)
                {
                    NotifyPropertyChanging("Return");
                    _return = value;
                    if (_return != null)
                    {
                        // The return is told its function, so its own changes can go up through
                        // it.
                        _return.innerFunction = this;
                    }
                    NotifyPropertyChanged("Return");
                }
            }
        }
    }

    [Editor(typeof(TypeEditors.FunctionCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class FunctionList : SchemaObjectList<Function>
    {
        public FunctionList() { }

        public FunctionList(Database parent) : base(parent) { }

        internal void BuildFunctionList()
        {
            // Only relinks the functions to Parent.
            LinkItems();
        }

        /// <summary>
        /// The names of the functions, in list order.
        /// </summary>
        public List<string> GetAllFunctionName()
        {
            // Names only, without the schema, in list order; dbo.GetTotal and sales.GetTotal both
            // appear as GetTotal.
            List<string> names = new List<string>();
            foreach (Function function in this)
            {
                names.Add(function.Name);
            }
            return names;
        }
    }

    #endregion
}

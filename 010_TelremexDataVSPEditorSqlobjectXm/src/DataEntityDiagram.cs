/*
 * Keeps an entity diagram's shapes in step with the data model they show: each DataEntityShape
 * names a table, procedure or function by database ID, schema and name, and the diagram removes
 * shapes whose model object goes away. Setting DiagramGroup binds the group and takes RootDatabase
 * from the group's Owner. Setting RootDatabase binds the root, its Databases collection and each
 * Database with its Tables, Procedures and Functions collections. Every bind has a matching
 * unbind, and replaced properties are handled in two steps: old subscriptions are removed on
 * PropertyChanging and new ones added on PropertyChanged. Adding model objects never creates
 * shapes; the handlers only remove shapes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Xml.Serialization;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Collections;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    #region DataEntityDiagram
    /// <summary>
    /// 数据实体关系图类。
    /// </summary>
    public sealed class DataEntityDiagram : Diagram
    {
        #region Privileged
        /// <summary>
        /// Backing list for Shapes; whichever list is stored here has its Diagram back-reference
        /// pointed at this diagram by the setter.
        /// </summary>
        private DataEntityShapeList _Shapes;
        /// <summary>
        /// 获取或设置图中所有节点。
        /// </summary>
        /// <value>节点列表。</value>
        [XmlElement("DataEntityShape",typeof(DataEntityShape),Namespace="http://www.vendor.example/2013/1/TelremexData")]
        public DataEntityShapeList Shapes
        {
            get { return _Shapes; }
            set
            {
                // Assigning the same list again does nothing, so no change events are raised and
                // Sync is not repeated.
                if (_Shapes != value)
                {
                    // PropertyChanging is raised while the old list is still attached, and
                    // PropertyChanged only after the new list is attached and synced, so listeners
                    // see a consistent state at each event.
                    NotifyPropertyChanging("Shapes");
                    if(_Shapes != null)
                    {
                        // Detaches the outgoing list so it no longer refers back to this diagram.
                        _Shapes.Diagram = null;
                    }
                    _Shapes = value;
                    if(_Shapes != null)
                    {
                        _Shapes.Diagram = this;
                        // Sync runs only for a list that already holds shapes; an empty list skips
                        // it.
                        if (_Shapes.Count > 0)
                        {
                            _Shapes.Sync();
                        }
                    }
                    NotifyPropertyChanged("Shapes");
                }
            }
        }

        /// <summary>
        /// Switching groups first clears RootDatabase, which unbinds the old root and its databases
        /// through the RootDatabase setter, then unbinds the old group. When the new group's Owner
        /// is null, RootDatabase keeps whatever value it had after that step.
        /// </summary>
        internal override DiagramGroup DiagramGroup
        {
            get { return _diagramGroup; }
            set
            {
                if (_diagramGroup != value)
                {
                    if (_diagramGroup != null)
                    {
                        RootDatabase = null;
                        UnBindDiagramGroup(_diagramGroup);
                    }
                    _diagramGroup = value;
                    if (_diagramGroup != null)
                    {
                        BindDiagramGroup(_diagramGroup);
                        TelremexData rt = _diagramGroup.Owner;
                        if (rt != null)
                        {
                            RootDatabase = rt;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Stores the root in the base class and moves every model subscription from the old root
        /// to the new one; setting the same root again is a no-op, which keeps handlers from being
        /// added twice.
        /// </summary>
        internal override TelremexData RootDatabase
        {
            get { return base.RootDatabase; }
            set
            {
                TelremexData rt = base.RootDatabase;
                if (rt != value)
                {
                    if (rt != null)
                    {
                        UnBindRootDatabase(rt);
                    }
                    base.RootDatabase = value;
                    if (value != null)
                    {
                        BindRootDatabase(value);
                    }
                }
            }
        }
        #endregion;
        #region component
        /// <summary>
        /// Passes a null group to the base constructor; a public parameterless constructor is also
        /// what XmlSerializer needs to create the object when reading.
        /// </summary>
        public DataEntityDiagram()
            : this(null)
        {
        }
        public DataEntityDiagram(DiagramGroup dg) :
            base(dg)
        {
        }
        /// <summary>
        /// Neither constructor calls this, so Shapes stays null until this method or the Shapes
        /// setter runs; going through the setter gives the new empty list its Diagram link, and
        /// Sync is skipped because the list is empty.
        /// </summary>
        internal void InitializeComponent()
        {
            Shapes = new DataEntityShapeList(this);
        }
        /// <summary>
        /// Watches for the group's Diagrams property being replaced and for changes in its Diagrams
        /// collection, so the diagram can detach itself; dg.Diagrams is used without a null check.
        /// </summary>
        void BindDiagramGroup(DiagramGroup dg)
        {
            if (dg == null) return;
            dg.PropertyChanging += dgbow_PropertyChanging;
            dg.Diagrams.CollectionChanged += dgbow_DiagramsCollectionChanged;
        }
        /// <summary>
        /// Subscribes to the root's own property events first, then to its Databases collection,
        /// then to every database already in it.
        /// </summary>
        void BindRootDatabase(TelremexData dt)
        {
            if(dt == null)return;
            dt.PropertyChanging += dt_PropertyChanging;
            dt.PropertyChanged += dt_PropertyChanged;
            // The collection event is added only for a non-null collection; BindDatabases checks
            // for null itself.
            if(dt.Databases != null)
            dt.Databases.CollectionChanged += rtdbs_CollectionChanged;
            BindDatabases(dt.Databases);
        }
        void BindDatabases(IList<Database> dbs)
        {
            if (dbs == null) return;
            foreach (Database item in dbs)
            {
                BindDatabase(item);
            }
        }
        /// <summary>
        /// Property events let the diagram react when a Database replaces its Tables, Procedures or
        /// Functions collection; collection events catch items removed or reset inside them. A null
        /// collection is skipped.
        /// </summary>
        void BindDatabase(Database db)
        {
            if (db == null) return;
            db.PropertyChanging += db_PropertyChanging;
            db.PropertyChanged += db_PropertyChanged;
            if(db.Tables != null)
            {
                db.Tables.CollectionChanged += db_Tables_CollectionChanged;
            }
            if(db.Procedures !=null)
            {
                db.Procedures.CollectionChanged += db_Procedures_CollectionChanged;
            }
            if(db.Functions!= null)
            {
                db.Functions.CollectionChanged += db_Functions_CollectionChanged;
            }
        }
        /// <summary>
        /// Mirrors BindDiagramGroup; each -= removes one handler that an earlier += added, and
        /// removing a handler that was never added leaves the event unchanged.
        /// </summary>
        void UnBindDiagramGroup(DiagramGroup dg)
        {
            if (dg == null) return;
            dg.Diagrams.CollectionChanged -= dgbow_DiagramsCollectionChanged;
            dg.PropertyChanging -= dgbow_PropertyChanging;
        }
        /// <summary>
        /// Mirrors BindRootDatabase, removing the root's property handlers, its collection handler
        /// and every database's handlers.
        /// </summary>
        void UnBindRootDatabase(TelremexData dt)
        {
            if(dt == null) return;
            dt.PropertyChanging -= dt_PropertyChanging;
            dt.PropertyChanged -= dt_PropertyChanged;
            if(dt.Databases != null)
            dt.Databases.CollectionChanged -= rtdbs_CollectionChanged;
            UnBindDatabases(dt.Databases);
        }
        void UnBindDatabases(IList<Database> dbs)
        {
            if (dbs == null) return;
            foreach (Database item in dbs)
            {
                UnBindDatabase(item);
            }
        }
        void UnBindDatabase(Database db)
        {
            if (db == null) return;
            db.PropertyChanging -= db_PropertyChanging;
            db.PropertyChanged -= db_PropertyChanged;
            if (db.Tables != null)
            { 
                db.Tables.CollectionChanged -= db_Tables_CollectionChanged;
            }
            if (db.Procedures != null)
            {
                db.Procedures.CollectionChanged -= db_Procedures_CollectionChanged;
            }
            if (db.Functions != null)
            {
                db.Functions.CollectionChanged -= db_Functions_CollectionChanged;
            }
        }
        /// <summary>
        /// When the group is about to replace its Diagrams property, the diagram leaves the group,
        /// which also clears RootDatabase and all model subscriptions.
        /// </summary>
        void dgbow_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if ("Diagrams".Equals(e.PropertyName))
            {
                DiagramGroup = null;
            }
        }
        /// <summary>
        /// Reset always detaches the diagram. Remove detaches it only when the first removed item
        /// is this diagram; removing other diagrams keeps the binding.
        /// </summary>
        void dgbow_DiagramsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                DiagramGroup = null;
                return;
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null && e.OldItems.Count > 0&&e.OldItems[0] == this)
            {
                DiagramGroup = null;
            }
        }
        /// <summary>
        /// Runs before the root replaces a property. For Databases, the old collection and its
        /// databases are unbound here and dt_PropertyChanged binds the new ones. For Diagrams, the
        /// databases and the root's own property handlers are unbound and every shape is removed.
        /// </summary>
        void dt_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName== "Databases")
            {
                if(RootDatabase != null && RootDatabase.Databases != null)
                {
                    UnBindDatabases(RootDatabase.Databases);
                    RootDatabase.Databases.CollectionChanged -= rtdbs_CollectionChanged;
                }
            }
            else if(e.PropertyName =="Diagrams")
            {
                if (RootDatabase.Databases != null)
                {
                    UnBindDatabases(RootDatabase.Databases);
                    RootDatabase.Databases.CollectionChanged -= rtdbs_CollectionChanged;
                    
                }
                RootDatabase.PropertyChanged -= dt_PropertyChanged;
                RootDatabase.PropertyChanging -= dt_PropertyChanging;
                // Clear empties the shape list in one call, unlike the per-object removals below.
                Shapes.Clear();
            }
        }
        /// <summary>
        /// After Databases has been replaced, every shape is removed because all of them named
        /// objects in the old collection, then the new collection and each of its databases are
        /// bound.
        /// </summary>
        void dt_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "Databases")
            {
                RemoveDatabaseShapes();
                if (RootDatabase != null && RootDatabase.Databases != null)
                {
                    RootDatabase.Databases.CollectionChanged += rtdbs_CollectionChanged;
                    BindDatabases(RootDatabase.Databases);
                }
            }
        }

        void rtdbs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On Add only the first new item is bound, and only when it is a Database; a batch of
            // two added databases binds just the first.
            if(e.Action == NotifyCollectionChangedAction.Add)
            {
                if(e.NewItems != null && e.NewItems.Count > 0&&e.NewItems[0] is Database)
                {
                    Database db = e.NewItems[0] as Database;
                    BindDatabase(db);
                }
            }
            else if(e.Action == NotifyCollectionChangedAction.Reset)
            {
                // On Reset every Database among the old items is unbound and the shapes of all its
                // tables, procedures and functions are removed; items that are not a Database are
                // skipped.
                Database db;
                if(e.OldItems != null && e.OldItems.Count > 0)
                {
                    foreach (object item in e.OldItems)
                    {
                        db = item as Database;
                        if (db == null) continue;
                        UnBindDatabase(db);
                        RemoveTableShapes((IList<Table>)db.Tables);
                        RemoveProcedureShapes((IList<Procedure>)db.Procedures);
                        RemoveFunctionShapes((IList<Function>)db.Functions);
                    }
                }
            }
            else if(e.Action == NotifyCollectionChangedAction.Remove)
            {
                // On Remove only the first old item is handled, and only when it is a Database.
                if(e.OldItems != null && e.OldItems.Count > 0 &&e.OldItems[0] is Database)
                {
                    Database d = e.OldItems[0] as Database;
                    UnBindDatabase(d);
                    RemoveTableShapes((IList<Table>)d.Tables);
                    RemoveProcedureShapes((IList<Procedure>)d.Procedures);
                    RemoveFunctionShapes((IList<Function>)d.Functions);
                
                }
            }
        }
        /// <summary>
        /// Before a Database replaces one of its three collections, the handler is taken off the
        /// outgoing collection and shapes for each of its members are removed. db_PropertyChanged
        /// then subscribes the new collection, so each collection carries at most one handler.
        /// </summary>
        void db_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            Database db = sender as Database;
            if (db == null) return;
            if (e.PropertyName.Equals("Functions"))
            {
                if (db.Functions != null)
                {
                    db.Functions.CollectionChanged -= db_Functions_CollectionChanged;
                }
                RemoveFunctionShapes((IList<Function>)db.Functions);
            }
            else if (e.PropertyName.Equals("Procedures"))
            {
                if (db.Procedures != null)
                {
                    db.Procedures.CollectionChanged -= db_Procedures_CollectionChanged;
                }
                RemoveProcedureShapes((IList<Procedure>)db.Procedures);
            }
            else if (e.PropertyName.Equals("Tables"))
            {
                if (db.Tables != null)
                {
                    db.Tables.CollectionChanged -= db_Tables_CollectionChanged;
                }
                RemoveTableShapes((IList<Table>)db.Tables);
            }
        }
        /// <summary>
        /// Completes the swap begun in db_PropertyChanging by subscribing the replacement
        /// collection; a null replacement is left unsubscribed.
        /// </summary>
        void db_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Database db = sender as Database;
            if (db == null) return;
            if (e.PropertyName.Equals("Functions"))
            {
                if (db.Functions != null)
                {
                    db.Functions.CollectionChanged += db_Functions_CollectionChanged;
                }
            }
            else if (e.PropertyName.Equals("Procedures"))
            {
                if (db.Procedures != null)
                {
                    db.Procedures.CollectionChanged += db_Procedures_CollectionChanged;
                }
            }
            else if (e.PropertyName.Equals("Tables"))
            {
                if (db.Tables != null)
                {
                    db.Tables.CollectionChanged += db_Tables_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Reset removes shapes for every old table; Remove handles only the first old item when it
        /// is a Table; Add and other actions leave shapes alone.
        /// </summary>
        void db_Tables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                if (e.OldItems != null && e.OldItems.Count > 0)
                {
                    Table t = null;
                    foreach (object item in e.OldItems)
                    {
                        t = item as Table;
                        // A non-Table item gives a null t here, and RemoveTableShapes then fails
                        // on t.Database.ID as soon as a table shape is present.
                        RemoveTableShapes(t);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null && e.OldItems.Count > 0 && e.OldItems[0] is Table)
                {
                    Table t = e.OldItems[0] as Table;
                    RemoveTableShapes(t);
                }
            }
        }

        /// <summary>
        /// Same pattern as the table handler, for procedures: Reset walks every old item, Remove
        /// handles only the first.
        /// </summary>
        void db_Procedures_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                if (e.OldItems != null && e.OldItems.Count > 0)
                {
                    Procedure t = null;
                    foreach (object item in e.OldItems)
                    {
                        t = item as Procedure;
                        RemoveProcedureShapes(t);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null && e.OldItems.Count > 0 && e.OldItems[0] is Procedure)
                {
                    Procedure t = e.OldItems[0] as Procedure;
                    RemoveProcedureShapes(t);
                }
            }

        }

        /// <summary>
        /// Same pattern for functions; a non-Function item on Reset passes null to
        /// RemoveFunctionShapes.
        /// </summary>
        void db_Functions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                if (e.OldItems != null && e.OldItems.Count > 0)
                {
                    Function f = null;
                    foreach (object item in e.OldItems)
                    {
                        f = item as Function;
                        RemoveFunctionShapes(f);
                    }
                }       
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null && e.OldItems.Count > 0 && e.OldItems[0] is Function)
                {
                    Function f = e.OldItems[0] as Function;
                    RemoveFunctionShapes(f);
                }
            }

        }
        /// <summary>
        /// Collects every non-null shape first and removes them afterwards, so Shapes is not
        /// changed while it is being enumerated; null entries are left in the list.
        /// </summary>
        void RemoveDatabaseShapes()
        {
            List<DataEntityShape> lst = new List<DataEntityShape>();
            foreach (DataEntityShape  item in Shapes)
            {
                if (item == null) continue;
                lst.Add(item);
            }
            foreach (DataEntityShape item in lst)
            {
                Shapes.Remove(item);
            }
        }
        /// <summary>
        /// Removes the shapes of each function in the list in turn; a null list does nothing.
        /// </summary>
        void RemoveFunctionShapes(IList<Function> fs)
        {
            if (fs == null) return;
            foreach (Function item in fs)
            {
                RemoveFunctionShapes(item);
            }
        }
        /// <summary>
        /// A shape matches when its Model is Function and DatabaseID, Schema and Name all equal the
        /// function's, ignoring case under the invariant culture. A shape with "db1", "DBO",
        /// "GetTotal" matches a function with Database.ID "DB1", Schema "dbo", Name "gettotal".
        /// Every matching shape is removed, so duplicates all go.
        /// </summary>
        void RemoveFunctionShapes(Function f)
        {
            List<DataEntityShape> lst = new List<DataEntityShape>();
            DataEntityShape n = null;
            foreach (DataEntityShape item in Shapes)
            {
                if (item == null) continue;
                n = item as DataEntityShape;
                // The Model check keeps a table or procedure shape that has the same database,
                // schema and name as the function.
                if (n.Model == DataEntityShapeModel.Function)
                {
                    if (string.Equals(n.DatabaseID, f.Database.ID, StringComparison.InvariantCultureIgnoreCase) && string.Equals(n.Schema, f.Schema, StringComparison.InvariantCultureIgnoreCase) && string.Equals(n.Name, f.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        lst.Add(n);
                    }
                }
            }
            // Removal waits until enumeration of Shapes has finished.
            foreach (DataEntityShape item in lst)
            {
                Shapes.Remove(item);
            }
        }
        /// <summary>
        /// Removes the shapes of each procedure in the list in turn; a null list does nothing.
        /// </summary>
        void RemoveProcedureShapes(IList<Procedure> ps)
        {
            if (ps == null) return;
            foreach (Procedure item in ps)
            {
                RemoveProcedureShapes(item);
            }
        }
        /// <summary>
        /// Matches like the function overload but only shapes whose Model is Procedure; all matches
        /// are collected before any is removed.
        /// </summary>
        void RemoveProcedureShapes(Procedure p)
        {
            List<DataEntityShape> lst = new List<DataEntityShape>();
            DataEntityShape n = null;
            foreach(DataEntityShape item in Shapes)
            {
                if (item == null) continue;
                n = item as DataEntityShape;
                if(n.Model == DataEntityShapeModel.Procedure)
                {
                    if(string.Equals(n.DatabaseID, p.Database.ID, StringComparison.InvariantCultureIgnoreCase) && string.Equals(n.Schema, p.Schema, StringComparison.InvariantCultureIgnoreCase) && string.Equals(n.Name, p.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        lst.Add(n);
                    }
                }
            }
            foreach (DataEntityShape item in lst)
            {
                Shapes.Remove(item);
            }
        }
        /// <summary>
        /// Removes the shapes of each table in the list in turn; a null list does nothing.
        /// </summary>
        void RemoveTableShapes(IList<Table> ts)
        {
            if (ts == null) return;
            foreach (Table item in ts)
            {
                RemoveTableShapes(item);
            }
        }
        /// <summary>
        /// Matches like the function overload but only shapes whose Model is Table, comparing
        /// database ID, schema and name without regard to case.
        /// </summary>
        void RemoveTableShapes(Table t)
        {
            List<DataEntityShape> lst = new List<DataEntityShape>();
            DataEntityShape n = null;
            foreach (DataEntityShape item in Shapes)
            {
                if (item == null) continue;
                n = item as DataEntityShape;
                if (n.Model == DataEntityShapeModel.Table)
                {
                    if (string.Equals(n.DatabaseID, t.Database.ID, StringComparison.InvariantCultureIgnoreCase) && string.Equals(n.Schema, t.Schema, StringComparison.InvariantCultureIgnoreCase) && string.Equals(n.Name, t.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        lst.Add(n);
                    }
                }
            }

            foreach (DataEntityShape item in lst)
            {
                Shapes.Remove(item);
            }
            
        }
        #endregion;

        /// <summary>
        /// Property name constants; "Shapes" is the same text the Shapes setter passes to its
        /// change notifications.
        /// </summary>
        internal static class PropertyNames
        {
            public const string Name = "Name";
            public const string Shapes = "Shapes";
        }
    }
    #endregion;
}

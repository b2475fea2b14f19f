/*
 * Holds the root of a serialized data file: three child collections for databases, SQL data
 * objects and diagrams, plus a flag that records unsaved changes. Each property setter detaches
 * the outgoing collection from this owner and attaches the incoming one. It wraps that swap in
 * changing and changed notifications. The notifications go to the public
 * INotifyPropertyChanging/INotifyPropertyChanged events and to the internal
 * DataChanging/DataChanged events. Every changed notification sets the modified flag, and only
 * ClearDirty resets it.
 */
namespace Telremex.Data.VSPEditor.SqlobjectXml {
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System;
    
    
    /// <summary>
    ///  数据存储文件
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("TelremexData", Namespace="http://www.vendor.example/2013/1/TelremexData", IsNullable=false)]
    public sealed partial class TelremexData : System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Property name constants passed to the notification methods, so the setters and any
        /// listeners compare the same strings.
        /// </summary>
        internal static class PropertyNames {
            
            public const string DatabasesProperty = "Databases";

            public const string SqlDataObjectsProperty = "SqlDataObjects";

            public const string DiagramsProperty = "Diagrams";
        }

        #region INotifyPropertyChanging and INotifyPropertyChanged events support

        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region OnPropertyChanging and OnPropertyChanged methods

        /// <summary>
        /// Raises the public PropertyChanging event first, then forwards to RaiseDataChanging,
        /// which raises the internal DataChanging event.
        /// </summary>
        private void OnPropertyChanging(string propertyName) {
            if (PropertyChanging != null) {
                PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
            }
            RaiseDataChanging(this, propertyName);
        }
        
        /// <summary>
        /// After the public event, RaiseDataChanged marks the data as modified, so every setter
        /// that actually swaps a value leaves Modified true.
        /// </summary>
        private void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
            RaiseDataChanged(this, propertyName);
        }

        #endregion
        
        /// <summary>
        /// Created once in the constructor, so it is not null on a freshly constructed instance.
        /// </summary>
        internal ItemCollection Items;
        
        private DatabaseList _Databases;
        
        private DataObjectGroupList _SqlDataObjects;
        
        private DiagramGroup _Diagrams;
        
        private bool _Modified;

        internal event System.EventHandler<DataChangingArgs> DataChanging;
        
        internal event System.EventHandler<DataChangedArgs> DataChanged;
        
        /// <summary>
        ///  数据库列表
        /// </summary>
        [System.ComponentModel.ReadOnlyAttribute(true)]
        public DatabaseList Databases {
            get {
                return this._Databases;
            }
            set {
                // Comparison is by reference: assigning the same list again raises no events and
                // does not mark the data modified.
                if ((this._Databases != value)) {
                    this.OnPropertyChanging(PropertyNames.DatabasesProperty);
                    if ((this._Databases != null)) {
                        // Clears the back-reference on the outgoing list before the field is
                        // replaced, so the old list no longer points at this object.
                        this._Databases.Owner = null;
                    }
                    this._Databases = value;
                    if ((this._Databases != null)) {
                        this._Databases.Owner = this;
                        // Owner propagation to the entries is skipped for an empty list; a list
                        // that already holds entries when assigned gets them re-owned through
                        // AssignOwner.
                        if ((this._Databases.Count > 0)) {
                            this._Databases.AssignOwner();
                        }
                    }
                    this.OnPropertyChanged(PropertyNames.DatabasesProperty);
                }
            }
        }
        
        /// <summary>
        ///  数据库对象列表
        /// </summary>
        [System.ComponentModel.ReadOnlyAttribute(true)]
        public DataObjectGroupList SqlDataObjects {
            get {
                return this._SqlDataObjects;
            }
            set {
                if ((this._SqlDataObjects != value)) {
                    this.OnPropertyChanging(PropertyNames.SqlDataObjectsProperty);
                    if ((this._SqlDataObjects != null)) {
                        // Same swap as Databases, but this list's back-reference is the lower-case
                        // owner member and its entries are re-owned through UpdateOwners.
                        this._SqlDataObjects.owner = null;
                    }
                    this._SqlDataObjects = value;
                    if ((this._SqlDataObjects != null)) {
                        this._SqlDataObjects.owner = this;
                        if ((this._SqlDataObjects.Count > 0)) {
                            this._SqlDataObjects.UpdateOwners();
                        }
                    }
                    this.OnPropertyChanged(PropertyNames.SqlDataObjectsProperty);
                }
            }
        }
        
        /// <summary>
        ///  图表列表
        /// </summary>
        [System.ComponentModel.ReadOnlyAttribute(true)]
        public DiagramGroup Diagrams {
            get {
                return this._Diagrams;
            }
            set {
                if ((this._Diagrams != value)) {
                    this.OnPropertyChanging(PropertyNames.DiagramsProperty);
                    if ((this._Diagrams != null)) {
                        this._Diagrams.Owner = null;
                    }
                    this._Diagrams = value;
                    // Unlike the two lists, only the group's own Owner is set here; no per-entry
                    // owner update is made.
                    if ((this._Diagrams != null)) {
                        this._Diagrams.Owner = this;
                    }
                    this.OnPropertyChanged(PropertyNames.DiagramsProperty);
                }
            }
        }
        
        /// <summary>
        ///  表示当前文件是否需要保存
        /// </summary>
        internal bool Modified {
            get {
                return this._Modified;
            }
        }
        
        public TelremexData() {
            this.Items = new ItemCollection();
        }
        
        /// <summary>
        /// Assigns the field directly, so no events fire and Modified stays as it was; any
        /// previously assigned list keeps its Owner reference.
        /// </summary>
        internal void InitializeDatabases() {
            this._Databases = new DatabaseList(this);
        }
        
        internal void InitializeSqlDataObjects() {
            this._SqlDataObjects = new DataObjectGroupList(this);
        }
        
        internal void InitializeDiagrams() {
            this._Diagrams = new DiagramGroup(this);
        }
        
        /// <summary>
        /// The event is raised with this object as sender; the original sender travels inside
        /// DataChangingArgs together with the property name.
        /// </summary>
        internal void RaiseDataChanging(object sender, string propertyName) {
            if ((this.DataChanging != null)) {
                this.DataChanging(this, new DataChangingArgs(sender, propertyName));
            }
        }
        
        internal void RaiseDataChanged(object sender, string propertyName) {
            // Set before the handlers run, so a DataChanged handler already sees Modified as true.
            this._Modified = true;
            if ((this.DataChanged != null)) {
                this.DataChanged(this, new DataChangedArgs(sender, propertyName));
            }
        }
        
        /// <summary>
        /// Resets the flag; the next RaiseDataChanged call sets it to true again.
        /// </summary>
        internal void ClearDirty() {
            this._Modified = false;
        }
    }
}

/*
 * Describes one database connection and its tables, procedures and functions, in a form that
 * XmlSerializer can read and write and a property grid can edit. Every property setter acts only
 * when the value actually differs. On a change it raises PropertyChanging, stores the value, then
 * raises PropertyChanged. Each of these notifications is also forwarded to the owning TelremexData
 * through Parent, so that owner sees every edit. The list setters also point the assigned list's
 * Parent back at this Database and rebuild a non-empty list before the changed notification goes
 * out.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using System.Xml.Schema;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
  [DefaultPropertyAttribute("Name")]
  public class Database : System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
  {
    #region Events

    public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Constructors

    /// <summary>
    /// Parameterless constructor, which XmlSerializer requires. Because _id and _connStr already
    /// start as empty strings, the chained setters find no difference and raise no events here.
    /// </summary>
    public Database() : this(string.Empty, string.Empty)
    {
    }
    
    public Database(string id, string connStr)
    {
      // Assigns through the properties rather than the fields, so a non-empty id or connection
      // string runs the notify path. During construction no handler can be subscribed yet and
      // Parent is still null, so those notifications reach no one.
      this.ID = id;
      this.ConnectionString = connStr;
    }

    #endregion
    
    #region Fields

    /// <summary>
    /// Owner that receives forwarded change notifications. While it is null, NotifyChildChanging
    /// and NotifyChildChanged do nothing. Being an internal field, it is not written by
    /// XmlSerializer.
    /// </summary>
    internal TelremexData Parent;

    private TableList _tables;

    private FunctionList _functions;

    private ProcedureList _procedures;

    private string _id = string.Empty;

    private string _name = string.Empty;
    
    private string _connStr = string.Empty;

    private string _strProvider = string.Empty;
    
    private string _connName = string.Empty;

    private bool _useDefaultConn = false;

    private bool _saveConnStr = false;

    #endregion

    #region Designer Properties

    /// <summary>
    /// Leading tabs are invisible in a grid but sort before letters. ID has nine tabs and each
    /// later property has one fewer, down to ConnectionName with one, so a name-sorted grid keeps
    /// this declared order.
    /// </summary>
    [DisplayName("\t\t\t\t\t\t\t\t\tID")]
    [XmlAttributeAttribute()]
    [CategoryAttribute("Database"), ReadOnly(true)]
    public string ID
    {
      get
      {
        return _id;
      }
      set
      {
        // String inequality compares contents, so assigning an equal string raises no events.
        if (_id != value)
        {
          OnPropertyChanging("ID");
          this._id = value;
          OnPropertyChanged("ID");
        }
      }
    }

    [XmlAttributeAttribute()]
    [CategoryAttribute("Database"), ReadOnly(true)]
    [DisplayName("\t\t\t\t\t\t\t\tName")]
    public string Name
    {
      get
      {
        return this._name;
      }
      set
      {
        if (this._name != value)
        {
          OnPropertyChanging("Name");
          this._name = value;
          OnPropertyChanged("Name");
        }
      }
    }

    [DisplayName("\t\t\t\t\t\t\tConnectionString")]
    [XmlAttributeAttribute()]
    [CategoryAttribute("Database"), ReadOnly(true)]
    public string ConnectionString
    {
      get
      {
        return _connStr;
      }
      set
      {
        if (this._connStr != value)
        {
          OnPropertyChanging("ConnectionString");
          this._connStr = value;
          OnPropertyChanged("ConnectionString");
        }
      }
    }

    [DisplayName("\t\t\t\t\t\tProvider")]
    [XmlAttributeAttribute()]
    [CategoryAttribute("Database"), ReadOnly(true)]
    public string Provider
    {
      get
      {
        return _strProvider;
      }
      set
      {
        if (this._strProvider != value)
        {
          OnPropertyChanging("Provider");
          this._strProvider = value;
          OnPropertyChanged("Provider");
        }
      }
    }
    
    [DisplayName("\t\t\t\t\tTables")]
    [XmlArrayAttribute("Tables"), XmlArrayItemAttribute(typeof(Table), Namespace = "http://www.vendor.example/2013/1/TelremexData")]
    [CategoryAttribute("Entities"), ReadOnly(true)]
    public TableList Tables
    {
      get
      {
        return _tables;
      }
      set
      {
        // Only a different list goes through the notify and wiring steps. Re-assigning the current
        // list does nothing.
        if (this._tables != value)
        {
          OnPropertyChanging("Tables");
          this._tables = value;
          // A null list is accepted and stored. In that case Parent wiring and the rebuild are
          // skipped, but both notifications still fire.
          if (this._tables != null)
          {
            this._tables.Parent = this;
            // The rebuild runs only when the list has items, so an empty list is attached without
            // it. It completes before PropertyChanged, so handlers see the rebuilt list.
            if (this._tables.Count > 0)
            {
              this._tables.BuildTableList();
            }
          }
          OnPropertyChanged("Tables");
        }
      }
    }

    [DisplayName("\t\t\t\tProcedures")]
    [XmlArrayAttribute("Procedures"), XmlArrayItemAttribute(typeof(Procedure), Namespace = "http://www.vendor.example/2013/1/TelremexData")]
    [CategoryAttribute("Entities"), ReadOnly(true)]
    public ProcedureList Procedures
    {
      get
      {
        return _procedures;
      }
      set
      {
        if (this._procedures != value)
        {
          OnPropertyChanging("Procedures");
          this._procedures = value;
          // Same steps as the Tables setter: set Parent, then rebuild only when the list has
          // entries, then raise PropertyChanged.
          if (this._procedures != null)
          {
            this._procedures.Parent = this;
            if (this._procedures.Count > 0)
            {
              this._procedures.BuildProcedureList();
            }
          }
          OnPropertyChanged("Procedures");
        }
      }
    }

    [DisplayName("\t\t\tFunctions")]
    [XmlArrayAttribute("Functions"), XmlArrayItemAttribute(typeof(Function), Namespace = "http://www.vendor.example/2013/1/TelremexData")]
    [CategoryAttribute("Entities"), ReadOnly(true)]
    public FunctionList Functions
    {
      get
      {
        return _functions;
      }
      set
      {
        if (this._functions != value)
        {
          OnPropertyChanging("Functions");
          this._functions = value;
          // Same steps as the Tables setter, using BuildFunctionList for a non-empty list.
          if (this._functions != null)
          {
            this._functions.Parent = this;
            if (this._functions.Count > 0)
            {
              this._functions.BuildFunctionList();
            }
          }
          OnPropertyChanged("Functions");
        }
      }
    }

    [DisplayName("\t\tUseDefaultConnection")]
    [XmlAttributeAttribute()]
    [DescriptionAttribute("use as default connection in generated data class")]
    [CategoryAttribute("Settings")]
    public bool UseDefaultConnection
    {
      get
      {
        return _useDefaultConn;
      }
      set
      {
        if (this._useDefaultConn != value)
        {
          OnPropertyChanging("UseDefaultConnection");
          this._useDefaultConn = value;
          OnPropertyChanged("UseDefaultConnection");
        }
      }
    }

    [DisplayName("\tConnectionName")]
    [XmlAttributeAttribute()]
    [CategoryAttribute("Settings")]
    public string ConnectionName
    {
      get
      {
        return _connName;
      }
      set
      {
        if (this._connName != value)
        {
          OnPropertyChanging("ConnectionName");
          this._connName = value;
          OnPropertyChanged("ConnectionName");
        }
      }
    }

    [XmlAttributeAttribute()]
    [DescriptionAttribute("save the connection string in configuration file")]
    [CategoryAttribute("Settings")]
    public bool SaveConnectionToConfigFile
    {
      get
      {
        return _saveConnStr;
      }
      set
      {
        if (this._saveConnStr != value)
        {
          OnPropertyChanging("SaveConnectionToConfigFile");
          this._saveConnStr = value;
          OnPropertyChanged("SaveConnectionToConfigFile");
        }
      }
    }

    #endregion

    #region Child Entity Collections

    /// <summary>
    /// Writes the field directly, bypassing the Tables setter. This raises no events and skips
    /// BuildTableList; the new list receives this Database through its constructor instead.
    /// </summary>
    internal void InitializeTables()
    {
      _tables = new TableList(this);
    }
    
    internal void BuildFunctionCollection()
    {
      _functions = new FunctionList(this);
    }

    internal void BuildProcedureCollection()
    {
      _procedures = new ProcedureList(this);
    }

    #endregion

    #region Child Entity Property Notification Methods

    /// <summary>
    /// Passes the sender and property name unchanged to the owner. Without an owner the
    /// notification is simply dropped.
    /// </summary>
    internal void NotifyChildChanging(object sender, string eventName)
    {
      if (this.Parent != null)
      {
        this.Parent.RaiseDataChanging(sender, eventName);
      }
    }

    internal void NotifyChildChanged(object sender, string eventName)
    {
      if (this.Parent != null)
      {
        this.Parent.RaiseDataChanged(sender, eventName);
      }
    }

    #endregion

    #region Entity Property Notification Methods

    /// <summary>
    /// Local PropertyChanging subscribers run first, then the owner is told, with this Database as
    /// sender. The changed path follows the same order.
    /// </summary>
    private void OnPropertyChanging(string eventName)
    {
      if (PropertyChanging != null)
      {
        PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(eventName));
      }
      NotifyChildChanging(this, eventName);
    }

    private void OnPropertyChanged(string eventName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(eventName));
      }
      NotifyChildChanged(this, eventName);
    }
    #endregion

    #region Property Name Constants

    /// <summary>
    /// The setters pass string literals, not these constants, so renaming a constant does not
    /// change the names that are raised. UseDefaultConnection, ConnectionName and
    /// SaveConnectionToConfigFile have no entry here.
    /// </summary>
    internal static class PropertyNames
    {
      public const string ID = "ID";
      public const string Name = "Name";
      public const string ConnectionString = "ConnectionString";
      public const string Provider = "Provider";
      public const string Tables = "Tables";
      public const string Functions = "Functions";
      public const string Procedures = "Procedures";
    }

    #endregion
  }
}

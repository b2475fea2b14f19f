/*
 * FunctionObject presents a database Function as an editable, XML-serializable type with a type
 * name, a mapping entity, a parameter list and a return object. The matching Function is resolved
 * lazily. DatabaseComponent looks it up through ObjectGroup.Owner's databases using MapTo's
 * database ID, schema and name, then caches it in m_obj. When m_autoInit is set, it also refills
 * Parameters and Return from that Function. Any property change on MapTo drops the cache, and
 * parameter list changes are mirrored into the inherited _properties dictionary keyed by
 * PropertyName.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Design;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    [DefaultProperty("TypeName")]
    [TypeConverter(typeof(FunctionObjectConverter))]
    public class FunctionObject : DataClass
    {
        /// <summary>
        /// These names are passed to NotifyPropertyChanging and NotifyPropertyChanged, and each
        /// value matches the public property it announces.
        /// </summary>
        internal static class PropertyNames
        {
            public const string TypeName = "TypeName";
            public const string MapTo = "MapTo";
            public const string Parameters = "Parameters";
            public const string ReturnKey = "Return";
        }

        /// <summary>
        /// When true, resolving or assigning the source function refills Parameters and Return from
        /// it. The parameterless constructor passes false, so an object built empty, as
        /// XmlSerializer does, keeps what was deserialized.
        /// </summary>
        internal bool m_autoInit = true;

        /// <summary>
        /// 数据库中的对象
        /// </summary>
        private Function m_obj;
        /// <summary>
        /// Backing field for MapTo. Its PropertyChanged subscription is what invalidates the cached
        /// m_obj.
        /// </summary>
        private Entity _na;
        private FuncParameterObjectList _parameters;
        private ReturnFunctionObject _return;

        /// <summary>
        /// Returns the cached m_obj, or resolves it through FindOriginalObject on first use. A
        /// successful resolve with autoInit replaces any existing parameters and return. If nothing
        /// is found, m_obj stays null and the lookup runs again on the next access.
        /// </summary>
        private Function DatabaseComponent()
        {
            if (m_obj == null)
            {
                m_obj = FindOriginalObject();
                if (m_autoInit && m_obj != null)
                {
                    LoadParameters(m_obj.Parameters);
                    LoadReturn(m_obj.Return);
                }
            }
            return m_obj;
        }
        internal Function SourceFunction
        {
            set
            {
                SetSourceFunction(value);
            }
            get
            {
                return DatabaseComponent();
            }
        }
        /// <summary>
        /// Assigning the same reference does nothing. A non-null function gets a fresh MapTo built
        /// from its database ID, schema and name. A null function clears only m_obj, so MapTo,
        /// Parameters and Return remain, and the next read of SourceFunction tries to resolve again
        /// from the old MapTo.
        /// </summary>
        private void SetSourceFunction(Function f)
        {
            if (m_obj != f)
            {
                m_obj = f;
                if (m_obj != null)
                {
                    MapTo = new Entity(f.Database.ID, f.Schema, f.Name);
                    if (m_autoInit)
                    {
                        LoadParameters(m_obj.Parameters);
                        LoadReturn(m_obj.Return);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on a real change. Leaving a group detaches a table-reference return, and
        /// joining a group attaches it.
        /// </summary>
        internal override DataObjectGroup ObjectGroup
        {
            get
            {
                return base.ObjectGroup;
            }
            set
            {
                if (base.ObjectGroup != value)
                {
                    base.ObjectGroup = value;
                    if (value == null)
                    {
                        ReleaseReturnTable();
                        return;
                    }
                    LoadReturnTable();
                }
            }
        }

        /// <summary>
        /// Example: Namespace "Sales" and TypeName "GetTotal" give "Sales.GetTotal". An empty or
        /// null namespace gives just "GetTotal".
        /// </summary>
        internal String QualifiedName
        {
            get
            {
                string nm = Namespace;
                if (string.IsNullOrEmpty(nm))
                {
                    return TypeName;
                }
                else
                {
                    return string.Format("{0}.{1}", nm, TypeName);
                }
            }
        }

        /// <summary>
        /// Shown read-only in the property grid and not written to XML. Only the getter is
        /// overridden.
        /// </summary>
        [XmlIgnore]
        [Category("\t\tType")]
        [DisplayName("\t\t\tNamespace")]
        [ReadOnly(true)]
        public override string Namespace
        {
            get
            {
                return base.Namespace;
            }
        }

        /// <summary>
        /// Written as an XML attribute. The getter reads the inherited _typeName field directly,
        /// while the setter goes through base.TypeName.
        /// </summary>
        [XmlAttribute]
        [Category("\t\tType")]
        [DisplayName("\t\tTypeName")]
        public override string TypeName
        {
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
        /// Reassigning moves the change handler from the old entity to the new one, so only the
        /// current entity can clear the cache. Assigning does not itself clear m_obj.
        /// </summary>
        [Category("\tMapping")]
        [DisplayName("\tMapTo")]
        [ReadOnly(true)]
        public Entity MapTo
        {
            get
            {
                return _na;
            }
            set
            {
                if (_na != value)
                {
                    NotifyPropertyChanging(PropertyNames.MapTo);
                    if (_na != null)
                    {
                        _na.PropertyChanged -= _na_PropertyChanged;
                    }
                    _na = value;
                    if (_na != null)
                    {
                        _na.Owner = this;
                        _na.PropertyChanged += _na_PropertyChanged;
                    }
                    NotifyPropertyChanged(PropertyNames.MapTo);
                }
            }
        }

        /// <summary>
        /// The change handler is removed before the outgoing list is cleared and detached. On the
        /// incoming list, the handler is added after OnNotifyItem has run.
        /// </summary>
        [System.ComponentModel.Category("Properties")]
        public FuncParameterObjectList Parameters
        {
            get {
                return _parameters;
            }
            set
            {
                if (_parameters != value)
                {
                    NotifyPropertyChanging(PropertyNames.Parameters);
                    if (_parameters != null)
                    {
                        _parameters.CollectionChanged -= _parameters_CollectionChanged;
                        if (_parameters.Count > 0)
                        {
                            _parameters.ClearItem();
                        }
                        _parameters._owner = null;
                    }
                    _parameters = value;
                    if (_parameters != null)
                    {
                        _parameters._owner = this;
                        if (_parameters.Count > 0)
                        {
                            _parameters.OnNotifyItem();
                        }
                        _parameters.CollectionChanged += _parameters_CollectionChanged;
                    }
                    NotifyPropertyChanged(PropertyNames.Parameters);
                }
            }
        }

        /// <summary>
        /// The XmlElement attributes choose the element name from the runtime type: ReturnScalar,
        /// ReturnTable or ReturnTableRef. The setter keeps the return object's Function
        /// back-reference pointing at its current owner.
        /// </summary>
        [System.ComponentModel.Category("Properties")]
        [XmlElement("ReturnScalar", typeof(ReturnScalarFunctionObject), Namespace = "http://www.vendor.example/2013/1/TelremexData")]
        [XmlElement("ReturnTable", typeof(TableFunctionColumns), Namespace = "http://www.vendor.example/2013/1/TelremexData")]
        [XmlElement("ReturnTableRef", typeof(TableFunctionReference), Namespace = "http://www.vendor.example/2013/1/TelremexData")]
        public ReturnFunctionObject Return
        {
            get
            {
                return _return;
            }
            set
            {
                if (_return != value)
                {
                    NotifyPropertyChanging(PropertyNames.ReturnKey);
                    if (_return != null)
                    {
                        _return.Function = null;
                    }
                    _return = value;
                    if (_return != null)
                    {
                        _return.Function = this;
                    }
                    NotifyPropertyChanged(PropertyNames.ReturnKey);
                }
            }
        }

        /// <summary>
        /// Builds an empty object with no source function and autoInit off.
        /// </summary>
        public FunctionObject()
            :this(null, false)
        {
        }
        public FunctionObject(Function func)
            : this(func, true)
        {
        }
        /// <summary>
        /// Passing null leaves everything unset, because m_obj is already null and the setter sees
        /// no change.
        /// </summary>
        public FunctionObject(Function func, bool autoInit)
        {
            m_autoInit = autoInit;
            SourceFunction = func;
        }
        /// <summary>
        /// Example: "Ns : Sales ; Type : GetTotal". With an empty TypeName, the base text is used
        /// instead.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(TypeName))
                return string.Format("Ns : {0} ; Type : {1}", Namespace, TypeName);
            return base.ToString();
        }

        /// <summary>
        /// Only a TableFunctionReference return takes part. Scalar and column returns are left
        /// unchanged.
        /// </summary>
        internal void LoadReturnTable()
        {
            if (Return is TableFunctionReference)
            {
                ((TableFunctionReference)Return).AttachTableObject();
            }
        }
        internal void ReleaseReturnTable()
        {
            if (Return is TableFunctionReference)
            {
                ((TableFunctionReference)Return).DetachTableObject();
            }
        }

        internal void LoadParameters()
        {
            LoadParameters(false);
        }
        internal void LoadParameters(bool force)
        {
            // With force the list goes through the Parameters setter, which raises change
            // notifications and subscribes _parameters_CollectionChanged. Without force the field
            // is set directly: no notification, and additions to that list are not recorded in
            // _properties.
            if (_parameters == null)
            {
                if (force)
                {
                    Parameters = new FuncParameterObjectList(this);
                }
                else
                {
                    _parameters = new FuncParameterObjectList(this);
                }
            }
            else
            {
                _parameters.Clear();
            }
            // Reads the m_obj field rather than SourceFunction, so no lookup is triggered. Without
            // a cached function, the list is left empty.
            if (m_obj != null)
                LoadParameters(m_obj.Parameters, force);
        }
        internal void LoadParameters(IList<Parameter> parameters)
        {
            LoadParameters(parameters, false);
        }
        /// <summary>
        /// The parameters argument must not be null, since foreach would throw. With force, or once
        /// the list has gone through the Parameters setter, each Add reaches
        /// _parameters_CollectionChanged.
        /// </summary>
        internal void LoadParameters(IList<Parameter> parameters, bool force)
        {
            ParameterObject obj = null;
            if (_parameters == null)
            {
                if (force)
                {
                    Parameters = new FuncParameterObjectList(this);
                }
                else
                {
                    _parameters = new FuncParameterObjectList(this);
                }
            }
            else
            {
                _parameters.Clear();
            }

            foreach (Parameter p in parameters)
            {
                // One ParameterObject per database parameter, in source order, named after the
                // parameter. Two database parameters with the same name would be two different
                // objects, so with the handler subscribed the second Add throws
                // ApplicationException.
                obj = new ParameterObject(p);
                obj.PropertyName = p.Name;
                _parameters.Add(obj);
            }
        }

        /// <summary>
        /// Without a source function the field is cleared directly. No change notification is
        /// raised, and the old return keeps its Function link.
        /// </summary>
        internal void LoadReturn()
        {
            if (m_obj != null)
            {
                LoadReturn(m_obj.Return);
                return;
            }
            _return = null;
        }
        internal void LoadReturn(ReturnFunction rtn)
        {
            // The field is cleared first, so the setter that follows does not unlink the old
            // return object. Only scalar and table returns are mapped. Any other type, or null,
            // leaves Return null without notification, and a TableFunctionReference is never
            // created here.
            _return = null;
            if (rtn is ReturnScalarFunction)
            {
                Return = new ReturnScalarFunctionObject(rtn as ReturnScalarFunction);
            }
            else if (rtn is ReturnTableFunction)
            {
                Return = new TableFunctionColumns(rtn as ReturnTableFunction);
            }
        }

        /// <summary>
        /// Returns null unless ObjectGroup, its Owner and MapTo are all set and the database ID is
        /// found. The function is then looked up by schema and name within that database.
        /// </summary>
        private Function FindOriginalObject()
        {
            if (ObjectGroup != null && ObjectGroup.Owner != null && MapTo != null)
            {
                Database db = ObjectGroup.Owner.Databases.Find(MapTo.DatabaseID);
                if (db != null)
                {
                    return db.Functions.Find(MapTo.Schema, MapTo.Name);
                }
            }
            return null;
        }

        /// <summary>
        /// Events from an entity other than the current MapTo are ignored, such as a late event
        /// from a replaced one.
        /// </summary>
        void _na_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ((object)_na == sender)
            {
                m_obj = null;
            }
        }

        /// <summary>
        /// Keeps _properties in step with the parameter list: names are added on Add and removed on
        /// Remove, Clear and Replace.
        /// </summary>
        void _parameters_CollectionChanged(object sender, Telremex.Collections.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == Telremex.Collections.NotifyCollectionChangedAction.Add)
            {
                // Only the first added item is checked, and only when it is a ColumnObject. Its
                // name must be non-empty and unique among _properties. Re-adding the object
                // already registered under that name is allowed.
                if (e.NewItems != null && e.NewItems.Count > 0 && e.NewItems[0] is ParameterObject)
                {
                    ParameterObject p = e.NewItems[0] as ParameterObject;
                    // An empty name stops the addition with an exception before anything is
                    // recorded.
                    if (string.IsNullOrEmpty(p.PropertyName))
                    {
                        throw new NullReferenceException("Invalid parameter : PropertyName must not be null.");
                    }
                    else
                    {
                        // Example: adding a second object named "id" throws, while adding the same
                        // object again changes nothing.
                        if (_properties.ContainsKey(p.PropertyName))
                        {
                            if (_properties[p.PropertyName] != p)
                            {
                                throw new ApplicationException(string.Format("Invalid parameter : PropertyName '{0}' already exists in {1}.", p.PropertyName, TypeName));
                            }
                        }
                        else
                        {
                            _properties.Add(p.PropertyName, p);
                        }
                    }
                }
            }
            else if (e.Action == Telremex.Collections.NotifyCollectionChangedAction.Remove || e.Action == Telremex.Collections.NotifyCollectionChangedAction.Clear)
            {
                // Every removed item's name is dropped from _properties.
                if (e.OldItems != null && e.OldItems.Count > 0)
                {
                    ParameterObject p;
                    foreach (var obj in e.OldItems)
                    {
                        p = obj as ParameterObject;
                        _properties.Remove(p.PropertyName);
                    }
                }
            }
            else if(e.Action == Telremex.Collections.NotifyCollectionChangedAction.Replace)
            {
                // Only the first old item's name is removed. Nothing is recorded for the incoming
                // item here.
                if (e.OldItems != null && e.OldItems.Count > 0 && e.OldItems[0] is ParameterObject)
                {
                    ParameterObject p = e.OldItems[0] as ParameterObject;
                    _properties.Remove(p.PropertyName);
                }
            }
        }
    }
}

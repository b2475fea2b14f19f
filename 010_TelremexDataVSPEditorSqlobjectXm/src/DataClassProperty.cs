/*
 * Keeps a member's name and its owning DataClass in step with that class's name-keyed _properties
 * dictionary, and reports changes to the member. Setting PropertyName or Parent first checks the
 * new state against the owner: the name must be non-empty, pass identifier verification, differ
 * from the owner's TypeName, and not already be used. It then removes the old key and adds the new
 * one. Change notifications go to this object's own subscribers first and are then forwarded to
 * the owner's group notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// A named member of a DataClass, indexed by name in the parent's _properties.
    /// </summary>
    public abstract class DataClassProperty : IDataClassProperty, INotifyPropertyChanging, INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Key under which this object is stored in its parent's _properties; while null or empty
        /// the object is not registered.
        /// </summary>
        protected string _propertyName;

        private DataClass _parent;

        #endregion

        #region Events

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties

        [XmlAttribute]
        public virtual string PropertyName
        {
            get { return _propertyName; }
            set
            {
                // Assigning the current name returns early, with no validation and no events.
                if (_propertyName != value)
                {
                    // All checks run before any event or dictionary change, so a rejected name
                    // leaves everything as it was.
                    if (string.IsNullOrEmpty(value))
                    {
                        throw new NullReferenceException(MyResources.PropertyNameNotEmpty);
                    }
                    ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.VerifyName(value, true);
                    DataClass parentClass = this.Parent;
                    if (parentClass != null)
                    {
                        if (!string.IsNullOrEmpty(parentClass.TypeName) && parentClass.TypeName.Equals(value, EditorOptions.StringComparisonMode))
                        {
                            throw new ApplicationException(string.Format(MyResources.PropertyNameIsSameAsTypeName, value));
                        }
                        // Any existing entry under the new key is rejected, which keeps names
                        // unique within one parent.
                        if (parentClass._properties.ContainsKey(value))
                        {
                            throw new ApplicationException(string.Format(MyResources.PropertyNameIsExists, value, parentClass.TypeName));
                        }
                    }
                    // Raised after validation but before the rename, so listeners still read the
                    // old name.
                    NotifyPropertyChanging("PropertyName");
                    // The old key is removed before the field changes. For example, renaming "Id"
                    // to "Code" removes "Id" and then adds "Code", so no stale key keeps pointing
                    // at this object.
                    if (this.Parent != null && !string.IsNullOrEmpty(_propertyName) && this.Parent._properties.ContainsKey(_propertyName))
                    {
                        this.Parent._properties.Remove(_propertyName);
                    }
                    _propertyName = value;
                    if (this.Parent != null && !string.IsNullOrEmpty(_propertyName))
                    {
                        this.Parent._properties.Add(_propertyName, this);
                    }
                    NotifyPropertyChanged("PropertyName");
                }
            }
        }

        internal virtual DataClass Parent
        {
            get { return _parent; }
            set
            {
                if (_parent != value)
                {
                    // An unnamed object is neither checked nor registered. It joins the dictionary
                    // later, when PropertyName is set.
                    if (value != null && !string.IsNullOrEmpty(_propertyName))
                    {
                        if (!string.IsNullOrEmpty(value.TypeName) && value.TypeName.Equals(_propertyName, EditorOptions.StringComparisonMode))
                        {
                            throw new ApplicationException(string.Format(MyResources.PropertyNameIsSameAsTypeName, _propertyName));
                        }
                        // Unlike the name setter, an entry that already maps to this same object
                        // is accepted.
                        if (value._properties.ContainsKey(_propertyName) && value._properties[_propertyName] != this)
                        {
                            throw new ApplicationException(string.Format(MyResources.PropertyNameIsExists, _propertyName, value.TypeName));
                        }
                    }
                    if (_parent != null && !string.IsNullOrEmpty(_propertyName) && _parent._properties.ContainsKey(_propertyName))
                    {
                        _parent._properties.Remove(_propertyName);
                    }
                    _parent = value;
                    // The ContainsKey guard stops Add from throwing when this object is already
                    // registered in the new parent.
                    if (_parent != null && !string.IsNullOrEmpty(_propertyName) && !_parent._properties.ContainsKey(_propertyName))
                    {
                        _parent._properties.Add(_propertyName, this);
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing without a parent. The original sender is passed on so the parent's
        /// listeners can tell which member changed.
        /// </summary>
        internal virtual void ForwardPropertyChanging(object sender, string propertyName)
        {
            if (Parent != null)
            {
                Parent.NotifyGroupChanging(sender, propertyName);
            }
        }

        internal virtual void ForwardPropertyChanged(object sender, string propertyName)
        {
            if (Parent != null)
            {
                Parent.NotifyGroupChanged(sender, propertyName);
            }
        }

        /// <summary>
        /// This object's own handlers run first, then the notification is forwarded to the parent.
        /// </summary>
        protected virtual void NotifyPropertyChanging(string propName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propName));
            }
            ForwardPropertyChanging(this, propName);
        }

        protected virtual void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            ForwardPropertyChanged(this, propName);
        }
        #endregion
    }
}

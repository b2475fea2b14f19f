/*
 * Models a table-returning function's result as a named property that sits in its owning
 * function's `_properties` map and is tied to a table object reference. The PropertyName and
 * Function setters keep that map in step: they remove the entry under the old name or owner, then
 * add it under the new one. Assigning a table object reference takes its type name as the property
 * name and subscribes to its changes. When a table function is assigned and AutoInit is set, a new
 * TableObject is built from the function's columns, added to the function's object group, and
 * referenced. Attaching to or detaching from a function refreshes or releases the reference's
 * references.
 */
namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    using Telremex.Data.SqlClient;
    using Telremex.Data.VSPEditor.SqlobjectXml.Converters;
    using Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors;
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Xml.Serialization;

    [DefaultProperty("PropertyName"), TypeConverter(typeof(ReturnFunctionObjectConverter)), Editor(typeof(ReturnFuncObjectEditor), typeof(UITypeEditor))]
    public sealed class TableFunctionReference : ReturnTableFunctionObject, IDataClassProperty
    {
        /// <summary>
        /// Key under which this instance is registered in Function._properties; both setters below
        /// re-key that map whenever it changes.
        /// </summary>
        private string propertyName;
        private TableObjectReference tableObjectReference;

        [XmlAttribute, Category("\tTable-Return")]
        public string PropertyName
        {
            get
            {
                return this.propertyName;
            }
            set
            {
                // Assigning the current value does nothing: no validation, no notifications.
                if (this.propertyName != value)
                {
                    // A null or empty name is rejected here, so once set, the name can only move
                    // to another non-empty value.
                    if (string.IsNullOrEmpty(value))
                    {
                        throw new NullReferenceException(ErrorMessages.PropertyNameRequired);
                    }
                    // Validation runs before NotifyPropertyChanging, so a rejected name raises no
                    // change events and leaves the map untouched.
                    if (this.Function != null)
                    {
                        // The comparison uses the editor-wide StringComparisonMode rather than the
                        // `!=` check above.
                        if (!string.IsNullOrEmpty(this.Function.TypeName) && this.Function.TypeName.Equals(value, EditorOptions.StringComparisonMode))
                        {
                            throw new ApplicationException(string.Format(ErrorMessages.PropertyNameMatchesTypeName, this.propertyName));
                        }
                        if (this.Function._properties.ContainsKey(value))
                        {
                            throw new ApplicationException(string.Format(ErrorMessages.PropertyNameInUse, this.propertyName, this.Function.TypeName));
                        }
                    }
                    base.NotifyPropertyChanging("PropertyName");
                    // Re-keying, for example renaming "Orders" to "Items", removes the "Orders"
                    // entry and then adds "Items" mapped to this instance.
                    if (((this.Function != null) && !string.IsNullOrEmpty(this.propertyName)) && this.Function._properties.ContainsKey(this.propertyName))
                    {
                        this.Function._properties.Remove(this.propertyName);
                    }
                    this.propertyName = value;
                    if ((this.Function != null) && !string.IsNullOrEmpty(this.propertyName))
                    {
                        this.Function._properties.Add(this.propertyName, this);
                    }
                    base.NotifyPropertyChanged("PropertyName");
                }
            }
        }

        [XmlElement("TableObject"), DisplayName("TableObject"), Category("Navigation")]
        public TableObjectReference TableObjectReference
        {
            get
            {
                return this.tableObjectReference;
            }
            set
            {
                this.SetTableObjectReference(value);
            }
        }

        /// <summary>
        /// Moves this property between owning functions, keeping each owner's `_properties` map
        /// consistent with propertyName.
        /// </summary>
        internal override FunctionObject Function
        {
            get
            {
                return base.Function;
            }
            set
            {
                FunctionObject previous = base.Function;
                if (previous != value)
                {
                    // The new owner is checked before the previous owner is touched, so a throw
                    // leaves this still registered with the previous function.
                    if (value != null && !string.IsNullOrEmpty(this.propertyName))
                    {
                        if (!string.IsNullOrEmpty(value.TypeName) && value.TypeName.Equals(this.propertyName, EditorOptions.StringComparisonMode))
                        {
                            throw new ApplicationException(string.Format(ErrorMessages.PropertyNameMatchesTypeName, this.propertyName));
                        }
                        // An existing entry for the same name is accepted only when it already
                        // points to this instance.
                        if (value._properties.ContainsKey(this.propertyName) && (value._properties[this.propertyName] != this))
                        {
                            throw new ApplicationException(string.Format(ErrorMessages.PropertyNameInUse, this.propertyName, value.TypeName));
                        }
                    }
                    if (((previous != null) && !string.IsNullOrEmpty(this.propertyName)) && previous._properties.ContainsKey(this.propertyName))
                    {
                        previous._properties.Remove(this.propertyName);
                    }
                    // The base value is set before attaching, so AttachTableObject and any later
                    // lookups see the new owner.
                    base.Function = value;
                    if (value == null)
                    {
                        this.DetachTableObject();
                    }
                    else
                    {
                        // The ContainsKey guard avoids a duplicate-key Add when the entry was
                        // already present, as allowed above.
                        if (!string.IsNullOrEmpty(this.propertyName) && !value._properties.ContainsKey(this.propertyName))
                        {
                            value._properties.Add(this.propertyName, this);
                        }
                        this.AttachTableObject();
                    }
                }
            }
        }

        public TableFunctionReference()
            : this(null, false)
        {
        }

        public TableFunctionReference(ReturnTableFunction rt)
            : this(rt, false)
        {
        }

        /// <summary>
        /// Going through the TableObjectReference property, rather than the field, makes
        /// SetTableObjectReference derive PropertyName from the type and subscribe to changes.
        /// </summary>
        public TableFunctionReference(ReturnTableFunction rt, string ns, string type)
            : this(rt, false)
        {
            if (!string.IsNullOrEmpty(type))
            {
                this.TableObjectReference = new TableObjectReference(this, ns, type);
            }
        }

        public TableFunctionReference(ReturnTableFunction rt, bool newTableObject)
            : base(rt, newTableObject)
        {
        }

        /// <summary>
        /// Replaces the reference in order: it unhooks and orphans the old one, stores the new one,
        /// names this property after its type, then parents and subscribes it.
        /// </summary>
        private void SetTableObjectReference(TableObjectReference value)
        {
            if (this.tableObjectReference != value)
            {
                base.NotifyPropertyChanging("TableObjectReference");
                if (this.tableObjectReference != null)
                {
                    this.tableObjectReference.PropertyChanged -= new PropertyChangedEventHandler(this.TableObjectReference_PropertyChanged);
                    this.tableObjectReference.FunctionParent = null;
                }
                this.tableObjectReference = value;
                if (this.tableObjectReference != null)
                {
                    if (!string.IsNullOrEmpty(this.tableObjectReference.TypeName))
                    {
                        // With an owner, the type name is passed through GetUniqueName so it does
                        // not collide with the owner's existing properties; without an owner it is
                        // used as is.
                        this.PropertyName = this.Function == null ? this.tableObjectReference.TypeName : this.Function.GetUniqueName(this.tableObjectReference.TypeName);
                    }
                    this.tableObjectReference.FunctionParent = this;
                    this.tableObjectReference.PropertyChanged += new PropertyChangedEventHandler(this.TableObjectReference_PropertyChanged);
                }
                base.NotifyPropertyChanged("TableObjectReference");
            }
        }

        /// <summary>
        /// Acts only when the table function actually changes; with AutoInit set, a non-null
        /// function immediately builds a table object.
        /// </summary>
        internal override void AssignTableFunction(ReturnTableFunction tableFunction)
        {
            if (this.CachedTableFunction != tableFunction)
            {
                this.CachedTableFunction = tableFunction;
                if ((this.CachedTableFunction != null) && this.AutoInit)
                {
                    this.InitializeTableObject();
                }
            }
        }

        /// <summary>
        /// A TypeName change on a table object reference renames this property, made unique within
        /// the owner, before the notification is passed up.
        /// </summary>
        protected internal override void NotifyDataChanged(object source, string propName)
        {
            TableObjectReference reference = source as TableObjectReference;
            if ((reference != null) && (propName == "TypeName"))
            {
                this.PropertyName = this.Function == null ? reference.TypeName : this.Function.GetUniqueName(reference.TypeName);
            }
            base.NotifyDataChanged(source, propName);
        }

        internal void AttachTableObject()
        {
            if (this.tableObjectReference != null)
            {
                this.tableObjectReference.RefreshReferences();
            }
        }

        internal void DetachTableObject()
        {
            if (this.tableObjectReference != null)
            {
                this.tableObjectReference.ReleaseReferences();
            }
        }

        /// <summary>
        /// Does nothing unless there is a table function, an owning function, and that owner's
        /// object group, because the new table must be added to that group.
        /// </summary>
        internal void InitializeTableObject()
        {
            if (this.TableFunction != null)
            {
                TableObject tableObject = null;
                if ((this.Function != null) && (this.Function.ObjectGroup != null))
                {
                    tableObject = this.CreateTableObject(this.TableFunction);
                    this.Function.ObjectGroup.Tables.Add(tableObject);
                    // The reference is created before Table is assigned, and PropertyName is then
                    // set to the table's type name, replacing any name the reference setter chose.
                    this.TableObjectReference = new TableObjectReference(this);
                    this.TableObjectReference.Table = tableObject;
                    // Here the type name is used without GetUniqueName, so the PropertyName setter
                    // throws if it is already in use.
                    this.PropertyName = tableObject.TypeName;
                }
            }
        }

        /// <summary>
        /// Builds a table with one ColumnObject per function column, each with PropertyName set to
        /// the column's name.
        /// </summary>
        private TableObject CreateTableObject(ReturnTableFunction tableFunction)
        {
            TableObject obj2 = new TableObject();
            obj2.TypeName = this.GetReturnTypeName();
            obj2.Columns = new ColumnObjectList(obj2);
            foreach (Column column in tableFunction.Columns)
            {
                ColumnObject item = new ColumnObject(column) {
                    PropertyName = column.Name
                };
                obj2.Columns.Add(item);
            }
            return obj2;
        }

        private string GetReturnTypeName()
        {
            if (this.Function != null)
            {
                // For example, an owner whose TypeName is "GetOrders" yields "GetOrdersReturn";
                // with no owner the result is just "Return".
                return string.Format("{0}Return", this.Function.TypeName);
            }
            return "Return";
        }

        private void TableObjectReference_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Writes the field directly, bypassing the PropertyName setter's validation, map
            // re-keying and notifications.
            if ((this.tableObjectReference != sender) && e.PropertyName.Equals("TypeName"))
            {
                this.propertyName = this.tableObjectReference.TypeName;
            }
        }

        /// <summary>
        /// String constants that match the names passed to NotifyPropertyChanging and
        /// NotifyPropertyChanged above.
        /// </summary>
        internal static class PropertyNames
        {
            public const string PropertyName = "PropertyName";
            public const string TableObjectReference = "TableObjectReference";
        }
    }
}

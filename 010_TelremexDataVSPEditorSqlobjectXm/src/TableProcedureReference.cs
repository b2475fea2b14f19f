namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Telremex.Data.VSPEditor.Controls;
    using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

    /// <summary>
    /// Define a result in a Procedure that is a Table.
    /// </summary>
	[TypeConverter(typeof(ProcedureObjectResultConverter))]
	[DefaultProperty("PropertyName")]
    public sealed class TableProcedureReference : ProcedureObjectResult, IDataClassProperty
    {
        /// <summary>
        /// The multiple results that contain this result.
        /// </summary>
        internal MultiResults multiResults;

        private TableProcedure tableProcedure;

        private TableObjectReference fieldTableObjectReference;

        private string fieldTableMember;

        /// <summary>
        /// Define the PropertyName for this Table.
        /// </summary>
        [Category("\tTable-Result")]
        [XmlAttributeAttribute()]
        public string PropertyName
        {
            get { return this.fieldTableMember; }
            set
            {
                if (this.fieldTableMember != value)
                {
                    // The check runs only after the equality test, so assigning the current value
                    // again never throws, even when it is null.
                    if (string.IsNullOrEmpty(value))
                    {
                        throw new NullReferenceException(ExceptionMessages.PropertyNameCannotBeNull);
                    }

                    if(this.Procedure != null)
                    {
                        // A property cannot share the owner's type name. The comparison uses
                        // EditorOptions.StringComparisonMode, so matching follows that setting
                        // rather than exact case.
                        if (!string.IsNullOrEmpty(this.Procedure.TypeName) && this.Procedure.TypeName.Equals(value, EditorOptions.StringComparisonMode))
                        {
                            throw new ApplicationException(
                                string.Format(ExceptionMessages.TypeCannotBeKey, this.fieldTableMember));
                        }

                        // Reached only when the name actually changes, so any existing key with
                        // this name belongs to another result.
                        if (this.Procedure._properties.ContainsKey(value))
                        {
                            throw new ApplicationException(
                                string.Format(ExceptionMessages.SubResultPropertyConflictWithTypeObject,
                                    this.fieldTableMember, this.Procedure.TypeName));
                        }
                    }
                    
                    // Changing is raised before SubResults is touched, so listeners still see the
                    // old name and the old registration.
                    this.NotifyPropertyChanging(PropertyNames.PropertyName);
                    // Remove the entry under the old name before the field changes. Otherwise the
                    // owner would keep this result under both names.
                    if (this.Procedure != null && !string.IsNullOrEmpty(this.fieldTableMember))
                    {
                        if (this.Procedure._properties.ContainsKey(this.fieldTableMember))
                        {
                            this.Procedure._properties.Remove(this.fieldTableMember);
                        }
                    }

                    this.fieldTableMember = value;
                    // An owner is required for registration. Without one, the name is only stored
                    // here and is registered when Procedure is set later.
                    if (this.Procedure != null && !string.IsNullOrEmpty(this.fieldTableMember))
                    {
                        this.Procedure._properties.Add(this.fieldTableMember, this);
                    }
                    this.NotifyPropertyChanged(PropertyNames.PropertyName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the referenced table object.
        /// </summary>
        /// <value>The table object reference.</value>
        [Category("Navigation")]
        [XmlElement("TableObject")]
        [DisplayName("TableObject")]
        public TableObjectReference TableObjectReference
        {
            get { return this.fieldTableObjectReference; }
            set { this.SetTableObjectReferneceProperty(value); }
        }

        /// <summary>
        /// Gets or sets the procedure object that owns this result.
        /// </summary>
        /// <value>The procedure object.</value>
        internal override ProcedureObject Procedure
        {
            get { return base.Procedure; }
            set
            {
                // Setting the same owner again does nothing, so the name is neither re-validated
                // nor re-registered.
                ProcedureObject beforeTable = base.Procedure;
                if (beforeTable != value)
                {
                    // Validation happens before any state changes, so a conflict leaves both the
                    // old and new owner untouched.
                    if (value != null && !string.IsNullOrEmpty(this.PropertyName))
                    {
                        if (!string.IsNullOrEmpty(value.TypeName) && value.TypeName.Equals(this.PropertyName, EditorOptions.StringComparisonMode))
                        {
                            throw new ApplicationException(
                                string.Format(ExceptionMessages.TypeCannotBeKey, this.PropertyName));
                        }

                        // The result may already be registered under its own name in the new
                        // owner. Only a different result under that name is a conflict, so
                        // re-attaching the same result does not throw.
                        if (value._properties.ContainsKey(this.PropertyName) && value._properties[this.PropertyName] != this)
                        {
                            throw new ApplicationException(
                                string.Format(ExceptionMessages.SubResultPropertyConflictWithTypeObject,
                                    this.PropertyName, value.TypeName));
                        }
                    }

                    // Unregister from the old owner before base.Procedure changes, while the old
                    // owner can still be reached, so that no stale entry stays in its SubResults
                    // under this name.
                    if (beforeTable != null && !string.IsNullOrEmpty(this.PropertyName) && beforeTable._properties.ContainsKey(this.PropertyName))
                    {
                        beforeTable._properties.Remove(this.PropertyName);
                    }

                    base.Procedure = value;
                    // Removal and attachment notify the table reference differently, so it can
                    // react to losing or gaining an owner.
                    if (value == null)
                    {
                        this.NotifyRealItemRemoved();
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(this.PropertyName) && !value._properties.ContainsKey(this.PropertyName))
                        {
                            // Register under the current name only after base.Procedure holds the
                            // new owner. The checks above ensure any key already there is this
                            // result itself, which stays as it is.
                            value._properties.Add(this.PropertyName, this);
                        }

                        this.NotifyParentPropertyMayChanaged();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the table procedure.
        /// </summary>
        /// <value>The table procedure.</value>
        internal TableProcedure TableProcedure
        {
            get { return this.WithTableProcedure(); }
            set { this.SetTableUseProperty(value); }
        }

        /// <summary>
        /// Gets or sets the table number.
        /// </summary>
        /// <value>The index.</value>
        internal int TableNumber
        {
            get
            {
                // Computed once and then cached. A value set by the constructor or the setter is
                // never recomputed, even if the result later moves within multiResults.
                if (!fieldTableNumber.HasValue)
                {
                    // A result with a direct owner is that owner's single table, so its number is
                    // 0.
                    if (Procedure != null)
                    {
                        fieldTableNumber = 0;
                    }
                    else if (this.multiResults != null)
                    {
                        // The position in multiResults.Tables is preferred. ResultNumber is only a
                        // fallback when this result is not in that list.
                        int index = this.multiResults.Tables.IndexOf(this);
                        if (index > -1)
                        {
                            fieldTableNumber = index;
                        }
                        else if (this.TableProcedure != null)
                        {
                            index = this.TableProcedure.ResultNumber;
                            if (index > -1)
                            {
                                fieldTableNumber = index;
                            }
                        }
                    }
                }

                // -1 means no number could be found. GetDefaultTypeName would then produce names
                // such as "Result-1".
                return fieldTableNumber.HasValue ? fieldTableNumber.Value : -1;
            }
            set
            {
                fieldTableNumber = value;
            }
        }

        private int? fieldTableNumber = default(int?);

        /// <summary>
        /// Initializes a new instance of TableProcedureReference.
        /// </summary>
        public TableProcedureReference()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of TableProcedureReference.
        /// </summary>
        /// <param name="tr">Whole result of database.</param>
        /// <param name="resultNo">The table No.</param>
        /// <param name="newTableObject">New table object.</param>
        public TableProcedureReference(TableProcedure tr, int resultNo, bool newTableObject)
			: base(null, newTableObject)
		{
            // The number is set before TableProcedure, because that setter may call Initialize.
            // Initialize names the new table from TableNumber, for example "Result2" for resultNo
            // 2 when there is no owner.
            this.fieldTableNumber = resultNo;
			this.TableProcedure = tr;
		}

        /// <summary>
        /// Initializes a new instance of the TableProcedureReference class.
        /// </summary>
        /// <param name="tr">The table procedure.</param>
        /// <param name="to">The table object.</param>
        public TableProcedureReference(TableProcedure tr, TableObject to)
        {
            // The procedure must be set before SetTableObject, which checks the given table's
            // columns against it.
            this.TableProcedure = tr;
            this.SetTableObject(to);
        }

        /// <summary>
        /// Initializes a new instance of TableProcedureReference.
        /// </summary>
        /// <param name="result">Use for single table to Retuen.</param>
        /// <param name="newTableObject">New table object.</param>
        public TableProcedureReference(ProcedureResults result, bool newTableObject)
			: base(result, newTableObject)
		{
		}

        /// <summary>
        /// Initializes a new instance of the TableProcedureReference class.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="to">The table object.</param>
        public TableProcedureReference(ProcedureResults result, TableObject to)
            : base(result, false)
        {
            this.SetTableObject(to);
        }

        /// <summary>
        /// Gets the table procedure, looking it up on first use.
        /// </summary>
        /// <returns>Returns the TableProcedure that contain this object.</returns>
        private TableProcedure WithTableProcedure()
        {
            if(tableProcedure == null)
            {
                this.tableProcedure = this.GetProcedure();
                // The lookup can trigger Initialize when AutoInit is set. Reading TableProcedure
                // may therefore create and add a table object as a side effect.
                if (tableProcedure != null && this.AutoInit)
                {
                    this.Initialize();
                }
            }
            return this.tableProcedure;
        }

        /// <summary>
        /// Sets the table object reference.
        /// </summary>
        /// <param name="stringToTable">The table object reference.</param>
        private void SetTableObjectReferneceProperty(TableObjectReference stringToTable)
        {
            if (this.fieldTableObjectReference != stringToTable)
            {
                this.NotifyPropertyChanging("TableObjectReference");
                // The handler is detached and the back-reference is cleared first, so the replaced
                // reference no longer raises events into this result or points back to it.
                if (this.fieldTableObjectReference != null)
                {
                    this.fieldTableObjectReference.PropertyChanged -= new PropertyChangedEventHandler(this.Table_PropertyChanged);
                    this.fieldTableObjectReference.ProcedureParent = null;
                }
                this.fieldTableObjectReference = stringToTable;
                if (this.fieldTableObjectReference != null)
                {
                    if (!string.IsNullOrEmpty(this.fieldTableObjectReference.TypeName))
                    {
                        // A direct owner may already hold a property with this type name, so it is
                        // asked for a unique variant. Without an owner the type name is used
                        // unchanged.
                        this.PropertyName = this.Procedure == null ? this.fieldTableObjectReference.TypeName : this.Procedure.GetUniqueName(this.fieldTableObjectReference.TypeName);
                    }
                    // The back-reference is set after the name is assigned.
                    this.fieldTableObjectReference.ProcedureParent = this;
                    this.fieldTableObjectReference.PropertyChanged += new PropertyChangedEventHandler(this.Table_PropertyChanged);
                }
                this.NotifyPropertyChanged("TableObjectReference");
            }
        }

        /// <summary>
        /// Initializes the result from the specified procedure results.
        /// </summary>
        /// <param name="procedureObjectResults">The procedure object result.</param>
        internal override void SetResults(ProcedureResults procedureObjectResults)
        {
            // Re-initializing with the same results does nothing, so the table procedure is not
            // reassigned.
            if (this.cachedResults != procedureObjectResults)
            {
                this.cachedResults = procedureObjectResults;
                if (this.cachedResults != null)
                {
                    // This result holds exactly one table, so results with zero or several tables
                    // are rejected before any state other than procedureObjectResults changes.
                    if (this.cachedResults.Tables.Count != 1)
                    {
                        throw new ApplicationException(ExceptionMessages.ResultTablesMustBeOnlyOne);
                    }
                    this.TableProcedure = this.cachedResults.Tables[0];
                }
            }
        }

        /// <summary>
        /// Sets the table procedure.
        /// </summary>
        /// <param name="tp">Whole result of database.</param>
        private void SetTableUseProperty(TableProcedure tp)
        {
            if (this.tableProcedure != tp)
            {
                this.tableProcedure = tp;
                // With AutoInit set, each new non-null procedure creates a new table object.
                // Assigning the same procedure again does nothing.
                if (this.tableProcedure != null && AutoInit)
                {
                    this.Initialize();
                }
            }
        }

        /// <summary>
        /// Notifies the parent property may chanaged.
        /// </summary>
        internal void NotifyParentPropertyMayChanaged()
        {
            if (this.fieldTableObjectReference != null)
            {
                this.fieldTableObjectReference.RefreshReferences();
            }
        }

        /// <summary>
        /// Notifies the table object reference that the procedure object was removed.
        /// </summary>
        internal void NotifyRealItemRemoved()
        {
            if (this.fieldTableObjectReference != null)
            {
                this.fieldTableObjectReference.ReleaseReferences();
            }
        }

        /// <summary>
        /// Notifies that a property is changing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="property">The property.</param>
        internal override void ForwardPropertyChanging(object sender, string property)
        {
            // This uses the same routing as NotifyPropertyChanged: either the container or the
            // base class receives the notification, never both.
            if (this.multiResults != null)
            {
                this.multiResults.ForwardPropertyChanging(sender, property);
            }
            else
            {
                base.ForwardPropertyChanging(sender, property);
            }
        }

        /// <summary>
        /// Notifies that the property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="property">The property.</param>
        internal override void ForwardPropertyChanged(object sender, string property)
        {
            // A type name change on the table reference is copied into PropertyName, made unique
            // within the owner. This may throw if the new name conflicts with the owner's type
            // name.
            if (sender is TableObjectReference && property == "TypeName")
            {
                TableObjectReference reference = sender as TableObjectReference;
                this.PropertyName = this.Procedure == null ? reference.TypeName : this.Procedure.GetUniqueName(reference.TypeName);
            }
            // With multiResults present, notifications go to the container instead of the base
            // class, so container listeners see every change in its tables.
            if (this.multiResults != null)
            {
                this.multiResults.ForwardPropertyChanged(sender, property);
            }
            else
            {
                base.ForwardPropertyChanged(sender, property);
            }
        }

        /// <summary>
        /// Creates a table object for the table procedure and references it.
        /// </summary>
        internal void Initialize()
        {
            if (this.TableProcedure != null)
            {
                TableObject key = null;
                // The container's SqlObjectXml takes precedence over the direct owner's. The new
                // table is added to exactly one of them.
                if (this.multiResults != null && this.multiResults.Procedure != null && this.multiResults.Procedure.ObjectGroup != null)
                {
                    // A new TableObject is created and added on every call. Callers that call
                    // again get a second table rather than reuse of the first.
                    key = this.CreateTableObject(this.TableProcedure);
                    this.multiResults.Procedure.ObjectGroup.Tables.Add(key);
                    // The reference is set before PropertyName, because its setter may already set
                    // the name from the reference's type name. The final assignment then applies
                    // key.TypeName.
                    this.TableObjectReference = new TableObjectReference(this);
                    this.TableObjectReference.Table = key;
                    // This runs the PropertyName setter, so it can throw on a conflict after the
                    // table has already been added to Tables.
                    this.PropertyName = key.TypeName;
                }
                else if (this.Procedure != null && this.Procedure.ObjectGroup != null)
                {
                    key = this.CreateTableObject(this.TableProcedure);
                    this.Procedure.ObjectGroup.Tables.Add(key);
                    this.TableObjectReference = new TableObjectReference(this);
                    this.TableObjectReference.Table = key;
                    this.PropertyName = key.TypeName;
                }
            }
        }

        /// <summary>
        /// Sets the referenced table object.
        /// </summary>
        /// <param name="to">The table object.</param>
        internal void SetTableObject(TableObject to)
        {
            if (to != null)
            {
                // The check runs only when a procedure is known. Without one, any table is
                // accepted.
                if (this.TableProcedure != null && !TableProcedure.ColumnsMatch(this.TableProcedure, to.Columns))
                {
                    throw new ArgumentException(ExceptionMessages.TableObjectNotMatchProcedure);
                }
                // A new reference is created each time, which detaches the previous reference's
                // handler through the property setter.
                this.TableObjectReference = new TableObjectReference(this);
                this.TableObjectReference.Table = to;
                this.PropertyName = to.TypeName;
            }
        }

        /// <summary>
        /// Creates a table object with the columns of the table procedure.
        /// </summary>
        /// <param name="tp">The table procedure.</param>
        /// <returns>The new table object.</returns>
        private TableObject CreateTableObject(TableProcedure tp)
        {
            TableObject table = new TableObject();
            // The type name is chosen before the columns are added. It reads TableNumber, which
            // may be cached as a side effect.
            table.TypeName = this.GetDefaultTypeName();
            table.Columns = new ColumnObjectList(table);
            ColumnObject columnObject = null;
            foreach (Column column in tp.Columns)
            {
                columnObject = new ColumnObject(column);
                // Each column's property name starts out equal to its database column name.
                columnObject.PropertyName = column.Name;
                table.Columns.Add(columnObject);
            }
            return table;
        }

        /// <summary>
        /// Gets the default type name for a new table object.
        /// </summary>
        /// <returns>The type name.</returns>
        private string GetDefaultTypeName()
        {
            if (this.multiResults != null && this.multiResults.Procedure != null)
            {
                // For example, a container owner type "GetOrders" and table number 1 give
                // "GetOrdersResult1".
                return string.Format("{0}Result{1}", this.multiResults.Procedure.TypeName, this.TableNumber);
            }
            if (this.Procedure != null)
            {
                return string.Format("{0}Result{1}", this.Procedure.TypeName, this.TableNumber);
            }
            // Without any owner, only the number distinguishes the names, for example "Result0".
            return string.Format("Result{0}", this.TableNumber);
        }

        /// <summary>
        /// Looks up the table procedure in the procedure results.
        /// </summary>
        /// <returns>The table procedure, or null if none is found.</returns>
        private TableProcedure GetProcedure()
        {
            if (this.cachedResults != null)
            {
                // A direct result set uses its first table, matching the single-table rule
                // enforced in Initialize.
                if (this.cachedResults.Tables != null && this.cachedResults.Tables.Count > 0)
                {
                    return this.cachedResults.Tables[0];
                }
            }
            else if (this.multiResults != null && this.multiResults.Tables != null)
            {
                // The result's position in the container is used to pick the table at the same
                // index in the container's results.
                int index = this.multiResults.Tables.IndexOf(this);
                // The bounds check returns null instead of throwing when the container holds more
                // results than the procedure's tables.
                if (this.multiResults.cachedResults != null && this.multiResults.cachedResults.Tables != null && index > -1 && index < this.multiResults.cachedResults.Tables.Count)
                {
                    return this.multiResults.cachedResults.Tables[index];
                }
            }
            return null;
        }

        /// <summary>
        /// Handles the PropertyChanged event of the table object reference.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void Table_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.TableObjectReference != sender && e.PropertyName.Equals("TypeName"))
            {
                this.fieldTableMember = this.fieldTableObjectReference.TypeName;
            }
        }

        /// <summary>
        /// Constant Strings.
        /// </summary>
        internal static class PropertyNames
        {
            /// <summary>
            /// PropertyName.
            /// </summary>
            public const string PropertyName = "PropertyName";

            /// <summary>
            /// TableProcedure.
            /// </summary>
            public const string TableProcedure = "TableProcedure";
        }
    }
}

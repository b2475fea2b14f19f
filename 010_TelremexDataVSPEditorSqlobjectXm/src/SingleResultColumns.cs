/*
 * Models a procedure result made of exactly one table. It exposes that table's columns as a list
 * of ColumnObject items and keeps the owning procedure's _properties map in step with that list.
 * SetResults rejects any results whose table count is not one, then assigns Table. When AutoInit
 * is set, assigning Table rebuilds the list from the table's columns through InitializeColumns.
 * The Columns and Procedure setters detach and attach list items around each change.
 * Columns_CollectionChanged copies adds and removals into Procedure._properties, keyed by
 * PropertyName.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// Represents a single set for columns proceduce result.
    /// </summary>
    [DefaultProperty("Columns")]
    [TypeConverter(typeof(ProcedureObjectResultConverter))]
    public sealed class SingleResultColumns : ProcedureObjectResult
    {
        #region Inner Classes

        /// <summary>
        /// Holds the property name passed to the change notifications, so the setter raises both
        /// notifications with the same string.
        /// </summary>
        internal static class FieldNames
        {
            public const String Columns = "Columns";
        }

        #endregion

        #region Fields
        /// <summary>
        /// Backing list. While assigned through the Columns setter, its AttachedTable points back
        /// to this instance and its CollectionChanged event is handled here.
        /// </summary>
        private SingleResultColumnObjectList columns = null;
        /// <summary>
        /// Cached table. Null means it is not resolved yet, so each read of Table tries the lookup
        /// from Results again until one is found.
        /// </summary>
        private TableProcedure table = null;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a collection of <see cref="ColumnObject"/> objects.
        /// </summary>
        /// <value>
        /// A collection of <see cref="ColumnObject"/> objects.
        /// </value>
        [ReadOnly(true)]
        [XmlElement(ElementName = "ColumnObject", Type = typeof(ColumnObject), Namespace = "http://www.vendor.example/2013/1/TelremexData")]
        [Category("Table-Result")]
        public SingleResultColumnObjectList Columns
        {
            get { return this.columns; }
            set
            {
                // Compares references only, so assigning the list that is already held does
                // nothing and raises no notifications.
                if (this.columns != value)
                {
                    NotifyPropertyChanging(FieldNames.Columns);
                    // Remove AttachedTable for old collection.
                    if (this.columns != null)
                    {
                        // The handler is unhooked before the old items are detached, so later
                        // changes to the old list no longer reach the procedure's property map.
                        this.columns.CollectionChanged -= new Telremex.Collections.NotifyCollectionChangedEventHandler(Columns_CollectionChanged);
                        if (this.columns.Count > 0) { this.columns.DetachItems(); }
                        this.columns.AttachedTable = null;
                    }
                    // replace reference to new object.
                    this.columns = value;
                    // Set AttachedTable for new collection.
                    if (this.columns != null)
                    {
                        // The handler is subscribed last, so items already in the new list are not
                        // passed through Columns_CollectionChanged; only changes made after
                        // assignment are.
                        this.columns.AttachedTable = this;
                        if (this.columns.Count > 0) { this.columns.AttachItems(); }
                        this.columns.CollectionChanged += new Telremex.Collections.NotifyCollectionChangedEventHandler(Columns_CollectionChanged);
                    }
                    NotifyPropertyChanged(FieldNames.Columns);
                }
            }
        }

        /// <summary>
        /// Items are detached while the old procedure is still set and attached after the new one
        /// is set, so each step sees the procedure it applies to. Both steps are skipped when the
        /// list is null or empty.
        /// </summary>
        internal override ProcedureObject Procedure
        {
            get { return base.Procedure; }
            set
            {
                var sourceObject = base.Procedure;
                if (sourceObject != value)
                {
                    if ((sourceObject != null) && (this.columns != null) && (this.columns.Count > 0)) { this.columns.DetachItems(); }
                    base.Procedure = value;
                    if ((value != null) && (this.columns != null) && (this.columns.Count > 0)) { this.columns.AttachItems(); }
                }
            }
        }

        /// <summary>
        /// Gets or sets the table to retrieve column objects from.
        /// </summary>
        /// <value>
        /// A <see cref="TableProcedure"/> object that represents the table.
        /// </value>
        internal TableProcedure Table { get { return GetTable(); } set { SetTable(value); } }
        #endregion

        #region Constructors
        #region Initialize
        /// <summary>
        /// Initializes a new instance of <see cref="SingleResultColumns"/> class.
        /// </summary>
        public SingleResultColumns() : this(null, false) { }

        /// <summary>
        /// Initializes a new instance of <see cref="SingleResultColumns"/> class with specific result node and automatic initialize columns.
        /// </summary>
        /// <param name="result">A <see cref="ProcedureResults"/> that represents the results of database procedure object source.</param>
        public SingleResultColumns(ProcedureResults result) : this(result, true) { }

        /// <summary>
        /// Initializes a new instance of <see cref="SingleResultColumns"/> class with specific result node and indicate whether columns automatic initialize.
        /// </summary>
        /// <param name="result">A <see cref="ProcedureResults"/> that represents the results of database procedure object source.</param>
        /// <param name="autoInit">true to initialize columns automatically.</param>
        public SingleResultColumns(ProcedureResults result, bool autoInit) : base(result, autoInit) { }
        #endregion

        /// <summary>
        /// Lazy lookup: while the cache is null, each read calls GetFirstTable. If a table is found
        /// and AutoInit is set, the column list is rebuilt from it once. If none is found, the
        /// cache stays null.
        /// </summary>
        private TableProcedure GetTable()
        {
            if (this.table == null)
            {
                this.table = GetFirstTable();
                if ((this.table != null) && AutoInit)
                {
                    InitializeColumns(this.table.Columns);
                }
            }
            return this.table;
        }

        /// <summary>
        /// Assigning a different table with AutoInit set replaces the column list. Assigning null
        /// keeps the current columns.
        /// </summary>
        private void SetTable(TableProcedure value)
        {
            if (this.table != value)
            {
                this.table = value;
                if ((this.table != null) && AutoInit)
                {
                    InitializeColumns(this.table.Columns);
                }
            }
        }

        /// <summary>
        /// With one table, Table becomes Tables[0]. With two tables, or a null Tables list, it
        /// throws. Null results clear the cache but leave Table as it was.
        /// </summary>
        internal override void SetResults(ProcedureResults results)
        {
            if (this.cachedResults != results)
            {
                this.cachedResults = results;
                if (this.cachedResults != null)
                {
                    if ((this.cachedResults.Tables == null) || (this.cachedResults.Tables.Count != 1))
                    {
                        throw new ApplicationException(SR.ResultsNotSingleTable);
                    }
                    Table = this.cachedResults.Tables[0];
                }
            }
        }

        internal void InitializeColumns() { InitializeColumns(false); }

        /// <summary>
        /// When reassign is true, a new list goes through the Columns setter, so it is attached and
        /// subscribed. When false, the field is set directly with no hookup or notification. An
        /// existing list is cleared instead of replaced.
        /// </summary>
        internal void InitializeColumns(Boolean reassign)
        {
            if (this.columns == null)
            {
                if (reassign) { Columns = new SingleResultColumnObjectList(this); }
                else { this.columns = new SingleResultColumnObjectList(this); }
            }
            else { this.columns.Clear(); }

            // Reading Table can resolve the table lazily, and with AutoInit that already fills the
            // list once before this call fills it again.
            if (Table != null) { InitializeColumns(Table.Columns, reassign); }
        }

        internal void InitializeColumns(IList<Column> columns) { InitializeColumns(columns, false); }

        /// <summary>
        /// Clears first, so the call replaces the contents instead of appending. Each source Column
        /// becomes a ColumnObject whose PropertyName is the column's Name. A null columns argument
        /// throws when the foreach runs.
        /// </summary>
        internal void InitializeColumns(IList<Column> columns, Boolean reassign)
        {
            ColumnObject c = null;
            if (this.columns == null)
            {
                if (reassign) { Columns = new SingleResultColumnObjectList(this); }
                else { this.columns = new SingleResultColumnObjectList(this); }
            }
            else { this.columns.Clear(); }

            foreach (var i in columns)
            {
                c = new ColumnObject(i);
                c.PropertyName = i.Name;
                // When the list is subscribed and a procedure is set, each Add reaches
                // Columns_CollectionChanged and registers the name in the procedure's map.
                this.columns.Add(c);
            }
        }
        #endregion

        #region Event handles
        /// <summary>
        /// Does nothing while no procedure is set. For Add, only the first new item is checked. An
        /// empty name throws. A name already mapped to a different object throws
        /// NameUsedByOtherType. A name mapped to the same object is left as it is. For example,
        /// adding "Id" when _properties["Id"] is another object throws.
        /// </summary>
        private void Columns_CollectionChanged(Object sender, Telremex.Collections.NotifyCollectionChangedEventArgs e)
        {
            if (Procedure == null) { return; }
            if (e.Action == Telremex.Collections.NotifyCollectionChangedAction.Add)
            {
                if ((e.NewItems != null) && (e.NewItems.Count > 0) && (e.NewItems[0] is ColumnObject))
                {
                    ColumnObject c = e.NewItems[0] as ColumnObject;
                    if (String.IsNullOrEmpty(c.PropertyName)) { throw new NullReferenceException(SR.ColumnNameNullOrEmpty); }
                    if (Procedure._properties.ContainsKey(c.PropertyName))
                    {
                        if (Procedure._properties[c.PropertyName] != c)
                        {
                            throw new ApplicationException(String.Format(SR.NameUsedByOtherType, c.PropertyName, Procedure.TypeName));
                        }
                    }
                    else
                    {
                        Procedure._properties.Add(c.PropertyName, c);
                    }
                }
            }
            else if (e.Action == Telremex.Collections.NotifyCollectionChangedAction.Remove || e.Action == Telremex.Collections.NotifyCollectionChangedAction.Clear)
            {
                // Remove and Clear take the name of every old item out of the map.
                if ((e.OldItems != null) && (e.OldItems.Count > 0))
                {
                    ColumnObject f = null;
                    foreach (Object i in e.OldItems)
                    {
                        f = i as ColumnObject;
                        Procedure._properties.Remove(f.PropertyName);
                    }
                }
            }
            else if (e.Action == Telremex.Collections.NotifyCollectionChangedAction.Reset)
            {
                // Reset removes only the first old item's name.
                if ((e.OldItems != null) && (e.OldItems.Count > 0) && (e.OldItems[0] is ColumnObject))
                {
                    ColumnObject r = e.OldItems[0] as ColumnObject;
                    Procedure._properties.Remove(r.PropertyName);
                }
            }
        }

        /// <summary>
        /// Returns the first table without checking the count, unlike SetResults, which demands
        /// exactly one.
        /// </summary>
        private TableProcedure GetFirstTable()
        {
            if (((Results != null) && (Results.Tables != null) && (Results.Tables.Count > 0)))
            {
                return Results.Tables[0];
            }
            return null;
        }
        #endregion
    }
}

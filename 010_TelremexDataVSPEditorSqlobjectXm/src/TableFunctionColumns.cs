/*
 * Holds the columns that a table-valued function returns, and keeps the owning Function's property
 * dictionary in step with that list. The Columns setter detaches the old list by unsubscribing,
 * clearing item links and dropping its parent, and only then attaches the new one. Changing
 * Function clears item links before the base setter runs and reassigns them afterwards. The
 * referenced table function is looked up once and cached; when AutoInit is set, resolving or
 * assigning it rebuilds the list from that function's columns. While a Function is set, list
 * changes are mirrored into Function._properties, keyed by PropertyName.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using Telremex.Collections;
using Telremex.Data;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;
using Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
	[Editor(typeof(ReturnFuncObjectEditor), typeof(System.Drawing.Design.UITypeEditor))]
	[DefaultProperty(TableFunctionColumns.PropertyNames.Columns)]
	[TypeConverter(typeof(ReturnFunctionObjectConverter))]
	public sealed class TableFunctionColumns : ReturnTableFunctionObject
	{
		private TableFunctionColumnObjectList columns = null;
		/// <summary>
		/// The columns that are returned by the function.
		/// </summary>
		[Category("Table-Return")]
		[XmlElement(typeof(ColumnObject), ElementName = "ColumnObject", Namespace = "http://www.vendor.example/2013/1/TelremexData")]
		public TableFunctionColumnObjectList Columns
		{
			get
			{
				return this.columns;
			}
			set
			{
				// Reference comparison: assigning the list already held raises no change
				// notifications and does nothing.
				if (this.columns != value)
				{
					this.NotifyPropertyChanging("Columns");
					if (this.columns != null)
					{
						// Unsubscribing first means later edits to the released list no longer
						// touch this Function's properties.
						this.columns.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnColumnsCollectionChanged);
						if (this.columns.Count > 0)
						{
							this.columns.ClearItemLinks();
						}
						this.columns.parentColumns = null;
					}
					this.columns = value;
					if (this.columns != null)
					{
						this.columns.parentColumns = this;
						if (this.columns.Count > 0)
						{
							this.columns.AssignParentToItems();
						}
						// The handler is attached only after the items have their parent, so items
						// already in the new list never pass through it.
						this.columns.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnColumnsCollectionChanged);
					}
					this.NotifyPropertyChanged("Columns");
				}
			}
		}

		internal override FunctionObject Function {
			get {
				return base.Function;
			}
			set {
				FunctionObject fo = base.Function;
				if (fo != value)
				{
					// Links are cleared while the old function is still in place, and reassigned
					// only once the new one is stored.
					if (fo != null && this.columns != null && this.columns.Count > 0)
					{
						this.columns.ClearItemLinks();
					}
					base.Function = value;
					if (value != null && this.columns != null && this.columns.Count > 0)
					{
						this.columns.AssignParentToItems();
					}
				}
			}
		}

		public TableFunctionColumns() : this(null, false)
		{
		}

		public TableFunctionColumns(ReturnTableFunction rt) : this(rt, true)
		{
		}

		public TableFunctionColumns(ReturnTableFunction rt, bool autoInit) : base(rt, autoInit)
		{
		}

		internal override ReturnTableFunction ResolveTableFunction() {
			// The lookup runs only while the cache is null, so a failed lookup is retried on the
			// next call.
			if (this.CachedTableFunction == null) {
				this.CachedTableFunction = this.FindReturnTableFunction();
				if (this.CachedTableFunction != null && this.AutoInit)
				{
					this.LoadColumns(this.CachedTableFunction.Columns);
				}
			}
			return this.CachedTableFunction;
		}

		internal override void AssignTableFunction(ReturnTableFunction rt) {
			if (this.CachedTableFunction != rt)
			{
				this.CachedTableFunction = rt;
				if (this.CachedTableFunction != null && this.AutoInit)
				{
					this.LoadColumns(this.CachedTableFunction.Columns);
				}
			}
		}

		internal void LoadColumns() {
			if (this.columns == null) {
				// The list is built directly instead of through the Columns setter, so no Columns
				// change notifications are raised and the handler is not subscribed here.
				this.columns = new TableFunctionColumnObjectList(this);
			}
			else {
				this.columns.Clear();
			}
			if (this.CachedTableFunction != null) {
				this.LoadColumns(this.CachedTableFunction.Columns);
			}
		}

		internal void LoadColumns(IList<Column> columns) {
			ColumnObject item = null;
            if (this.columns == null) {
                this.columns = new TableFunctionColumnObjectList(this);
            } else {
                this.columns.Clear();
            }
            foreach (var column in columns) {
				item = new ColumnObject(column);
				// PropertyName must be set before Add, because the collection handler throws on an
				// empty name.
				item.PropertyName = column.Name;
				this.columns.Add(item);
			}
		}

		private void OnColumnsCollectionChanged(object o, NotifyCollectionChangedEventArgs e) {
			// Without a Function there is no property dictionary to update, so changes are
			// ignored.
			if (this.Function == null) {
				return;
			}
			if (e.Action == NotifyCollectionChangedAction.Add) {
				if (e.NewItems != null && e.NewItems.Count > 0 && e.NewItems[0] is ColumnObject) {
					ColumnObject temp = e.NewItems[0] as ColumnObject;
					if (string.IsNullOrEmpty(temp.PropertyName)) {
						throw new NullReferenceException("The Column item being added to the collection has an empty PropertyName, the PropertyName must be set before the Column is added to the collection!");
					}
					// Re-adding the same object is allowed, but a different column with an
					// existing name throws.
					if (this.Function._properties.ContainsKey(temp.PropertyName)) {
						if (this.Function._properties[temp.PropertyName] != temp) {
							throw new ApplicationException(string.Format("A Column item with the PropertyName '{0}' already exists in the collection for this {1} instance!", temp.PropertyName, this.Function.TypeName));
						}
					}
					else {
						this.Function._properties.Add(temp.PropertyName, temp);
					}
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Clear) {
				if (e.OldItems != null && e.OldItems.Count > 0) {
					ColumnObject temp = null;
					// Each removed column's name is taken out of the dictionary.
					foreach (object item in e.OldItems) {
						temp = item as ColumnObject;
						this.Function._properties.Remove(temp.PropertyName);
					}
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Reset) {
				if (e.OldItems != null && e.OldItems.Count > 0 && e.OldItems[0] is ColumnObject) {
					ColumnObject temp = e.OldItems[0] as ColumnObject;
					this.Function._properties.Remove(temp.PropertyName);
				}
			}
		}

		/// <summary>
		/// Lets the DefaultProperty attribute use a constant that matches the Columns property
		/// name.
		/// </summary>
		internal static class PropertyNames {
			public const string Columns = "Columns";
		}
	}
}

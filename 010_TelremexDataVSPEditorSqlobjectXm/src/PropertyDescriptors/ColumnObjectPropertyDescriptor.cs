/*
 * Exposes one entry of a column list as its own read-only property, so a property browser that
 * works through PropertyDescriptor can show each column as a separate row named by its position.
 * The constructor stores the list and the index, and caches the column when the index is in range.
 * DisplayName, GetValue and PropertyType use that cached column first and fall back to reading the
 * list, giving an empty name or null when the index is out of range. Edits have no effect, since
 * SetValue and ResetValue do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml.PropertyDescriptors
{
	#region ColumnObjectPropertyDescriptor class

	public class ColumnObjectPropertyDescriptor : PropertyDescriptor
	{
		#region Members

		private IList<ColumnObject> erof;
		private ColumnObject col;
		private int index = -1;

		#endregion
		#region Constructor

		/// <param name="coll">IList of T-SQL columns</param>
		/// <param name="idx">Integer value indicating the index of the column in the collection</param>
		public ColumnObjectPropertyDescriptor(IList<ColumnObject> coll, int idx) : base("#" + idx, null)
		{
			this.erof = coll;
			this.index = idx;
			// The column is cached only for 0 <= idx < Count; for example, idx 5 on a 3-column
			// list leaves col null.
			if (index > -1 && this.index < erof.Count)
			{
				this.col = erof[idx];
			}
		}

		#endregion
		#region Members overriding

		public override AttributeCollection Attributes
		
		{
		
		get
		
		{
		
		return new AttributeCollection(null);
		
		}
		
		}

		public override bool CanResetValue(object component)
		
		{
		
		return true;
		
		}

		public override Type ComponentType
		
		{
		
		get
		
		{
		
		return erof.GetType();
		
		}
		
		}

		public override TypeConverter Converter
		
		{
		
		get { return new ColumnObjectConverter(); }
		
		}

		public override string Category
		
		{
		
		get
		
		{
		
		// The first matching list type decides the group heading; any other list falls into the
		// generic category.
		if (erof is ColumnObjectList) { return "Table's column-properties"; }
		
		if (erof is TableFunctionColumnObjectList) { return "Table-Function's column-properties"; }
		
		if (erof is SingleResultColumnObjectList) { return "Single Result's column-properties"; }
		
		return "Column-properties";
		
		}
		
		}

		public override string DisplayName
		
		{
		
		get
		
		{
	
		if (col != null)
		
		{
		
		return col.PropertyName;
		
		}
		
		if (index > -1 && this.index < erof.Count)
		
		{
		
		return erof[index].PropertyName;
		
		}
		
		return string.Empty;
		
		}
		
		}

		public override string Description
		
		{
		
		get
		
		{
		
		ColumnObject c = erof[index];
		
		// A column without a navigation target is shown as user-defined; otherwise the description
		// names the mapped column.
		if (c.NavigateColumnObject == null) { return "(User-column)"; }
		
		return string.Format("Mapped to {0} column.", c.NavigateColumnObject.Name);
		
		}
		
		}

		public override object GetValue(object component)
		
		{
		
		if (col != null)

		{
		
		// The cached column is returned even if the list slot has since been replaced.
		return col;
		
		}
		
		if (index > -1 && this.index < erof.Count)
		
		{
		
		return erof[index];
		
		}
		
		return null;
		
		}

		public override bool IsReadOnly
		
		{
		
		get
		
		{
		
		return true;
		
		}
		
		}

		public override string Name
		
		{
		
		// Index 3 yields "#3", the same key that was passed to the base constructor.
		get { return "#" + this.index; }
		
		}

		public override Type PropertyType
		
		{
		
		get
		
		{
		
		if (col != null)
		
		{
		
		return col.GetType();
		
		}
		
		if (index > -1 && this.index < erof.Count)
		
		{
		
		return erof[index].GetType();
		
		}
		
		return null;
		
		}
		
		}

		public override void ResetValue(object component)
		
		{
		
		}

		public override bool ShouldSerializeValue(object component)
		
		{
		
		return true;
		
		}

		public override void SetValue(object component, object value) {
		
		}

		#endregion
	}

	#endregion
}

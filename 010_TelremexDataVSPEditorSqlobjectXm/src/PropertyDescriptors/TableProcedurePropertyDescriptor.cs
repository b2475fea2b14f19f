/*
 * Wraps one table result from a list as a read-only property, so each result set can be browsed as
 * its own entry. The value and type are read from tpl[index] at call time. The shown name is built
 * from the position alone, and a new TableProcedureConverter is handed out on each request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml.PropertyDescriptors
{
	#region TableProcedurePropertyDescriptor class

	public class TableProcedurePropertyDescriptor : PropertyDescriptor
	{
		#region Members

		private IList<TableProcedure> tpl;
		private int index = -1;

		#endregion
		#region Constructor

		/// <param name="tpl">IList of table results</param>
		/// <param name="idx">Integer value indicating the index of the table result in the collection</param>
		public TableProcedurePropertyDescriptor(IList<TableProcedure> tpl, int idx) : base("#" + idx, null)
		{
			this.tpl = tpl;
			this.index = idx;
		}

		#endregion
		#region Members overriding

		public override System.ComponentModel.AttributeCollection Attributes
		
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
		
		return tpl.GetType();
		
		}
		
		}

		public override string Category
		
		{
		
		get
		
		{
		
		// A List<TableProcedure>, or a type derived from it, is grouped under "Table Results"; any
		// other IList falls back to the second heading.
		if (tpl is List<TableProcedure>) { return "Table Results"; }
		
		return "TableProcedures";
		
		}
		
		}

		public override string DisplayName
		
		{
		
		// The label is one-based while the index is zero-based: index 0 shows as "TableResult-1".
		get { return string.Format("TableResult-{0}", this.index + 1); }
		
		}

		public override TypeConverter Converter
		
		{
		
		get { return new TableProcedureConverter(); }
		
		}

		public override string Description
		
		{
		
		get { return string.Empty; }
		
		}

		public override object GetValue(object component)
		
		{
		
		// The component argument is ignored; the entry comes from the list held since
		// construction.
		return tpl[index];
		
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
		
		get { return "#" + this.index; }
		
		}

		public override Type PropertyType
		
		{
		
		get
		
		{
		
		return tpl[index].GetType();
		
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

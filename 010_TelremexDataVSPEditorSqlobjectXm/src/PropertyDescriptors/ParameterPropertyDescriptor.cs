/*
 * Presents one stored-procedure parameter from a list as a read-only property, identified by its
 * position in that list. Every member looks the parameter up as pl[index] at call time rather than
 * caching it, so name, description, value and type follow whatever the list holds at that
 * position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml.PropertyDescriptors
{
	#region ParameterPropertyDescriptor class

	public class ParameterPropertyDescriptor : PropertyDescriptor
	{
		#region Members

		private IList<Parameter> pl;
		private int index = -1;

		#endregion
		#region Constructor

		/// <param name="pl">IList of stored-procedure parameters</param>
		/// <param name="idx">Integer value indicating the index of the parameter in the collection</param>
		public ParameterPropertyDescriptor(IList<Parameter> pl, int idx) : base("#" + idx, null)
		{
			this.pl = pl;
			// The index is stored without a range check; members that read pl[index] rely on the
			// caller passing a valid position.
			this.index = idx;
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
		
		return pl.GetType();
		
		}
		
		}

		public override string Category
		
		{
		
		get
		
		{
		
		// Function parameter lists get their own heading; every other list type shares the plain
		// one.
		if (pl is FunctionParameterList) { return "Function's parameters"; }
		
		return "Parameters";
		
		}
		
		}

		public override string DisplayName
		
		{
		
		get { return this.pl[index].Name; }
		
		}

		public override string Description
		
		{
		
		get { return this.pl[index].Description; }
		
		}

		public override object GetValue(object component)
		
		{
		
		// The component argument is not used; the value always comes from the list given to the
		// constructor.
		return pl[index];
		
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
		
		return pl[index].GetType();
		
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

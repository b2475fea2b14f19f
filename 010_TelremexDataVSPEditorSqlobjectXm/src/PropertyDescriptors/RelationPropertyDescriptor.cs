/*
 * Shows one relation from a list as a read-only property keyed by "#" plus its index, so each
 * relation appears as a separate entry. Name, value and type are read from rels[index] on every
 * call, and the description names the related target when one is set. SetValue and ResetValue
 * leave the relation untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml.PropertyDescriptors
{
	#region RelationPropertyDescriptor class

	public class RelationPropertyDescriptor : PropertyDescriptor
	{
		#region Members

		private IList<Relation> rels;
		private int index = -1;

		#endregion
		#region Constructor

		/// <param name="rels">IList of relations</param>
		/// <param name="idx">Integer value indicating the index of the relation in the collection</param>
		public RelationPropertyDescriptor(IList<Relation> rels, int idx) : base("#" + idx, null)
		{
			this.rels = rels;
			// No bounds check is made here; callers must pass an index within the list.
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
		
		return rels.GetType();
		
		}
		
		}

		public override string Category
		
		{
		
		get
		
		{
		
		// Only RelationList instances are labelled as a table's relations; other lists use the
		// generic heading.
		if (rels is RelationList) { return "Table's relations"; }
		
		return "Relations";
		
		}
		
		}

		public override string DisplayName
		
		{
		
		get { return this.rels[index].Name; }
		
		}

		public override string Description
		
		{
		
		get
		
		{
		
		// A relation whose To is null gets an empty description instead of a "Relate to" line.
		if (rels[index].To != null) { return string.Format("Relate to {0}", rels[index].To.Name); }
		
		return string.Empty;
		
		}
		
		}

		public override object GetValue(object component)
		
		{
		
		return rels[index];
		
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
		
		return rels[index].GetType();
		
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

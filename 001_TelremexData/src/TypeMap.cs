/*
 * Stores values keyed by type-mapper ID in a dictionary created with read and add access. It also
 * holds a default mapper and a null-support flag, which are fixed when the map is built. Add
 * replaces the value of an existing ID instead of adding a second entry. Clone builds a new map
 * with the same mapper and flag, then re-adds each entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telremex.Collections.Security;

namespace Telremex.Data
{
	/// <summary>
	/// Type mapping.
	/// </summary>
	public sealed class TypeMap : IEnumerable<Telremex.Collections.Security.KeyValuePair<string, object>>, ICloneable
	{
		readonly DictionaryAccessControl<string, object> valueCollection;
		readonly bool mapNull;
		readonly TypeMapper defaultMapper;

		#region Public properties
		/// <summary>
		/// Get a value by its ID.
		/// </summary>
		/// <param name="mapperID">ID of corresponding type mapper.</param>
		public object this[string mapperID]
		{
			get
			{
				return this.valueCollection[mapperID];
			}
		}
		#endregion

		#region Internal properties
		/// <summary>
		/// Indicates whether TypeMap supports null value.
		/// </summary>
		internal bool SupportNull
		{
			get
			{
				return this.mapNull;
			}
		}

		/// <summary>
		/// Default type mapper.
		/// </summary>
		internal TypeMapper DefaultMapper
		{
			get
			{
				return this.defaultMapper;
			}
		}
		#endregion

		#region Constructors
		internal TypeMap(TypeMapper defaultMapper, bool mapNull)
		{
			this.valueCollection = new DictionaryAccessControl<string, object>(CollectionAccess.Read | CollectionAccess.Add);
			this.mapNull = mapNull;
			this.defaultMapper = defaultMapper;
		}
		#endregion

		#region Operation
		public void Add(TypeMapper mapper, object value)
		{
			// The key is the mapper's MapperID, so two mappers with the same ID share one slot.
			this.Add(mapper.MapperID, value);
		}

		/// <summary>
		/// Replaces the value for an existing ID: Add("a", 1) then Add("a", 2) leaves one entry
		/// holding 2.
		/// </summary>
		public void Add(string mapperID, object value)
		{
			if (this.valueCollection.ContainsKey(mapperID))
			{
				this.valueCollection[mapperID] = value;
			}
			else
			{
				this.valueCollection.Add(mapperID, value);
			}
		}

		internal bool ContainsKey(TypeMapper mapper)
		{
			// Looks up by MapperID, the same key that Add(TypeMapper, object) stores under.
			return this.valueCollection.ContainsKey(mapper.MapperID);
		}
		#endregion

		#region ICloneable members
		public object Clone()
		{
			TypeMap clone = new TypeMap(this.defaultMapper, this.mapNull);

			foreach (Telremex.Collections.Security.KeyValuePair<string, object> item in this.valueCollection)
			{
				// Values are re-added by reference, so a mutable value object is shared between
				// the original map and the clone.
				clone.Add(item.Key, item.Value);
			}

			return clone;
		}
		#endregion

		#region IEnumerable<KeyValuePair<string,object>> members
		public IEnumerator<Telremex.Collections.Security.KeyValuePair<string, object>> GetEnumerator()
		{
			return this.valueCollection.GetEnumerator();
		}
		#endregion

		#region IEnumerable members
		IEnumerator IEnumerable.GetEnumerator()
		{
			// Non-generic enumeration goes straight to the dictionary's own IEnumerable
			// implementation.
			return ((IEnumerable)this.valueCollection).GetEnumerator();
		}
		#endregion
	}
}

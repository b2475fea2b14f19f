// Stand-in for ODP.NET (Oracle.DataAccess.Client.OracleParameterCollection), which no package registry serves.
// A plain list of OracleParameter objects, found by position or by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
	/// <summary>The parameters of an <see cref="OracleCommand"/>.</summary>
	public sealed class OracleParameterCollection : DbParameterCollection
	{
		readonly List<OracleParameter> m_Items = new List<OracleParameter>();

		public new OracleParameter this[string parameterName]
		{
			get
			{
				int index = IndexOf(parameterName);
				if (index < 0)
				{
					throw new IndexOutOfRangeException(parameterName);
				}
				return m_Items[index];
			}
			set { SetParameter(parameterName, value); }
		}

		public override int Count { get { return m_Items.Count; } }

		public override object SyncRoot { get { return ((ICollection)m_Items).SyncRoot; } }

		/// <summary>
		/// Only the untyped Add of DbParameterCollection is here, and it returns the new index.
		/// ODP.NET's collection also has typed overloads, such as Add(OracleParameter) and
		/// Add(string, OracleDbType), that return the parameter.
		/// </summary>
		public override int Add(object value)
		{
			m_Items.Add(Cast(value));
			return m_Items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (object value in values)
			{
				Add(value);
			}
		}

		public override void Clear()
		{
			m_Items.Clear();
		}

		public override bool Contains(object value)
		{
			return m_Items.Contains(value as OracleParameter);
		}

		public override bool Contains(string value)
		{
			return IndexOf(value) >= 0;
		}

		public override void CopyTo(Array array, int index)
		{
			((ICollection)m_Items).CopyTo(array, index);
		}

		public override IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		public override int IndexOf(object value)
		{
			return m_Items.IndexOf(value as OracleParameter);
		}

		public override int IndexOf(string parameterName)
		{
			return m_Items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
		}

		public override void Insert(int index, object value)
		{
			m_Items.Insert(index, Cast(value));
		}

		public override void Remove(object value)
		{
			m_Items.Remove(value as OracleParameter);
		}

		public override void RemoveAt(int index)
		{
			m_Items.RemoveAt(index);
		}

		public override void RemoveAt(string parameterName)
		{
			m_Items.RemoveAt(IndexOf(parameterName));
		}

		protected override DbParameter GetParameter(int index)
		{
			return m_Items[index];
		}

		protected override DbParameter GetParameter(string parameterName)
		{
			return this[parameterName];
		}

		protected override void SetParameter(int index, DbParameter value)
		{
			m_Items[index] = Cast(value);
		}

		protected override void SetParameter(string parameterName, DbParameter value)
		{
			int index = IndexOf(parameterName);
			if (index < 0)
			{
				throw new IndexOutOfRangeException(parameterName);
			}
			m_Items[index] = Cast(value);
		}

		static OracleParameter Cast(object value)
		{
			OracleParameter parameter = value as OracleParameter;
			if (parameter == null)
			{
				throw new InvalidCastException("OracleParameterCollection only accepts OracleParameter objects.");
			}
			return parameter;
		}
	}
}

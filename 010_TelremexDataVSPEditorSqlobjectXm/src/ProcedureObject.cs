/*
 * Models one stored-procedure mapping in the editor's object tree and links it to a `Procedure`
 * found through the owning group's databases. `MapTo` holds the database ID, schema and name used
 * to find that procedure, and the result is cached in `m_ProcedureRef` until `MapTo` raises a
 * change. When auto-init is on, resolving or assigning the procedure rebuilds `Parameters` and
 * `Result` from its definition. The property setters keep back-references on the child objects and
 * raise changing and changed notifications. `Parameters_Changed` keeps `_properties` keyed by each
 * parameter's `PropertyName`.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;


using Telremex.Data.VSPEditor.SqlobjectXml.Converters;


namespace Telremex.Data.VSPEditor.SqlobjectXml
{
	/// <summary>
	/// The converter and default property control how the object shows in a property grid.
	/// </summary>
	[TypeConverter(typeof(ProcedureObjectConverter))]
	[DefaultProperty("TypeName")]
	public class ProcedureObject : DataClass
	{
		/// <summary>
		/// These names are passed to the change notifications, so they must match the property
		/// names exactly.
		/// </summary>
		internal static class PropNames
		{
			public const string TypeName = "TypeName";
			public const string MapTo = "MapTo";
			public const string Parameters = "Parameters";
			public const string Return = "Return";
			public const string Result = "Result";
		}

		/// <summary>
		/// 初始化类 <see cref="ProcedureObject"/> 的新实例。
		/// </summary>
		public ProcedureObject()
			: this(null, false)
		{
		}

		/// <summary>
		/// 初始化类 <see cref="ProcedureObject"/> 的新实例。
		/// </summary>
		public ProcedureObject(Procedure proc)
			: this(proc, true)
		{
		}

		/// <summary>
		/// 初始化类 <see cref="ProcedureObject"/> 的新实例。
		/// </summary>
		public ProcedureObject(Procedure proc, bool autoInit)
		{
			// `m_AutoInit` is set before `ProcedureRef` because `SetProcedureRef` reads it to
			// decide whether to build parameters and result.
			m_AutoInit = autoInit;
			ProcedureRef = proc;
		}

		/// <summary>
		/// When true, the first resolved or assigned procedure replaces the current `Parameters`
		/// and `Result` contents.
		/// </summary>
		internal bool m_AutoInit;
		private Entity m_MapTo;
		/// <summary>
		/// Cached lookup result; a null value means the next read tries the lookup again.
		/// </summary>
		private Procedure m_ProcedureRef;
		private ProcParameterObjectList m_Params;
		private ProcedureObjectResult m_Result;
		private ProcedureObjectReturn m_Return;

		/// <summary>
		/// The leading tabs only affect ordering in the grid: names with more tabs sort earlier.
		/// </summary>
		[ReadOnly(true)]
		[XmlIgnore()]
		[Category("\t\tType")]
		[DisplayName("\t\t\tNamespace")]
		public override string Namespace { get { return base.Namespace; } }

		[XmlAttribute()]
		[Category("\t\tType")]
		[DisplayName("\t\tTypeName")]
		public override string TypeName
		{
			get { return _typeName; }
			set
			{
				// Assignment goes through the base property.
				base.TypeName = value;
			}
		}

		[Category("\tMapping")]
		[DisplayName("\tMapTo")]
		[ReadOnly(true)]
		public Entity MapTo
		{
			get { return m_MapTo; }
			set
			{
				// Reassigning the same entity does nothing, so it is never subscribed twice.
				if (m_MapTo != value)
				{
					this.NotifyPropertyChanging(PropNames.MapTo);
					if (m_MapTo != null)
					{
						// The old entity is unhooked so its later changes no longer clear the
						// cached procedure.
						m_MapTo.PropertyChanged -= new PropertyChangedEventHandler(MapTo_PropertyChanged);
					}
					m_MapTo = value;
					if (m_MapTo != null)
					{
						// The new entity's changes reset `m_ProcedureRef` through
						// `MapTo_PropertyChanged`.
						m_MapTo.Owner = this;
						m_MapTo.PropertyChanged += new PropertyChangedEventHandler(MapTo_PropertyChanged);
					}
					this.NotifyPropertyChanged(PropNames.MapTo);
				}
			}
		}

		/// <summary>
		/// 获取或设置存储过程的参数定义。
		/// </summary>
		[Category("Properties")]
		public ProcParameterObjectList Parameters
		{
			get { return m_Params; }
			set
			{
				if (m_Params != value)
				{
					NotifyPropertyChanging(PropNames.Parameters);
					if (m_Params != null)
					{
						// The old list is unhooked from the handler and its items and owner link
						// are released before the new list is adopted.
						m_Params.CollectionChanged -= Parameters_Changed;
						if (m_Params.Count > 0)
						{
							m_Params.DetachItemsFromOwner();
						}
						m_Params.Owner = null;
					}
					m_Params = value;
					if (m_Params != null)
					{
						// Items already in the new list are attached before the handler is
						// subscribed, so they raise no Add event and are not entered into
						// `_properties` here.
						m_Params.Owner = this;
						if (m_Params.Count > 0)
						{
							m_Params.AttachItemsToOwner();
						}
						m_Params.CollectionChanged += Parameters_Changed;
					}
					NotifyPropertyChanged(PropNames.Parameters);
				}
			}
		}

		/// <summary>
		/// 获取或设置存储过程的返回值定义。
		/// </summary>
		[Category("Properties")]
		public ProcedureObjectReturn Return
		{
			get { return m_Return; }
			set
			{
				if (m_Return != value)
				{
					NotifyPropertyChanging(PropNames.Return);
					if (m_Return != null)
					{
						// Clears the old return definition's back-reference so it no longer points
						// at this object.
						m_Return.DataClass = null;
					}
					m_Return = value;
					if (m_Return != null)
					{
						m_Return.DataClass = this;
					}
					NotifyPropertyChanged(PropNames.Return);
				}
			}
		}

		/// <summary>
		/// 获取或设置存储过程的结果定义。
		/// </summary>
		[XmlElement(ElementName = "SingleResult", Type = typeof(SingleResultColumns), Namespace = "http://www.vendor.example/2013/1/TelremexData")]
		[XmlElement(ElementName = "SingleResultTableRef", Type = typeof(TableProcedureReference), Namespace = "http://www.vendor.example/2013/1/TelremexData")]
		[XmlElement(ElementName = "MultiResults", Type = typeof(MultiResults), Namespace = "http://www.vendor.example/2013/1/TelremexData")]
		[Category("Properties")]
		public ProcedureObjectResult Result
		{
			// `XmlSerializer` picks the element name from the runtime type: `SingleResultColumns`
			// as SingleResult, `TableProcedureReference` as SingleResultTableRef, and
			// `MultiResults` as MultiResults.
			get { return m_Result; }
			set
			{
				if (m_Result != value)
				{
					NotifyPropertyChanging(PropNames.Result);
					if (m_Result != null)
					{
						m_Result.Procedure = null;
					}
					m_Result = value;
					if (m_Result != null)
					{
						m_Result.Procedure = this;
					}
					NotifyPropertyChanged(PropNames.Result);
				}
			}
		}


		internal override DataObjectGroup ObjectGroup
		{
			get
			{
				return base.ObjectGroup;
			}
			set
			{
				// A null group means the object left its group, so its table references are told
				// their item was removed. Otherwise they are told parent properties may have
				// changed.
				if (base.ObjectGroup != value)
				{
					base.ObjectGroup = value;
					if (value == null)
					{
						UncheckMapToOnGroupChanged();
						return;
					}
					AttachResultTables();
				}
			}
		}

		/// <summary>
		/// Example: Namespace "A.B" with TypeName "P" gives "A.B.P"; an empty namespace gives just
		/// "P".
		/// </summary>
		internal string FullTypeName
		{
			get
			{
				string ns = this.Namespace;
				if (string.IsNullOrEmpty(ns))
				{
					return this.TypeName;
				}
				else
				{
					return string.Format("{0}.{1}", ns, this.TypeName);
				}
			}
		}

		internal Procedure ProcedureRef
		{
			get
			{
				return GetProcedureRef();
			}
			set
			{
				SetProcedureRef(value);
			}
		}

		public override string ToString()
		{
			if (!string.IsNullOrEmpty(TypeName))
			{
				return string.Format("Ns : {0} ; Type : {1}", Namespace, TypeName);
			}
			return base.ToString();
		}

		private Procedure GetProcedureRef()
		{
			// Returns null when there is no group, owner or `MapTo`, or when the database or
			// procedure is not found.
			if (m_ProcedureRef == null)
			{
				m_ProcedureRef = GetProcedure();
				// Only the first successful lookup rebuilds parameters and result, because a
				// non-null cache skips this block.
				if (m_AutoInit && m_ProcedureRef != null)
				{
					CollectParameters(m_ProcedureRef.Parameters);
					CollectResult(m_ProcedureRef.Results);
				}
			}
			return m_ProcedureRef;
		}

		private void SetProcedureRef(Procedure proc)
		{
			if (m_ProcedureRef != proc)
			{
				m_ProcedureRef = proc;
				if (m_ProcedureRef != null)
				{
					// `MapTo` is replaced with an entity built from the procedure, so a later
					// cache reset looks up this same procedure.
					MapTo = new Entity(m_ProcedureRef.Database.ID, m_ProcedureRef.Schema, m_ProcedureRef.Name);
					if (m_AutoInit)
					{
						CollectParameters(m_ProcedureRef.Parameters);
						CollectResult(m_ProcedureRef.Results);
					}
				}
			}
		}

		internal void AttachResultTables()
		{
			// Handles either a single table reference or every table inside `MultiResults`; other
			// result types are left untouched.
			if (Result is TableProcedureReference)
			{
				((TableProcedureReference)Result).NotifyParentPropertyMayChanaged();
			}
			else if (Result is MultiResults)
			{
				foreach (TableProcedureReference t in ((MultiResults)Result).Tables)
				{
					t.NotifyParentPropertyMayChanaged();
				}
			}
		}

		internal void UncheckMapToOnGroupChanged()
		{
			if (Result is TableProcedureReference)
			{
				((TableProcedureReference)Result).NotifyRealItemRemoved();
			}
			else if (Result is MultiResults)
			{
				foreach (TableProcedureReference t in ((MultiResults)Result).Tables)
				{
					t.NotifyRealItemRemoved();
				}
			}
		}

		internal void CollectParameters()
		{
			CollectParameters(false);
		}

		internal void CollectParameters(bool useUICollectionEditor)
		{
			// With `useUICollectionEditor` the list is created through the setter, which
			// subscribes `Parameters_Changed` and raises notifications. Otherwise only the field
			// is set and no handler is attached.
			if (m_Params == null)
			{
				if (useUICollectionEditor)
					Parameters = new ProcParameterObjectList(this);
				else
					m_Params = new ProcParameterObjectList(this);
			}
			else
				m_Params.Clear();					// 删除已缓存的 p 集合以便刷新时确定有效性。

			// With no resolved procedure the list stays empty.
			if (m_ProcedureRef != null)
			{
				CollectParameters(m_ProcedureRef.Parameters, useUICollectionEditor);
			}
		}

		internal void CollectParameters(IList<Parameter> parameters)
		{
			CollectParameters(parameters, false);
		}

		internal void CollectParameters(IList<Parameter> parameters, bool useUICollectionEditor)
		{
			ParameterObject po = null;

			if (m_Params == null)
			{
				if (useUICollectionEditor)
					Parameters = new ProcParameterObjectList(this);
				else
					m_Params = new ProcParameterObjectList(this);
			}
			else
				m_Params.Clear();					// 删除已缓存的 p 集合以便刷新时确定有效性。

			// Each parameter is wrapped and named after the source parameter. If the list is
			// subscribed, each `Add` goes through `Parameters_Changed`, which throws on an empty
			// or conflicting name.
			if (parameters != null)
				foreach (Parameter p in parameters)
				{
					po = new ParameterObject(p);
					po.PropertyName = p.Name;
					m_Params.Add(po);
				}
		}

		internal void CollectResult()
		{
			if (m_ProcedureRef != null)
			{
				CollectResult(m_ProcedureRef.Results);
			}
			else
				m_Result = null;
		}

		internal void CollectResult(ProcedureResults pr)
		{
			// The reset goes through the field, so it raises no notification. Example: 2 tables
			// give `MultiResults`, 1 gives `SingleResultColumns`, and 0 leaves the result null.
			m_Result = null;
			if (pr == null)
			{
				return;
			}
			if (pr.Tables.Count > 1)
			{
				Result = new MultiResults(pr);
			}
			else if (pr.Tables.Count == 1)
			{
				Result = new SingleResultColumns(pr);
			}
		}

		private Procedure GetProcedure()
		{
			// The lookup path is group → owner → `Databases` by ID → `Procedures` by schema and
			// name.
			if (ObjectGroup != null && ObjectGroup.Owner != null && MapTo != null)
			{
				Database db = ObjectGroup.Owner.Databases.Find(MapTo.DatabaseID);
				if (db != null)
				{
					return db.Procedures.Find(MapTo.Schema, MapTo.Name);
				}
			}
			return null;
		}

		void MapTo_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Events from an entity that is no longer `MapTo` are ignored. Any change on the
			// current one drops the cache.
			if (MapTo != sender)
			{
				return;
			}
			m_ProcedureRef = null;
		}

		void Parameters_Changed(object sender, Telremex.Collections.NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == Telremex.Collections.NotifyCollectionChangedAction.Add)
			{
				// Only the first new item is checked. A new name is registered, the same object
				// under its own name is ignored, and a different object under a taken name throws.
				if (e.NewItems != null && e.NewItems.Count > 0 && e.NewItems[0] is ParameterObject)
				{
					ParameterObject co = e.NewItems[0] as ParameterObject;
					if (string.IsNullOrEmpty(co.PropertyName))
					{
						throw new NullReferenceException(Resources2.ParameterObjectCollectionIndexerException);
					}
					else if (_properties.ContainsKey(co.PropertyName) == false)
					{
						_properties.Add(co.PropertyName, co);
						return;
					}
					else if (_properties[co.PropertyName] != co)
					{
						throw new ApplicationException(string.Format(Resources2.ParameterObjectCollectionPropertyNameConflict, co.PropertyName, TypeName));
					}
				}
			}
			else if (e.Action == Telremex.Collections.NotifyCollectionChangedAction.Remove)
			{
				if (e.OldItems != null && e.OldItems.Count > 0)
				{
					ParameterObject co = null;
					foreach (object o in e.OldItems)
					{
						co = o as ParameterObject;
						// Each removed item's name is dropped from `_properties`.
						_properties.Remove(co.PropertyName);
					}
				}
			}
			else if (e.Action == Telremex.Collections.NotifyCollectionChangedAction.Replace)
			{
				// Only the replaced item's name is removed; the incoming item is not registered
				// here.
				if (e.OldItems != null && e.OldItems.Count > 0 && e.OldItems[0] is ParameterObject)
				{
					ParameterObject co = e.OldItems[0] as ParameterObject;
					_properties.Remove(co.PropertyName);
				}
			}
		}
	}
}

/*
 * Builds the ORDER BY text and parameters of an Oracle statement from a list of sort columns. The
 * clause owns one column collection, which a derived class creates during construction, and that
 * collection owns one component per sort column. Building runs from the bottom up: the collection
 * builds each column component and reads the per-item text and parameters that its RegisterSql and
 * RegisterParameter stored. It then joins them with commas and registers the result with the
 * clause, which puts ORDER BY in front and registers the whole with its own container. A Changed
 * flag at each level makes a build with nothing altered return at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;

namespace Telremex.Data.OracleClient.Orders
{
	/// <summary>
	/// Base of the ORDER BY parts of an Oracle statement (SELECT ... ORDER BY, OVER (ORDER BY ...),
	/// WITHIN GROUP (ORDER BY ...)). A derived class creates its own column collection in
	/// <see cref="CreateColumnCollection"/> and keeps it in <see cref="_columns"/> from AddComponent.
	/// </summary>
	public abstract class OracleOrderBy : OrderBy
	{
		/// <summary>
		/// The column collection of the clause, set by the derived AddComponent.
		/// </summary>
		protected internal ColumnCollection _columns;
		private CommandData commandData;
		private ParameterCollection sqlParameters;
		private SqlTextBuilder sqlParts;

		/// <summary>
		/// The values are handed to <see cref="InitInstance"/> before the column collection is created.
		/// </summary>
		protected OracleOrderBy(ISqlContainer container, object[] values)
		{
			// The builders exist before any virtual call, so a derived InitInstance or
			// CreateColumnCollection can rely on them.
			this.commandData = new CommandData();
			this.sqlParameters = new ParameterCollection();
			this.sqlParts = new SqlTextBuilder();
			// This virtual call runs before the derived constructor body, so values passed through
			// here are the only way a derived class can have its data ready when its collection is
			// created next.
			this.InitInstance(values);
			this.CreateColumnCollection();
			this.SetSqlContainer(container);
		}

		/// <summary>
		/// Gets whether the clause has sort columns to write.
		/// </summary>
		internal bool IsBuilded
		{
			// This is false after RemoveComponent has cleared _columns and also while the
			// collection is empty; in both cases ComponentSqlBuilder registers no ORDER BY text.
			get { return this._columns != null && this._columns.Count > 0; }
		}

		public override void By(Column column)
		{
			this.By(column, SortOrder.Ascending);
		}

		/// <summary>
		/// This needs the column collection to still be attached, because it adds to _columns
		/// through GetColumns. It returns the clause so calls can be chained, e.g. By(a,
		/// SortOrder.Ascending).By(b, SortOrder.Descending).
		/// </summary>
		public OracleOrderBy By(Column column, SortOrder order)
		{
			((ColumnCollection)this.GetColumns()).Add(column, order);
			return this;
		}

		/// <summary>
		/// Creates the column collection of the clause; it attaches itself through AddComponent.
		/// </summary>
		protected abstract void CreateColumnCollection();

		/// <summary>
		/// Takes the values a derived constructor passes to the base constructor.
		/// </summary>
		protected virtual void InitInstance(object[] values)
		{
		}

		protected override OrderByColumnCollection GetColumns()
		{
			return this._columns;
		}

		protected override DataFactory GetDataFactory()
		{
			return OracleDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			return new SqlComponentCollection(new ISqlComponent[] { this._columns });
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			// Only the clause's own collection counts, and it is matched by reference, not by
			// content.
			return component != null && this._columns == component;
		}

		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool result = false;
			if (component != null && this._columns == component)
			{
				// Detaching the collection empties the clause: IsBuilded turns false, and setting
				// Changed makes the next build register empty text with the container.
				this._columns = null;
				if (component.Site != null)
				{
					component.Site = null;
				}
				this.Changed = true;
				result = true;
			}
			return result;
		}

		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool result = false;
			if (this._columns == component)
			{
				// The collection's joined text is kept here and read by ComponentSqlBuilder; a
				// call for any other component is refused with false.
				this.commandData.SqlText = sql;
				result = true;
			}
			return result;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool result = false;
			if (this._columns == component)
			{
				// The list is replaced, not appended to, so a rebuild does not duplicate
				// parameters.
				this.commandData.Parameters.Clear();
				this.commandData.Parameters.AddRange(parameters);
				result = true;
			}
			return result;
		}

		protected override bool ComponentSqlBuilder()
		{
			bool result = false;
			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				// The output builders are cleared, but commandData is not. The collection's last
				// registered text therefore stays available when the collection has nothing new to
				// register.
				this.sqlParts.Clear();
				this.sqlParameters.Clear();
				if (this.IsBuilded)
				{
					// For columns A ascending and B descending, the collection registers its
					// comma-joined text through RegisterSql. That text then follows the ORDER BY
					// keyword in sqlParts.
					result = ((ISqlComponent)this._columns).SqlBuilder();
					if (result)
					{
						// e.g. ORDER BY "T"."A" ASC,"T"."B" DESC
						this.sqlParts.Add("ORDER BY");
						this.sqlParts.Add(this.commandData.SqlText);
						this.sqlParameters.AddRange(this.commandData.Parameters);
					}
				}
				else
				{
					// A clause with no columns still succeeds and registers the cleared builder's
					// text with no parameters, so an earlier ORDER BY is replaced.
					result = true;
				}
				// Without a container, nothing is registered, yet Changed is still reset below.
				// Output is registered again only after a later change.
				if (result && container != null)
				{
					container.RegisterSql(this, this.sqlParts.ToString());
					container.RegisterParameter(this, this.sqlParameters.ToArray());
				}
				if (result)
				{
					// Changed is reset only on success, so a failed build runs again on the next
					// call.
					this.Changed = false;
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Base of the sort column collections: the columns are kept by their schema, in the order added.
		/// </summary>
		public abstract class ColumnCollection : OrderByColumnCollection
		{
			/// <summary>
			/// Each entry maps a column schema to its item, and the item's component also serves as
			/// a reference key. This lets lookups start from either the column or the component.
			/// </summary>
			private MultiKeyValuePairCollection<Column, ContainerItem> innerCollection;
			private SqlTextBuilder sqlParts;
			private ParameterCollection sqlParameters;

			protected ColumnCollection(ISqlContainer container)
			{
				this.innerCollection = new MultiKeyValuePairCollection<Column, ContainerItem>();
				// The comma separator joins the item texts, e.g. "A" ASC and "B" DESC become "A"
				// ASC,"B" DESC.
				this.sqlParts = new SqlTextBuilder(",");
				this.sqlParameters = new ParameterCollection();
				this.SetSqlContainer(container);
			}

			/// <summary>
			/// The sort columns, keyed by column schema with the component as reference key.
			/// </summary>
			protected MultiKeyValuePairCollection<Column, ContainerItem> InnerCollection
			{
				get { return this.innerCollection; }
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public int Count
			{
				get { return this.innerCollection.Count; }
			}

			public override void Add(Column column)
			{
				this.Add(column, SortOrder.Ascending);
			}

			public abstract void Add(Column column, SortOrder order);

			public abstract void AddRange(Column[] columns);

			public override void Clear()
			{
				// The components are copied out first, so removing them does not change the
				// collection while it is being enumerated.
				List<ISqlComponent> components = new List<ISqlComponent>();
				foreach (KeyValuePair<Column, ContainerItem> item in this.innerCollection)
				{
					components.Add(item.Value.SqlComponent);
				}
				foreach (ISqlComponent component in components)
				{
					this.RemoveComponent(component);
				}
			}

			public override bool Remove(Column column)
			{
				bool result = false;
				// A null or absent column returns false. Removal goes through RemoveComponent, so
				// detaching the site and setting Changed happen in one place.
				if (column != null && this.innerCollection.Contains(column))
				{
					result = this.RemoveComponent(this.innerCollection[column].Value.SqlComponent);
				}
				return result;
			}

			public override IEnumerator GetEnumerator()
			{
				// Enumeration yields the Column keys in the order they were added, not the
				// components.
				return this.innerCollection.Keys.GetEnumerator();
			}

			protected override int GetItemsCount()
			{
				return this.innerCollection.Count;
			}

			protected override ColumnComponent GetColumnComponent(Column column)
			{
				ColumnComponent result = null;
				if (column != null && this.innerCollection.Contains(column))
				{
					// The result is null when the column is null or absent, or when its component
					// is not a ColumnComponent.
					result = this.innerCollection[column].Value.SqlComponent as ColumnComponent;
				}
				return result;
			}

			protected override DataFactory GetDataFactory()
			{
				return OracleDataFactory.Instance;
			}

			protected override SqlComponentCollection GetSqlComponentCollection()
			{
				List<ISqlComponent> components = new List<ISqlComponent>();
				foreach (KeyValuePair<Column, ContainerItem> item in this.innerCollection)
				{
					components.Add(item.Value.SqlComponent);
				}
				return new SqlComponentCollection(components.ToArray());
			}

			protected override bool ContainsComponent(ISqlComponent component)
			{
				return this.innerCollection.ContainsRefKey(component);
			}

			protected override bool RemoveComponent(ISqlComponent component)
			{
				// An unknown component leaves the collection unchanged and returns false.
				bool result = this.innerCollection.RemoveWithKey(component);
				if (result)
				{
					if (component.Site != null)
					{
						component.Site = null;
					}
					this.Changed = true;
				}
				return result;
			}

			protected override bool RegisterSql(ISqlComponent component, string sql)
			{
				// The component is checked first, so the Key indexer is used only for a component
				// that is present.
				bool result = this.innerCollection.ContainsRefKey(component);
				if (result)
				{
					this.innerCollection.Key[component].Value.CommandData.SqlText = sql;
				}
				return result;
			}

			protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
			{
				bool result = this.innerCollection.ContainsRefKey(component);
				if (result)
				{
					CommandData data = this.innerCollection.Key[component].Value.CommandData;
					data.Parameters.Clear();
					data.Parameters.AddRange(parameters);
				}
				return result;
			}

			/// <summary>
			/// The build has two passes. The first builds every component and stops at the first
			/// failure; in that case nothing is registered and Changed stays set. The second pass
			/// joins the non-empty texts and gathers all parameters, including those of items that
			/// wrote no text. An empty collection skips both loops and registers empty text.
			/// </summary>
			protected override bool ComponentSqlBuilder()
			{
				bool result = false;
				if (this.Changed)
				{
					ISqlContainer container = this.GetSqlContainer();
					this.sqlParts.Clear();
					this.sqlParameters.Clear();
					result = true;
					foreach (KeyValuePair<Column, ContainerItem> item in this.innerCollection)
					{
						result = item.Value.SqlComponent.SqlBuilder();
						if (!result)
						{
							break;
						}
					}
					if (result)
					{
						foreach (KeyValuePair<Column, ContainerItem> item in this.innerCollection)
						{
							if (!string.IsNullOrEmpty(item.Value.CommandData.SqlText))
							{
								this.sqlParts.Add(item.Value.CommandData.SqlText);
							}
							this.sqlParameters.AddRange(item.Value.CommandData.Parameters);
						}
						if (container != null)
						{
							container.RegisterSql(this, this.sqlParts.ToString());
							container.RegisterParameter(this, this.sqlParameters.ToArray());
						}
					}
					if (result)
					{
						this.Changed = false;
					}
				}
				else
				{
					result = true;
				}
				return result;
			}
		}
	}
}

/*
 * Builds the PARTITION BY part of an Oracle OVER clause as SQL text plus parameters. The clause
 * owns one ExpressionCollection. Each By call makes that collection turn its argument into a child
 * component: a ColumnComponent for a Column whose table is in the statement, otherwise an
 * OracleValueComponent. Children attach to their container through AddComponent. When built, each
 * child pushes its text and parameters back through RegisterSql and RegisterParameter. The
 * collection joins its children with commas, the clause puts PARTITION BY in front, and the result
 * goes to the clause's own container. A Changed flag at each level skips rebuilding until
 * something is added, removed or cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Functions
{
	/// <summary>
	/// Provides properties and methods for SQL statement of PARTITION BY clause inside an OVER clause in ORACLE database.
	/// </summary>
	public sealed class OracleOverPartitionBy : PartitionBy
	{
		/// <summary>
		/// Assigned only through AddComponent, by the callback from the collection's constructor.
		/// </summary>
		private ExpressionCollection expressions;
		/// <summary>
		/// Receives the text and parameters the collection registers while it builds;
		/// ComponentSqlBuilder reads them back afterwards.
		/// </summary>
		private CommandData expressionsCmdData;
		private OracleSelectTableCollection selectTables;
		private ParameterCollection cmdParams;
		private SqlTextBuilder sqlStatement;

		/// <summary>
		/// Gets the expressions of the PARTITION BY clause.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ExpressionCollection Expressions
		{
			get { return expressions; }
		}

		/// <summary>
		/// Gets a status that whether or not the clause has expressions to build.
		/// </summary>
		internal bool IsBuilded
		{
			// With no expressions the clause still builds, but it registers empty text and no
			// parameters, so no PARTITION BY keyword appears.
			get { return expressions != null && expressions.Count > 0; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OracleOverPartitionBy"/> class.
		/// </summary>
		public OracleOverPartitionBy(OracleSelectTableCollection tables, ISqlContainer container)
		{
			expressionsCmdData = new CommandData();
			cmdParams = new ParameterCollection();
			sqlStatement = new SqlTextBuilder();
			// Must be set before the next line, because that line passes this field to the
			// collection; swapped, the collection would get null and every By with a Column would
			// throw.
			selectTables = tables;
			// The collection is stored by its callback into AddComponent.
			new ExpressionCollection(selectTables, this);
			this.SetSqlContainer(container);
		}

		/// <summary>
		/// Adds a column or a value to the PARTITION BY clause.
		/// </summary>
		public OracleOverPartitionBy By(object expr)
		{
			// Returning this lets calls chain, one By per expression.
			ByExpression(expr);
			return this;
		}

		protected override DataFactory GetDataFactory()
		{
			return OracleDataFactory.Instance;
		}

		protected override object[] GetExpressions()
		{
			// The collection's Expressions getter copies the keys into a fresh array, so changing
			// the array leaves the collection as it was.
			return expressions.Expressions;
		}

		protected override void ByExpression(object expr)
		{
			expressions.Add(expr);
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			return new SqlComponentCollection(new ISqlComponent[] { expressions });
		}

		/// <summary>
		/// Accepts only an ExpressionCollection, and a null component also takes the exception
		/// branch. A different collection replaces the held one, and the old one loses its site so
		/// it stops reporting here. Re-adding the held instance only renews its site.
		/// </summary>
		protected override void AddComponent(ISqlComponent component)
		{
			if (component is ExpressionCollection)
			{
				if (expressions != component)
				{
					if (expressions != null)
						((ISqlComponent)expressions).Site = null;
					expressions = component as ExpressionCollection;
				}
			}
			else
				throw new ArgumentException(string.Format("The type {0} is not supported here.", component == null ? "null" : component.GetType().Name), "component");
			component.Site = CreateSqlSite(component);
			Changed = true;
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return component != null && expressions == component;
		}

		protected override bool RemoveComponent(ISqlComponent component)
		{
			// The expression collection belongs to the clause for its whole life.
			if (component != null && expressions == component)
				throw new InvalidOperationException("The expression collection can not be removed from the PARTITION BY clause.");
			// A component other than the held collection is not part of this clause, so nothing is
			// removed.
			return false;
		}

		/// <summary>
		/// Returns false for anything but the held collection, so only its text can land in
		/// expressionsCmdData.
		/// </summary>
		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool isSucceeded = false;
			if (expressions == component)
			{
				expressionsCmdData.SqlText = sql;
				isSucceeded = true;
			}
			return isSucceeded;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool isSucceeded = false;
			if (expressions == component)
			{
				// Cleared first so each build replaces the parameters of the previous one instead
				// of appending to them.
				expressionsCmdData.Parameters.Clear();
				expressionsCmdData.Parameters.AddRange(parameters);
				isSucceeded = true;
			}
			return isSucceeded;
		}

		protected override bool ComponentSqlBuilder()
		{
			bool isSucceeded = false;
			// When nothing changed it returns true without registering again; the container keeps
			// what it received last time.
			if (Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				sqlStatement.Clear();
				cmdParams.Clear();
				if (IsBuilded)
				{
					// Building the collection makes it call RegisterSql and RegisterParameter on
					// this clause, which fills expressionsCmdData for the lines below. If that
					// build fails, nothing is registered and Changed stays true, so the next build
					// tries again.
					isSucceeded = ((ISqlComponent)expressions).SqlBuilder();
					if (isSucceeded)
					{
						// e.g. PARTITION BY "T"."A","T"."B"
						sqlStatement.Add("PARTITION BY");
						sqlStatement.Add(expressionsCmdData.SqlText);
						cmdParams.AddRange(expressionsCmdData.Parameters);
					}
				}
				else
					isSucceeded = true;
				if (isSucceeded && container != null)
				{
					container.RegisterSql(this, sqlStatement.ToString());
					container.RegisterParameter(this, cmdParams.ToArray());
				}
				if (isSucceeded)
					Changed = false;
			}
			else
				isSucceeded = true;
			return isSucceeded;
		}

		/// <summary>
		/// The expressions of a PARTITION BY clause: columns of the statement's tables, or values sent as parameters.
		/// </summary>
		public sealed class ExpressionCollection : PartitionByExpressionCollection
		{
			/// <summary>
			/// Each item is stored under its expression and also, through AddRefKey, under its
			/// component. Remove looks items up by expression, while ContainsRefKey, RemoveWithKey
			/// and Key[component] look them up by component.
			/// </summary>
			private MultiKeyValuePairCollection<object, ContainerItem> items;
			private OracleSelectTableCollection selectTables;
			private SqlTextBuilder sqlStatement;
			private ParameterCollection cmdParams;

			[EditorBrowsable(EditorBrowsableState.Never)]
			public int Count
			{
				get { return items.Count; }
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public object[] Expressions
			{
				get
				{
					// Copies the keys in item order into a new array on every call.
					object[] exprs = new object[items.Count];
					items.Keys.CopyTo(exprs, 0);
					return exprs;
				}
			}

			public ExpressionCollection(OracleSelectTableCollection tables, ISqlContainer container)
			{
				items = new MultiKeyValuePairCollection<object, ContainerItem>();
				// The comma argument joins the item texts, so two items with texts X and Y give
				// X,Y.
				sqlStatement = new SqlTextBuilder(",");
				cmdParams = new ParameterCollection();
				selectTables = tables;
				this.SetSqlContainer(container);
			}

			public override void Add(object expr)
			{
				// The new component reaches AddComponent through its container.
				CreateSqlComponent(expr);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override void Clear()
			{
				// Marks Changed, so the next build registers empty text and the outer clause then
				// leaves out PARTITION BY.
				items.Clear();
				Changed = true;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool Remove(object expr)
			{
				// Takes the expression the caller passed to By; RemoveComponent takes the
				// component made from it.
				bool removed = items.Remove(expr);
				if (removed)
					Changed = true;
				return removed;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override IEnumerator GetEnumerator()
			{
				return items.Keys.GetEnumerator();
			}

			protected override DataFactory GetDataFactory()
			{
				return OracleDataFactory.Instance;
			}

			protected override SqlComponentCollection GetSqlComponentCollection()
			{
				List<ISqlComponent> components = new List<ISqlComponent>();
				foreach (KeyValuePair<object, ContainerItem> kv in items)
					components.Add(kv.Value.SqlComponent);
				return new SqlComponentCollection(components.ToArray());
			}

			protected override void AddComponent(ISqlComponent component)
			{
				ContainerItem item = new ContainerItem();
				item.SqlComponent = component;
				// A column is keyed by its ColumnSchema and a value by the value itself; the
				// component is added as the second key.
				if (component is ColumnComponent)
				{
					Column column = (component as ColumnComponent).ColumnSchema;
					items.Add(column, item);
					items.AddRefKey(column, component);
				}
				else if (component is OracleValueComponent)
				{
					object value = (component as OracleValueComponent).Value;
					items.Add(value, item);
					items.AddRefKey(value, component);
				}
				else
					throw new ArgumentException(string.Format("The type {0} is not supported here.", component == null ? "null" : component.GetType().Name), "component");
				component.Site = CreateSqlSite(component);
				Changed = true;
			}

			protected override bool ContainsComponent(ISqlComponent component)
			{
				return items.ContainsRefKey(component);
			}

			protected override bool RemoveComponent(ISqlComponent component)
			{
				// Looks the item up by its component key; the site is cleared only when something
				// was removed.
				bool removed = items.RemoveWithKey(component);
				if (removed)
				{
					if (component.Site != null)
						component.Site = null;
					Changed = true;
				}
				return removed;
			}

			protected override bool RegisterSql(ISqlComponent component, string sql)
			{
				// Unknown components return false and store nothing.
				bool isSucceeded = items.ContainsRefKey(component);
				if (isSucceeded)
					items.Key[component].Value.CommandData.SqlText = sql;
				return isSucceeded;
			}

			protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
			{
				bool isSucceeded = items.ContainsRefKey(component);
				if (isSucceeded)
				{
					CommandData data = items.Key[component].Value.CommandData;
					data.Parameters.Clear();
					data.Parameters.AddRange(parameters);
				}
				return isSucceeded;
			}

			protected override bool ComponentSqlBuilder()
			{
				bool isSucceeded = false;
				// Two passes: every child is built first, stopping at the first failure, and texts
				// and parameters are read only when all of them succeed. A failure leaves the text
				// and parameters cleared and Changed set.
				if (Changed)
				{
					ISqlContainer container = this.GetSqlContainer();
					sqlStatement.Clear();
					cmdParams.Clear();
					isSucceeded = true;
					foreach (KeyValuePair<object, ContainerItem> kv in items)
					{
						isSucceeded = kv.Value.SqlComponent.SqlBuilder();
						if (!isSucceeded)
							break;
					}
					if (isSucceeded)
					{
						foreach (KeyValuePair<object, ContainerItem> kv in items)
						{
							// Children with null or empty text add nothing, so they leave no stray
							// comma. For example, texts "T"."A" and an empty one give just
							// "T"."A".
							if (!string.IsNullOrEmpty(kv.Value.CommandData.SqlText))
								sqlStatement.Add(kv.Value.CommandData.SqlText);
							if (kv.Value.CommandData.Parameters != null)
								cmdParams.AddRange(kv.Value.CommandData.Parameters);
						}
						if (container != null)
						{
							container.RegisterSql(this, sqlStatement.ToString());
							container.RegisterParameter(this, cmdParams.ToArray());
						}
					}
					if (isSucceeded)
						Changed = false;
				}
				else
					isSucceeded = true;
				return isSucceeded;
			}

			/// <summary>
			/// Turns a caller's expression into a child whose constructor attaches it here. A null
			/// expression throws before anything is created.
			/// </summary>
			private ISqlComponent CreateSqlComponent(object expr)
			{
				if (expr == null)
					throw new ArgumentNullException("expr");
				ISqlComponent component = null;
				if (expr is Column)
				{
					Column column = expr as Column;
					// The column's table is looked up by its DataSchema among the statement's
					// tables. A missing table collection or a missing table both reject the
					// column.
					OracleSelectTable table = selectTables == null ? null : selectTables[column.DataSchema];
					if (table == null)
						throw new ArgumentException(string.Format("The table of column {0} is not in the statement.", column.Name), "expr");
					component = new ColumnComponent(column, table, this);
				}
				else
				{
					// Any non-Column value becomes a value component, with its Oracle type taken
					// from its CLR type through OracleTypeMapper.
					component = new OracleValueComponent(
						OracleTypeMapper.Instance.GetDefaultOracleDbType(expr.GetType()), expr, this);
				}
				return component;
			}
		}

		/// <summary>
		/// A PARTITION BY column: only its qualified name is written, with no alias.
		/// </summary>
		public sealed class ColumnComponent : OracleSelectColumn
		{
			/// <summary>
			/// Internal, so columns enter the clause only through CreateSqlComponent, which has
			/// already checked the table.
			/// </summary>
			internal ColumnComponent(Column column, OracleSelectTable table, ISqlContainer container)
				: base(column, table, container)
			{
			}

			/// <summary>
			/// Registers text only, never parameters, and always reports success. When unchanged it
			/// registers nothing, and the collection keeps the text stored earlier.
			/// </summary>
			protected override bool ComponentSqlBuilder()
			{
				if (Changed)
				{
					ISqlContainer container = GetSqlContainer();
					if (container != null)
						container.RegisterSql(this, QualifiedName);
					Changed = false;
				}
				return true;
			}
		}
	}
}

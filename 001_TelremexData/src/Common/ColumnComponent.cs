using System;
using System.ComponentModel;
using System.Data;

namespace Telremex.Data.Common
{
	/// <summary>
	/// Represents a column component class, must not create instance directly.
	/// </summary>
	public abstract class ColumnComponent : SqlComponentBase, IColumnComponent
	{
		/// <summary>
		/// Represents the column schema of which the component is based.
		/// </summary>
		internal Column _columnSchema;
		/// <summary>
		/// Represents the table component which the column component belongs to.
		/// </summary>
		internal TableComponent _table;
		/// <summary>
		/// Represents if the component registers to PropertyChanged event of its column schema.
		/// </summary>
		private bool _registerPropertyChanged;

		/// <summary>
		/// Gets or sets if the component should register to PropertyChanged event of its column schema.
		/// </summary>
		protected internal bool RegisterColumnSchemaPropertyChanged
		{
			get
			{
				return _registerPropertyChanged;
			}
			set
			{
				if (_registerPropertyChanged != value)
				{
					if (_columnSchema != null)
					{
						// Always unsubscribing first means toggling can never leave two handlers
						// attached. Removing a handler that was never added does nothing.
						_columnSchema.PropertyChanged -= new PropertyChangedEventHandler(ColumnSchemaPropertyChanged);
					}
					_registerPropertyChanged = value;
					if (_registerPropertyChanged && _columnSchema != null)
					{
						_columnSchema.PropertyChanged += new PropertyChangedEventHandler(ColumnSchemaPropertyChanged);
					}
				}
			}
		}

		/// <summary>
		/// Gets the table component which the column component belongs to.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TableComponent Table
		{
			get
			{
				return GetTable();
			}
		}

		/// <summary>
		/// Represents the name of the column component.
		/// </summary>
		internal string _name = string.Empty;

		/// <summary>
		/// Initializes a new column component instance.
		/// </summary>
		protected internal ColumnComponent()
			: base()
		{ }

		/// <summary>
		/// Initializes a new column component instance.
		/// </summary>
		/// <param name="column">A column component to copy data from.</param>
		/// <param name="container">An ISqlContainer object which contains the component.</param>
		protected internal ColumnComponent(ColumnComponent column, ISqlContainer container)
			: this(column, container, false)
		{ }

		/// <summary>
		/// Initializes a new column component instance.
		/// </summary>
		/// <param name="column">A column component to copy data from.</param>
		/// <param name="container">An ISqlContainer object which contains the component.</param>
		/// <param name="registerPropertyChanged">
		///		True to register PropertyChanged to its column schema when the schema is set to the instance.
		/// </param>
		protected internal ColumnComponent(ColumnComponent column, ISqlContainer container, bool registerPropertyChanged)
		{
			_registerPropertyChanged = registerPropertyChanged;

			// Copy runs after the flag is set, so SetColumnSchema inside it subscribes when
			// requested. The schema is copied first because it resets the name; SetName then
			// restores the source's name.
			Copy(column);
			SetSqlContainer(container);
		}

		/// <summary>
		/// Initializes a new column component instance.
		/// </summary>
		/// <param name="column">A column schema object which describes the table object bases on.</param>
		/// <param name="table">The table component which the column component belongs to.</param>
		/// <param name="container">An ISqlContainer object which contains the component.</param>
		protected internal ColumnComponent(Column column, TableComponent table, ISqlContainer container)
			: this(column, table, container, false)
		{ }

		/// <summary>
		/// Initializes a new column component instance.
		/// </summary>
		/// <param name="column">A column schema object which describes the table object bases on.</param>
		/// <param name="table">The table component which the column component belongs to.</param>
		/// <param name="container">An ISqlContainer object which contains the component.</param>
		/// <param name="registerPropertyChanged">
		///		True to register PropertyChanged to its column schema when the schema is set to the instance.
		/// </param>
		protected internal ColumnComponent(Column column, TableComponent table, ISqlContainer container, bool registerPropertyChanged)
		{
			// This must be set before SetColumnSchema below, which subscribes only when the flag
			// is already true. The field is written directly because no schema is attached yet, so
			// the setter would have nothing to subscribe to.
			_registerPropertyChanged = registerPropertyChanged;

			SetTable(table);
			SetColumnSchema(column);
			SetSqlContainer(container);
		}

		/// <summary>
		/// Gets the column schema which the component relates to.
		/// </summary>
		/// <returns>The column schema which the component relates to.</returns>
		protected virtual Column GetColumnSchema()
		{
			return _columnSchema;
		}

		/// <summary>
		/// Gets the name of the column component.
		/// </summary>
		/// <returns>The name of the column component.</returns>
		protected virtual string GetName()
		{
			return _name;
		}

		/// <summary>
		/// Gets the DbType of the component.
		/// </summary>
		/// <returns>The DB type of the component.</returns>
		protected virtual DbType GetDbType()
		{
			// Without a schema the type falls back to DbType.Object.
			if (ColumnSchema != null)
			{
				return ColumnSchema.DbType;
			}
			return DbType.Object;
		}

		/// <summary>
		/// Gets the value of the component.
		/// </summary>
		/// <returns>The value of the component.</returns>
		protected virtual object GetValue()
		{
			if (ColumnSchema != null)
			{
				return ColumnSchema.Value;
			}
			// Without a schema the value is null.
			return null;
		}

		/// <summary>
		/// Gets the table component which the column component belongs to.
		/// </summary>
		/// <returns>The table component which the column component belongs to.</returns>
		protected virtual TableComponent GetTable()
		{
			return _table;
		}

		/// <summary>
		/// Sets the value of the component.
		/// </summary>
		/// <param name="value">The value which will be set to the component.</param>
		protected virtual void SetValue(object value)
		{
			// This is a reference comparison on object, so equal boxed values count as different
			// and are assigned again. Without a schema the value is dropped.
			if (ColumnSchema != null && ColumnSchema.Value != value)
			{
				ColumnSchema.Value = value;
			}
		}

		/// <summary>
		/// Sets a column schema which describes the component.
		/// </summary>
		/// <param name="column">A column schema which describes the component.</param>
		protected virtual void SetColumnSchema(Column column)
		{
			// Passing the schema already held is a no-op, so the handler is never attached twice
			// and Changed is not raised.
			if (!ReferenceEquals(_columnSchema, column))
			{
				if (_columnSchema != null)
				{
					// Detach from the old schema so its later edits no longer mark this component
					// changed.
					_columnSchema.PropertyChanged -= new PropertyChangedEventHandler(ColumnSchemaPropertyChanged);
				}

				_columnSchema = column;
				// This overwrites _name without raising Changed. Changed is set once below
				// instead.
				InitFromColumnSchema();

				if (column != null && _registerPropertyChanged)
				{
					column.PropertyChanged += new PropertyChangedEventHandler(ColumnSchemaPropertyChanged);
				}

				Changed = true;
			}
		}

		/// <summary>
		/// Sets the name of the column component.
		/// </summary>
		/// <param name="name">The name of the column component.</param>
		protected virtual void SetName(string name)
		{
			// Strings compare by value, so setting the same name raises nothing.
			if (_name != name)
			{
				_name = name;
				Changed = true;
			}
		}

		/// <summary>
		/// Sets the table component which the column component belongs to.
		/// </summary>
		/// <param name="value">The table component which the column component belongs to.</param>
		protected virtual void SetTable(TableComponent value)
		{
			if (!ReferenceEquals(_table, value))
			{
				_table = value;
				Changed = true;
			}
		}

		/// <summary>
		/// Provides registered action to execute when the PropertyChanged event is fired by relating column schema.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event arguments.</param>
		protected virtual void ColumnSchemaPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Value is read from the schema on demand, so only Changed needs raising. Name is
			// cached, so it is copied through SetName, which raises Changed only if the name
			// differs. Other property names are ignored.
			if (e.PropertyName == "Value")
			{
				Changed = true;
			}
			else if (e.PropertyName == "Name")
			{
				// The cast holds because this handler is only attached to Column instances.
				SetName(((Column)sender).Name);
			}
		}

		/// <summary>
		/// Initializes column component's properties value from relating column schema's properties value.
		/// </summary>
		protected virtual void InitFromColumnSchema()
		{
			if (_columnSchema == null)
			{
				// Without a schema the name is empty, never null.
				_name = string.Empty;
				return;
			}

			_name = _columnSchema.Name;
		}

		/// <summary>
		/// Gets a column schema which describes the component.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Column ColumnSchema
		{
			get
			{
				return GetColumnSchema();
			}
		}

		/// <summary>
		/// Gets the name of the column component.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string Name
		{
			get
			{
				return GetName();
			}
		}

		/// <summary>
		/// Gets the DB type of the component.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DbType DbType
		{
			get
			{
				return GetDbType();
			}
		}

		/// <summary>
		/// Gets or sets the value of the component.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public object Value
		{
			get
			{
				return GetValue();
			}
			set
			{
				SetValue(value);
			}
		}

		#region IColumnComponent 成员

		/// <summary>
		/// Gets the table which the column component relates to.
		/// </summary>
		ITableComponent IColumnComponent.Table
		{
			get
			{
				return GetTable();
			}
		}

		#endregion

		#region ICopyable 成员

		/// <summary>
		/// Copies data from specified object to the instance.
		/// </summary>
		/// <param name="obj">The object with data to copy from.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void Copy(object obj)
		{
			// Anything that is not a ColumnComponent, including null, is ignored without error.
			if (obj is ColumnComponent)
			{
				ColumnComponent copy = obj as ColumnComponent;
				// This reads through the source's virtual accessors, so overrides in a subclass
				// decide what is copied.
				SetColumnSchema(copy.ColumnSchema);
				SetName(copy.Name);
				SetTable(copy.Table);
			}
		}

		#endregion
	}
}

/*
 * Carries the details of a change to a SQL component: the component itself, an old and a new
 * child, a property name with its old and new values, and a free tag. Three constructors cover
 * child replacement, property change or neither, and all of them forward to the full constructor.
 * Each property is public to read and internal to write, and both directions go through protected
 * virtual get and set methods that subclasses may override.
 */
using System;

namespace Telremex.Data
{
	public class SqlComponentChangedEventArgs : EventArgs
	{
		private ISqlComponent component = null;
		private ISqlComponent oldChildComponent = null;
		private ISqlComponent newChildComponent = null;
		/// <summary>
		/// Starts as an empty string rather than null, so handlers can read it even when no
		/// property changed.
		/// </summary>
		private string propertyName = string.Empty;
		private object oldValue = null;
		private object newValue = null;
		private object tag = null;

		public virtual ISqlComponent SqlComponent
		{
			get { return GetSqlComponent(); }
			internal set { SetSqlComponent(value); }
		}

		public virtual ISqlComponent OldChildComponent
		{
			get { return GetOldChildComponent(); }
			internal set { SetOldChildComponent(value); }
		}

		public virtual ISqlComponent NewChildComponent
		{
			get { return GetNewChildComponent(); }
			internal set { SetNewChildComponent(value); }
		}

		public virtual string PropertyName
		{
			get { return GetPropertyName(); }
			internal set { SetPropertyName(value); }
		}

		public virtual object OldValue
		{
			get { return GetOldValue(); }
			internal set { SetOldValue(value); }
		}

		public virtual object NewValue
		{
			get { return GetNewValue(); }
			internal set { SetNewValue(value); }
		}

		public virtual object Tag
		{
			get { return GetTag(); }
			internal set { SetTag(value); }
		}

		/// <summary>
		/// Used when only the component matters. Both children and both values stay null.
		/// </summary>
		public SqlComponentChangedEventArgs(ISqlComponent component)
			: this(component, null, null, string.Empty, null, null, null)
		{ }

		/// <summary>
		/// Used for a child swap. The property name stays empty.
		/// </summary>
		public SqlComponentChangedEventArgs(ISqlComponent component, ISqlComponent oldChildComponent, ISqlComponent newChildComponent)
			: this(component, oldChildComponent, newChildComponent, string.Empty, null, null, null)
		{ }

		/// <summary>
		/// Used for a property change. Both child components stay null.
		/// </summary>
		public SqlComponentChangedEventArgs(ISqlComponent component, string propertyName, object oldValue, object newValue)
			: this(component, null, null, propertyName, oldValue, newValue, null)
		{ }

		/// <summary>
		/// Because this constructor calls the virtual setters, a subclass's overrides run here,
		/// before that subclass's own constructor body.
		/// </summary>
		public SqlComponentChangedEventArgs(ISqlComponent component, ISqlComponent oldChildComponent, ISqlComponent newChildComponent, string propertyName, object oldValue, object newValue, object tag)
		{
			SetSqlComponent(component);
			SetOldChildComponent(oldChildComponent);
			SetNewChildComponent(newChildComponent);
			SetPropertyName(propertyName);
			SetOldValue(oldValue);
			SetNewValue(newValue);
			SetTag(tag);
		}

		protected virtual ISqlComponent GetSqlComponent()
		{
			return component;
		}

		protected virtual ISqlComponent GetOldChildComponent()
		{
			return oldChildComponent;
		}

		protected virtual ISqlComponent GetNewChildComponent()
		{
			return newChildComponent;
		}

		protected virtual string GetPropertyName()
		{
			return propertyName;
		}

		protected virtual object GetOldValue()
		{
			return oldValue;
		}

		protected virtual object GetNewValue()
		{
			return newValue;
		}

		protected virtual object GetTag()
		{
			return tag;
		}

		/// <summary>
		/// Each setter compares by reference before assigning. The field ends with the new value
		/// either way, and these setters raise no notification.
		/// </summary>
		protected virtual void SetSqlComponent(ISqlComponent component)
		{
			if (this.component != component)
				this.component = component;
		}

		protected virtual void SetOldChildComponent(ISqlComponent oldChildComponent)
		{
			if (this.oldChildComponent != oldChildComponent)
				this.oldChildComponent = oldChildComponent;
		}

		protected virtual void SetNewChildComponent(ISqlComponent newChildComponent)
		{
			if (this.newChildComponent != newChildComponent)
				this.newChildComponent = newChildComponent;
		}

		protected virtual void SetPropertyName(string propertyName)
		{
			if (this.propertyName != propertyName)
				this.propertyName = propertyName;
		}

		protected virtual void SetOldValue(object oldValue)
		{
			if (this.oldValue != oldValue)
				this.oldValue = oldValue;
		}

		protected virtual void SetNewValue(object newValue)
		{
			if (this.newValue != newValue)
				this.newValue = newValue;
		}

		protected virtual void SetTag(object tag)
		{
			if (this.tag != tag)
				this.tag = tag;
		}
	}
}

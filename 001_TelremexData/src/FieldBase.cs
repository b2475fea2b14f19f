/*
 * Holds the description of one database field (its name, DbType, size and an attached schema
 * object) together with its current value, and raises PropertyChanged whenever one of these
 * changes. Every public property forwards to a protected virtual Get or Set method, so subclasses
 * can override how a value is stored or checked while callers keep the same properties. Only Value
 * has a public setter; the other values are assigned through protected internal setters. Each
 * setter stores the new value and raises the event only when it differs from the stored one.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.InteropServices;
namespace Telremex.Data
{
    [Serializable]
    [ComVisible(true)]
    public abstract class FieldBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        internal object _dataSchema = null;
        internal string _name = string.Empty;
        internal DbType _dbType = DbType.String;
        internal int _size = 0;
        internal object _value = null;
        /// <summary>
        /// The getter returns whatever GetDataSchema returns, so an override can supply a schema
        /// that differs from _dataSchema.
        /// </summary>
        public object DataSchema
        {
            get
            {
                return this.GetDataSchema();
            }
            protected internal set
            {
                this.SetDataSchema(value);
            }
        }
        public DbType DbType
        {
            get
            {
                return this.GetDbType();
            }
        }
        public string Name
        {
            get
            {
                return this.GetName();
            }
        }
        public int Size
        {
            get
            {
                return this.GetSize();
            }
        }
        public object Value
        {
            get
            {
                return this.GetValue();
            }
            set
            {
                this.SetValue(value);
            }
        }
        protected virtual object GetDataSchema()
        {
            return this._dataSchema;
        }
        protected virtual string GetName()
        {
            return this._name;
        }
        protected virtual DbType GetDbType()
        {
            return this._dbType;
        }
        protected virtual int GetSize()
        {
            return this._size;
        }
        protected virtual object GetValue()
        {
            return this._value;
        }
        /// <summary>
        /// Null is rejected, so once a schema has been assigned it cannot be cleared through this
        /// method.
        /// </summary>
        protected internal virtual void SetDataSchema(object dataSchema)
        {
            if (dataSchema == null)
            {
                throw new ArgumentNullException("dataSchema");
            }
            else
            {
                // This compares object references, so assigning a different but equal schema
                // instance still replaces it and notifies.
                if (this._dataSchema != dataSchema)
                {
                    this._dataSchema = dataSchema;
                    this.OnNotifyPropertyChanged("DataSchema");
                }
            }
        }
        protected internal virtual void SetName(string name)
        {
            // String inequality compares text, so setting the same name again raises no event.
            if (this._name != name)
            {
                this._name = name;
                this.OnNotifyPropertyChanged("Name");
            }
        }
        protected internal virtual void SetDbType(DbType dbType)
        {
            if (this._dbType != dbType)
            {
                this._dbType = dbType;
                this.OnNotifyPropertyChanged("DbType");
            }
        }
        protected internal virtual void SetSize(int size)
        {
            if (this._size != size)
            {
                this._size = size;
                this.OnNotifyPropertyChanged("Size");
            }
        }
        protected internal virtual void SetValue(object value)
        {
            // This compares object references, not contents, so two separately boxed 5 values
            // differ and the event fires again.
            if (this._value != value)
            {
                this._value = value;
                this.OnNotifyPropertyChanged("Value");
            }
        }
        protected virtual void OnNotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list, even if a handler is detached in between.
            var propertyChangedEvent = this.PropertyChanged;
            if (propertyChangedEvent != null)
            {
                propertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

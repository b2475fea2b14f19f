/*
 * Exposes one Column as a PropertyDescriptor, so data-binding code can read and write a value on a
 * DataRow by the column's alias, or by its name when the alias is empty. The reported type follows
 * the column's current value. Equality and hashing follow the column, so two descriptors over the
 * same Column compare equal.
 */
namespace Telremex.Data {
    using System;
    using System.Collections;
    using System.ComponentModel;

    internal class DataRowColumnPropertyDescriptor : PropertyDescriptor {
        private DataRow _row;
        private DataColumnSchema _schema;
        private Column _column;
        private int _index = -1;

        #region Properties

        public override AttributeCollection Attributes {
            get {
                // For list-valued columns the descriptor copies the base attributes and appends
                // ListBindableAttribute(false), so binders do not treat the value as a child list.
                // For example, two base attributes become an array of three.
                if (typeof(IList).IsAssignableFrom(PropertyType)) {
                    Attribute[] attributes = new Attribute[base.Attributes.Count + 1];
                    base.Attributes.CopyTo(attributes, 0);
                    attributes[attributes.Length - 1] = new ListBindableAttribute(false);
                    return new AttributeCollection(attributes);
                }
                return base.Attributes;
            }
        }

        public override Type ComponentType {
            get {
                return typeof(DataRow);
            }
        }

        public override bool IsReadOnly {
            get {
                return _column.ReadOnly;
            }
        }

        /// <summary>
        /// Example: a Value holding the int 5 reports Int32, and a null Value reports object. The
        /// type can therefore shift as the value changes.
        /// </summary>
        public override Type PropertyType {
            get {
                if (_column != null && _column.Value != null) {
                    return _column.Value.GetType();
                }
                return typeof(object);
            }
        }

        #endregion

        #region Constructor

        internal DataRowColumnPropertyDescriptor(DataRow row, DataColumnSchema schema, int index, Column column)
            : base(string.IsNullOrEmpty(column.AliasName) ? column.Name : column.AliasName, null) {
            _row = row;
            _schema = schema;
            _index = index;
            _column = column;
        }

        #endregion

        public override bool CanResetValue(object component) {
            return !IsReadOnly;
        }

        public override bool Equals(object other) {
            if (other is DataRowColumnPropertyDescriptor) {
                DataRowColumnPropertyDescriptor descriptor = other as DataRowColumnPropertyDescriptor;
                return descriptor._column.Equals(_column);
            }
            return false;
        }

        public override int GetHashCode() {
            return _column.GetHashCode();
        }

        /// <summary>
        /// A component that is not a DataRow yields null rather than throwing.
        /// </summary>
        public override object GetValue(object component) {
            DataRow row = component as DataRow;
            if (row != null) {
                return row[_column];
            }
            return null;
        }

        /// <summary>
        /// Resetting writes null through the same indexer that SetValue uses.
        /// </summary>
        public override void ResetValue(object component) {
            DataRow row = component as DataRow;
            if (row != null) {
                row[_column] = null;
            }
        }

        /// <summary>
        /// ValueChanged is raised even when the component is not a DataRow and nothing was written.
        /// </summary>
        public override void SetValue(object component, object value) {
            DataRow row = component as DataRow;
            if (row != null) {
                row[_column] = value;
            }
            OnValueChanged(component, EventArgs.Empty);
        }

        /// <summary>
        /// Always false, so designers never persist these values.
        /// </summary>
        public override bool ShouldSerializeValue(object component) {
            return false;
        }
    }
}

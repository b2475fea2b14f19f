/*
 * Holds one SQL value together with its DbType, size and parameter direction, and raises the
 * inherited Changed flag whenever a setter actually alters one of them. The public properties go
 * through protected virtual getters and setters, so a provider subclass can intercept them, as the
 * OLE DB component does for the value. Each constructor runs InitInstance first and then the
 * setters, and attaches the container last.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

using Telremex.Data.Common;

namespace Telremex.Data.Common
{
    public abstract class ValueComponent : SqlComponentBase
    {
        /// <summary>
        /// Internal so the OLE DB subclass can store the raw value directly and skip the change
        /// check in SetValue.
        /// </summary>
        internal object _value;
        private int _size;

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

        [EditorBrowsable(EditorBrowsableState.Never)]
        public DbType DbType
        {
            get
            {
                return GetDbType();
            }
            set
            {
                SetDbType(value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Size
        {
            get
            {
                return GetSize();
            }
            set
            {
                SetSize(value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ParameterDirection Direction
        {
            get
            {
                return GetParameterDirection();
            }
            set
            {
                SetParameterDirection(value);
            }
        }

        /// <summary>
        /// Uses == on object, so this is true only when the stored object is the very
        /// Column.DEFAULT instance.
        /// </summary>
        internal bool IsDefault => _value == Column.DEFAULT;

        public ValueComponent(DbType dbType, object value, ISqlContainer container)
            : this(dbType, ParameterDirection.Input, value, container)
        {
        }

        /// <summary>
        /// Field initializers run before any constructor body, so a new component starts as String
        /// and Input. The constructor's setters then raise Changed only if they pass other values.
        /// _size starts at 0, and only the size-taking constructor calls SetSize.
        /// </summary>
        private DbType _dbType = DbType.String;
        private ParameterDirection _direction = ParameterDirection.Input;

        public ValueComponent(DbType dbType, ParameterDirection direction,
            object value, ISqlContainer container)
        {
            // Runs before the setters so a subclass can prepare state, such as names and markers,
            // before any value is stored.
            InitInstance();

            SetDbType(dbType);
            SetParameterDirection(direction);
            SetValue(value);
            SetSqlContainer(container);
        }

        public ValueComponent(DbType dbType, int size, ParameterDirection direction,
            object value, ISqlContainer container)
        {
            InitInstance();

            SetDbType(dbType);
            SetSize(size);
            SetParameterDirection(direction);
            SetValue(value);
            SetSqlContainer(container);
        }

        protected virtual DataFactory GetDataFactory()
        {
            return DataFactory.Instance;
        }

        protected virtual DbType GetDbType()
        {
            return _dbType;
        }

        protected virtual int GetSize()
        {
            return _size;
        }

        protected virtual ParameterDirection GetParameterDirection()
        {
            return _direction;
        }

        protected virtual object GetValue()
        {
            return _value;
        }

        /// <summary>
        /// Each setter compares the old and new values and raises Changed only when they differ, so
        /// assigning the current value again leaves the flag untouched.
        /// </summary>
        protected virtual void SetDbType(DbType dbType)
        {
            if (_dbType != dbType)
            {
                _dbType = dbType;
                Changed = true;
            }
        }

        protected virtual void SetSize(int size)
        {
            if (_size != size)
            {
                _size = size;
                Changed = true;
            }
        }

        protected virtual void SetParameterDirection(ParameterDirection direction)
        {
            if (_direction != direction)
            {
                _direction = direction;
                Changed = true;
            }
        }

        protected virtual void SetValue(object value)
        {
            // != on object compares references, so a newly boxed copy of an equal value, such as a
            // second boxed 5, still raises Changed.
            if (_value != value)
            {
                _value = value;
                Changed = true;
            }
        }

        /// <summary>
        /// Empty hook, so overrides need not call it.
        /// </summary>
        protected virtual void InitInstance()
        {
        }
    }
}

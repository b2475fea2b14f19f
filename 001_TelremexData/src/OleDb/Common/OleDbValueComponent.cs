/*
 * Binds one value to an OLE DB parameter and registers both its SQL text and that parameter with
 * the owning container. InitInstance runs from the base constructor; it draws a unique name and
 * derives the parameter name and the SQL marker from the OLE DB factory. Setters mark the
 * component as changed. ComponentSqlBuilder then emits either the literal DEFAULT with no
 * parameter, or a new OleDbParameter under the marker, and clears the flag. A value wrapped in a
 * ValueHolder can instead be written straight into the existing parameter without a rebuild.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;

namespace Telremex.Data.OleDb.Common
{
    public class OleDbValueComponent : ValueComponent
    {
        /// <summary>
        /// Null until ComponentSqlBuilder first builds a parameter, and set back to null whenever
        /// the value is DEFAULT.
        /// </summary>
        private OleDbParameter _dbParameter;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbType OleDbType
        {
            get
            {
                return GetOleDbType();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsDefaultValue
        {
            get
            {
                // Checks for null first because Value may be null, then uses Equals rather than
                // reference comparison.
                return Value != null && Value.Equals(Column.DEFAULT);
            }
        }

        internal string ParameterName => GetParameterName();
        /// <summary>
        /// The as cast gives null for any factory that is not an OleDbDataFactory, and InitInstance
        /// dereferences the result.
        /// </summary>
        internal OleDbDataFactory OleDataFactory => GetDataFactory() as OleDbDataFactory;

        public OleDbValueComponent(OleDbType oleDbType, object value, ISqlContainer container)
            : this(oleDbType, ParameterDirection.Input, value, container)
        {
        }

        /// <summary>
        /// These initializers run before the base constructor calls InitInstance, so the names that
        /// InitInstance assigns replace the empty strings instead of being reset by them.
        /// </summary>
        private string _name = string.Empty;
        private string _valueMark = string.Empty;
        private string _dbParameterName = string.Empty;
        /// <summary>
        /// Starts as Variant, so constructing with OleDbType.Variant makes SetOleDbType do nothing,
        /// and DbType keeps the DbType.Object passed to the base constructor.
        /// </summary>
        private OleDbType _oleDbType = OleDbType.Variant;

        public OleDbValueComponent(OleDbType oleDbType, ParameterDirection direction,
            object value, ISqlContainer container)
            : base(DbType.Object, direction, value, container)
        {
            // The base constructor has already run SetValue and the other setters. The OLE DB type
            // is set only afterwards and replaces the DbType.Object placeholder through the type
            // mapper.
            SetOleDbType(oleDbType);
        }

        public OleDbValueComponent(OleDbType oleDbType, int size, ParameterDirection direction,
            object value, ISqlContainer container)
            : base(DbType.Object, size, direction, value, container)
        {
            SetOleDbType(oleDbType);
        }

        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        protected virtual OleDbType GetOleDbType()
        {
            return _oleDbType;
        }

        protected virtual OleDbParameter GetOleDbParameter()
        {
            return _dbParameter;
        }

        private string GetParameterName()
        {
            if (IsDefaultValue)
            {
                // A DEFAULT value is written as SQL text with no parameter, so it has no parameter
                // name.
                return string.Empty;
            }

            return _dbParameterName;
        }

        protected override void SetValue(object value)
        {
            // A ValueHolder is unwrapped and its inner value stored. A parameter built for a
            // non-null value (so typed and sized) takes it in place without raising Changed, with
            // null sent as DBNull; with none such, or for DEFAULT, Changed is raised to rebuild.
            if (value is ValueHolder)
            {
                // Evaluated before _value is overwritten, so it reflects the value the current
                // parameter was built for.
                bool typed = _dbParameter != null && _value != null;
                _value = ((ValueHolder)value).Value;
                if (typed && !IsDefaultValue)
                {
                    // Since Changed stays false, the next ComponentSqlBuilder call keeps this
                    // parameter object instead of building a new one.
                    _dbParameter.Value = Value ?? System.DBNull.Value;
                }
                else
                {
                    Changed = true;
                }
            }
            else
            {
                // Without a holder this repeats the base setter's reference check; the base method
                // is not called.
                if (_value != value)
                {
                    _value = value;
                    Changed = true;
                }
            }
        }

        protected virtual void SetOleDbParameter(OleDbParameter param)
        {
            if (_dbParameter != param)
            {
                _dbParameter = param;
                Changed = true;
            }
        }

        protected virtual void SetOleDbType(OleDbType oleDbType)
        {
            if (!_oleDbType.Equals(oleDbType))
            {
                _oleDbType = oleDbType;
                // Keeps the generic DbType in step with the mapper's default for this OLE DB type;
                // SetDbType may raise Changed on its own as well.
                SetDbType(OleDbTypeMapper.Instance.GetDefaultDbType(oleDbType));
                Changed = true;
            }
        }

        /// <summary>
        /// Returns true on both paths; the actual work happens only when Changed is set.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool returnValue = false;

            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                if (IsDefaultValue)
                {
                    // Dropping the parameter means that a later ValueHolder assignment finds none,
                    // raises Changed and forces a rebuild.
                    _dbParameter = null;

                    if (container != null)
                    {
                        container.RegisterSql(this, "DEFAULT");
                        container.RegisterParameter(this, null);
                    }
                }
                else
                {
                    // Named through the property: Mono's OleDbParameter(name, value) throws.
                    _dbParameter = new OleDbParameter();
                    _dbParameter.ParameterName = _dbParameterName;
                    _dbParameter.Direction = Direction;

                    // A null value is sent as DBNull, leaving OleDbType and Size at the
                    // parameter's defaults. That is why SetValue's in-place path requires the
                    // previous value to be non-null.
                    if (Value == null)
                    {
                        _dbParameter.Value = System.DBNull.Value;
                    }
                    else
                    {
                        _dbParameter.OleDbType = OleDbType;
                        _dbParameter.Size = Size;
                        _dbParameter.Value = Value;
                    }

                    if (container != null)
                    {
                        container.RegisterSql(this, _valueMark);
                        container.RegisterParameter(this, new IDataParameter[] { _dbParameter });
                    }
                }

                returnValue = true;
                // Cleared only after registration, so any later setter that alters state sets it
                // again and the next call rebuilds.
                Changed = false;
            }
            else
            {
                // Nothing has changed since the last build, so nothing is built or registered
                // again.
                returnValue = true;
            }

            return returnValue;
        }

        protected override void InitInstance()
        {
            base.InitInstance();

            // The parameter name and the SQL marker are both built from this one drawn name, so
            // they refer to the same parameter.
            _name = UniqueNames.Parameter.Next();
            _dbParameterName = OleDataFactory.GetParameterName(_name);
            _valueMark = OleDataFactory.GetParameterMarker(_name);
        }
    }
}

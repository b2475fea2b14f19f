/*
 * Describes a command parameter on top of FieldBase, adding a direction and an Origin link that
 * ties clones to the parameter they came from. The constructor points Origin at the instance
 * itself before storing the data schema. Cloning copies the schema, type, name, size, direction
 * and value, and carries the source's Origin over. EqualsInDataSchema compares Origin objects.
 * ParameterAttribute carries a name, DbType, size and direction for a field.
 */
using System;
using System.Data;
using System.Runtime;
using System.Runtime.InteropServices;

using Telremex.Data.Common;

namespace Telremex.Data
{
    /// <summary>
    /// 参数类。
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public class Parameter:FieldBase,ICloneable
    {
        protected ParameterDirection _parameterDirection;

        /// <summary>
        /// 返回参数转入转出方向。
        /// </summary>
        public ParameterDirection ParameterDirection
        {
            get
            {
                return GetParameterDirection();
            }
        }

        /// <summary>
        /// A new parameter refers to itself. Every clone copies its source's Origin rather than the
        /// source, so a clone of a clone still points at the first instance.
        /// </summary>
        internal Parameter Origin { get; set; }

        /// <summary>
        /// 初始化参数类。
        /// </summary>
        public Parameter(object dataSchema)
        {
            InitInstance();
            SetDataSchema(dataSchema);
        }

        /// <summary>
        /// 判断当前参数是否与指定参数相等，此相等是指定的参数名称和类型相等。
        /// </summary>
        public bool EqualsInDataSchema(Parameter param)
        {
            // param must not be null, since its Origin is read directly. A parameter and any clone
            // of it share one Origin object, so they compare equal here.
            return this.Origin.Equals(param.Origin);
        }

        public override string ToString()
        {
            if (Value != null)
            {
                return Value.ToString();
            }

            // With no value, this falls back to FieldBase's text.
            return base.ToString();
        }

        /// <summary>
        /// 取得参数转入转出方向。
        /// </summary>
        protected virtual ParameterDirection GetParameterDirection()
        {
            return _parameterDirection;
        }

        /// <summary>
        /// 设置参数的转入转出方向。
        /// </summary>
        protected internal virtual void SetParameterDirection(ParameterDirection dir)
        {
            // Unlike ValueComponent, a change here only updates the field and sets no changed
            // flag.
            if (_parameterDirection != dir)
            {
                _parameterDirection = dir;
            }
        }

        /// <summary>
        /// 初始化当前对象。
        /// </summary>
        protected virtual void InitInstance()
        {
            // Called from the constructor before SetDataSchema, so Origin is set before the data
            // schema is stored.
            this.Origin = this;
        }

        #region ICloneable Members

        /// <summary>
        /// 克隆当前参数对象。
        /// </summary>
        object ICloneable.Clone()
        {
            // The constructor first points Origin at the new object; it is reset to the source's
            // Origin below.
            Parameter value = new Parameter(DataSchema);
            value.SetDbType(DbType);
            value.SetName(Name);
            value.SetSize(Size);
            value.SetParameterDirection(ParameterDirection);
            value.SetValue(Value);
            value.Origin = this.Origin;

            return value;
        }
        #endregion
    }

    /// <summary>
    /// Allowed on fields only, and at most once per field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class ParameterAttribute :Attribute
    {
        /// <summary>
        /// Name has no setter, so it can be given only through the constructor. Size and
        /// ParameterDirection default to 0 and Input and can be set as named attribute arguments.
        /// </summary>
        private string _parameterName = string.Empty;
        private DbType _dbType = DbType.Object;
        private int _size = 0;
        private ParameterDirection _direction = ParameterDirection.Input;

        public string Name
        {
            get
            {
                return _parameterName;
            }
        }

        public DbType DbType
        {
            get
            {
                return _dbType;
            }
            set
            {
                _dbType = value;
            }
        }

        public int Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        public ParameterDirection ParameterDirection
        {
            get
            {
                return _direction;
            }
            set
            {
                _direction = value;
            }
        }

        public ParameterAttribute(string parameterName, DbType dbType)
        {
            _parameterName = parameterName;
            _dbType = dbType;
        }
    }
}

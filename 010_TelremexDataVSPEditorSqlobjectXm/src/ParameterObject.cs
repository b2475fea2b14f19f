/*
 * Binds a property of a data class to one parameter of its parent, which is a FunctionObject or a
 * ProcedureObject. The binding is kept as the parameter name in MapTo, and the Parameter object is
 * resolved lazily. On first read, MappedParameter looks that name up in the parent's
 * SourceFunction or ProcedureRef and caches the result. Assigning MapTo drops the cache, and
 * assigning MappedParameter copies the parameter's name into MapTo. Change notifications go to the
 * function parent if there is one, otherwise to the procedure parent.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>绑定到存储过程参数的自定义参数对象。</summary>
    [TypeConverter(typeof(ParameterObjectConverter))]
    [DefaultProperty("PropertyName")]
    public class ParameterObject : DataClassProperty
    {
        /// <summary>映射的参数名称。</summary>
        private string _mapTo;
        /// <summary>绑定参数对象。</summary>
        private Parameter _mapToParam;
        /// <summary>向 XML 文件序列化对象属性时使用的名称。</summary>
        [XmlAttribute]
        [Category("Parameter")]
        [DisplayName("\tPropertyName")]
        public override string PropertyName
        {
            get { return _propertyName; }
            set
            {
                // The base setter runs only when the name really changes.
                if (_propertyName != value)
                {
                    base.PropertyName = value;
                }
            }
        }
        /// <summary>映射的函数参数名称。</summary>
        [XmlAttribute]
        [Category("Mapped")]
        [ReadOnly(true)]
        public string MapTo
        {
            get { return _mapTo; }
            set
            {
                if (_mapTo != value)
                {
                    NotifyPropertyChanging(MemberName.MapTo);
                    _mapTo = value;
                    // Clearing the cache makes the next MappedParameter read resolve the new name
                    // instead of returning the parameter bound to the old one.
                    _mapToParam = null;
                    NotifyPropertyChanged(MemberName.MapTo);
                }
            }
        }
        /// <summary>绑定到存储过程的参数。</summary>
        internal Parameter MappedParameter
        {
            get
            {
                // A failed lookup leaves the field null, so the lookup is tried again on every
                // later read until it succeeds.
                if (_mapToParam == null)
                {
                    // A function parent is checked before a procedure parent.
                    if (Function != null)
                    {
                        _mapToParam = FunctionParameter;
                    }
                    else if (Procedure != null)
                    {
                        _mapToParam = ProcedureParameter;
                    }
                }
                return _mapToParam;
            }
            set
            {
                // Assigning null clears the cache but keeps MapTo, so the next read resolves the
                // parameter again by its old name.
                if (!object.ReferenceEquals(_mapToParam, value))
                {
                    _mapToParam = value;
                    if (_mapToParam != null)
                    {
                        // If the name differs from the current MapTo, for example "a" to "b", the
                        // MapTo setter nulls the field just assigned, and the next read resolves
                        // "b" through the parent. If the name is unchanged, the given object stays
                        // cached.
                        MapTo = _mapToParam.Name;
                    }
                }
            }
        }
        /// <summary>函数关联对象。</summary>
        internal FunctionObject Function
        {
            // The cast yields null when Parent is not a FunctionObject, and assigning here
            // replaces any procedure parent.
            get { return Parent as FunctionObject; }
            set { Parent = value; }
        }
        /// <summary>存储过程关联对象。</summary>
        internal ProcedureObject Procedure
        {
            get { return Parent as ProcedureObject; }
            set { Parent = value; }
        }
        /// <summary>初始化<see cref="ParameterObject" />类的新实例。</summary>
        public ParameterObject()
            : this(null) { }
        /// <summary>使用指定的 Parameter 创建<see cref="ParameterObject" />类的新实例。</summary>
        /// <param name="p">映射的参数对象。</param>
        public ParameterObject(Parameter p)
        {
            // With a null argument the setter does nothing, because null equals null by reference,
            // so MapTo stays unset.
            MappedParameter = p;
        }

        /// <summary>从指定对象加载参数数据。</summary>
        /// <param name="value">数据来源对象。</param>
        /// <param name="name">相关的名称。</param>
        internal override void ForwardPropertyChanging(Object value, string name)
        {
            // With neither kind of parent the notification is dropped.
            if (Function != null)
            {
                Function.NotifyGroupChanging(value, name);
            }
            else if (Procedure != null)
            {
                Procedure.NotifyGroupChanging(value, name);
            }
        }

        /// <summary>将参数数据加载到指定对象。</summary>
        /// <param name="value">数据目标对象。</param>
        /// <param name="name">相关的名称。</param>
        internal override void ForwardPropertyChanged(Object value, string name)
        {
            if (Function != null)
            {
                Function.NotifyGroupChanged(value, name);
            }
            else if (Procedure != null)
            {
                Procedure.NotifyGroupChanged(value, name);
            }
        }

        /// <summary>获取存储过程的参数对象。</summary>
        private Parameter ProcedureParameter
        {
            get
            {
                // Returns null when there is no procedure, no referenced procedure or no mapped
                // name.
                if (Procedure != null && Procedure.ProcedureRef != null && !string.IsNullOrEmpty(MapTo))
                {
                    return Procedure.ProcedureRef.Parameters.Find(MapTo);
                }
                return null;
            }
        }

        /// <summary>获取函数的参数对象。</summary>
        private Parameter FunctionParameter
        {
            get
            {
                // The same guard as ProcedureParameter, but the lookup goes through the function's
                // SourceFunction.
                if (Function != null && Function.SourceFunction != null && !string.IsNullOrEmpty(MapTo))
                {
                    return Function.SourceFunction.Parameters.Find(MapTo);
                }
                return null;
            }
        }

        #region Private Memebers
        /// <summary>由 <see cref="ParameterObject" />类的成员名称组成的帮助器类。</summary>
        internal static class MemberName
        {
            /// <summary>映射的函数参数名称。</summary>
            public const string MapTo = "MapTo";
            /// <summary>属性名称。</summary>
            public const string PropertyName = "PropertyName";
        }
        #endregion
    }
}

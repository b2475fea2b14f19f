/*
 * Represents the return value of a procedure object as an editable property whose name defaults to
 * "Return". Its ProcedureReturn value is looked up lazily through the parent ProcedureObject's
 * ProcedureRef unless one is passed in. Change notifications are passed on to that parent as group
 * notifications.
 */
using System.Xml.Serialization;
using System.ComponentModel;




using System.Windows.Forms.Design;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    [TypeConverter(typeof(ProcedureObjReturnValueConverter))]
    [DefaultProperty("PropertyName")]
    public class ProcedureObjectReturn : DataClassProperty
    {
        internal static class FieldNames
        {
            /// <summary>
            /// Namn på egenskapen för DataClassProperty
            /// </summary>
            public const string PropertyName = "PropertyName";
        }

        /// <summary>
        /// Cached return value, where null means not yet resolved.
        /// </summary>
        private ProcedureReturn _propertyValue;

        [XmlAttribute, Category("Return")]
        public override string PropertyName
        {
            get
            {
                return base._propertyName;
            }
            set
            {
                // Skips the base setter when the name is unchanged.
                if (base._propertyName != value)
                    base.PropertyName = value;
            }
        }
        internal ProcedureReturn PropertyValue
        {
            get
            {
                // While there is no parent or ProcedureRef, the lookup gives null and is retried
                // on the next read.
                if (this._propertyValue == null)
                    this._propertyValue = this.GetMappedReturn();
                return this._propertyValue;
            }
            set
            {
                this._propertyValue = value;
            }
        }
        internal ProcedureObject DataClass
        {
            get
            {
                // A parent of any other type reads as null, which turns off both forwarding and
                // mapping.
                return Parent as ProcedureObject;
            }
            set
            {
                Parent = value;
            }
        }
        public ProcedureObjectReturn()
            : this(null)
        {
        }
        public ProcedureObjectReturn(ProcedureReturn ret)
        {
            // The parameterless constructor passes null here, so the value is resolved later from
            // the parent.
            this.PropertyValue = ret;
            this.PropertyName = "Return";
        }

        internal override void ForwardPropertyChanging(object propvalue, string propname)
        {
            // Without a parent ProcedureObject, the notification is dropped.
            if (this.DataClass != null)
                this.DataClass.NotifyGroupChanging(
                    propvalue,
                    propname);
        }
        internal override void ForwardPropertyChanged(object propvalue, string propname)
        {
            if (this.DataClass != null)
                this.DataClass.NotifyGroupChanged(
                    propvalue,
                    propname);
        }

        private ProcedureReturn GetMappedReturn()
        {
            if (this.DataClass != null && this.DataClass.ProcedureRef != null)
                return this.DataClass.ProcedureRef.Return;
            return null;
        }
    }
}

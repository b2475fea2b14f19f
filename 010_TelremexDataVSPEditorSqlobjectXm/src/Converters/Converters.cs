using System;
using System.ComponentModel;
using System.Globalization;

namespace Telremex.Data.VSPEditor.SqlobjectXml.Converters
{
    /// <summary>
    /// Shows a model object in the property grid as one line of text and, unless Flat, expands it
    /// to its properties.
    /// </summary>
    public abstract class ModelObjectConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// The text the grid shows for the value; null falls back to the default text.
        /// </summary>
        protected abstract string GetText(object value);

        /// <summary>
        /// A flat converter shows the text only and does not expand.
        /// </summary>
        protected virtual bool Flat
        {
            get { return false; }
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                string text = GetText(value);
                if (text != null)
                {
                    return text;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return !Flat;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            if (Flat)
            {
                return null;
            }
            return TypeDescriptor.GetProperties(value, attributes);
        }

        /// <summary>
        /// The type name of a mapped type, the property name of a member.
        /// </summary>
        protected static string NameOf(object value)
        {
            if (value is IDataClass)
            {
                return ((IDataClass)value).TypeName;
            }
            if (value is IDataClassProperty)
            {
                return ((IDataClassProperty)value).PropertyName;
            }
            return null;
        }
    }

    public class TableObjectConverter : ModelObjectConverter
    {
        protected override string GetText(object value) { return NameOf(value); }
    }

    public class ProcedureObjectConverter : ModelObjectConverter
    {
        protected override string GetText(object value) { return NameOf(value); }
    }

    public class FunctionObjectConverter : ModelObjectConverter
    {
        protected override string GetText(object value) { return NameOf(value); }
    }

    public class ColumnObjectConverter : ModelObjectConverter
    {
        protected override string GetText(object value) { return NameOf(value); }
    }

    public class ParameterObjectConverter : ModelObjectConverter
    {
        protected override string GetText(object value) { return NameOf(value); }
    }

    public class RelationObjectConverter : ModelObjectConverter
    {
        protected override string GetText(object value) { return NameOf(value); }
    }

    public class ProcedureObjReturnValueConverter : ModelObjectConverter
    {
        protected override string GetText(object value) { return NameOf(value); }
    }

    /// <summary>
    /// Single result, result table reference or several results of a procedure.
    /// </summary>
    public class ProcedureObjectResultConverter : ModelObjectConverter
    {
        protected override string GetText(object value)
        {
            string name = NameOf(value);
            return string.IsNullOrEmpty(name) ? value.GetType().Name : name;
        }
    }

    /// <summary>
    /// The mapped return of a function (scalar value, table columns or table reference).
    /// </summary>
    public class ReturnFunctionObjectConverter : ModelObjectConverter
    {
        protected override string GetText(object value)
        {
            string name = NameOf(value);
            return string.IsNullOrEmpty(name) ? value.GetType().Name : name;
        }
    }

    /// <summary>
    /// The database-side return of a function.
    /// </summary>
    public class ReturnFunctionConverter : ModelObjectConverter
    {
        protected override string GetText(object value)
        {
            if (value is ReturnTableFunction)
            {
                return ReturnTableFunction.ReturnTypeName;
            }
            if (value is ReturnScalarFunction)
            {
                return ReturnScalarFunction.ReturnTypeName;
            }
            return null;
        }
    }

    public class ReturnTableFunctionConverter : ReturnFunctionConverter
    {
    }

    public class TableReferenceConverter : ModelObjectConverter
    {
        protected override string GetText(object value) { return value.ToString(); }
    }

    /// <summary>
    /// A reference to a TableObject, shown as its name only.
    /// </summary>
    public class TableObjectReferenceFlatConverter : ModelObjectConverter
    {
        protected override bool Flat
        {
            get { return true; }
        }

        protected override string GetText(object value) { return value.ToString(); }
    }

    public class TableProcedureConverter : ModelObjectConverter
    {
        protected override string GetText(object value) { return value.ToString(); }
    }

    /// <summary>
    /// The parameters of a mapped function, one grid entry each.
    /// </summary>
    public class FuncParameterObjectListConverter : ModelObjectConverter
    {
        protected override string GetText(object value) { return FuncParameterObjectList.DESC_FUNC_PARAM_COLLECTION; }
    }

    /// <summary>
    /// The parameters of a database procedure, one grid entry each.
    /// </summary>
    public class ProcedureParameterListConverter : ModelObjectConverter
    {
        protected override string GetText(object value) { return ProcedureParameterList.ParametersLabel; }
    }
}

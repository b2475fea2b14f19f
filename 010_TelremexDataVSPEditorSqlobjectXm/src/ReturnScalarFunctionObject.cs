/*
 * Models a function's scalar return value as a named property and keeps that name registered in
 * the owning function's _properties dictionary. The PropertyName and Function setters run the same
 * checks, rejecting a name that equals the function's TypeName or is already taken, and then move
 * the registration from the old key or function to the new one. The return definition is taken
 * from an explicit assignment or, when none is cached, looked up through
 * Function.SourceFunction.Return.
 */
#pragma warning disable 108, 114

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml {
    #region ReturnScalarFunctionObject
    [Editor("", typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ReturnFunctionObjectConverter))]
    [DefaultProperty("PropertyName")]
    public sealed class ReturnScalarFunctionObject : ReturnFunctionObject, IDataClassProperty {

        private ReturnScalarFunction scalarFunction;
        private string propertyName;
    
        #region PropertyName assignment
        [XmlAttribute, Category("Scalar-Return")]
        public string PropertyName { 
            get { return propertyName; } 
            set { 
                // Assigning the current name is a no-op, so no checks, events or dictionary
                // changes happen.
                if ((propertyName != value)) {
                    if (string.IsNullOrEmpty(value)) {
                        throw new System.NullReferenceException(Resources.PropertyNameRequired);
                    }
                    if (Function != null) {
                        // Comparison uses EditorOptions.StringComparisonMode, so whether "Return"
                        // clashes with a TypeName of "return" depends on that setting.
                        if (!string.IsNullOrEmpty(Function.TypeName) && Function.TypeName.Equals(value, EditorOptions.StringComparisonMode)) {
                            throw new System.ApplicationException(string.Format(Resources.PropertyNameEqualsTypeName, propertyName));
                        }
                        // Because value differs from the current name, any existing entry under
                        // value belongs to another property and is rejected.
                        if (Function._properties.ContainsKey(value)) {
                            throw new System.ApplicationException(string.Format(Resources.PropertyNameAlreadyExists, propertyName, Function.TypeName));
                        }
                    }
                    NotifyPropertyChanging("PropertyName");
                    // The old key is removed before the new one is added, so the dictionary never
                    // holds this object under two names.
                    if  (Function != null && !string.IsNullOrEmpty(propertyName) && Function._properties.ContainsKey(propertyName))
                        Function._properties.Remove(propertyName);
                    propertyName = value;
                    if  (Function != null && !string.IsNullOrEmpty(propertyName))
                        Function._properties.Add(propertyName, this);
                    NotifyPropertyChanged("PropertyName");
                }
            } 
        }
        #endregion PropertyName assignment
        
        #region Function assignment
        internal override FunctionObject Function { 
            get { return base.Function; } 
            set { 
                FunctionObject oldFunction = base.Function;
                // Casting to object forces a reference comparison, so reassigning the same
                // function does nothing.
                if (((object)oldFunction != (object)value)) {
                    if (value != null && !string.IsNullOrEmpty(propertyName)) {
                        if (!string.IsNullOrEmpty(value.TypeName) && value.TypeName.Equals(propertyName, EditorOptions.StringComparisonMode)) {
                            throw new System.ApplicationException(string.Format(Resources.PropertyNameEqualsTypeName, propertyName));
                        }
                        // An existing entry that is this object is allowed, which is why the add
                        // below first checks the key is absent.
                        if (value._properties.ContainsKey(propertyName) && value._properties[propertyName] != this) {
                            throw new System.ApplicationException(string.Format(Resources.PropertyNameAlreadyExists, propertyName, value.TypeName));
                        }
                    }
                    // Validation finishes before anything is unregistered, so a rejected
                    // assignment leaves both functions unchanged.
                    if  (oldFunction != null && !string.IsNullOrEmpty(propertyName) && oldFunction._properties.ContainsKey(propertyName))
                        oldFunction._properties.Remove(propertyName);
                    base.Function = value;
                    if  (value != null && !string.IsNullOrEmpty(propertyName) && !value._properties.ContainsKey(propertyName))
                        value._properties.Add(propertyName, this);
                }
            }
        }
        #endregion Function assignment
        
        internal ReturnScalarFunction ScalarFunction { 
            get { return GetScalarFunction(); } 
            set { SetScalarFunction(value); }
        }
    
        #region constructors
        public ReturnScalarFunctionObject() : this(null) {
        }
        
        public ReturnScalarFunctionObject(ReturnScalarFunction rs) : base() {
            // PropertyName is then set through its validating setter; if Function is already set
            // and "Return" is taken there, construction throws.
            ScalarFunction = rs;
            PropertyName = "Return";
        }
        #endregion constructors
        
        #region ScalarFunction mark
        private ReturnScalarFunction GetScalarFunction() {
            // Only a non-null lookup result is cached; a null result is looked up again on the
            // next read.
            return scalarFunction ?? (scalarFunction = FindScalarFunction());
        }

        private void SetScalarFunction(ReturnScalarFunction function) {
            // Assigning null clears the cache, so the next read falls back to the lookup through
            // Function.
            if (ReferenceEquals(scalarFunction, function) == false)
                scalarFunction = function;
        }
        #endregion ScalarFunction mark
        private ReturnScalarFunction FindScalarFunction() {
            // Yields null when Function or its SourceFunction is missing, or when Return is not a
            // ReturnScalarFunction.
            return (Function != null && Function.SourceFunction != null) ? Function.SourceFunction.Return as ReturnScalarFunction : null;
        }
    
        internal static class PropertyNames {
        
            #region constants
            public const string PropertyName = "PropertyName";
            #endregion constants
        }
    }
    #endregion ReturnScalarFunctionObject

}

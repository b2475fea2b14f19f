/*
 * Holds a stored procedure's parameters and keeps each parameter's Procedure back-reference in
 * step with its membership, so that an added or inserted parameter points at the owner and a
 * removed one points at nothing. After each such change the owner, if any, is told through
 * ForwardPropertyChanged with the name "Items". Because Add, Insert, Remove and RemoveAt hide the
 * base members rather than override them, these steps run only when the calls go through this
 * type. The ICustomTypeDescriptor part shows each parameter as its own property, so a property
 * grid lists them one per row next to the editor and converter named in the attributes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

using Telremex.Collections.Generic;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;
using Telremex.Data.VSPEditor.SqlobjectXml.PropertyDescriptors;
using Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors;

namespace Telremex.Data.VSPEditor.SqlobjectXml {
    /// <summary>
    /// Represents a list of parameters supported by a stored procedure.
    /// </summary>
    [Editor(typeof(Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors.ParameterCollectionEditor), typeof(UITypeEditor)),
    TypeConverter(typeof(Telremex.Data.VSPEditor.SqlobjectXml.Converters.ProcedureParameterListConverter)),
    DefaultProperty("Count")]
    public class ProcedureParameterList: NotifyCollection<Parameter>, ICustomTypeDescriptor {
        /// <summary>
        /// May stay null when the parameterless constructor is used; the members below then still
        /// set item.Procedure, but to null, and skip the change notice.
        /// </summary>
        internal SchemaObject owningProcedure = null;						// 拥有当前参数列表的存储过程。

        internal const string ParametersLabel = "Procedure's parameters";

        /// <summary>
        /// 使用缺省值初始化当前类的新实例。
        /// </summary>
        public ProcedureParameterList() {
        }

        /// <summary>
        /// 使用指定的拥有者初始化当前类的新实例。
        /// </summary>
        /// <param name="owner">指定的对象实例。</param>
        public ProcedureParameterList( Procedure owner )
        {
            // The parameters already in the list are not re-stamped here; UpdateOwnerOfItems does
            // that.
            owningProcedure = owner;
        }

        #region Public Methods
        /// <summary>
        /// 向当前对象实例中添加参数。
        /// </summary>
        /// <param name="item">参数。</param>
        public new void Add( Parameter item ) {
            // Null items are ignored silently, so the list never holds null through this method
            // and no notice is sent.
            if( item != null ) {
                // The owner is set before the base add, so it is already in place when the base
                // collection sees the item.
                item.Procedure = owningProcedure;
                base.Add( item );
                if ( owningProcedure != null ) {
                    owningProcedure.ForwardPropertyChanged( this, "Items" );
                }
            }
        }

        /// <summary>
        /// 向当前对象实例的指定位置添加参数。
        /// </summary>
        /// <param name="index">指定的位置。</param>
        /// <param name="item">参数。</param>
        public new void Insert( int index, Parameter item ) {
            if( item != null ) {
                item.Procedure = owningProcedure;
                base.Insert( index, item );
                if ( owningProcedure != null ) {
                    owningProcedure.ForwardPropertyChanged( this, "Items" );
                }
            }
        }

        /// <summary>
        /// 从当前对象实例中移除指定的对象实例。
        /// </summary>
        /// <param name="item">说明对象。</param>
        /// <returns>成功完成返回true，否则返回false。</returns>
        public new bool Remove( Parameter item ) {
            // The back-reference is cleared and the owner notified only when the item was really
            // in the list; a missing item returns false and changes nothing.
            if (base.Remove( item ) ) {
                item.Procedure = null;
                if ( owningProcedure != null ) {
                    owningProcedure.ForwardPropertyChanged( this, "Items" );
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 移除当前对象实例中指定位置的参数。
        /// </summary>
        /// <param name="index">指定位置。</param>
        public new void RemoveAt( int index ) {
            // The item is read before removal so that it can be detached afterwards; if the slot
            // holds null, nothing is removed at all.
            Parameter item = this[index];
            if ( item != null ) {
                base.RemoveAt( index );
                item.Procedure = null;
                if ( owningProcedure != null ) {
                    owningProcedure.ForwardPropertyChanged( this, "Items" );
                }
            }
        }

        /// <summary>
        /// 按照指定的名称获取对象实例。
        /// </summary>
        /// <param name="name">指定的名称。</param>
        /// <returns>如果查找到则返回对象实例，否则为null。</returns>
        public Parameter Find( string name ) {
            foreach( Parameter item in this ) {
                // The match ignores case under the invariant culture, so "id" finds a parameter
                // named "ID"; the first match in list order wins.
                if( item.Name.Equals( name, StringComparison.InvariantCultureIgnoreCase ) ) {
                    return item;
                }
            }
            return null;
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Sets every item's Procedure to the current owningProcedure, so the items stay in step
        /// after that field is assigned directly.
        /// </summary>
        internal void UpdateOwnerOfItems() {
            foreach( Parameter item in this ) {
                item.Procedure = owningProcedure;
            }
        }
        #endregion

        #region ICustomTypeDescriptor 成员

        AttributeCollection ICustomTypeDescriptor.GetAttributes() {
            return TypeDescriptor.GetAttributes( this, true );
        }

        string ICustomTypeDescriptor.GetClassName() {
            return TypeDescriptor.GetClassName( this, true );
        }

        string ICustomTypeDescriptor.GetComponentName() {
            return TypeDescriptor.GetComponentName( this, true );
        }

        TypeConverter ICustomTypeDescriptor.GetConverter() {
            return TypeDescriptor.GetConverter( this, true );
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() {
            return TypeDescriptor.GetDefaultEvent( this, true );
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() {
            return TypeDescriptor.GetDefaultProperty( this, true );
        }

        object ICustomTypeDescriptor.GetEditor( Type editorBaseType ) {
            return TypeDescriptor.GetEditor( this, editorBaseType, true );
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents( Attribute[] attributes ) {
            return TypeDescriptor.GetEvents( this, attributes, true );
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() {
            return TypeDescriptor.GetEvents( this, true );
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties( Attribute[] attributes ) {
            // Don't provide any properties if there are no items in list.
            if ( this.Count <= 0 ) {
                // The collection returned here is null rather than empty.
                return null;                
            }

            // One descriptor per position; three parameters give descriptors for indexes 0, 1 and
            // 2.
            PropertyDescriptorCollection result = new PropertyDescriptorCollection( null );
            ParameterPropertyDescriptor descriptor = null;
            for( int index = 0; index < this.Count; index++ ) {
                // Each descriptor holds the list and an index rather than the parameter itself, so
                // it refers to whatever sits at that position.
                descriptor = new ParameterPropertyDescriptor( this, index );
                result.Add( descriptor );
            }
            return result;
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() {
            // The attribute filter is passed on as null and is not used by the overload above, so
            // both overloads give the same result.
            return ( (ICustomTypeDescriptor)this ).GetProperties( null );
        }

        object ICustomTypeDescriptor.GetPropertyOwner( PropertyDescriptor pd ) {
            // The list itself is the owner of every descriptor, which matches the list that the
            // descriptors were built with.
            return this;
        }

        #endregion
    }
}

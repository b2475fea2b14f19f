/*
 * Builds the text of the SQL provider's error messages by filling the templates in Messages with a
 * name and with types rendered through MessageProvider.FormatValue. Most messages come in pairs of
 * overloads. The overload that takes an object or component checks it for null and uses a separate
 * null template. Otherwise it reports the object's runtime type, either by calling the Type
 * overload or by filling the same template. Each method is protected virtual, so a derived class
 * can replace one message and keep the rest; they share no state and can be called in any order.
 */
using System;
using System.Windows.Forms ;
using System.Data.SqlClient ;

using Telremex.Data.Common ;

namespace Telremex.Data
{
	internal sealed partial class DataProviderFactory
	{
		internal partial class SqlProvider : Telremex.Diagnostics.MessageProvider
		{
			internal partial class ErrorMessages : Telremex.Data.ErrorMessages.SqlMessages.Statements
			{
				/// <summary>
				/// The template gets the formatted source type, then the name, then the formatted
				/// target type.
				/// </summary>
				protected virtual string CannotConvert( Type sourceType , string name , Type targetType )
				{
					return string.Format( Messages.CannotConvert , Telremex.Diagnostics.MessageProvider.FormatValue( sourceType ) , name , Telremex.Diagnostics.MessageProvider.FormatValue( targetType ) );
				}
				protected virtual string InvalidCast( Type sourceType , string name , Type targetType )
				{
					return string.Format( Messages.InvalidCast , Telremex.Diagnostics.MessageProvider.FormatValue( sourceType ) , name , Telremex.Diagnostics.MessageProvider.FormatValue( targetType ) );
				}
				/// <summary>
				/// A null selectFrom has no runtime type to report, so it gets its own template
				/// that takes only the name.
				/// </summary>
				protected virtual string InvalidSelectFrom( string name , ISelectFrom selectFrom )
				{
					if ( selectFrom == null )
					{
						return string.Format( Messages.SelectFromNull , name ) ;
					}
					return string.Format( Messages.InvalidSelectFrom , name , Telremex.Diagnostics.MessageProvider.FormatValue( selectFrom.GetType() ) ) ;
				}
				protected virtual string InvalidSelectFrom( string name , Type selectFromType )
				{
					return string.Format( Messages.InvalidSelectFrom , name , Telremex.Diagnostics.MessageProvider.FormatValue( selectFromType ) ) ;
				}
				/// <summary>
				/// A null field still produces the unsupported-field message, naming FieldBase
				/// itself in place of a runtime type.
				/// </summary>
				protected virtual string UnsupportedField( FieldBase field )
				{
					if ( field == null )
					{
						return UnsupportedField( typeof(FieldBase ) ) ;
					}
					return UnsupportedField( field.GetType() ) ;
				}
				protected virtual string UnsupportedField( Type fieldType )
				{
					return string.Format( Messages.UnsupportedField , Telremex.Diagnostics.MessageProvider.FormatValue( fieldType ) ) ;
				}
				protected virtual string UnsupportedFunction( Telremex.Data.Common.TableUserDefinedFunction function )
				{
					return string.Format( Messages.UnsupportedFunction , Telremex.Diagnostics.MessageProvider.FormatValue( function.GetType() ) ) ;
				}
				/// <summary>
				/// Null returns the NullComponent text as it is, with no formatting. Any other
				/// component is reported by its runtime type, so an instance of a subclass is named
				/// by that subclass rather than by ISqlComponent.
				/// </summary>
				protected virtual string UnsupportedComponent( ISqlComponent component )
				{
					if ( component == null )
					{
						return Messages.NullComponent ;
					}
					return UnsupportedComponent( component.GetType() ) ;
				}
				protected virtual string UnsupportedComponent( Type componentType )
				{
					return string.Format( Messages.UnsupportedComponent , Telremex.Diagnostics.MessageProvider.FormatValue( componentType ) ) ;
				}
				protected virtual string TypeMismatch( object value , Type expectedType )
				{
					return string.Format( Messages.TypeMismatch , Telremex.Diagnostics.MessageProvider.FormatValue( value.GetType() ) , Telremex.Diagnostics.MessageProvider.FormatValue( expectedType ) ) ;
				}
				protected virtual string TypeMismatch( Type actualType , Type expectedType )
				{
					return string.Format( Messages.TypeMismatch , Telremex.Diagnostics.MessageProvider.FormatValue( actualType ) , Telremex.Diagnostics.MessageProvider.FormatValue( expectedType ) ) ;
				}
				/// <summary>
				/// A null value selects the ParameterNull template with only the name; otherwise
				/// the message names the value's runtime type.
				/// </summary>
				protected virtual string InvalidParameter( string parameterName , object value )
				{
					if ( value == null )
					{
						return string.Format( Messages.ParameterNull , parameterName ) ;
					}
					return string.Format( Messages.InvalidParameterType , parameterName , Telremex.Diagnostics.MessageProvider.FormatValue( value.GetType() ) ) ;
				}
				protected virtual string InvalidParameter( string parameterName , Type valueType )
				{
					return string.Format( Messages.InvalidParameterType , parameterName , Telremex.Diagnostics.MessageProvider.FormatValue( valueType ) ) ;
				}
				/// <summary>
				/// Splits null and non-null values the same way as InvalidParameter, using the
				/// column templates.
				/// </summary>
				protected virtual string InvalidColumnValue( string columnName , object value )
				{
					if ( value == null )
					{
						return string.Format( Messages.ColumnValueNull , columnName ) ;
					}
					return string.Format( Messages.InvalidColumnValue , columnName , Telremex.Diagnostics.MessageProvider.FormatValue( value.GetType() ) ) ;
				}
			} 
		}
	}
}

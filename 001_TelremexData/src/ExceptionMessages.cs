using System;
using System.Data;

namespace Telremex.Data
{
	internal sealed partial class ExceptionMessages
	{
		internal partial class SqlMessages : Telremex.Diagnostics.MessageProvider
		{
			/// <summary>
			/// 提供參數不正確時的例外訊息。
			/// </summary>
			internal partial class ArgumentMessages
			{
				/// <summary>
				/// 取得資料表元件未對應至指定對應器的訊息。
				/// </summary>
				/// <param name="tpTable">資料表元件。</param>
				/// <param name="tpMapper">對應器。</param>
				/// <returns>訊息。</returns>
				protected virtual string TableNotMapped(ITableComponent tpTable, ISqlMapper tpMapper)
				{
					// If either argument is null, a fixed resource text is returned instead,
					// because formatting needs both the table name and the mapper's type.
					if (tpTable == null || tpMapper == null)
					{
						return Resource.TableOrMapperNull;
					}

					// The table is identified by its Name and the mapper by its runtime type, so a
					// derived mapper is reported under its own type rather than the ISqlMapper
					// interface.
					return string.Format(Resource.TableNotMapped, tpTable.Name, Telremex.Diagnostics.MessageProvider.FormatValue(tpMapper.GetType()));
				}

				/// <summary>
				/// 取得不支援指定查詢修訂版次的訊息。
				/// </summary>
				/// <param name="tpSelect">查詢。</param>
				/// <param name="intRevision">修訂版次。</param>
				/// <returns>訊息。</returns>
				protected virtual string SelectNotSupported(ISelect tpSelect, int intRevision)
				{
					// With a null query there is no runtime type to report, so the fixed
					// null-select text is returned and the revision number is dropped.
					if (tpSelect == null)
					{
						return Resource.SelectNull;
					}

					return string.Format(Resource.SelectNotSupported, Telremex.Diagnostics.MessageProvider.FormatValue(tpSelect.GetType()), intRevision);
				}

				/// <summary>
				/// 取得不支援指定資料提供者的訊息。
				/// </summary>
				/// <param name="tpProviderName">資料提供者名稱。</param>
				/// <returns>訊息。</returns>
				protected virtual string ProviderNotSupported(ProviderName tpProviderName)
				{
					// The version is read from the assembly that contains this class, not the
					// caller's assembly, so the message states which build of the data library
					// lacks support for the provider.
					return string.Format(Resource.ProviderNotSupported, tpProviderName, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
				}

				/// <summary>
				/// 取得不支援指定值之型別的訊息。
				/// </summary>
				/// <param name="tpValue">值。</param>
				/// <returns>訊息。</returns>
				protected virtual string TypeNotSupported(object tpValue)
				{
					// A null value has no type to report, so a dedicated null-value text is used.
					if (tpValue == null)
					{
						return Resource.ValueNull;
					}

					// This delegates to the Type overload through a virtual call, so a subclass
					// that overrides that overload also changes the message produced here.
					return TypeNotSupported(tpValue.GetType());
				}

				/// <summary>
				/// 取得不支援指定型別的訊息。
				/// </summary>
				/// <param name="tpType">型別。</param>
				/// <returns>訊息。</returns>
				protected virtual string TypeNotSupported(Type tpType)
				{
					return string.Format(Resource.TypeNotSupported, Telremex.Diagnostics.MessageProvider.FormatValue(tpType));
				}

				/// <summary>
				/// 取得無法將值轉換為指定型別的訊息。
				/// </summary>
				/// <param name="tpValue">值。</param>
				/// <param name="tpType">目標型別。</param>
				/// <returns>訊息。</returns>
				protected virtual string ConversionNotSupported(object tpValue, Type tpType)
				{
					// A null value has no runtime type, so the null-conversion text reports only
					// the target type.
					if (tpValue == null)
					{
						return string.Format(Resource.NullConversion, Telremex.Diagnostics.MessageProvider.FormatValue(tpType));
					}

					return string.Format(Resource.ConversionNotSupported, Telremex.Diagnostics.MessageProvider.FormatValue(tpValue.GetType()), Telremex.Diagnostics.MessageProvider.FormatValue(tpType));
				}

				/// <summary>
				/// 取得無法將值轉換為任一指定型別的訊息。
				/// </summary>
				/// <param name="tpValue">值。</param>
				/// <param name="tpTypes">目標型別。</param>
				/// <returns>訊息。</returns>
				protected virtual string ConversionNotSupported(object tpValue, Type[] tpTypes)
				{
					// This mirrors the single-type overload, but every candidate target type is
					// formatted as one list.
					if (tpValue == null)
					{
						return string.Format(Resource.NullConversion, Telremex.Diagnostics.MessageProvider.FormatValues(tpTypes));
					}

					return string.Format(Resource.ConversionNotSupported, Telremex.Diagnostics.MessageProvider.FormatValue(tpValue.GetType()), Telremex.Diagnostics.MessageProvider.FormatValues(tpTypes));
				}

				/// <summary>
				/// 取得物件不支援指定參數方向的訊息。
				/// </summary>
				/// <param name="tpOwner">物件。</param>
				/// <param name="tpDirection">參數方向。</param>
				/// <returns>訊息。</returns>
				protected virtual string OptionNotSupported(object tpOwner, ParameterDirection tpDirection)
				{
					// There is no null guard here, so tpOwner must not be null. The direction is
					// cast to Enum so it is passed as the same base type that the Enum[] overload
					// uses for its options.
					return string.Format(Resource.OptionNotSupported, Telremex.Diagnostics.MessageProvider.FormatValue(tpOwner.GetType()), Telremex.Diagnostics.MessageProvider.FormatValue((Enum)tpDirection));
				}

				/// <summary>
				/// 取得物件不支援指定選項的訊息。
				/// </summary>
				/// <param name="tpOwner">物件。</param>
				/// <param name="tpValues">選項。</param>
				/// <returns>訊息。</returns>
				protected virtual string OptionNotSupported(object tpOwner, Enum[] tpValues)
				{
					// Both OptionNotSupported overloads share one resource text, so the owner's
					// type always comes first and the option values second.
					return string.Format(Resource.OptionNotSupported, Telremex.Diagnostics.MessageProvider.FormatValue(tpOwner.GetType()), Telremex.Diagnostics.MessageProvider.FormatValues(tpValues));
				}

				/// <summary>
				/// 取得容器不支援指定元件的訊息。
				/// </summary>
				/// <param name="tpContainer">容器。</param>
				/// <param name="tpComponents">元件。</param>
				/// <returns>訊息。</returns>
				protected virtual string ComponentsNotSupported(ISqlContainer tpContainer, ISqlComponent[] tpComponents)
				{
					// Each component is mapped to its runtime type, giving the same text as the
					// Type[] overload. For example, two components become a two-element Type
					// array. The array and its elements must be non-null, because the loop calls
					// GetType on each element.
					Type[] tpComponentTypes = new Type[tpComponents.Length];
					for (int i = 0; i < tpComponents.Length; i++)
					{
						tpComponentTypes[i] = tpComponents[i].GetType();
					}

					return string.Format(Resource.ComponentsNotSupported, Telremex.Diagnostics.MessageProvider.FormatValue(tpContainer.GetType()), Telremex.Diagnostics.MessageProvider.FormatValues(tpComponentTypes));
				}

				/// <summary>
				/// 取得容器不支援指定元件型別的訊息。
				/// </summary>
				/// <param name="tpContainer">容器。</param>
				/// <param name="tpTypes">元件型別。</param>
				/// <returns>訊息。</returns>
				protected virtual string ComponentsNotSupported(ISqlContainer tpContainer, Type[] tpTypes)
				{
					// This takes the types directly, so callers that have no component instances
					// can still report which types the container rejects.
					return string.Format(Resource.ComponentsNotSupported, Telremex.Diagnostics.MessageProvider.FormatValue(tpContainer.GetType()), Telremex.Diagnostics.MessageProvider.FormatValues(tpTypes));
				}

				/// <summary>
				/// 取得無法建立指定型別實體的訊息。
				/// </summary>
				/// <param name="tpType">型別。</param>
				/// <returns>訊息。</returns>
				protected virtual string TypeInstanceInvalid(Type tpType)
				{
					// Only the type is reported, not the reason why creating an instance failed.
					return string.Format(Resource.TypeInstanceInvalid, Telremex.Diagnostics.MessageProvider.FormatValue(tpType));
				}
			}
		}
	}
}

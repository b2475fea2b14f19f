/*
 * Static helpers for an editor's property and naming logic. The read-only helpers flip the private
 * flag inside ReadOnlyAttribute instances, so a descriptor's reported read-only state changes in
 * place. The list helpers make a typed list match an object array. The name helpers build dotted
 * names, compare them, clean identifiers and check them against the character-class patterns in
 * AssignmentRules. Checks can report failures through PromptHost. The helper classes share no
 * state except the single static service provider.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Telremex;
using Telremex.Data;
using Telremex.Data.VSPEditor;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
	internal static class ReadOnlyPropertyHelpers
	{
		public static class ReadOnlyAttributeSetter
		{
			public static void SetReadOnly(System.ComponentModel.ReadOnlyAttribute attribute, bool value)
			{
                if (attribute == null) { return; }
                // The attribute keeps its state in a private instance field named isReadOnly, so
                // reflection is used to write it. The change is visible to anything later reading
                // IsReadOnly from this same attribute instance.
                System.Reflection.FieldInfo fieldInfo = attribute.GetType().GetField("isReadOnly", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                fieldInfo.SetValue(attribute, value);
			}
		}

		public static class PropertyDescriptorFilter
		{
			public static void SetReadOnly(System.ComponentModel.PropertyDescriptorCollection properties, bool value)
			{
                if (properties == null || properties.Count < 1) { return; }
                System.ComponentModel.PropertyDescriptor itemPropertyDescriptor = null;
                System.ComponentModel.ReadOnlyAttribute readOnlyAttribute = null;

                foreach (object currentObject in properties)
                {
                    if (currentObject is System.ComponentModel.PropertyDescriptor)
                    {
                        itemPropertyDescriptor = currentObject as System.ComponentModel.PropertyDescriptor;
                        // The AttributeCollection indexer returns the type's default attribute
                        // when a property has none. That is why the shared instances must be
                        // screened out before anything is written.
                        readOnlyAttribute = itemPropertyDescriptor.Attributes[typeof(System.ComponentModel.ReadOnlyAttribute)] as System.ComponentModel.ReadOnlyAttribute;
                        // The field is written only when the state actually changes.
                        // The shared static instances returned for unmarked properties are never written.
                        if (object.ReferenceEquals(readOnlyAttribute, System.ComponentModel.ReadOnlyAttribute.Default) || object.ReferenceEquals(readOnlyAttribute, System.ComponentModel.ReadOnlyAttribute.No) || object.ReferenceEquals(readOnlyAttribute, System.ComponentModel.ReadOnlyAttribute.Yes)) { continue; }
                        // Only a descriptor that carries its own attribute instance gets here.
                        // Writing a shared static instance instead would change the read-only
                        // state of every unmarked property in the process.
                        if (readOnlyAttribute.IsReadOnly != value) { ReadOnlyAttributeSetter.SetReadOnly(readOnlyAttribute, value); }
                    }
                }
			}
		}

		public static class ListSynchronizer
		{
			public static void Synchronize<T>(System.Collections.Generic.IList<T> list, object[] items)
			{
                if (list == null) { return; }

                // An empty or null source clears the list entirely, rather than leaving it
                // untouched.
                if (items == null || items.Length < 1) { list.Clear(); return; }

                if (list.Count > 0)
                {
                    System.Collections.ArrayList newItems = new System.Collections.ArrayList(items);
                    System.Collections.Generic.List<T> itemCollection = new System.Collections.Generic.List<T>();
                    // Items to drop are gathered first, because removing from the list while
                    // enumerating it would break the enumeration. ArrayList.Contains compares with
                    // Equals, and null entries in the list are always kept.
                    foreach (T item in list)
                    {
                        if (item != null && newItems.Contains(item) == false)
                        {
                            itemCollection.Add(item);
                        }
                    }
                    foreach (T item in itemCollection) { list.Remove(item); }
                }

                {
                    T item = default(T);
                    // Additions follow the order of items, and non-T or null entries are skipped.
                    // Duplicates are added once, since Contains is checked each time. Example:
                    // list [A,B,C] with items [C,D,C] first loses A and B, then becomes [C,D].
                    foreach (object evalItem in items)
                    {
                        if (evalItem is T)
                        {
                            item = (T)evalItem;
                            if (list.Contains(item) == false) { list.Add(item); }
                        }
                    }
                }
			}

			/// <summary>
			/// Same algorithm as the single-parameter overload, but typed over the concrete list
			/// type. T cannot be inferred here, so callers name both type arguments.
			/// </summary>
			public static void Synchronize<TList, T>(TList list, object[] items) where TList : System.Collections.Generic.IList<T>
			{
                if (list == null) { return; }

                if (items == null || items.Length < 1) { list.Clear(); return; }

                T item = default(T);

                if (list.Count > 0)
                {
                    System.Collections.ArrayList newItems = new System.Collections.ArrayList(items);
                    System.Collections.Generic.List<T> itemCollection = new System.Collections.Generic.List<T>();
                    foreach (T currentItem in list)
                    {
                        if (currentItem != null && newItems.Contains(currentItem) == false)
                        {
                            itemCollection.Add(currentItem);
                        }
                    }
                    foreach (T currentItem in itemCollection) { list.Remove(currentItem); }
                }

                {
                    item = default(T);
                    foreach (object evalItem in items)
                    {
                        if (evalItem is T)
                        {
                            item = (T)evalItem;
                            if (list.Contains(item) == false) { list.Add(item); }
                        }
                    }
                }
			}
		}

		public static class DottedNameBuilder
		{
			public static string Combine(string owner, string name)
			{
				// With an empty owner the bare name comes back unchanged, even when it is null or
				// empty. Example: ("dbo","T") gives "dbo.T" and ("","T") gives "T".
				if (string.IsNullOrEmpty(owner) == false && string.IsNullOrEmpty(name) == false) { return string.Format("{0}.{1}", owner, name); }
				return name;
			}
			public static string Combine(string database, string owner, string name)
			{
				// The database part is used only when owner and name are both present. Example:
				// ("db","o","t") gives "db.o.t", ("db","","t") gives "t" and ("","o","t") gives
				// "o.t".
				if (string.IsNullOrEmpty(database) == false && string.IsNullOrEmpty(owner) == false && string.IsNullOrEmpty(name) == false) { return string.Format("{0}.{1}.{2}", database, owner, name); }
				if (string.IsNullOrEmpty(owner) == false && string.IsNullOrEmpty(name) == false) { return string.Format("{0}.{1}", owner, name); }
				return name;
			}
			public static bool NamesEqual(string value, string other)
			{
				// The default comparison is culture-invariant and case-sensitive.
				return NamesEqual(value, other, System.StringComparison.InvariantCulture);
			}
			public static bool NamesEqual(string value, string other, System.StringComparison comparisonType)
			{
				// Two nulls match through ==. A null and an empty string do not match, because
				// neither passes the IsNullOrEmpty test.
				if ((value == other) || string.IsNullOrEmpty(value) == false && string.IsNullOrEmpty(other) == false && value.Equals(other, comparisonType)) { return true; }
				return false;
			}
		}

		public static class ServiceProviderHolder
		{
			private static IServiceProvider _IServiceProvider_ = null;
			/// <summary>
			/// One value is shared by every caller in the process. It stays null until something
			/// assigns it, and the setter only stores a different reference.
			/// </summary>
			public static IServiceProvider ServiceProvider { get { return _IServiceProvider_; } set { if (_IServiceProvider_ != value) { _IServiceProvider_ = value; } } }
		}

		internal static class IdentifierHelpers
		{
			internal static class VSPString
			{
				/// <summary>
				/// 移除特殊字符
				/// </summary>
				/// <param name="value">字符串</param>
				/// <returns>处理之后的字符串</returns>
				internal static string RemoveSpecialCharForString(string value)
				{
					if (string.IsNullOrEmpty(value)) { return value; }
					// Runs of the listed punctuation and whitespace are deleted. The second pass
					// then turns each run of hyphens, parentheses, dots and braces into one
					// underscore. Example: "a b-.c" becomes "ab_c".
					value = Regex.Replace(value, @"[!@\#$%\^&\*\+\=\x5B\x5D,\;""'\|\s]+", string.Empty);
					value = Regex.Replace(value, @"[-\(\)\x7B\x7D\.]+", "_");
					return value;
				}
				/// <summary>
				/// 验证应用程序名称
				/// </summary>
				/// <param name="value">待验证的应用程序名称</param>
				/// <param name="prompt">是否进行提示</param>
				/// <returns>是否正确</returns>
				internal static bool VerifyAppName(string value, bool prompt)
				{
					if (string.IsNullOrEmpty(value))
					{
						if (prompt)
						{
							// When prompt is false, nothing is shown and only the boolean reports
							// the failure.
							PromptHost.Current.Required.Show("name");
						}
						return false;
					}
					// This pattern lets dots through, so a dotted application name passes here but
					// fails VerifyName.
					MatchCollection regexMatches = Regex.Matches(value, AssignmentRules.InvalidCharsPattern);
					if (regexMatches == null || regexMatches.Count < 1)
					{
						return true;
					}
					if (prompt)
					{
						PromptHost.Current.InvalidChars.Show("name", GetWhiteSpaceCharsFromMatches(regexMatches));
					}
					return false;
				}
				/// <summary>
				/// 验证名称
				/// </summary>
				/// <param name="value">待验证的名称</param>
				/// <param name="prompt">是否进行提示</param>
				/// <returns>是否正确</returns>
				internal static bool VerifyName(string value, bool prompt)
				{
					if (string.IsNullOrEmpty(value))
					{
						if (prompt)
						{
							PromptHost.Current.Required.Show("name");
						}
						return false;
					}
					// The only difference from VerifyAppName is this pattern, which also rejects
					// dots.
					MatchCollection regexMatches = Regex.Matches(value, AssignmentRules.InvalidCharsWithDotPattern);
					if (regexMatches == null || regexMatches.Count < 1)
					{
						return true;
					}
					if (prompt)
					{
						PromptHost.Current.InvalidChars.Show("name", GetWhiteSpaceCharsFromMatches(regexMatches));
					}
					return false;
				}
				/// <summary>
				/// 获取匹配中的特殊字符
				/// </summary>
				/// <param name="matches">匹配集合</param>
				/// <returns>字符</returns>
				private static string GetWhiteSpaceCharsFromMatches(MatchCollection matches)
				{
					// Each match is one run of bad characters, and the runs are joined with ", ".
					// Example: matches "#" and "@" give "#, @".
					if (matches == null || matches.Count < 1) { return string.Empty; }
					else
					{
						System.Text.StringBuilder result = new System.Text.StringBuilder();
						foreach (Match item in matches)
						{
							if (result.Length > 0)
							{
								result.AppendFormat(", {0}", item.Value);
								continue;
							}
							result.Append(item.Value);
						}
						return result.ToString();
					}
				}
			}
		}

		internal static class AssignmentRules
		{
			/// <summary>
			/// The two patterns differ only in whether the dot is part of the character class.
			/// </summary>
			internal const string InvalidCharsPattern = @"[!@\#$%\^&\*\+\=\x5B\x5D,\;""'\|\s-\(\)\x7B\x7D]+";
			internal const string InvalidCharsWithDotPattern = @"[!@\#$%\^&\*\+\=\x5B\x5D,\;""'\|\s-\(\)\x7B\x7D\.]+";
		}
	}
}

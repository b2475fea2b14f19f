using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor
{
	/// <summary>
	/// The static helper class for the Visual Studio Extension.
	/// </summary>
	internal static partial class EditorHelper
	{
		/// <summary>
		/// Reads and writes the .sqlobj text: a TelremexData element in the TelremexData namespace,
		/// written without an XML declaration, elements without a prefix.
		/// </summary>
		internal static partial class SqlObjectHelper
		{
			private const string TelremexDataNamespace = "http://www.vendor.example/2013/1/TelremexData";

			/// <summary>
			/// The root name and namespace given here override the attributes the TelremexData type
			/// carries, so reading and writing agree on them.
			/// </summary>
			private static XmlSerializer CreateSerializer()
			{
				return new XmlSerializer(typeof(TelremexData), new XmlRootAttribute("TelremexData") { Namespace = TelremexDataNamespace });
			}

			/// <summary>
			/// Serializes <paramref name="data"/> into text.
			/// </summary>
			/// <returns>0: succeeded; 1: <paramref name="data"/> was <see langword="null"/> (text is empty).</returns>
			internal static int Serialize(TelremexData data, out string text)
			{
				if (data == null)
				{
					text = string.Empty;
					return 1;
				}

				XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces(new XmlQualifiedName[] { new XmlQualifiedName(string.Empty, TelremexDataNamespace) });
				XmlWriterSettings settings = new XmlWriterSettings() { OmitXmlDeclaration = true, Encoding = Encoding.UTF8, Indent = true };
				StringBuilder builder = new StringBuilder();

				using (StringWriter stringWriter = new StringWriter(builder))
				{
					using (XmlWriter writer = XmlWriter.Create(stringWriter, settings))
					{
						CreateSerializer().Serialize(writer, data, namespaces);
					}
				}

				text = builder.ToString();
				return 0;
			}

			/// <summary>
			/// Reads text written by <see cref="Serialize"/>. Empty text (a new, empty file) gives an
			/// empty model.
			/// </summary>
			/// <returns>0: succeeded; 1: the text is not TelremexData XML (data is <see langword="null"/>).</returns>
			internal static int Deserialize(string text, out TelremexData data)
			{
				if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
				{
					data = new TelremexData();
					data.InitializeDatabases();
					data.InitializeSqlDataObjects();
					data.InitializeDiagrams();
					return 0;
				}

				XmlSerializer serializer = CreateSerializer();

				try
				{
					using (XmlReader reader = XmlReader.Create(new StringReader(text)))
					{
						// Another root element, or the TelremexData element in another namespace,
						// is not a model file.
						if (!serializer.CanDeserialize(reader))
						{
							data = null;
							return 1;
						}

						data = (TelremexData)serializer.Deserialize(reader);
						return 0;
					}
				}
				catch (XmlException)
				{
					data = null;
					return 1;
				}
				catch (InvalidOperationException)
				{
					data = null;
					return 1;
				}
			}
		}
	}
}

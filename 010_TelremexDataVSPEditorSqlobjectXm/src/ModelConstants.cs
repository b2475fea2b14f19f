/*
 * Shared string constants for the model: an XML namespace URI and the name "Return".
 */
using System.Xml.Serialization;
namespace Telremex.Data.VSPEditor.SqlobjectXml
{
internal static class ModelConstants
{
    public const string XmlNamespace = "http://www.vendor.example/2013/1/TelremexData";
    public const string ReturnName = "Return";
}
}

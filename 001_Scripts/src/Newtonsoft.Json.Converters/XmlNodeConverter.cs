/*
 * Declares internal XML node contracts: an empty marker interface, and declaration and element
 * interfaces exposing version, encoding, standalone, attribute and namespace-prefix members.
 */
namespace Newtonsoft.Json.Converters
{
	internal interface IXmlNode
	{
	}

	internal interface IXmlDeclaration : IXmlNode
	{
		string Version { get; }
		string Encoding { get; set; }
		string Standalone { get; set; }
	}

	internal interface IXmlElement : IXmlNode
	{
		void SetAttributeNode(IXmlNode attribute);

		string GetPrefixOfNamespace(string namespaceURI);
	}
}

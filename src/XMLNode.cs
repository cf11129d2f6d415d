using System.Collections;

/// <summary>
/// One XML element as a table: "_name" its name, "_text" its text, "@attr" each attribute's value,
/// and each child element name the XMLNodeList of the children of that name, in document order.
/// The document root made by XMLParser has only the child lists.
/// </summary>
public class XMLNode : Hashtable
{
}

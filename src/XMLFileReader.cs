/*
 * Gets XML text from a Resources asset or a supplied TextAsset and hands it to XMLParser.Parse to
 * build a node tree.
 */
using UnityEngine;

public class XMLFileReader : MonoBehaviour
{
	public XMLNode GetXMLFromFile(string _fileName)
	{
		string text = LoadFile(_fileName);

		return XMLParser.Parse(text);
	}

    public XMLNode GetXMLFromTextAsset(TextAsset _asset)
    {
        string text = _asset.text;
        return XMLParser.Parse(text);
    }

	string LoadFile(string _fileName)
	{								
		TextAsset txt =  (TextAsset)Resources.Load(_fileName);		
		// A missing asset logs a warning and returns null, which GetXMLFromFile still passes to
		// the parser.
		if (txt == null) {
			print("warning, asset not found: " + _fileName);			
			return null;
		}
		return txt.text;
	}
}

/*
 * Builds an XMLNode tree from XML text in one forward scan. Text is buffered until the next tag,
 * then added to the innermost open element. A start tag becomes a node holding "_name", "_text"
 * and "@" plus each attribute name, and that node is appended to its parent's XMLNodeList for its
 * name. An end tag pops the stack, and a missing terminator runs to the end of the input.
 */
using System;
using System.Net;
using System.Text;

/// <summary>
/// Reads XML text into XMLNodes. The open elements are kept on an XMLNodeList stack with the
/// document root at the bottom. Comments, declarations and doctypes are skipped; CDATA is kept as
/// text; entities are decoded; an element's text is trimmed.
/// </summary>
public class XMLParser
{
	public static XMLNode Parse(string content)
	{
		XMLNode root = new XMLNode();
		// Null or empty input gives a bare root. Even otherwise, the root carries no "_name" or
		// "_text", only its children by name.
		if (string.IsNullOrEmpty(content))
			return root;

		XMLNodeList stack = new XMLNodeList();
		stack.Push(root);
		StringBuilder text = new StringBuilder();
		int pos = 0;

		while (pos < content.Length)
		{
			if (content[pos] != '<')
			{
				int next = IndexOrEnd(content, "<", pos);
				text.Append(WebUtility.HtmlDecode(content.Substring(pos, next - pos)));
				pos = next;
				continue;
			}

			if (StartsAt(content, pos, "<![CDATA["))
			{
				int end = IndexOrEnd(content, "]]>", pos);
				// Nine characters skip "<![CDATA[". The section's text is kept without entity
				// decoding, and a missing "]]>" takes the rest of the input.
				text.Append(content, pos + 9, Math.Max(0, end - pos - 9));
				pos = end + 3;
				continue;
			}
			if (StartsAt(content, pos, "<!--"))
			{
				pos = IndexOrEnd(content, "-->", pos + 4) + 3;
				continue;
			}
			// Checked after CDATA and comments, because those also start with "<!".
			if (StartsAt(content, pos, "<?") || StartsAt(content, pos, "<!"))
			{
				pos = IndexOrEnd(content, ">", pos) + 1;
				continue;
			}

			// Text buffered since the last tag goes to the innermost open element, so text split
			// by children is joined: "<a>x<b/>y</a>" leaves "xy" in a. Text outside any element is
			// dropped.
			XMLNode current = (XMLNode)stack[stack.Count - 1];
			if (stack.Count > 1)
				current["_text"] = (string)current["_text"] + text.ToString();
			text.Length = 0;

			// End tag: the innermost open element is complete.
			if (StartsAt(content, pos, "</"))
			{
				// The end tag's name is not compared, so it closes whatever element is innermost.
				// An end tag with nothing open is skipped.
				if (stack.Count > 1)
				{
					XMLNode closed = stack.Pop();
					closed["_text"] = ((string)closed["_text"]).Trim();
				}
				pos = IndexOrEnd(content, ">", pos) + 1;
				continue;
			}

			// Start tag: name, attributes, then "/>" or ">".
			pos++;
			XMLNode node = new XMLNode();
			string name = ReadName(content, ref pos);
			node["_name"] = name;
			node["_text"] = "";
			bool open = true;
			while (pos < content.Length)
			{
				char c = content[pos];
				if (char.IsWhiteSpace(c))
				{
					pos++;
				}
				else if (c == '>')
				{
					pos++;
					break;
				}
				else if (c == '/')
				{
					open = false;
					pos = IndexOrEnd(content, ">", pos) + 1;
					break;
				}
				else
				{
					string attribute = ReadName(content, ref pos);
					while (pos < content.Length && (char.IsWhiteSpace(content[pos]) || content[pos] == '='))
						pos++;
					// A stray "=" reads as an empty name, and skipping one character keeps the
					// loop moving.
					if (attribute.Length == 0 || pos >= content.Length)
					{
						pos++;
						continue;
					}
					char quote = content[pos];
					int end = IndexOrEnd(content, quote.ToString(), pos + 1);
					node["@" + attribute] = WebUtility.HtmlDecode(content.Substring(pos + 1, end - pos - 1));
					pos = end + 1;
				}
			}

			// The first child of a name creates its list, and later ones are appended in document
			// order. Only elements that are not self-closed are pushed to collect text and
			// children.
			XMLNodeList siblings = current[name] as XMLNodeList;
			if (siblings == null)
			{
				siblings = new XMLNodeList();
				current[name] = siblings;
			}
			siblings.Add(node);
			if (open)
				stack.Push(node);
		}
		return root;
	}

	static bool StartsAt(string content, int pos, string token)
	{
		return string.CompareOrdinal(content, pos, token, 0, token.Length) == 0;
	}

	static int IndexOrEnd(string content, string token, int from)
	{
		// Callers may pass a start past the end, such as pos + 4 after "<!--", and clamping keeps
		// IndexOf in range. No match returns the length, so callers step off the end.
		int index = content.IndexOf(token, Math.Min(from, content.Length), StringComparison.Ordinal);
		return index < 0 ? content.Length : index;
	}

	static string ReadName(string content, ref int pos)
	{
		int start = pos;
		while (pos < content.Length && !char.IsWhiteSpace(content[pos]) && "/>=".IndexOf(content[pos]) < 0)
			pos++;
		return content.Substring(start, pos - start);
	}
}

using System.Collections;

public class XMLNodeList : ArrayList
{
		// method to pop the last element off
		public XMLNode Pop ()
		{
		// An empty list throws here; check Count before popping.
		XMLNode node = this[this.Count - 1] as XMLNode;
		this.RemoveAt (this.Count - 1);
		return node;
		}
			
		// method to push a designated node on
		public void Push (XMLNode node)
		{
		// The end of the list is the top of the stack, so Pop returns the most recently pushed
		// node.
		this.Add (node);
		}
}

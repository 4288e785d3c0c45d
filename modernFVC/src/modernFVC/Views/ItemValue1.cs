/*
 * Holds one selectable entry: a code, its display text and an optional group XML node.
 */
using System.Xml;

namespace modernFVC.Views
{
	public class ItemValue1
	{
		public string Value { get; set; }
		public string Text { get; set; }
		public XmlNode Group { get; set; }

		public override string ToString()
		{
            return Text;
		}
	}
}

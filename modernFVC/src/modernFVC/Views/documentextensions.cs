/*
 * Extension methods that convert between the DOM XmlDocument and the LINQ to XML XDocument by
 * streaming one into the other through an XmlReader.
 */
using System.Xml;
using System.Xml.Linq;

namespace modernFVC.Views
{
    public static class DocumentExtensions
    {
        public static XmlDocument ToXmlDocument(this XDocument xDocument)
        {
            var xmlDocument = new XmlDocument();
            using (var reader = xDocument.CreateReader())
            {
                xmlDocument.Load(reader);
            }
            return xmlDocument;
        }

        public static XDocument ToXDocument(this XmlDocument xmlDocument)
        {
            using (var nodeReader = new XmlNodeReader(xmlDocument))
            {
                // MoveToContent skips prolog nodes such as the XML declaration, so loading starts
                // at the root element.
                nodeReader.MoveToContent();
                return XDocument.Load(nodeReader);
            }
        }
    }
}

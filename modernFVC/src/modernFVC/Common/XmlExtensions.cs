/*
 * Converts between the System.Xml DOM and LINQ to XML in both directions, for single nodes and for
 * whole documents. Each conversion streams one tree into the other through a writer or a reader.
 * The document conversions also copy the XML declaration across by hand.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace modernFVC.Common
{
    public static class XmlExtensions
    {
        public static XElement GetXElement(this XmlNode node)
        {
            XDocument xDoc = new XDocument();
            using (XmlWriter xmlWriter = xDoc.CreateWriter())
                node.WriteTo(xmlWriter);
            // The using block disposes the writer before Root is read, so the node's content has
            // been flushed into xDoc by then.
            return xDoc.Root;
        }

        public static XmlNode GetXmlNode(this XElement element)
        {
            using (XmlReader xmlReader = element.CreateReader())
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlReader);
                // The whole XmlDocument is returned as the node, not its DocumentElement.
                return xmlDoc;
            }
        }

       public static XDocument GetXDocument(this XmlDocument document)
        {
            XDocument doc = new XDocument();
            using (XmlWriter writer = doc.CreateWriter())
            {
                document.WriteTo(writer);
            }

          
            // Only the first declaration node, if any, is copied.
            var decl = document.ChildNodes.OfType<XmlDeclaration>().FirstOrDefault();
            if (decl != null)
            {
                doc.Declaration = new XDeclaration(decl.Version, decl.Encoding, decl.Standalone);
            }

            return doc;
        }

        public static XmlDocument GetXmlDocument(this XDocument document)
        {
            using (XmlReader reader = document.CreateReader())
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(reader);

                if (document.Declaration != null)
                {
                    var decl = doc.CreateXmlDeclaration(document.Declaration.Version, document.Declaration.Encoding,
                        document.Declaration.Standalone);
                    // The declaration is inserted before the first child so that it leads the
                    // document.
                    doc.InsertBefore(decl, doc.FirstChild);
                }

                return doc;
            }
        }
    }
}

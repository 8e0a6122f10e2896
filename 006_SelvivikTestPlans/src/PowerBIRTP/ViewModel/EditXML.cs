/*
 * Renames repeated sibling element names in an XML string and returns the rewritten document as
 * text. EditXmlText passes each child of the root to RenameNode, which tracks names per parent and
 * has ChangeNode rebuild a duplicate element under its new name. Only the root's grandchildren are
 * compared, per parent; other levels keep their names.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public class EditXml
    {
        public string EditXmlText(string xmlContent)
        {
            var xmlDoc = new XmlDocument();
            // Clearing the resolver stops LoadXml from fetching external DTDs or entities the
            // input refers to.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlContent);
            var root = xmlDoc.DocumentElement;
            var nodes = root.ChildNodes;

            for (var i = 0; i < nodes.Count; i++)
            {
                RenameNode(nodes[i], xmlDoc);
            }

            var sw = new StringWriter();
            var xw = new XmlTextWriter(sw);
            xmlDoc.WriteTo(xw);

            return sw.ToString();
        }

        private void RenameNode(XmlNode Node, XmlDocument xmlDoc)
        {

            // Generated names are added here too, so a later sibling cannot collide with them;
            // siblings a, a, a end up as a, a1, a11.
            var names = new List<string>();

            var childs = Node.ChildNodes;
            for (var i = 0; i < childs.Count; i++)
            {
                var name = childs[i].Name;

                if (!names.Contains(name))
                {
                    names.Add(name);
                }
                else
                {
                    // A repeated name gets "1" appended until it is unique. For example, siblings
                    // a, a, b become a, a1, b.
                    while (names.Contains(name))
                    {
                        name += "1";
                    }
                    var renamed = ChangeNode(childs[i], childs[i].NamespaceURI, name);
                    if (renamed != null)
                    {
                        Node.ReplaceChild(renamed, childs[i]);
                    }
                    names.Add(name);
                }


            }

        }

        private XmlNode ChangeNode(XmlNode node, string namespaceURI, string qualifiedName)
        {
            // Only elements are rebuilt; text, comment and other nodes give null and keep their
            // names.
            if (node.NodeType == XmlNodeType.Element)
            {
                var curElem = (XmlElement)node;
                XmlElement renamed = node.OwnerDocument.CreateElement(qualifiedName, namespaceURI);


                // Removing index 0 each time shrinks the collection, so the loop ends once every
                // attribute has moved.
                while (curElem.HasAttributes)
                {
                    renamed.SetAttributeNode(curElem.RemoveAttributeNode(curElem.Attributes[0]));
                }

                while (curElem.HasChildNodes)
                {
                    // AppendChild detaches FirstChild from its old parent, so this loop ends and
                    // child order is kept.
                    renamed.AppendChild(curElem.FirstChild);
                }

                if (curElem.ParentNode != null)
                {
                    curElem.ParentNode.ReplaceChild(renamed, curElem);
                }

                return renamed;
            }
            return null;

        }
    }

}

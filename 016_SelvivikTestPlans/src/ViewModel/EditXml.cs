using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.IO;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// Makes repeated sibling element names distinct by appending "1" to later repeats.
    /// </summary>
    public class EditXml
    {
        public string EditXmlText(string xmlContent)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver set, loading does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(xmlContent);
            // Get the root element.
            XmlElement elem = doc.DocumentElement;
            // Rename the child nodes, if applicable.
            XmlNodeList elemList = elem.ChildNodes;
            // Only the root's direct children are visited, so renaming reaches just the
            // grandchildren of the root; deeper levels keep their names.
            for (int i = 0; i < elemList.Count; i++)
            {
                RenameNode(elemList[i], doc);
            }
            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);
            doc.WriteTo(xw);
            return sw.ToString();
        }
        /// <summary>
        /// Walks Node's children in order and tracks names already seen. A repeat of "Row" gets "1"
        /// appended until it is unique: a second "Row" becomes "Row1", a third "Row11".
        /// </summary>
        private void RenameNode(XmlNode Node, XmlDocument xmlDoc)
        {
            List<string> NodeList = new List<string>();
            XmlNodeList NodeChildList = Node.ChildNodes;
            for (int i = 0; i < NodeChildList.Count; i++)
            {
                if (NodeChildList[i].NodeType != XmlNodeType.Element)
                    continue;
                string strName = NodeChildList[i].Name;
                if (!NodeList.Contains(strName))
                {
                    NodeList.Add(strName);
                    continue;
                }
                else
                {
                    while (NodeList.Contains(strName))
                        strName = strName + "1";
                    Node.ReplaceChild(ChangeNode(NodeChildList[i], NodeChildList[i].NamespaceURI, strName), NodeChildList[i]);
                    NodeList.Add(strName);
                    continue;
                }

            }
        }

        /// <summary>
        /// Builds a new element with the given name, moves every attribute and child into it, then
        /// swaps it in for the old one. Returns null for nodes that are not elements.
        /// </summary>
        private XmlNode ChangeNode(XmlNode node, string namespaceURI, string qualifiedName)
        {
            if (node.NodeType != XmlNodeType.Element)
                return null;

            XmlElement ele = (XmlElement)node;
            XmlElement root = node.OwnerDocument.CreateElement(qualifiedName, namespaceURI);

            // Attributes are removed and then re-attached rather than copied, so the old element
            // ends up empty.
            while (ele.HasAttributes)
                root.SetAttributeNode(ele.RemoveAttributeNode(ele.Attributes[0]));

            while (ele.HasChildNodes)
                root.AppendChild(ele.FirstChild); /* loop until each child is moved (not copied) into new element */

            if (ele.ParentNode != null)
                ele.ParentNode.ReplaceChild(root, ele); /* replace old element with new element in document */

            return root;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// Edits the XML file after serialization by renaming duplicate nodes
    /// </summary>
    public class EditXml
    {
        /// <summary>
        /// Parses the XML, renames repeated element names among the children of each top-level
        /// child, and returns the result as a string.
        /// </summary>
        public string EditXmlText(string xmlContent)
        {
            //load the input xml
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver means external resources such as DTDs are not fetched while loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlContent);

            //get the child nodes of given xml       
            XmlElement root = xmlDoc.DocumentElement;
            // Only the root's direct children are visited. Duplicates directly under the root, or
            // deeper than one level below it, are left alone.
            XmlNodeList nodeList = root.ChildNodes;
            //change name of nodes
            for (int i = 0; i < nodeList.Count; i++)
            {
                RenameNode(nodeList[i], xmlDoc);
            }
            var sw = new StringWriter();
            var xw = new XmlTextWriter(sw);
            xmlDoc.WriteTo(xw);
            return sw.ToString(); //return the edited xml document
        }

        /// <summary>
        /// Changes the name of duplicate nodes by appending 1 to it
        /// </summary>
        /// <param name="Node">Old Node</param>
        /// <param name="xmlDoc">Document containing old and new node</param>
        private void RenameNode(XmlNode Node, XmlDocument xmlDoc)
        {
            //get the node list of the node passed as parameter
            List<String> nodesconsidered = new List<string>();
            XmlNodeList nodeList = Node.ChildNodes;
            //check for duplicates of every child node
            for (var i = 0; i < nodeList.Count; i++)
            {
                //only elements can be renamed
                if (nodeList[i].NodeType != XmlNodeType.Element)
                    continue;
                //get the node name
                var nodeName = nodeList[i].Name;
                //add node to list if not added yet
                if (!nodesconsidered.Contains(nodeName))
                {
                    nodesconsidered.Add(nodeName);
                }
                else//rename the node if it is already added in list
                {
                    while (nodesconsidered.Contains(nodeName))
                        nodeName = nodeName + "1";
                    Node.ReplaceChild(ChangeNode(nodeList[i], nodeList[i].NamespaceURI, nodeName), nodeList[i]);// changing the element name 
                    nodesconsidered.Add(nodeName); //add the renamed node to list
                }
            }
        }

        /// <summary>
        /// Change the element name with a new node element name
        /// </summary>
        /// <param name="node">old node</param>
        /// <param name="qualifiedName">new name to be renamed</param>
        /// <returns>node with new name</returns>
        private XmlNode ChangeNode(XmlNode node, string namespaceURI, String qualifiedName)
        {
            // Only elements can be renamed here. Any other node type returns null.
            if (node.NodeType != XmlNodeType.Element)
                return null;

            XmlElement oldElement, newElement;
            XmlNode parent;

            oldElement = (XmlElement)node;

            newElement =
                  node.OwnerDocument.CreateElement(qualifiedName, namespaceURI);
            parent = oldElement.ParentNode;

            // Attributes are moved, not copied: each one is removed from the old element before it
            // is set on the new one.
            while (oldElement.HasAttributes)
            {
                newElement.SetAttributeNode(oldElement.RemoveAttributeNode(oldElement.Attributes[0]));
            }
            // AppendChild moves each child, so the loop ends once the old element is empty and
            // child order is kept.
            while (oldElement.HasChildNodes)
            {
                newElement.AppendChild(oldElement.FirstChild);
            }
            // The new element takes the old one's position in its parent. A detached node is just
            // returned.
            if (parent != null)
            {
                parent.ReplaceChild(newElement, oldElement);
            }
            return newElement;
        }


    }
}

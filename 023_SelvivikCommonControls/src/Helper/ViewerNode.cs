using System;
using System.Collections.Generic;
using System.Xml;

namespace Selvivik.Common.Helper
{
    /// <summary>
    /// The kind of a node in an XML tree view. Every child that is not an element (text,
    /// white space, comments, CDATA, processing instructions) is Text; the tree views leave it out.
    /// The views name the same kinds under the other names listed here.
    /// </summary>
    public enum NodeType
    {
        Element,
        Attribute,
        Text,
        Node = Element,
        WhiteSpace = Text,
        Namespace = Text,
        Container = Text
    }

    /// <summary>
    /// The kind of an attribute: an ordinary one, or a namespace declaration (xmlns, xmlns:p).
    /// Elements and text are General. The views name General under the other names listed here.
    /// </summary>
    public enum AttributeType
    {
        General,
        xmlns,
        Normal = General,
        Column = General,
        Serialized = General
    }

    /// <summary>
    /// One node of an XML document as shown in a tree: an element with its attributes and child
    /// nodes, an attribute, or a text node. Paths are built from local names ("/Orders/Order",
    /// "/Orders/Order/@Id").
    /// </summary>
    public class ViewerNode
    {
        public ViewerNode _parent;

        public NodeType NodeType { get; private set; }

        public AttributeType AttributeType { get; private set; }

        public string LocalName { get; private set; }

        /// <summary>The XPath of the element that holds this node; empty for the root.</summary>
        public string Parent_Path { get; private set; }

        public string XPath { get; private set; }

        public List<ViewerNode> Attributes { get; private set; }

        public List<ViewerNode> ChildNodes { get; private set; }

        private readonly XmlNode _node;

        private readonly string _value;

        public ViewerNode(XmlNode node, ViewerNode parent)
        {
            _node = node;
            _parent = parent;
            LocalName = node.LocalName;
            Parent_Path = parent == null ? string.Empty : parent.XPath;
            Attributes = new List<ViewerNode>();
            ChildNodes = new List<ViewerNode>();

            if (node.NodeType == XmlNodeType.Element)
            {
                NodeType = NodeType.Element;
                XPath = Parent_Path + "/" + LocalName;
                bool textOnly = true;
                foreach (XmlNode child in node.ChildNodes)
                {
                    textOnly &= child.NodeType != XmlNodeType.Element;
                    ChildNodes.Add(new ViewerNode(child, this));
                }
                if (textOnly && node.InnerText.Trim().Length > 0)
                {
                    _value = node.InnerText.Trim();
                }
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    Attributes.Add(new ViewerNode(attribute, this));
                }
            }
            else if (node.NodeType == XmlNodeType.Attribute)
            {
                NodeType = NodeType.Attribute;
                XPath = Parent_Path + "/@" + LocalName;
                _value = node.Value;
                if (node.Prefix == "xmlns" || node.Name == "xmlns")
                {
                    AttributeType = AttributeType.xmlns;
                }
            }
            else
            {
                NodeType = NodeType.Text;
                XPath = Parent_Path + "/text()";
                _value = node.Value;
            }
        }

        /// <summary>The tree item's header: the local name, followed by the value where there is one.</summary>
        public override string ToString()
        {
            return _value == null ? LocalName : LocalName + ": " + _value;
        }

        /// <summary>The tree item's tool tip: the qualified name, its namespace and its XPath.</summary>
        public string ToDetailsString()
        {
            string details = _node.Name;
            if (!string.IsNullOrEmpty(_node.NamespaceURI))
            {
                details += Environment.NewLine + "Namespace: " + _node.NamespaceURI;
            }
            return details + Environment.NewLine + "XPath: " + XPath;
        }
    }
}

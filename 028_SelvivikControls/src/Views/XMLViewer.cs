/*
 * Renders an XmlDocument as a read-only WPF tree. Assigning xmlDocument rebuilds the tree from the
 * root element by recursing through CreateItem.
 */
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Xml;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Shows an XML document as a tree: one expandable node per element, headed by its tag and
    /// attributes, with text, CDATA and comment content as leaves.
    /// </summary>
    public class XMLViewer : UserControl
    {
        private readonly TreeView _tree = new TreeView();
        private XmlDocument _xmlDocument;

        public XMLViewer()
        {
            Content = _tree;
        }

        /// <summary>
        /// Each assignment clears the previous tree first. A null document, or one without a root
        /// element, leaves the tree empty.
        /// </summary>
        public XmlDocument xmlDocument
        {
            get { return _xmlDocument; }
            set
            {
                _xmlDocument = value;
                _tree.Items.Clear();
                if (value?.DocumentElement != null)
                    _tree.Items.Add(CreateItem(value.DocumentElement));
            }
        }

        private static TreeViewItem CreateItem(XmlNode node)
        {
            // Text, CDATA and comment nodes become leaves whose header is the node's Value.
            if (!(node is XmlElement element))
                return new TreeViewItem { Header = node.Value };
            // Builds an opening-tag header such as <item id="3" name="a"> from the element name
            // and its attributes in document order.
            var header = new StringBuilder("<").Append(element.Name);
            foreach (XmlAttribute attribute in element.Attributes)
                header.Append(' ').Append(attribute.Name).Append("=\"").Append(attribute.Value).Append('"');
            var item = new TreeViewItem { Header = header.Append('>').ToString(), IsExpanded = true };
            // Whitespace nodes, processing instructions and other node kinds fail this filter and
            // are not shown.
            foreach (XmlNode child in element.ChildNodes.Cast<XmlNode>().Where(c => c is XmlElement || c is XmlText || c is XmlCDataSection || c is XmlComment))
                item.Items.Add(CreateItem(child));
            return item;
        }
    }
}

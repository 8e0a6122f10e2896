/*
 * Shows an XmlDocument in two ways and lets the user query it with XPath. Setting xmlDocument
 * fills xTree1 with a tree of ViewerNode items and renders the XML in the xmlViewer browser
 * through an XSLT file. Selecting a tree item copies its XPath into txtXPath. The query button
 * runs the text from txtXPathQuery against the document and lists the hits in trvXpathResult. The
 * constructor can silence browser script errors, depending on the HideScriptErrors setting.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Xsl;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
	/// <summary>
	/// Interaction logic for ViewSchemaWindow.xaml
	/// </summary>
	public partial class ViewSchemaWindow : System.Windows.Window
	{
		private System.Xml.XmlDocument _xmldocument;
		/// <summary>
		/// The setter rebuilds both views, but only when the document's OuterXml is not empty.
		/// </summary>
		public System.Xml.XmlDocument xmlDocument
		{
			get { return _xmldocument; }
			set
			{
				_xmldocument = value;
				if (!string.IsNullOrEmpty(_xmldocument.OuterXml))
				{
					BuildTreeView();
					BuildXML(_xmldocument.OuterXml);
				}
			}
		}

		/// <summary>
		/// Clears xTree1, wraps the document element in a root ViewerNode with no parent and builds
		/// the tree from it. It then expands the first top-level item.
		/// </summary>
		private void BuildTreeView()
		{
			this.xTree1.Items.Clear();
			ViewerNode rootNode = new ViewerNode(xmlDocument.DocumentElement, null);
			BuildTreeView(this.xTree1, rootNode, null);
			((RadTreeViewItem)xTree1.Items[0]).IsExpanded = true;
		}

		/// <summary>
		/// Recursively turns a ViewerNode into a RadTreeViewItem. Whitespace nodes are skipped.
		/// Attributes appear in brown only when their AttributeType is General, and any other
		/// attribute is dropped. Each item's Tag keeps its ViewerNode so that xTree1_Selected can
		/// read its XPath. Attributes are added before child nodes, so they are listed first under
		/// their element. An item with no parent goes into trv.Items and any other item goes under
		/// its parent.
		/// </summary>
		private void BuildTreeView(RadTreeView trv, ViewerNode vNode, RadTreeViewItem parentNode)
		{
			if (vNode.NodeType == NodeType.WhiteSpace)
			{
				return;
			}
			else
			{
				RadTreeViewItem rootItem = null;
				if (vNode.NodeType == NodeType.Attribute)
				{
					if (vNode.AttributeType == AttributeType.General)
					{
						rootItem = new RadTreeViewItem();
						rootItem.Header = vNode.ToString();
						rootItem.Foreground = new SolidColorBrush(Colors.Brown);
						rootItem.ToolTip = vNode.ToDetailsString();
					}
					else
					{
						return;
					}
				}
				else if (vNode.NodeType == NodeType.Element)
				{
					rootItem = new RadTreeViewItem();
					rootItem.Header = vNode.ToString();
					rootItem.ToolTip = vNode.ToDetailsString();
				}
				
				rootItem.Tag = vNode;

				for (int i = 0; i < vNode.Attributes.Count; i++)
				{
					BuildTreeView(trv, vNode.Attributes[i], rootItem);
				}

				for (int j = 0; j < vNode.ChildNodes.Count; j++)
				{
					BuildTreeView(trv, vNode.ChildNodes[j], rootItem);
				}

				if (parentNode == null)
				{
					trv.Items.Add(rootItem);
				}
				else
				{
					parentNode.Items.Add(rootItem);
				}
			}
		}

		/// <summary>
		/// Reads the ViewerNode stored in the selected item's Tag and shows its XPath in txtXPath.
		/// </summary>
		private void xTree1_Selected(object sender, Telerik.Windows.RadRoutedEventArgs e)
		{
			if (e.Source != null && e.OriginalSource != null)
			{
				RadTreeViewItem item = (RadTreeViewItem)e.OriginalSource;
				ViewerNode node = (ViewerNode)item.Tag;
                this.txtXPath.Text = node.XPath;
            }
		}

		/// <summary>
		/// Looks for xslForXML/defaults.xsl under the executing directory. If the file exists, the
		/// XML is transformed into a memory stream and shown in xmlViewer. If it is missing, only a
		/// warning is logged and the browser is left as it was.
		/// </summary>
		private void BuildXML(string xmlContent)
		{
			string exeDir = ConfigurationHelper.ExecutingDirectory;
			string xslFolder = System.IO.Path.Combine(exeDir, "xslForXML");
			string xslFile = System.IO.Path.Combine(xslFolder, "defaults.xsl").ToString();

			XslCompiledTransform transform = new XslCompiledTransform();
			if (File.Exists(xslFile))
			{
				transform.Load(xslFile);

				StringReader strreader = new StringReader(xmlContent);
				System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(strreader);

				MemoryStream stream = new MemoryStream();
				transform.Transform(xmlReader, null, stream);
				// The transform leaves the stream positioned at its end, so it is rewound to make
				// NavigateToStream read the output from the start.
				stream.Position = 0;

				this.xmlViewer.NavigateToStream(stream);
				this.xmlViewer.Margin = new System.Windows.Thickness(5);
			}
			else
			{
				Logger4Net.Write(LogLevel.Warn, "defaultss.xsl not found.");
			}
		}

		/// <summary>
		/// Uses reflection to reach the WebBrowser's non-public _axIWebBrowser2 COM object and set
		/// its Silent property. If the field does not exist, nothing happens. If the COM object has
		/// not been created yet, the method hooks Loaded and tries again then.
		/// </summary>
		public void HideScriptErrors(System.Windows.Controls.WebBrowser webBrowser, bool hide)
		{
			var fiComWebBrowser = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			if (fiComWebBrowser == null) return;
			var objComWebBrowser = fiComWebBrowser.GetValue(webBrowser);
			if (objComWebBrowser == null)
			{
				webBrowser.Loaded += (o, s) => HideScriptErrors(webBrowser, hide);
				return;
			}
			objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
		}
		/// <summary>
		/// The setting must parse as a bool; bool.TryParse leaves hideErrors false for anything
		/// that is not "true" or "false".
		/// </summary>
		public ViewSchemaWindow()
		{
			InitializeComponent();

			bool hideErrors = false;
			bool.TryParse(ConfigSharedData.Instance.ConfigSettings["HideScriptErrors"].ToString(), out hideErrors);
			if (hideErrors)
			{
				HideScriptErrors(this.xmlViewer, true);
			}
		}

		/// <summary>
		/// Adds one result item for each node the iterator yields. A text node shows as "Result:
		/// value" and an attribute as "name: value", both in brown. An element is reparsed into its
		/// own document and added as a full tree through BuildTreeView. Other node types add
		/// nothing. A null or empty iterator adds a single "Nothing found." item.
		/// </summary>
		private void DisplayNavigator(System.Xml.XPath.XPathNodeIterator xpi)
		{
			if (xpi != null && xpi.Count > 0)
			{
				while (xpi.MoveNext())
				{
					if (xpi.Current.NodeType == System.Xml.XPath.XPathNodeType.Text)
					{
						TreeViewItem rootItem = new TreeViewItem();
						rootItem.Header = "Result: " + xpi.Current.Value;
						rootItem.Foreground = new SolidColorBrush(Colors.Brown);
						rootItem.ToolTip = rootItem.Header;
						this.trvXpathResult.Items.Add(rootItem);
					}
					else if (xpi.Current.NodeType == System.Xml.XPath.XPathNodeType.Attribute)
					{
						TreeViewItem rootItem = new TreeViewItem();
						rootItem.Header = xpi.Current.Name + ": " + xpi.Current.Value;
						rootItem.Foreground = new SolidColorBrush(Colors.Brown);
						rootItem.ToolTip = rootItem.Header;
						this.trvXpathResult.Items.Add(rootItem);
					}
					else if (xpi.Current.NodeType == System.Xml.XPath.XPathNodeType.Element)
					{
						System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
						doc.LoadXml(xpi.Current.OuterXml);
						ViewerNode rootNode = new ViewerNode(doc.DocumentElement, null);
						BuildTreeView(this.trvXpathResult, rootNode, null);
					}
				}
			}
			else
			{
				TreeViewItem rootItem = new TreeViewItem();
				rootItem.Header = "Nothing found.";
				this.trvXpathResult.Items.Add(rootItem);
			}
		}
		/// <summary>
		/// Does nothing until xmlDocument is set. The namespaces in scope at the first element are
		/// copied into a namespace manager, so prefixed names in a query resolve.
		/// </summary>
		private void RadButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.xmlDocument != null)
			{
				System.Xml.XPath.XPathNavigator nav = this.xmlDocument.CreateNavigator();
				nav.MoveToFollowing(System.Xml.XPath.XPathNodeType.Element);
				var nsMap = nav.GetNamespacesInScope(System.Xml.XmlNamespaceScope.All);
				var nameMap = new System.Xml.XmlNamespaceManager(this.xmlDocument.NameTable);
				foreach (var item in nsMap)
				{
					nameMap.AddNamespace(item.Key, item.Value);
				}
				// The first navigator was moved to an element, so a fresh one makes queries start
				// from the document root.
				nav = this.xmlDocument.CreateNavigator();
				this.trvXpathResult.Items.Clear();
				string queryPath = this.txtXPathQuery.Text;
				// If the user has selected part of the query box, only the selection is run.
				if (this.txtXPathQuery.SelectionLength > 0)
				{
					queryPath = this.txtXPathQuery.SelectedText;
				}                
                try
                {
                    System.Xml.XPath.XPathNodeIterator nodeIterator = nav.Select(queryPath, nameMap);
                    DisplayNavigator(nodeIterator);
                }
                catch (System.Xml.XPath.XPathException)
                {
                    try
                    {
                        var result = nav.Evaluate(queryPath, nameMap);
                        // Evaluate can still return a node iterator, detected here by its type
                        // name, and that is listed like a normal selection.
                        if (result.GetType().Name == "XPathSelectionIterator")
                        {
                            var it = result as System.Xml.XPath.XPathNodeIterator;
                            DisplayNavigator(it);
                        }
                        else
                        {
                            TreeViewItem rootItem = new TreeViewItem();
                            rootItem.Header = "Result: " + result.ToString();
                            rootItem.Foreground = new SolidColorBrush(Colors.Brown);
                            rootItem.ToolTip = rootItem.Header;
                            this.trvXpathResult.Items.Add(rootItem);
                        }                
                    }
                    catch (Exception ex)
                    {
                        TreeViewItem rootItem = new TreeViewItem();
                        rootItem.Header = "Error: " + ex.Message.ToString();
                        rootItem.Foreground = new SolidColorBrush(Colors.Red);
                        rootItem.ToolTip = ex.Message;
                        this.trvXpathResult.Items.Add(rootItem);
                    }
                }
                catch (Exception ex)
                {
                    TreeViewItem rootItem = new TreeViewItem();
                    rootItem.Header = "Error: " + ex.Message.ToString();
                    rootItem.Foreground = new SolidColorBrush(Colors.Red);
                    rootItem.ToolTip = ex.Message;
                    this.trvXpathResult.Items.Add(rootItem);
                }			
            }
		}
	}
}

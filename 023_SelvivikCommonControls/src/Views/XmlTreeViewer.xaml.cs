using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.ViewModel;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using System.Xml.Xsl;
using Telerik.Windows;
using Telerik.Windows.Controls;
namespace Selvivik.CommonControls.Views
{
	public partial class XmlTreeViewer : UserControl
	{
		public XmlTreeViewModel ViewModel;
		private XmlDocument _xmldocument;
		public XmlDocument xmlDocument
		{
			get
			{
				return this._xmldocument;
			}
			set
			{
				this._xmldocument = value;
				bool flag = !string.IsNullOrEmpty(this._xmldocument.OuterXml);
				if (flag)
				{
					this.BuildXML();
				}
			}
		}
		private void BuildXML()
		{
			this.BuildTreeView();
			this.ViewModel.xmlDocument = this.xmlDocument;
			this.BuildXmlView();
		}
		private void BuildTreeView()
		{
			this.xTree1.Items.Clear();
			ViewerNode vNode = new ViewerNode(this.xmlDocument.DocumentElement, null);
			this.BuildTreeView(this.xTree1, vNode, null);
			((RadTreeViewItem)this.xTree1.Items[0]).IsExpanded = true;
		}
		private void DisplayXml()
		{
			string outerXml = this.xmlDocument.OuterXml;
			string path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "xslForXML");
			string text = Path.Combine(path, "defaults.xsl").ToString();
			XslCompiledTransform transform = new XslCompiledTransform();
			bool flag = File.Exists(text);
			if (flag)
			{
				transform.Load(text);
				StringReader input = new StringReader(outerXml);
				XmlReader xmlReader = XmlReader.Create(input);
				MemoryStream memoryStream = new MemoryStream();
				transform.Transform(xmlReader, null, memoryStream);
				memoryStream.Position = 0L;
				this.xmlViewer.NavigateToStream(memoryStream);
				this.xmlViewer.Margin = new Thickness(5.0);
			}
		}
		private void BuildXmlView()
		{
			string text = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
			bool flag = !Directory.Exists(text);
			if (flag)
			{
				Directory.CreateDirectory(text);
			}
			string path = Path.Combine(text, Guid.NewGuid() + ".xml").ToString();
			this.xmlDocument.Save(path);
			this.DisplayXml();
		}
		private void BuildTreeView(RadTreeView trv, ViewerNode vNode, RadTreeViewItem parentNode)
		{
			bool flag = vNode.NodeType == NodeType.Text;
			if (!flag)
			{
				RadTreeViewItem radTreeViewItem = null;
				bool flag2 = vNode.NodeType == NodeType.Attribute;
				if (flag2)
				{
					bool flag3 = vNode.AttributeType > AttributeType.xmlns;
					if (flag3)
					{
						return;
					}
					radTreeViewItem = new RadTreeViewItem();
					radTreeViewItem.Header = vNode.ToString();
					radTreeViewItem.Foreground = new SolidColorBrush(Colors.Brown);
					radTreeViewItem.ToolTip = vNode.ToDetailsString();
				}
				else
				{
					bool flag4 = vNode.NodeType == NodeType.Element;
					if (flag4)
					{
						radTreeViewItem = new RadTreeViewItem();
						radTreeViewItem.Header = vNode.ToString();
						radTreeViewItem.ToolTip = vNode.ToDetailsString();
					}
				}
				radTreeViewItem.Tag = vNode;
				for (int i = 0; i < vNode.Attributes.Count; i++)
				{
					this.BuildTreeView(trv, vNode.Attributes[i], radTreeViewItem);
				}
				for (int j = 0; j < vNode.ChildNodes.Count; j++)
				{
					this.BuildTreeView(trv, vNode.ChildNodes[j], radTreeViewItem);
				}
				bool flag5 = parentNode == null;
				if (flag5)
				{
					trv.Items.Add(radTreeViewItem);
				}
				else
				{
					parentNode.Items.Add(radTreeViewItem);
				}
			}
		}
		public XmlTreeViewer()
		{
			this.InitializeComponent();
			this.ViewModel = new XmlTreeViewModel();
			base.DataContext = this.ViewModel;
		}
		private void xTree1_Selected(object sender, RadRoutedEventArgs e)
		{
			bool flag = e.Source != null && e.OriginalSource != null;
			if (flag)
			{
				RadTreeViewItem radTreeViewItem = (RadTreeViewItem)e.OriginalSource;
				ViewerNode viewerNode = (ViewerNode)radTreeViewItem.Tag;
				this.txtXPath.Text = viewerNode.XPath;
			}
		}
	}
}

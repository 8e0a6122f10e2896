/*
 * Renders an XmlDocument as formatted output in a WinForms WebBrowser. Assigning xmlDocument saves
 * the document to a new file in the application's TEMP folder, then transforms it with a
 * pretty-print XSL stylesheet and hands the result to ContentControl as a stream. The browser is
 * created with the view model, so a host can show ContentControl before any document is set.
 */
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.IO;
using System.Windows.Media;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Selvivik.CommonControls.ViewModel
{

    public class XmlTreeViewModel : SelvivikViewModelBase
    {
        private FileInfo _currentFile;

        private ViewerNode _rootNode;

        private ViewerNode _selectedNode;

        private XPathNavigator _syntaxCheckXNav;

        private FileSystemWatcher _watcher;

        private System.Windows.Media.Color _xpathTextColor;

        private System.Windows.Forms.TreeNode _contextNode;

        private XmlDocument _xmldocument;
        private System.Windows.Forms.WebBrowser _contentControl = new System.Windows.Forms.WebBrowser();

        private XmlDocument _syntaxCheckDoc = new XmlDocument();

        private delegate void UpdateDelegate();
        private delegate void UpdateTabIndexDelegate(int index);

        private delegate void UpdateWithStringDelegate(string value);

        public System.Windows.Forms.WebBrowser ContentControl
        {
            get
            {
                return this._contentControl;
            }
            set
            {
                this._contentControl = value;
                base.OnPropertyChanged<System.Windows.Forms.WebBrowser>(() => this.ContentControl);
            }
        }

        public XmlDocument xmlDocument
        {
            get
            {
                return this._xmldocument;
            }
            set
            {
                // No change notification is raised here; assigning a document triggers the save
                // and render at once, on the calling thread.
                this._xmldocument = value;
                this.BuildXML();
            }
        }

        public XmlTreeViewModel()
        {
        }

        private void DisplayXml()
        {
            string strXML = this.xmlDocument.OuterXml;

            String workingDir = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "xslForXML");
            string xslSource = System.IO.Path.Combine(workingDir, "xml-pretty-print.xsl").ToString();

            XslCompiledTransform myXslTrans = new XslCompiledTransform();
            // The stylesheet is loaded from the xslForXML folder under the executing directory on
            // each render.
            myXslTrans.Load(xslSource);

            StringReader reader = new StringReader(strXML);

            XmlReader xr = XmlReader.Create(reader);



            MemoryStream XMLStream = new MemoryStream();
            myXslTrans.Transform(xr, null, XMLStream);
            // Rewinding is needed because Transform leaves the position at the end, and the
            // browser would otherwise read nothing.
            XMLStream.Position = 0;
            this.ContentControl.DocumentStream = XMLStream;
        }

        private void BuildXmlView()
        {
            String folder = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // A fresh GUID names each save, so every assignment writes a separate file rather than
            // overwriting the previous one.
            string fileName = System.IO.Path.Combine(folder, Guid.NewGuid()+".xml").ToString();
            xmlDocument.Save(fileName);
            // Rendering reads the in-memory document, not the file just saved.
            this.DisplayXml();      
        }

        private void BuildXML()
        {
            this.BuildXmlView();
        }
    }

}

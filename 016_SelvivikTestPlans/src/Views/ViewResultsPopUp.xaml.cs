/*
 * Popup that lists results from an XML string in a grid, and whose Close button closes it.
 * SetDataContext must be called after construction, or the grid stays empty.
 */
using System.Data;
using System.IO;
using System.Windows;
using System.Xml;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for ViewResultsPopUp.xaml
    /// </summary>
    public partial class ViewResultsPopUp : Window
    {
        public ViewResultsPopUp()
        {
            InitializeComponent();
            // With the main window as owner, the popup stays above it and minimizes with it.
            Owner = Application.Current.MainWindow;
        }

        public void SetDataContext(string Xml)
        {
            DataSet dataresults = new DataSet();
            XmlReaderSettings xmlSettings = new XmlReaderSettings();
            // A null resolver keeps external references in the XML from being fetched.
            xmlSettings.XmlResolver = null;
            xmlSettings.ProhibitDtd = false;
            xmlSettings.DtdProcessing = DtdProcessing.Parse;
            // Entity expansion beyond 1024 characters makes the read throw an XmlException.
            xmlSettings.MaxCharactersFromEntities = 1024;
            XmlReader xmlReader = XmlReader.Create(new StringReader(Xml), xmlSettings);
            dataresults.ReadXml(xmlReader);
            // Only the first table is shown; if the XML yields no tables, the grid keeps its
            // previous contents.
            if (dataresults.Tables.Count > 0)
            {
                dgDifferences.ItemsSource = dataresults.Tables[0].DefaultView;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


    }
}

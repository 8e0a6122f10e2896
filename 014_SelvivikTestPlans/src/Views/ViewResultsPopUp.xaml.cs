/*
 * Popup window, owned by the application's main window, that shows an XML string as a table:
 * SetDataContext parses the XML into a DataSet and binds its first table to the dgDifferences
 * grid.
 */
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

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
            Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// Only the first table is bound; if the XML yields no tables, the grid keeps its previous
        /// ItemsSource.
        /// </summary>
        public void SetDataContext(string Xml)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
            settings.ProhibitDtd = false;
            settings.MaxCharactersFromEntities = 1024;
            DataSet ds = new DataSet();
            using (var xreader = XmlReader.Create(new StringReader(Xml), settings))
                ds.ReadXml(xreader);

            if (ds.Tables.Count > 0)
                dgDifferences.ItemsSource = ds.Tables[0].DefaultView;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Admin page "Config Settings" (and the Application Settings tab): the settings the start read
    /// from the program's settings file, their values edited in place and written back to that file.
    /// </summary>
    public partial class ConfigEditor : UserControl, IView
    {
        private const string SettingsFile = "Selvivik.BusinessIntelligence.exe.config";

        public ConfigEditor()
        {
            InitializeComponent();
            CustomProperty properties = ConfigSharedData.Instance.Properties_Collection;
            if (properties != null)
                settingsGrid.ItemsSource = properties.ToList();
        }

        public IViewModel DataSource
        {
            get { return DataContext as IViewModel; }
            set { DataContext = value; }
        }

        public void InitializeViewSource()
        {
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
        }

        /// <summary>
        /// Each edited value is written to the value attribute of its key under BISettings; keys the file
        /// does not hold are left out. The program reads the file at its next start.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                settingsGrid.CommitEdit(DataGridEditingUnit.Row, true);
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFile);
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(file);
                foreach (CustomProperty.Entry entry in ConfigSharedData.Instance.Properties_Collection)
                {
                    foreach (XmlElement node in doc.SelectNodes("configuration/BIValidatorConfiguration/BISettings/add"))
                    {
                        if (node.GetAttribute("key") == entry.Name)
                            node.SetAttribute("value", Convert.ToString(entry.Value));
                    }
                }
                doc.Save(file);
                message.Foreground = Brushes.Blue;
                message.Text = "Settings saved. They take effect when the program starts again.";
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                message.Foreground = Brushes.Red;
                message.Text = ex.Message;
            }
        }
    }
}

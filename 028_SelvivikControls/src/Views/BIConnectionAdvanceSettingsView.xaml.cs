/*
 * Code-behind for the connection's advanced settings panel, whose Test and Save buttons forward to
 * commands on the view model set as DataContext, and whose Close button collapses the containing
 * expander.
 */
using Selvivik.Controls.ViewModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Entities;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for BIConnectionAdvanceSettingsView.xaml
    /// </summary>
    public partial class BIConnectionAdvanceSettingsView : UserControl
    {
        public BIConnectionAdvanceSettingsView()
        {
            InitializeComponent();
            this.Loaded += BIConnectionAdvanceSettingsView_Loaded;
        }

        private void BIConnectionAdvanceSettingsView_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// The DataContext must be a BIConnectionViewModel_New; any other type makes the cast
        /// throw, and a null DataContext throws on the command access.
        /// </summary>
        private void Test_Click(object sender, RoutedEventArgs e)
        {
            ((BIConnectionViewModel_New)DataContext).TestApiCommand.Execute("");
        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            ((BIConnectionViewModel_New)DataContext).SaveConnectionCommand.Execute("");
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The settings are shown in the connection page's expander, which Close folds.
            Expander expander = this.Parent as Expander;
            // When the parent is not an Expander, Close does nothing.
            if (expander != null)
                expander.IsExpanded = false;
        }
    }
}

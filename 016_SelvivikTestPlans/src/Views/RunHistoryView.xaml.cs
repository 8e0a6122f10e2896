/*
 * Code-behind for the run history user control: the constructor loads the XAML-defined layout, and
 * the grid's data-loading handler makes no changes to the data being loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for RunHistoryView.xaml
    /// </summary>
    public partial class RunHistoryView : UserControl
    {

        public RunHistoryView()
        {
            InitializeComponent();
        }

        private void grid_RunHistoryDetails_DataLoading(object sender, GridViewDataLoadingEventArgs e)
        {
        }
        
    }

}

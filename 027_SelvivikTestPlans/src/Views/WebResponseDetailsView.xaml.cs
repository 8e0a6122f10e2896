/*
 * Code-behind for a user control whose constructor only loads its XAML content and adds no logic.
 */
using Selvivik.TestPlans.ViewModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace Selvivik.TestPlans.Views
{
    public partial class WebResponseDetailsView : UserControl
    {
        public WebResponseDetailsView()
        {
            InitializeComponent();
            
        }
    }
}

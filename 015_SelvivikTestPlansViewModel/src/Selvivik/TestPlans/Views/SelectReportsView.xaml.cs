using System.Windows.Controls;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// The report plan's reports (its test cases), with the save, run and properties commands.
    /// </summary>
    public partial class SelectReportsView : UserControl
    {
        public SelectReportsView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// The report test plan's screen: the wizard's steps, and under them the view of the selected step.
    /// </summary>
    public partial class BIReportView : UserControl
    {
        public BIReportView()
        {
            InitializeComponent();
        }
    }
}

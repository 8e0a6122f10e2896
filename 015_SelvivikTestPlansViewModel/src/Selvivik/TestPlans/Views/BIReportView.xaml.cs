using System.Windows.Controls;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// The report test plan's screen: a bar of its steps, and under it the screen of the chosen step.
    /// </summary>
    public partial class BIReportView : UserControl
    {
        public BIReportView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.Views
{
    /// <summary>
    /// The data compare plan's view: its menu, the step tabs and the current step's view.
    /// </summary>
    public partial class BIDataCompareView : UserControl
    {
        public BIDataCompareView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF user control whose only logic is loading its XAML-defined content in the
 * constructor.
 */
using System.Windows.Controls;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.Views
{
    /// <summary>
    /// Interaction logic for FunctionalTestPlanWizardView.xaml
    /// </summary>
    public partial class FunctionalTestPlanWizardView : UserControl
    {
        #region Constructors

        public FunctionalTestPlanWizardView()
        {
            InitializeComponent();
        }

        #endregion
    }
}

/*
 * Code-behind for a user control whose DataContext is a BIRuleViewModel. InitializeViewSource
 * creates that model and makes it the DataContext, and SetCurrentStep then hands it the wizard
 * step. SetCurrentStep has no effect until InitializeViewSource (or a direct DataSource
 * assignment) has run.
 */
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.TestPlans.Rules.ViewModel;

namespace Selvivik.TestPlans.Rules.Views
{
    /// <summary>
    /// Interaction logic for BIRuleView.xaml
    /// </summary>
    public partial class BIRuleView : UserControl
    {
        public BIRuleView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns DataContext only when it implements IViewModel, otherwise null. The setter
        /// accepts any IViewModel, null included.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (DataContext != null && DataContext is IViewModel)
                {
                    return (IViewModel)DataContext;
                }
                return null;
            }
            set 
            {
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            BIRuleViewModel viewmodel = new BIRuleViewModel();
            this.DataSource = viewmodel;
        }
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null)
            {
                if (DataSource != null)
                {
                    // The cast assumes the DataContext is a BIRuleViewModel. Any other IViewModel
                    // there throws an InvalidCastException.
                    BIRuleViewModel viewmodel = (BIRuleViewModel)DataSource;
                    viewmodel.CurrentStep = currentStep;
                }
            }
        }
    }
}

/*
 * A WPF user control that holds a SubjectAreaViewModel as its DataContext and exposes it through
 * IView. It passes progress steps to the view model, and when a checkbox is checked it asks the
 * view model to refresh its counts.
 */
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.TestPlans.View
{
    /// <summary>
    /// Interaction logic for SubjectAreaView.xaml
    /// </summary>
    public partial class SubjectAreaView : System.Windows.Controls.UserControl, IView
    {
        #region . CTS .
        public SubjectAreaView()
        {
            InitializeComponent();
        }

        #endregion

        #region . IView .

        public IViewModel DataSource
        {
            get
            {
                // Returns null whenever the DataContext is missing or is not an IViewModel.
                if (this.DataContext != null && this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;

                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            // Replaces any existing DataContext with a new view model, so bindings then point at
            // fresh state.
            DataSource = new SubjectAreaViewModel() { };
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource == null) return;
            if (DataSource != null)
            {
                SubjectAreaViewModel viewModel = (SubjectAreaViewModel)DataSource;
                // The step is stored on the view model even when it is null.
                viewModel.CurrentStep = currentStep;
                if (viewModel.CurrentStep != null)
                {
                    var isBack = viewModel.CurrentStep.Parameters.GetParameterBooleanValue(ConstantNames.IsBack);
                    if (!isBack)
                    {
                        var isServer = GlobalSharedData.Instance.IsServer;
                    }
                }
            }
        }
        #endregion

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // A direct cast, so a DataContext of another type throws, while a null DataContext
            // reaches the check below.
            SubjectAreaViewModel oViewModel = (SubjectAreaViewModel)this.DataContext;
            if(oViewModel != null)
            {
                // The refresh runs only while is_loading_savedTcs is false, so Checked events
                // raised during that load trigger no refresh.
                if(oViewModel.is_loading_savedTcs == false)
                {
                    oViewModel.RefreshCountAction(null);
                }
            }
        }
    }
}

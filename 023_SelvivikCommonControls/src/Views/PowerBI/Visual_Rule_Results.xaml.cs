/*
 * Shows visual rule results: the constructor builds a Visual_Rule_Results_Viewmodel from the given
 * run and test plan and sets it as the DataContext, so the XAML bindings read from it.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Entities;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Views.PowerBI
{
    /// <summary>
    /// Interaction logic for Visual_Rule_Results.xaml
    /// </summary>
    public partial class Visual_Rule_Results : UserControl
    {

        private Visual_Rule_Results_Viewmodel _viewModel;
        public Visual_Rule_Results(Visual_Rule_Run run_model, TestPlan testplan)
        {
            InitializeComponent();
            _viewModel = new Visual_Rule_Results_Viewmodel(run_model, testplan);

            this.DataContext = _viewModel;
        }
    }
}

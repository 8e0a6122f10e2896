using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Selvivik.Controls.ViewModel;
using Selvivik.Entities;

namespace Selvivik.Controls.Views
{
	/// <summary>
	/// Interaction logic for DBConnContainerView.xaml
	/// </summary>
	public partial class DBConnContainerView : UserControl, IView
	{
		
		public DBConnContainerView()
		{
			this.InitializeComponent();
			this.Loaded += new RoutedEventHandler(DBConnContainerView_Loaded);
		}

		void DBConnContainerView_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire again each time the view re-enters the visual tree, so a view model
			// is only created when none of the right type is set; any other DataContext is
			// replaced.
			if (this.DataContext == null || !(this.DataContext is DBConnContainerViewModel))
				this.DataContext = new DBConnContainerViewModel();
		}
        #region IView Members

        public IViewModel DataSource
        {
            // A hard cast, so a DataContext that is not an IViewModel throws here rather than
            // returning null.
            get { return (IViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
        /// <summary>
        /// This function initializes data source of the control for this view
        /// </summary>
        public void InitializeViewSource()
        {
            // Always replaces the current DataContext, discarding any state held by the previous
            // view model.
            this.DataContext = new DBConnContainerViewModel();
        }

        /// <summary>
        /// This methos sets the current step of the wizard in the corresponding viewmodel based on the step that the user has selected
        /// in the wizard bar
        /// </summary>
        /// <param name="step"></param>
        public void SetCurrentStep(ProgressBarItem step)
        {
            if (DataSource != null)
            {
                DBConnContainerViewModel viewModel = (DBConnContainerViewModel)DataSource;

                // A step with no parameters leaves the selection unchanged.
                if (step.Parameters.Count == 0)
                {
                    return;
                }
                //firstly set the SelectedItem of Project Explorer menu based on the current wizard step
                ProgressBarItem selectedPEItem = new ProgressBarItem();
                // Only the first parameter is used: its key becomes the item text and its value is
                // stored under "DB_ConnectionObject"; any further parameters are ignored.
                selectedPEItem.Text = step.Parameters.ElementAt(0).Key;
                selectedPEItem.Parameters.SetParameterValue("DB_ConnectionObject", step.Parameters.ElementAt(0).Value);
                viewModel.SelectedItem = selectedPEItem;

            }
        }

        #endregion

	}
}

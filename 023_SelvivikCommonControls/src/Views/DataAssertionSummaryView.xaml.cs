/*
 * Hosts a DataAssertionSummaryViewModel as its DataContext and lets checkbox events select or
 * deselect the view model's jobs. InitializeViewSource, or a DataSource assignment, must run
 * first, because SetCurrentStep and both checkbox handlers do nothing while DataSource is null.
 * Those paths also cast DataSource to DataAssertionSummaryViewModel, so a bound IViewModel of
 * another type makes the cast throw.
 */
using Selvivik.CommonControls.ViewModel;
using Selvivik.Entities;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
	public partial class DataAssertionSummaryView : UserControl, IView
	{
		public DataAssertionSummaryView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Getter yields null whenever DataContext is not an IViewModel, which is what the null
		/// guards below rely on.
		/// </summary>
		public IViewModel DataSource
		{
			get
			{
				if (this.DataContext != null && this.DataContext is IViewModel)
				{
					return this.DataContext as IViewModel;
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
            DataAssertionSummaryViewModel viewModel = new DataAssertionSummaryViewModel();
            this.DataSource = viewModel;
        }
        public void SetCurrentStep(ProgressBarItem step)
        {
            if(this.DataSource!=null && this.DataSource!=null)
            {
                DataAssertionSummaryViewModel viewModel = (DataAssertionSummaryViewModel)this.DataSource;
                viewModel.CurrentStep = step;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (this.DataSource != null && this.DataSource != null)
            {
                DataAssertionSummaryViewModel viewModel = (DataAssertionSummaryViewModel)this.DataSource;
                // Every job in JobCollection takes the checked state here, so one checkbox acts as
                // select-all; the unchecked handler below clears them all the same way.
                foreach (Model.Functional.JobBase job in viewModel.JobCollection)
                {
                    job.IsSelected = true;
                }
            }
        }

        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            if (this.DataSource != null && this.DataSource != null)
            {
                DataAssertionSummaryViewModel viewModel = (DataAssertionSummaryViewModel)this.DataSource;
                foreach (Model.Functional.JobBase job in viewModel.JobCollection)
                {
                    job.IsSelected = false;
                }
            }
        }
    }
}

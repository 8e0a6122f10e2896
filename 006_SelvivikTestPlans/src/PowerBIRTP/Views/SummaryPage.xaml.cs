/*
 * Code-behind for a summary page whose only logic is IView: DataSource passes straight through to
 * DataContext, and InitializeViewSource and SetCurrentStep do nothing, so the caller must assign
 * DataSource.
 */
namespace Selvivik.TestPlans.PowerBIRTP.Views
{
	using Selvivik.TestPlans.PowerBIRTP.ViewModel;
	using Selvivik.Common.Logging;
	using Selvivik.Common.Events;
	using System.Windows;
	using System.Windows.Controls;
	using Selvivik.Entities;

	/// <summary>
	/// Interaction logic for SummaryPage.xaml
	/// </summary>
	public partial class SummaryPage : UserControl, IView
	{
		public SummaryPage()
		{
			InitializeComponent();
		}

		#region IView Members

		/// <summary>
		/// get/set data source.
		/// </summary>
		public IViewModel DataSource
		{
			get
			{
				// Anything that is not an IViewModel, including null, reads back as null.
				if (this.DataContext != null && this.DataContext is IViewModel)
					return (IViewModel)this.DataContext;
				return null;
			}
			set
			{
				this.DataContext = value;
			}
		}

		/// <summary>
		/// initializes datasource.
		/// </summary>
		public void InitializeViewSource()
		{
		}

		/// <summary>
		/// The step is ignored, so this page tracks no progress.
		/// </summary>
		public void SetCurrentStep(ProgressBarItem step)
		{
		}

		#endregion IView Members
	}
}

/*
 * MEF-exported home view whose HomeControlViewModel is supplied by the container and becomes its
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Selvivik.Controls.ViewModel;

namespace Selvivik.Controls.Views
{
	/// <summary>
	/// Interaction logic for HomeControl.xaml
	/// </summary>
    [Export(typeof(HomeControl))]
	public partial class HomeControl
    {
        /// <summary>
        /// The MEF container calls this constructor and injects the view model.
        /// </summary>
        [ImportingConstructor]
        public HomeControl(HomeControlViewModel viewModel)
		{
			InitializeComponent();
            this.Name = "HomeControl";
            this.DataContext = viewModel;
        }

		private void LogInView_Loaded(object sender, RoutedEventArgs e)
		{
			
		}
		
	}
}

using System.ComponentModel.Composition;
using System.Windows.Controls;
using Selvivik.Common.Events;
using Selvivik.Controls.ViewModel;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// The main screen, shown in the home region after the login: the menu and the view of the
    /// chosen entry.
    /// </summary>
    [Export(typeof(MainControl))]
    public partial class MainControl : UserControl
    {
        [ImportingConstructor]
        public MainControl(MainControlViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void OnMenuSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = menuList.SelectedItem as Menu_Item_Model;
            var viewModel = DataContext as MainControlViewModel;
            // A navigation from elsewhere (a plan opened in the work area) selects its entry here too;
            // only a choice of another entry asks for its screen.
            if (item != null && (viewModel == null || viewModel.CurrentStep == null || viewModel.CurrentStep.Text != item.Text))
                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = item.Text });
        }
    }
}

using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Controls.Model;
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;
namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Represents the standard application About box.
    /// </summary> 
    public partial class AboutBox : UserControl
    {
        #region Fields (1)

        private ProductDetails _viewModel;

        #endregion Fields

        #region Properties (1)

        /// <summary>
        /// Provides bindable properties and commands for the About box.
        /// </summary>
        /// <value>The view model.</value>
        public ProductDetails ViewModel
        {
            get { return _viewModel; }
            set { _viewModel = value; }
        }

        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutBox"/> class.
        /// </summary> 
        public AboutBox()
        {
            InitializeComponent();
            // The view model must exist before it is assigned as DataContext so the bindings
            // resolve against it.
            this.ViewModel = new ProductDetails();
            this.DataContext = this.ViewModel;
        }   
        #endregion Constructors

        #region Methods (2)

        // Private Methods (2)


        /// <summary>
        /// Handles the Click event of the OK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close(false);
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        private void Close (bool flag)
        {
            // ParentOfType walks up the visual tree. When the box is not hosted in a RadWindow
            // this is null and clicking OK does nothing.
            RadWindow radWindowParent = this.ParentOfType<RadWindow>();

            if (radWindowParent != null)
          {
              // The owner is re-pointed to the application's main window before closing, so that
              // window is the one the dialog returns to.
              radWindowParent.Owner = Application.Current.MainWindow;
              // The caller reads this flag as the dialog result. OK passes false, so even a normal
              // dismissal reports false.
              radWindowParent.DialogResult = flag;
              radWindowParent.Close();
          }
        }
        #endregion Methods
    }
}

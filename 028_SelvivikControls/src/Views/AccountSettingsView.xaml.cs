#region Using Directives
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using Selvivik.Entities;
#endregion
namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for AccountSettingsView.xaml
    /// </summary>
    public partial class AccountSettingsView : UserControl,IView
    {
        #region Fields (1)
        /// <summary>
        /// Each read builds a new instance, which is never the object held in DataContext.
        /// </summary>
        ViewModel.AccountSettingsViewModel _viewModel { get { return new ViewModel.AccountSettingsViewModel(); } }
        #endregion

        #region Constructors(1)

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountSettingsView"/> class.
        /// </summary>
        public AccountSettingsView()
        {
            InitializeComponent();
        }

        #endregion
        #region Properties (1)
        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>The data source.</value>
        public IViewModel DataSource
        {
            // A null DataContext yields null. Any other non-IViewModel value throws
            // InvalidCastException here.
            get { return (IViewModel)DataContext; }
            set { DataContext = value; }
        }

        #endregion
        #region Methods (2)

        /// <summary>
        /// Initializes the view source.
        /// </summary>
        public void InitializeViewSource()
        {
            // Every call replaces DataContext with a fresh view model, discarding any state bound
            // to the previous one.
            DataContext = new ViewModel.AccountSettingsViewModel();
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
            
        }
        #endregion
    }
}

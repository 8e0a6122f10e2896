/*
 * Hosts the BI connection editor. When it is built from a BIModel, the constructor wraps the model
 * in a new BIConnectionViewModel_New, keeps it in ViewModel and makes it the DataContext that the
 * XAML bindings read. The parameterless constructor leaves both unset, so the view model has to be
 * supplied by the caller or inherited through the element tree.
 */
using System.Windows;
using System.Windows.Controls;
using Selvivik.Controls.ViewModel;
using Selvivik.Common;
using Selvivik.Entities;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for BIConnectionControl.xaml
    /// </summary>
    public partial class BIConnectionControl : UserControl
    {
        public BIConnectionViewModel_New ViewModel { get; set; }

        public BIConnectionControl()
        {
            this.InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.ConnectionView_DataContextChanged);
        }
        private void ConnectionView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext == null || !(this.DataContext is BIConnectionViewModel_New))
            {
                return;
            }
            else
            {
                BIConnectionViewModel_New _viewModel = (BIConnectionViewModel_New)this.DataContext;
            }
        }

        /// <summary>
        /// DataContext is assigned after InitializeComponent, so the bindings declared in XAML
        /// resolve against this instance. ViewModel and DataContext then refer to the same object.
        /// </summary>
        public BIConnectionControl(BIModel connectionModel)
        {
            this.InitializeComponent();
            this.ViewModel = new BIConnectionViewModel_New(connectionModel);
            this.DataContext = this.ViewModel;

        }
    }
}

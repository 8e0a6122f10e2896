/*
 * Hosts a view model in DataContext behind the IView interface. InitializeViewSource creates a
 * WelcomeTab1Viewmodel and assigns it. After that, SetCurrentStep passes each progress step into
 * the view model's CurrentStep_Mapping; before it, DataSource is null and steps are ignored.
 */
using Selvivik.Entities;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for WelComeTab1.xaml
    /// </summary>
    public partial class WelComeTab1 : UserControl, IView
    {
        public WelComeTab1()
        {
            InitializeComponent();
        }
        #region IView Members

        public IViewModel DataSource
        {
            get
            {
                // Any DataContext that is not an IViewModel, including one inherited from a parent
                // element, reads as null.
                if (DataContext != null && DataContext is IViewModel)
                {
                    return (IViewModel)DataContext;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            Selvivik.Controls.ViewModel.WelcomeTab1Viewmodel dataSource = new Selvivik.Controls.ViewModel.WelcomeTab1Viewmodel();
            this.DataSource = dataSource;
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
            if (DataSource != null)
            {
                // Throws InvalidCastException if DataSource holds some other IViewModel type.
                Selvivik.Controls.ViewModel.WelcomeTab1Viewmodel dataSource = (Selvivik.Controls.ViewModel.WelcomeTab1Viewmodel)this.DataSource;
                dataSource.CurrentStep_Mapping = step;
            }
        }

        #endregion
    }
}

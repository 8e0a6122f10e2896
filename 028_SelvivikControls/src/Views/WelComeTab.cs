/*
 * Satisfies IView with empty members: no view model is ever exposed or stored, and initialization
 * and step changes do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;   
namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for WelComeTab.xaml
    /// </summary>
    public partial class WelComeTab : UserControl, IView
    {
        public WelComeTab()
        {
            InitializeComponent();
        }

        #region IView Members

        public IViewModel DataSource
        {
            get
            {
                // Always null, so code that checks DataSource before using it skips this view.
                return null;
            }
            set
            {
            }
        }

        public void InitializeViewSource()
        {
          }

        public void SetCurrentStep(ProgressBarItem step)
        {
        }

        #endregion
    }
}

/*
 * Hosts the start step of the plan: InitializeViewSource gives the view a new StartViewModel as
 * its data context, and SetCurrentStep passes the wizard's current step on to it.
 */
using Selvivik.Entities;
using Selvivik.TestPlans.BIPerformance.ViewModel;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BIPerformance.Views
{
    /// <summary>
    /// The start step of the performance plan: its name, connection, user, result set and access
    /// groups.
    /// </summary>
    public partial class StartView : UserControl, IView
    {
        public StartView()
        {
            InitializeComponent();
        }

        public IViewModel DataSource
        {
            get
            {
                // Any data context that is not an IViewModel reads as null.
                if (this.DataContext != null && this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            this.DataSource = new StartViewModel();
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            // Before InitializeViewSource this does nothing; a data context other than a
            // StartViewModel makes the cast throw InvalidCastException.
            if (this.DataSource != null)
            {
                ((StartViewModel)this.DataSource).CurrentStep = currentStep;
            }
        }
    }
}

/*
 * Shows the plan view model's current step in stepHost. When the DataContext changes, the handler
 * moves the PropertyChanged subscription from the old plan view model to the new one and shows its
 * step. Each later CurrentStep change shows the step again through the dispatcher. ShowStep builds
 * a missing screen with CreateScreen and keeps it in step.Control, and CreateScreen fills the
 * step's parameters before it builds the screen for the step's Tag.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;

namespace Selvivik.TestPlans.View
{
    public partial class BISubjectAreaView
    {
        // The plan's current step is shown by its screen: Start works on the plan's view model,
        // Subject Areas, Run and Run History on their own, which read the plan, its connection
        // and its settings from the step's parameters. A step's screen is made once and kept.
        private void OnPlanDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old plan is unsubscribed so that its step changes no longer replace this view's
            // content.
            BISubjectAreaViewModel old = e.OldValue as BISubjectAreaViewModel;
            if (old != null)
                old.PropertyChanged -= OnPlanPropertyChanged;
            BISubjectAreaViewModel plan = e.NewValue as BISubjectAreaViewModel;
            if (plan != null)
            {
                plan.PropertyChanged += OnPlanPropertyChanged;
                ShowStep(plan);
            }
        }

        private void OnPlanPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // BeginInvoke queues ShowStep on the view's dispatcher, so it runs on the UI thread
            // whichever thread raised the change.
            if (e.PropertyName == "CurrentStep")
                Dispatcher.BeginInvoke(new System.Action(() => ShowStep((BISubjectAreaViewModel)sender)));
        }

        private void ShowStep(BISubjectAreaViewModel plan)
        {
            ProgressBarItem step = plan.CurrentStep;
            // A queued call for a plan that has since stopped being the DataContext is dropped,
            // and a null step leaves the shown content unchanged.
            if (step == null || plan != DataContext)
                return;
            // Run History is made anew each time, so that it reads the runs made since.
            if (step.Control == null || step.Tag == "Run History")
            {
                // The Run History screen it replaces leaves the application events.
                RunHistoryView oldHistory = step.Control as RunHistoryView;
                if (oldHistory != null)
                    oldHistory.DataSource.DisposeViewModel();
                step.Control = CreateScreen(plan, step);
            }
            stepHost.Content = step.Control;
        }

        private static UserControl CreateScreen(BISubjectAreaViewModel plan, ProgressBarItem step)
        {
            // Settings already on the step are kept; only a missing value takes the plan's
            // settings, while TestPlan is overwritten on every call.
            if (step.Parameters.GetParameterValue(ConstantNames.Settings) == null)
                step.Parameters.SetParameterValue(ConstantNames.Settings, plan.Settings);
            step.Parameters.SetParameterValue(ConstantNames.TestPlan, plan.TestPlan);
            switch (step.Tag)
            {
                case "Home":
                    SubjectAreaView subjectAreas = new SubjectAreaView();
                    subjectAreas.InitializeViewSource();
                    SubjectAreaViewModel subjectAreasModel = (SubjectAreaViewModel)subjectAreas.DataSource;
                    subjectAreasModel.Test_Plan = plan.TestPlan;
                    // The schema is built from the selected connection's id and the selected
                    // user's id, and only when a user is selected and none is stored yet.
                    if (plan.Selected_bIUser != null && step.Parameters.GetParameterValue(ConstantNames.SelectedSchema) == null)
                        step.Parameters.SetParameterValue(ConstantNames.SelectedSchema,
                            new SchemaModel { DataSourceId = plan.Selected_bIConnection.Id, Id = plan.Selected_bIUser.Id });
                    subjectAreas.SetCurrentStep(step);
                    subjectAreasModel.InitializeParameters();
                    subjectAreasModel.OnViewModelLoaded();
                    return subjectAreas;
                case "Run":
                    RunView run = new RunView();
                    run.InitializeViewSource();
                    run.SetCurrentStep(step);
                    ((RunViewModel)run.DataSource).OnViewModelLoaded();
                    return run;
                case "Run History":
                    RunHistoryView history = new RunHistoryView();
                    history.InitializeViewSource();
                    history.SetCurrentStep(step);
                    return history;
                // Any other tag, including Start, gets a StartView bound to the plan view model
                // itself.
                default:
                    return new StartView { DataContext = plan };
            }
        }
    }
}

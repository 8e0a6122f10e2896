/*
 * Shows one admin-options page at a time inside the attached ContentControl, chosen by the Text of
 * the ProgressBarItem bound to CurrentStep. ApplyCurrentStep runs once in OnAttached and again on
 * every later change of CurrentStep. It looks the text up in StepsCollection and builds and caches
 * the view through CreateIView the first time. A new view gets a fresh view model and
 * OnViewModelLoaded, while a revisited view keeps its model and gets RefreshModelLoaded.
 */
using System.Collections.Generic;
using System.Windows;
using Selvivik.Controls.Views;
using Selvivik.Entities;
using System.Windows.Interactivity;
using System.Windows.Controls;
using Selvivik.Controls.Registration;
using System;
using Selvivik.CommonControls.Views;

namespace Selvivik.Controls.Behaviors
{
    public class AdminOptionsBehaviour : Behavior<ContentControl>
    {
        /// <summary>
        /// Views already built, keyed by step text; the getter creates the dictionary on first use
        /// and the setter can replace it.
        /// </summary>
        private Dictionary<string, IView> _stepsCollection;

        public Dictionary<string, IView> StepsCollection
        {
            get
            {
                if (_stepsCollection == null)
                {
                    _stepsCollection = new Dictionary<string, IView>();
                }

                return _stepsCollection;
            }

            set { _stepsCollection = value; }
        }

        public ProgressBarItem CurrentStep
        {
            get { return (ProgressBarItem)GetValue(CurrentStepProperty); }
            set { SetValue(CurrentStepProperty, value); }
        }

        /// <summary>
        /// Registered with RegisterAttached but read and written on the behaviour itself through
        /// GetValue and SetValue, so a binding on the behaviour triggers OnCurrentStepChanged.
        /// </summary>
        public static readonly DependencyProperty CurrentStepProperty =
          DependencyProperty.RegisterAttached("CurrentStep", typeof(ProgressBarItem), typeof(AdminOptionsBehaviour), new PropertyMetadata(OnCurrentStepChanged));

        private static void OnCurrentStepChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && e.NewValue is ProgressBarItem)
            {
                ProgressBarItem item = (ProgressBarItem)e.NewValue;
                AdminOptionsBehaviour behaviour = (AdminOptionsBehaviour)sender;
                // Before OnAttached there is no ContentControl to fill, so the value is picked up
                // instead by the ApplyCurrentStep call in OnAttached.
                if (behaviour.AssociatedObject != null)
                    behaviour.ApplyCurrentStep(item);
            }
        }

        private IViewCollection _views;

        protected override void OnAttached()
        {
            base.OnAttached();

            _views = new IViewCollection();
            ApplyCurrentStep(CurrentStep);
        }

        private void ApplyCurrentStep(ProgressBarItem step)
        {
            // Both callers pass the value of CurrentStep, so this guard also stops a null step.
            if (CurrentStep == null)
                return;

            var isNewView = true;
            IView view;
            // Example: the first "Manage Users" step builds a ManageUsers view and stores it with
            // isNewView true; a later "Manage Users" step reuses that instance with isNewView
            // false.
            if (!StepsCollection.ContainsKey(step.Text))
            {
                view = CreateIView(step);
                StepsCollection.Add(step.Text, view);
            }
            else
            {
                isNewView = false;
            }

            var iView = StepsCollection[step.Text];
            // A text CreateIView does not know is stored with a null view, so on that visit and
            // every later one the current content stays as it was.
            if (iView == null)
                return;
            // These three pages are only displayed: they get no view source, no current step and
            // no load or refresh call.
            if (!step.Text.Equals("Config Settings") && !step.Text.Equals("SMTP Settings") && !step.Text.Equals("My Account"))
            {
                // InitializeViewSource runs only when the view is first built, so the view model
                // made then lasts across later visits.
                if (isNewView)
                    iView.InitializeViewSource();
                if (iView.DataSource != null)
                {
                    if (iView.DataSource != null)
                    {
                        iView.SetCurrentStep(step);
                        if (isNewView)
                            iView.DataSource.OnViewModelLoaded();
                        else
                            iView.DataSource.RefreshModelLoaded();
                    }
                }
            }
            AssociatedObject.Content = iView;
        }

        private IView CreateIView(ProgressBarItem step)
        {
            IView iView = null;
            // Matching is exact and case-sensitive on step.Text; any other text falls to default
            // and returns null.
            switch (step.Text)
            {
                case "My Account":
                    iView = new ChangeCredentialsView();
                    break;
                case "Manage BI Validator Groups":
                    iView = new ManageGroupsView();
                    break;
                case "Manage Users":
                    iView = new ManageUsers();
                    break;
                case "Manage ALM Connections":
                    iView = new Manage_AlmConnections();
                    break;
                case "Manage Password Vaults":
                    iView = new Manage_SSOConnections();
                    break;
                case "Manage Active Directory Connections":
                    iView = new Manage_LdapConnections();
                    break;
                case "SMTP Settings":
                    iView = new SMTP_Settings();
                    break;
                case "Manage Server":
                    iView = new ValidateServerUrl();
                    break;
                case "Manage MicroStrategy Server":
                    iView = new MicroServerUrl();
                    break;
                case "License Information":
                    iView = new LicenceBox();
                    break;
                case "Select BI Tools":
                    iView = new BIToolSelection();
                    break;
                case "Config Settings":
                    iView = new ConfigEditor();
                    break;
                case "Security":
                    iView= new SecurityModelContainerView();
                    break;
                case "Email Templates":
                    iView = new TPRunEmail();
                    break;
                default:
                    break;
            }
            return iView;
        }

        public void Dispose()
        {
        }
    }
}

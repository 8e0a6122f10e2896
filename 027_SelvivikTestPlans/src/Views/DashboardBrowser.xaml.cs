/*
 * A draggable window, owned by the application's main window, that hosts a
 * DashboardBrowserViewModel. BindViewModel must be called before use. It creates the view model
 * and then takes one of two paths: with no parameter it fetches a root token for Business Objects,
 * and with a StressModel parameter it loads that model as the dashboard collection and collapses
 * the controls. The view model's RequestClose event closes the window through CloseWindow, which
 * first disposes the view model's content control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Point = System.Windows.Point;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model.Stress;

namespace Selvivik.TestPlans.Views
{
    public partial class DashboardBrowser : Window
    {
        public DashboardBrowserViewModel ViewModel;

        #region Constructor
        public DashboardBrowser()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            this.MouseDown += OnMouseDown;
        }

        #endregion Constructor

        public void BindViewModel(BIModel model, Object param, int tp)
        {
            this.ViewModel = new DashboardBrowserViewModel();
            this.ViewModel.Test_Plan_Id = tp;
            this.ViewModel.BIModel = model;

            //If the instance is BI Stress
            if (param == null)
            {
                // A null param with any other software type leaves urlToken unset.
                if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    this.ViewModel.urlToken = Selvivik.Entities.Cookie_Container.GetRootToken(model);
                }
            }
            else if (param != null && param is StressModel)
            {
                // A non-null param of any other type is ignored, and the controls stay visible.
                HideControls(param);
            }
            //We add the event so this view knows when to close
            this.ViewModel.RequestClose += CloseWindow;
            //Finally set the generic object for this view the instantiated viewModel
            this.DataContext = this.ViewModel;
        }

        public void HideControls(Object model)
        {
            // Called before BindViewModel has created the view model, this does nothing.
            if (this.ViewModel != null)
            {
                if (model is StressModel)
                {
                    this.ViewModel.DashboardCollection = new StressModelCollection((StressModel)model);
                }

                this.ViewModel.ControlsVisibility = Visibility.Collapsed;
            }
        }

        #region Methods
        /// <summary>
        /// Adds the ability to move the window by dragging any part of the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        public void CloseWindow(object source, EventArgs args)
        {
            // Only a bool source closes the window; any other sender is ignored and the window
            // stays open.
            if (source is bool)
            {
                // Setting DialogResult throws when the window was not shown with ShowDialog, and
                // that exception is swallowed so the window still closes.
                try
                {
                    this.DialogResult = (bool)source;
                }
                catch
                {

                }
                Dispose();
                this.Close();
            }
        }

        private bool disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeat calls do nothing, so the content control is disposed
            // at most once.
            if (disposed)
                return;

            if (disposing)
            {
                // Dispose managed resources.
                if (this.ViewModel != null)
                    this.ViewModel.ContentControl.Dispose();
            }

            disposed = true;
        }
    }
    #endregion Methods
}

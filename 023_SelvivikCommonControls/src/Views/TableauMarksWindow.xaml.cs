/*
 * Lets the user edit a collection of TableauMark items in a grid inside a dialog owned by the main
 * window, with MarksControlViewModel as the data context. The dialog ends in one of three ways: a
 * confirmed save sets DialogResult to true, a confirmed cancel closes it without setting
 * DialogResult, and a confirmed capture sets DialogResult to false and Tag to "InitiateCapture" so
 * the caller can start capturing marks in the browser. GetMarksCollection hands the view model's
 * collection back to the caller after the dialog closes.
 */
using Selvivik.CommonControls.ViewModel;
using RadWindowConfirmation = Selvivik.CommonControls.ViewModel.RadWindowConfirmation;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Common.Controls;
using Selvivik.Common.Behaviors;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for TableauMarksWindow.xaml
    /// </summary>
    public partial class TableauMarksWindow : RadWindow
    {
        /// <summary>
        /// constructer of the window
        /// </summary>

        public TableauMarksWindow(ObservableCollection<TableauMark> marks)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // The view model is built from the marks passed in, and the grid edits whatever
            // MarksCollection it exposes.
            MarksControlViewModel marksViewModel = new MarksControlViewModel(marks);
            this.DataContext = marksViewModel;
        }

        /// <summary>
        /// event when the window is closed
        /// </summary>

        private void TableauMarksWindow_Closed(object sender, WindowClosedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// on save 
        /// </summary>
        private void btnSaveMarksChanges_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool confirmedToSave = RadWindowConfirmation.Confirm(string.Format("Do you want to save all the changes to the Mark(s) ?", Environment.NewLine));
                if (confirmedToSave)
                {
                    this.DialogResult = true;
                    this.Close();
                }
            }

            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

            }
        }

        /// <summary>
        /// on cancel
        /// </summary>
        private void btnCancelMarksChanges_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the window; no DialogResult is set here, unlike the save and capture
            // paths.
            var confirmToCancel = RadWindowConfirmation.Confirm(string.Format("Do you want to discard all the Mark(s) changes ?", Environment.NewLine));
            if (confirmToCancel)
            {
                this.Close();
             
            }
        }

        /// <summary>
        /// on grid adding new data item
        /// </summary>
        private void grid_marks_AddingNewDataItem(object sender, Telerik.Windows.Controls.GridView.GridViewAddingNewEventArgs e)
        {
            var dataContext = DataContext;
            // Rows added in the grid start as a new, empty TableauMark.
            e.NewObject = new TableauMark();
        }

        /// <summary>
        /// on grid lost focus
        /// </summary>
        private void grid_marks_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// returns the marks collection
        /// </summary>

        public ObservableCollection<TableauMark> GetMarksCollection()
        {
            // Returns null when the data context is no longer a MarksControlViewModel, so callers
            // must check for null.
            var vmodel = this.DataContext as MarksControlViewModel;
            if (vmodel == null)
                return null;

            return vmodel.MarksCollection;
        }

        /// <summary>
        /// on grid row validating
        /// </summary>
        private void grid_marks_RowValidating(object sender, Telerik.Windows.Controls.GridViewRowValidatingEventArgs e)
        {

        }

        /// <summary>
        /// unused
        /// </summary>
        private void grid_marks_RowValidated(object sender, Telerik.Windows.Controls.GridViewRowValidatedEventArgs e)
        {

        }

        /// <summary>
        /// on capture marks
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // confirming the intended action with the user.
                bool confirmedToSave = RadWindowConfirmation.Confirm(string.Format("Bi Validator will close the current marks window and open the browser for capturing marks for the worksheet. {0}Do you want to continue ?", Environment.NewLine));

                if (confirmedToSave)
                {
                    // DialogResult false keeps the caller from treating this as a save, and the
                    // "InitiateCapture" tag is the caller's signal to start capturing instead.
                    this.DialogResult = false;
                    this.Tag = "InitiateCapture";
                    this.Close();
                    
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}

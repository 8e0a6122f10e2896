/*
 * Syncs the ticks of a Get task's worksheets with its worksheet jobs, matching them by name
 * without regard to case. The constructor ticks each worksheet from its jobs before binding the
 * list, and OK writes the ticks back into the same shared job collection. Both buttons close the
 * hosting window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Lets the user tick which worksheets of a Get task are checked: a ticked worksheet without a
    /// job gets one, and every worksheet job takes the tick of its worksheet. Cancel changes nothing.
    /// </summary>
    public partial class ManageWorksheets : UserControl
    {
        private readonly GetTaskModel getTask;

        public ManageWorksheets(GetTaskModel getTask, ITestCaseModel testCase, Action getBrowserInstance)
        {
            InitializeComponent();
            this.getTask = getTask;
            // A worksheet is ticked only when a selected job has its name, so a selected job
            // "Sales" ticks worksheet "SALES", and an unselected one leaves it unticked.
            foreach (VizObject worksheet in getTask.WorksheetsCollection)
                worksheet.Selected = getTask.WorksheetTaskcollection.Any(j => j.IsSelected && j.Name.Equals(worksheet.Name, StringComparison.InvariantCultureIgnoreCase));
            WorksheetsList.ItemsSource = getTask.WorksheetsCollection;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            foreach (VizObject worksheet in getTask.WorksheetsCollection)
            {
                // Only the first job with the name is updated; any later duplicates keep their
                // state.
                JobBase job = getTask.WorksheetTaskcollection.FirstOrDefault(j => j.Name.Equals(worksheet.Name, StringComparison.InvariantCultureIgnoreCase));
                // An unticked worksheet with no job gets none, so unticking never adds jobs.
                if (job == null && worksheet.Selected)
                {
                    job = DataJobFactory.CreateJob(DataOption.Data);
                    job.Name = worksheet.Name;
                    job.ParentTask = getTask;
                    getTask.WorksheetTaskcollection.Add(job);
                }
                if (job != null)
                    job.IsSelected = worksheet.Selected;
            }
            // Outside a window GetWindow returns null: the changes above still apply, but nothing
            // closes.
            Window.GetWindow(this)?.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this)?.Close();
        }
    }
}

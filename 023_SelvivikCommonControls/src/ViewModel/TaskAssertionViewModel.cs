/*
 * Drives the navigation menu for one functional task: it turns the selected jobs into menu items,
 * and each time an item is selected it builds a new ProgressBarItem step that carries the job plus
 * context copied from the previous step, so the view can show the matching content. The
 * constructor reads the task, plan and read-only state from the step it receives, then builds the
 * menu and selects the first item. The menu is rebuilt through Update_Menu_Collection or, for
 * summary jobs, through a delegate placed in the step that calls Refresh_NavigationList. Two
 * shared static events let other views jump to a named item and let the closing of the plan's tab
 * detach this view model's handlers through DisposeViewModel.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using Telerik.Windows.Controls;

using System.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    public class TaskAssertionViewModel : ViewModelBase
    {
        private Guid uniqueId;
        private ObservableCollection<NavigationItemModel> _Items;
        private NavigationItemModel _SelectedItem;
        private bool _readOnly;
        private IFunctionalTask _currentTask;
        /// <summary>
        /// Starts as the step passed to the constructor and is replaced by a new step on every
        /// non-null selection, so later parameter reads see the newest step.
        /// </summary>
        private ProgressBarItem _currentStep_Open = null;
        private ObservableCollection<DataOption> _selectedMetaDataOptions;
        private ContentControl _metaDataViewControl;
        private TestPlan _testPlan;

        public TaskAssertionViewModel(List<JobBase> selectedMetaDataOptions, ProgressBarItem step)
        {
            //setting current step to just navigate to the same task
            _currentStep_Open = step;

            // The value is unboxed to bool below, so when present it must hold a bool or the cast
            // throws.
            var readOnly = CurrentStep_Open.Parameters.GetParameterValue("ReadOnly");
            if (readOnly != null)
            {
                //setting the locked or unlocked based and the readonly has been set to true or not
                ReadOnly = (bool)readOnly;
            }

            // The navigation handler is attached only when at least one job is a snapshot, because
            // only those jobs are targets of the navigation event.
            if (selectedMetaDataOptions != null && selectedMetaDataOptions.Where(j => j.Type == DataOption.Snapshot).Count() > 0)
            {
                EventsHandler.OnNavigationViewChanged += EventsHandler_OnNavigationViewChanged;
            }
            // Closing the plan's tab leaves the shared events through DisposeViewModel.
            EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
            var testCase = CurrentStep_Open.Parameters.GetParameterValue(ConstantNames.TestCase) as ITestCaseModel;
            _testPlan = CurrentStep_Open.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;

            //implementation for plan or test case level and in task
            var functionalTestCase = (FunctionalTestCaseModel)testCase;

            var taskId = CurrentStep_Open.Parameters.GetParameterValue("TaskId").ToString();
            //selecting the task based on the taskId
            if (!string.IsNullOrEmpty(taskId))
            {
                // Only the first task whose Id matches is used; if none matches, CurrentTask stays
                // unset.
                var task = functionalTestCase.SelectedTasksCollection.Where(t => t.Id == taskId).FirstOrDefault();
                if (task != null)
                {
                    CurrentTask = task;
                }
            }
            uniqueId = Guid.NewGuid();
            Load_Navigation_Menu(selectedMetaDataOptions);
            if (Items != null && Items.Count > 0)
            {
                // Selecting an item here immediately builds the first content step, so
                // CurrentStep_Open is replaced before the constructor returns.
                SelectedItem = Items.First();
            }
        }

        /// <summary>
        /// Handed to summary views as a delegate, so they can rebuild the menu with a new job list;
        /// a null list is ignored, and any error is logged instead of returned to the caller.
        /// </summary>
        private void Refresh_NavigationList(List<JobBase> jobsList)
        {
            try
            {
                if (jobsList != null)
                {
                    //updating menu based on selection
                    Update_Menu_Collection(jobsList);  //Updating the collection

                    if (Items != null && Items.Count > 0)
                    {
                        // Selection returns to the first item after each rebuild, no matter which
                        // item was selected before.
                        SelectedItem = Items.First();
                    }
                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void EventsHandler_OnNavigationViewChanged(object sender, CommonEventArgs e)
        {
            //setting the view to snapshot based on ruleDataSet
            try
            {
                // The event applies only when its Plan value, as text, equals this task's Id and
                // it carries a JobBase, so other open tasks ignore it; any exception is logged
                // rather than raised to the event source.
                if (e != null && e.Plan.ToString() == _currentTask.Id && e.Data != null && e.Data is JobBase)
                {
                    List<NavigationItemModel> IsPresent = Items.Where(n => n.Job.Name.Equals(e.Name)).ToList();
                    if (IsPresent != null)   
                    {
                        // The menu item is matched by the job's Name against the event's Name;
                        // with no match the selection becomes null and no new step is built.
                        SelectedItem = IsPresent.FirstOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        // This update the menu collection for run and task navigation platform
        public void Update_Menu_Collection(List<JobBase> selectedMetaDataOptions)
        {
            // The handler is removed before it is attached, so repeated updates keep one
            // subscription that DisposeViewModel can remove.
            if (selectedMetaDataOptions != null && selectedMetaDataOptions.Where(j => j.Type == DataOption.Snapshot).Count() > 0)
            {
                EventsHandler.OnNavigationViewChanged -= EventsHandler_OnNavigationViewChanged;
                // Removing first and then adding keeps a single subscription, so a repeated call
                // does not run the handler twice per event.
                EventsHandler.OnNavigationViewChanged += EventsHandler_OnNavigationViewChanged;
            }

            // Compared with CurrentStep_Open.Text, which after any selection is the job type text
            // set in OnDataOptionSelectionChanged, so the item whose title equals that text is
            // selected again when it exists.
            Load_Navigation_Menu(selectedMetaDataOptions);
            //Rechecking the selection on highlight the ryn respective item
            if (Items.Where(p => p.Title.Equals(CurrentStep_Open.Text)).Count() > 0)
            {
                SelectedItem = Items.Where(p => p.Title.Equals(CurrentStep_Open.Text)).FirstOrDefault();
            }
            else
            {
                if (Items != null && Items.Count > 0)
                {
                    SelectedItem = Items.First();
                }
            }
            if (SelectedItem == null)
            {
                SelectedItem = null;
            }
        }

        // This menu typically uses in Navigation platform based on task job selection
        private void Load_Navigation_Menu(List<JobBase> selectedMetaDataOptions)
        {
            ObservableCollection<NavigationItemModel> temp = new ObservableCollection<NavigationItemModel>();
            // Items is assigned after the loop, so when no job is selected Items becomes
            // empty. A null list throws here.
            foreach (JobBase def in selectedMetaDataOptions.Where(p => p.IsSelected))
            {
                // Once an item has been selected this reads from the step built in
                // OnDataOptionSelectionChanged, which keeps working because that method copies
                // DesignMode forward.
                object designMode = _currentStep_Open.Parameters.GetParameterValue("DesignMode");
                DesignViewMode viewMethod = DesignViewMode.Selection;
                if(designMode != null)
                {
                    viewMethod = (DesignViewMode)designMode;
                }
                // When no DesignMode is set, Selection is used, so parameter jobs appear in the
                // menu; they are left out only in Run and Validate modes.
                if(def.Type == DataOption.Parameters && (viewMethod == DesignViewMode.Run || viewMethod == DesignViewMode.Validate))
                {
                    //Skipping to add Paramaters from Navigation List
                    continue;
                }
                // Job types are matched by their text form; any unmatched type gets the same glyph
                // as worksheets.
                switch (def.Type.ToString())
                {
                    case "WORKSHEETS":
                        temp.Add(CreateItem(def.Name, "&#xe90b;", "", def));
                        break;
                    case "PDF":
                        temp.Add(CreateItem(def.Name, "&#xe90e;", "", def));
                        break;
                    case "SNAPSHOT":
                        temp.Add(CreateItem(def.Name, "&#xe501;", "", def));
                        break;
                    case "PARAMETERS":
                        temp.Add(CreateItem(def.Name, "&#xe022;", "", def));
                        break;
                    case "COLUMNS":
                        temp.Add(CreateItem(def.Name, "&#xe67b;", "", def));
                        break;
                    case "FILTERS":
                        temp.Add(CreateItem(def.Name, "&#xe129;", "", def));
                        break;
                    case "VIEWS":
                        temp.Add(CreateItem(def.Name, "&#xe908;", "", def));
                        break;
                    case "MARKS":
                        temp.Add(CreateItem(def.Name, "&#xe912;", "", def));
                        break;
                    case "SUMMARY":
                        temp.Add(CreateItem(def.Name, "&#xe02C;", "", def));
                        break;
                    default:
                        temp.Add(CreateItem(def.Name, "&#xe90b;", "", def));
                        break;
                }
            }
            // The list is built apart and assigned once, so bound views get a single change
            // notification instead of one per item.
            Items = temp;
        }

        public ObservableCollection<NavigationItemModel> Items
        {
            get
            {
                // Lazily creating an empty collection means the getter never returns null.
                if (_Items == null)
                {
                    _Items = new ObservableCollection<NavigationItemModel>();
                }
                return _Items;
            }
            set
            {
                _Items = value;
                OnPropertyChanged(() => Items);
            }
        }
        // This creates a navigation item for the given job
        private static NavigationItemModel CreateItem(string title, string iconGlyph, string text, JobBase jobdetails)
        {
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            TextInfo textInfo = currentCulture.TextInfo;
            NavigationItemModel model = new NavigationItemModel();
            // Titles are lowercased and then title-cased with the current thread's culture, for
            // example "WORKSHEETS" becomes "Worksheets"; "PDF" is kept as it is because
            // title-casing would give "Pdf".
            model.Title = title == "PDF" ? title : textInfo.ToTitleCase(title.ToLower());
            model.Text = text;
            model.IconGlyph = iconGlyph;
            model.Assertion_Message = jobdetails.Assertion_Message;
            model.Job = jobdetails;
            return model;
        }
        public NavigationItemModel SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                _SelectedItem = value;
                OnPropertyChanged(() => SelectedItem);
                // Only a non-null selection builds a new step; setting null just raises the change
                // notification and leaves CurrentStep_Open as it was.
                if (value != null)
                {
                    OnDataOptionSelectionChanged(value.Job);
                }

            }
        }
        // This property decides view mode of task
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                OnPropertyChanged(() => ReadOnly);
            }
        }
        // This contains the current task details
        public IFunctionalTask CurrentTask
        {
            get { return _currentTask; }
            set
            {
                // No change notification is raised, so bindings do not see a new task.
                _currentTask = value;
            }
        }
        //This Objects holds the current step and changes at every navigation change // Meta data step
        public ProgressBarItem CurrentStep_Open
        {
            get
            {
                return _currentStep_Open;
            }
            set
            {
                _currentStep_Open = value;
                OnPropertyChanged(() => CurrentStep_Open);
            }
        }
        //Holds the navigation list for selection to update the control dynamically
        public ObservableCollection<DataOption> SelectedMetaDataOptions
        {
            get
            {
                if (_selectedMetaDataOptions == null)
                {
                    _selectedMetaDataOptions = new ObservableCollection<DataOption>();
                }
                return _selectedMetaDataOptions;
            }
            set
            {
                _selectedMetaDataOptions = value;
                OnPropertyChanged(() => SelectedMetaDataOptions);
            }
        }

        //Holder for the content control
        public ContentControl MetaDataViewControl
        {
            get
            {
                return _metaDataViewControl;
            }
            set
            {
                _metaDataViewControl = value;
                OnPropertyChanged(() => MetaDataViewControl);
            }
        }

        private void OnDataOptionSelectionChanged(JobBase job)
        {
            //Changing the current step to display the respective content control
            ProgressBarItem step = null;
            // Id is always 1 for these steps; the view tells steps apart by Text, the job type,
            // and by the Job parameter.
            step = new ProgressBarItem
            {
                Id = 1,
                Text = job.Type.ToString(),
                Job_Id = job.Id
            };
            if (step != null)
            {
                step.Parameters.SetParameterValue("Job", job);
                ITestCaseModel testCase = CurrentStep_Open.Parameters.GetParameterValue(ConstantNames.TestCase) as ITestCaseModel;
                TestPlan testPlan = CurrentStep_Open.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                // These values are copied from the old step because this new step becomes
                // CurrentStep_Open, and later reads such as Load_Navigation_Menu and the next
                // selection take them from it.
                step.Parameters.SetParameterValue("DesignMode", CurrentStep_Open.Parameters.GetParameterValue("DesignMode"));
                step.Parameters.SetParameterValue("ReadOnly", CurrentStep_Open.Parameters.GetParameterValue("ReadOnly"));
                step.Parameters.SetParameterValue("IsRun", CurrentStep_Open.Parameters.GetParameterValue("IsRun"));
                step.Parameters.SetParameterValue(ConstantNames.TestCase, testCase);
                step.Parameters.SetParameterValue(ConstantNames.TestPlan, testPlan);
                // CurrentTask must be set at this point, or reading its Id throws.
                step.Parameters.Add("TaskId", CurrentTask.Id);
                step.Parameters.SetParameterValue("GetBrowserInstance", CurrentStep_Open.Parameters.GetParameterValue("GetBrowserInstance"));
                if (job.Type == DataOption.Summary)
                {
                    // Only summary steps get the refresh delegate, which lets the summary content
                    // rebuild this menu through Refresh_NavigationList.
                    Action<List<JobBase>> refreshDelegate = new Action<List<JobBase>>(Refresh_NavigationList);
                    step.Parameters.Add("RefreshDelegate", refreshDelegate);
                }
            }
            CurrentStep_Open = step;
        }
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            var plan = e.Data as TestPlan;
            // The view model detaches only when the closed plan matches its own plan by both Id
            // and Name; a missing plan on either side leaves it attached.
            if (plan != null && _testPlan != null && plan.Id == _testPlan.Id && plan.Name == _testPlan.Name)
                DisposeViewModel();
        }

        public void DisposeViewModel()
        {
            // Removing a handler that was never attached has no effect, so this is fine to call
            // whether or not a snapshot job caused the subscription.
            EventsHandler.OnNavigationViewChanged -= EventsHandler_OnNavigationViewChanged;
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
        }
        //This can be called from the client 
        public void RefreshModelLoaded()
        {
        }
    }
}
